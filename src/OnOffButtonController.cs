/*
 * On/off toggle: a mouse release over its collider flips On, shows the Off object while off, and
 * reports the new state through jobDelegate.
 */
using UnityEngine;

public class OnOffButtonController : MonoBehaviour {

	public enum OnOffType {
			SoundEffects,
			BackgroundMusic,
	}

	public OnOffType type;

	public bool On = false;

	public GameObject Off;

	private BoxCollider2D thisCollider;
	private Camera mainCamera;
	private Vector3 convertedPosition;

	public delegate void doJob(bool On);
	public delegate bool startJob();

	public doJob jobDelegate = null;
	public startJob startDelegate = null;

	// Use this for initialization
	void Start () {
		mainCamera = GameObject.Find("Main Camera").camera;
		thisCollider = GetComponent<BoxCollider2D> ();

		// startDelegate gives the current setting; a mismatch flips the toggle without calling
		// jobDelegate, so the setting is not re-applied. Both delegates must be set before they
		// are called.
		bool startOn = startDelegate();
		if (startOn != On)
			switchOnOff(false);
	}
	
	// Update is called once per frame
	void Update () {
		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		
		if ((thisCollider.OverlapPoint(convertedPosition) && Input.GetMouseButtonUp(0))) {
			switchOnOff(true);
		}
	}

	void switchOnOff(bool withDelegate) {
		On = !On;
		Off.SetActive (!On);
		if (withDelegate)
			jobDelegate (On);
	}
}
