/*
 * Animates a pickup that bobs vertically and sets its sprite and tag by bonus kind. Update moves
 * time back and forth between 0 and floatingPeriod and feeds it, with startY and deltaY, to
 * TweenFunctions.inOutQuintic to get the y coordinate. init must run before setType, which writes
 * to the renderer, and before bobbing, which needs the period.
 */
using UnityEngine;

public class BonusController : MonoBehaviour {

	public enum BonusType{ PlusLife_Teach, PlusLife, PlusTime, Speed, EnemySlow};

	public Sprite plusLife;
	public Sprite plusTime;
	public Sprite playerSpeed;
	public Sprite enemySlow;

	public BonusType type;

	private SpriteRenderer spriteRend;
	
	private float floatingPeriod;
	private float time;
	private float sign;
	private float startY;
	private float deltaY = 0.1f;
	public Vector3 initialPosition;

	// Use this for initialization
	void Start () {
		setInitial ();
	}
	/// <summary>
	/// Update always positions from startY, so a bonus moved after Start needs this call, or it
	/// will bob at its old height.
	/// </summary>
	public void setInitial(){
		startY = transform.position.y;
		initialPosition = transform.position;
	}
	public void init(){
		spriteRend = GetComponent<SpriteRenderer> ();
		floatingPeriod = 1.1f;
		time = 0;
		sign = 1;
	}

	void Update()
	{
			time += sign * Time.deltaTime;
			if (time >= floatingPeriod)
			{
				// Overshoot is reflected back into range: time 1.15 with period 1.1 becomes 1.05,
				// and the direction turns downward.
				time = floatingPeriod - (time - floatingPeriod);
				sign = -1;
			}
			else if (time <= 0)
			{
				// Undershoot is mirrored too, for example −0.02 becomes 0.02 and counting resumes
				// upward.
				time = -time;
				sign = 1;
			}
			setPosition (TweenFunctions.inOutQuintic(time, startY, deltaY, floatingPeriod));
	}

	void setPosition (float yPos)
	{
		Vector3 tmpPos = transform.position;
		tmpPos.y = yPos;
		transform.position = tmpPos;
	}

	public void setType(BonusType newType){
		type = newType;
		switch (type) {
						// The teaching variant is stored as PlusLife but keeps its own tag, so it
						// is told apart from a normal life bonus only by tag.
						case BonusType.PlusLife_Teach:
					type = BonusType.PlusLife;
					spriteRend.sprite = plusLife;
					this.tag = "B_HEALTH_TEACH";
							break;
						case BonusType.PlusLife:
								spriteRend.sprite = plusLife;
					this.tag = "B_HEALTH";
								break;
						case BonusType.PlusTime:
								spriteRend.sprite = plusTime;
					this.tag = "B_TIME";
								break;
						case BonusType.Speed:
								spriteRend.sprite = playerSpeed;
					this.tag = "B_SPEED";
								break;
						case BonusType.EnemySlow:
								spriteRend.sprite = enemySlow;
					this.tag = "B_SLOWENEMY";
								break;
				}
	}
}
