/*
 * Spawns bubbles around initialPosition from ObjectsManager on random timers while type is not
 * None, and scores the acid when it is killed. The first timer spawns the main bubble for every
 * non-None type. A second timer spawns a bubble on the opposite side for every type except Small.
 * init must run first, because it supplies man for spawning and scoring and relatedPath for kill.
 * kill ends any still-active bubbles, hides the acid and its path, and awards points by type.
 */
using UnityEngine;

public class AcidController : MonoBehaviour {

	public AcidInfo.AcidType type;
	public Vector2 initialPosition;
	public PathOfNodes relatedPath;
	private float time;
	private float time2;
	public ObjectsManager man;
	BubbleController currentBulb;
	BubbleController currentBulb2;

	// Use this for initialization
	void Start () {
		// The first bubble comes after a random 0.2–2 s, so acids started together do not spawn in
		// step.
		time = Random.Range (0.2f, 2f);
	}
	public void init(ObjectsManager inMan){
		man = inMan;
		FieldController fc = this.GetComponent<FieldController> ();
		// relatedPath is the initialPath of the FieldController on the same object; kill
		// deactivates it with the acid.
		relatedPath = fc.initialPath;
	}
	void FixedUpdate () {
		if (type != AcidInfo.AcidType.None) {

						if (time > 0) {
				time -= Time.fixedDeltaTime;
			} else {
				switch (type) {
				case AcidInfo.AcidType.Small:
					currentBulb = man.bulb (initialPosition.x, initialPosition.y);
					break;
				case AcidInfo.AcidType.Horizontal:
					// The first bubble goes on the negative side (x − 0.2..0.4 for Horizontal, y −
					// 0.2..0.4 for Vertical), and the second timer places its bubble on the
					// positive side.
					currentBulb = man.bulb (initialPosition.x + Random.Range (-0.4f, -0.2f), initialPosition.y);
					break;
				case AcidInfo.AcidType.Vertical:
					currentBulb = man.bulb (initialPosition.x, initialPosition.y + Random.Range (-0.4f, -0.2f));
					break;
				case AcidInfo.AcidType.Large:
					currentBulb = man.bulb (initialPosition.x + Random.Range (-0.4f, 0.4f), initialPosition.y + Random.Range (-0.4f, -0.2f));
					break;
				}
								// Later bubbles from this timer come every 2.5–8 s.
								time = Random.Range (2.5f, 8f);

						}
			// time2 starts at 0, so Horizontal, Vertical and Large spawn their second bubble on
			// the first fixed step.
			if (type != AcidInfo.AcidType.Small) {
				if (time2 > 0) {
					time2 -= Time.fixedDeltaTime;
				} else {
					switch (type) {
					case AcidInfo.AcidType.Horizontal:
						currentBulb2 = man.bulb (initialPosition.x + Random.Range (0.2f, 0.4f), initialPosition.y);
						break;
					case AcidInfo.AcidType.Vertical:
						currentBulb2 = man.bulb (initialPosition.x, initialPosition.y + Random.Range (0.2f, 0.4f));
						break;
					case AcidInfo.AcidType.Large:
						currentBulb2 = man.bulb (initialPosition.x + Random.Range (-0.4f, 0.4f), initialPosition.y + Random.Range (0.2f, 0.4f));
						break;
					}
					time2 = Random.Range (3f, 7.5f);
				}

			}
		}
	}

	/// <summary>
	/// Only the most recent bubble from each timer is referenced, so only those two can be ended
	/// here.
	/// </summary>
	public void kill(){
		if (currentBulb != null && currentBulb.gameObject.activeSelf) {
						currentBulb.EndAnimation ();
				}
		if (currentBulb2 != null && currentBulb2.gameObject.activeSelf) {
				currentBulb2.EndAnimation ();
			}
		gameObject.SetActive (false);
		relatedPath.gameObject.SetActive (false);
		// Types not listed keep 1 point; a Large acid, for example, adds 20 and pops "+20" at its
		// position.
		int score = 1;
		switch (type) {
			case AcidInfo.AcidType.Small: score = 5;  break;
			case AcidInfo.AcidType.Horizontal: score = 10; break;
			case AcidInfo.AcidType.Vertical: score = 10; break;
			case AcidInfo.AcidType.Large:  score = 20; break;
		}
		man.addScore (score);
		man.popup("+"+score, initialPosition.x, initialPosition.y);
	}
}
