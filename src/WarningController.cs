/*
 * Slides a warning panel between its scene position (hidden) and y = 0 (shown), stepping the
 * motion in FixedUpdate. show starts the entry tween and locks the drop and settings buttons;
 * dismiss starts the exit tween and unlocks them. Entry is a 0.2 s linear rise toward 2 units
 * above the shown y, followed by a 0.6 s elastic settle, then a snap to the shown y at 1 s. Exit
 * is a 0.3 s linear move back, after which the panel deactivates.
 */
using UnityEngine;

public class WarningController : MonoBehaviour {

	public DropButtonController dropButton;
	public SimpleTouchableButton settingsButton;
	Vector3 positionToShow;
	Vector3 positionToHide;
	bool showStepActive = false;
	bool hideStepActive = false;

	public float tweenTime;

	// Use this for initialization
	void Start () {
		// Only y (and x here) define the target; z is kept from the scene so the panel's depth is
		// unchanged.
		positionToShow = new Vector3 (0, 0, transform.position.z);
		positionToHide = transform.position;
	}
	
	void FixedUpdate () {
		// The show step takes priority, and each start method clears the other flag, so only one
		// tween runs at a time.
		if (showStepActive) {
			showTweenStep();
				}
		else if (hideStepActive)
			{
			hideTweenStep();
				}
	}

	public void show(){
		startShowTween ();
		dropButton.blocked = true;
	settingsButton.locked = true;
	}

	public void dismiss(){
		startHideTween ();
		dropButton.blocked = false;
		settingsButton.locked = false;
	}

	private void startShowTween(){
		showStepActive = true;
		hideStepActive = false;
		gameObject.SetActive (true);
		Vector3 curPos = transform.position;
		// Entry always restarts from the hidden position, even when called mid-tween.
		curPos.Set (positionToHide.x, positionToHide.y, positionToHide.z);
		transform.position = curPos;
		tweenTime = 0f;
	}



	private void startHideTween(){
		showStepActive = false;
		hideStepActive = true;
		Vector3 curPos = transform.position;
		// Exit starts from the shown y regardless of how far the entry got; only y is changed.
		curPos.y = positionToShow.y;
		transform.position = curPos;
		tweenTime = 0f;
	}
	
	public void showTweenStep(){
		Vector3 curPos = transform.position;

		tweenTime += Time.fixedDeltaTime;
		if (tweenTime < 0.2f) {
			//fast show up
			curPos.y = TweenFunctions.linear(tweenTime, positionToHide.y, positionToShow.y + 2 - positionToHide.y, 0.2f);
			transform.position = curPos;
		} else 
			if (tweenTime < 0.8f) {
			//elastic
			curPos.y = TweenFunctions.elastic(tweenTime - 0.2f, positionToShow.y + 2, -2, 0.6f);
			transform.position = curPos;
		} else
			if (tweenTime >= 1f) {
			curPos.y = positionToShow.y;
			transform.position = curPos;
					showStepActive = false;
				}
	}

	public void hideTweenStep(){
		Vector3 curPos = transform.position;
		tweenTime += Time.fixedDeltaTime;
		if (tweenTime < 0.3f) {
			curPos.y = TweenFunctions.linear(tweenTime, positionToShow.y, positionToHide.y-positionToShow.y, 0.3f);
			transform.position = curPos;
		} else {
				curPos.y = positionToHide.y;
				transform.position = curPos;
				hideStepActive = false;
				// Deactivating the object also stops its FixedUpdate; show reactivates it when
				// called again.
				gameObject.SetActive(false);
		}
	}

}
