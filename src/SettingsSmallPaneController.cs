/*
 * Slides a pane down below its parent button when the button is pressed and back up when it is
 * pressed again. Each press swaps the button's action between show and dismiss, and FixedUpdate
 * advances whichever 0.3 second linear tween is active.
 */
using UnityEngine;

public class SettingsSmallPaneController : MonoBehaviour {

	public SimpleTouchableButton parentButton;
	public SimpleTouchableButton.ActionDelegate action;
	private Vector3 positionToShow;
	private Vector3 positionToHide;
	
	private bool showStepActive;
	private bool hideStepActive;

	public float tweenTime;
	// Use this for initialization
	void Start () {
		action = new SimpleTouchableButton.ActionDelegate (show);
		parentButton.action = this.action;
		// Shown position is 2 units below the button, hidden position 4 units above, both at the
		// pane's own z.
		positionToShow = new Vector3 (parentButton.transform.position.x, parentButton.transform.position.y - 2.0f, transform.position.z);
		positionToHide = new Vector3 (parentButton.transform.position.x, parentButton.transform.position.y + 4.0f, transform.position.z);
	}
	
	void FixedUpdate () {
		if(showStepActive) {
			showTweenStep();
		} else if(hideStepActive) {
			hideTweenStep();
		}
	}

	public void show() {
		startShowTween ();
	}

	public void dismiss() {
		startHideTween ();
	}

	private void startShowTween() {
		showStepActive = true;
		hideStepActive = false;

		// Activated first so FixedUpdate can run the tween; the pane always starts from the hidden
		// position.
		gameObject.SetActive (true);
		Vector3 tempPosition = transform.position;
		tempPosition.x = positionToHide.x;
		tempPosition.y = positionToHide.y;
		transform.position = tempPosition;
		tweenTime = 0;

		action = new SimpleTouchableButton.ActionDelegate (dismiss);
		parentButton.action = action;
	}

	private void startHideTween() {
		showStepActive = false;
		hideStepActive = true;
		
		// Starts from the shown position; the object stays active until the tween ends.
		Vector3 tempPosition = transform.position;
		tempPosition.x = positionToShow.x;
		tempPosition.y = positionToShow.y;
		transform.position = tempPosition;
		tweenTime = 0;

		action = new SimpleTouchableButton.ActionDelegate (show);
		parentButton.action = action;
	}

	public void showTweenStep() {
		Vector3 tempPosition = transform.position;
		// With the button at y 0, at 0.15 s the pane is at 4 + (-6 * 0.5) = 1, halfway down; from
		// 0.3 s it snaps to -2.
		tweenTime += Time.fixedDeltaTime;
		if (tweenTime < 0.3f) {
			tempPosition.y = TweenFunctions.linear(tweenTime, positionToHide.y, positionToShow.y - positionToHide.y, 0.3f);
			transform.position = tempPosition;
		} else {
			tempPosition.y = positionToShow.y;
			transform.position = tempPosition;
			showStepActive = false;
		}
	}

	public void hideTweenStep() {
		Vector3 tempPosition = transform.position;
		tweenTime += Time.fixedDeltaTime;
		if (tweenTime < 0.3f) {
			tempPosition.y = TweenFunctions.linear(tweenTime, positionToShow.y, positionToHide.y - positionToShow.y, 0.3f);
			transform.position = tempPosition;
		} else {
			tempPosition.y = positionToHide.y;
			transform.position = tempPosition;
			hideStepActive = false;
			// Deactivating also stops FixedUpdate until show is called again.
			gameObject.SetActive (false);
		}
	}
}
