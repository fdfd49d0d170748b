/*
 * Turns a collider under the mouse into a button: holding the press scales it up by 1.2, and
 * releasing over it runs action, restores the scale and ignores input for 0.2 seconds.
 */
using UnityEngine;

public class SimpleTouchableButton : MonoBehaviour {

	public Camera mainCamera;
	public delegate void ActionDelegate ();
	public ActionDelegate action;

	private Vector3 initialScale;
	private BoxCollider2D thisCollider;

	public bool locked;
	private float disabledTime;

	public bool touched;
	// Use this for initialization
	void Start () {
		thisCollider = GetComponent<BoxCollider2D> ();
		initialScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		// A locked button ignores input and does not count down its cool-down.
		if(locked) {
			return;
		}

		if(disabledTime > 0f) {
			disabledTime -= Time.deltaTime;
			if(disabledTime <= 0f) {
				locked = false;
			} else {
				return;
			}
		}

		Vector3 worldPoint = mainCamera.ScreenToWorldPoint (Input.mousePosition);
		if (thisCollider.OverlapPoint(worldPoint)) {
			if(Input.GetMouseButton(0)) {
				enlarge();
			} 
			if(Input.GetMouseButtonUp(0)) {
				if(action != null) {
					action();
				}
				shrink();
				setDisabled(0.2f);
			}
		} else {
			shrink();
		}
	}

	private void setDisabled(float time) {
		disabledTime = time;
	}

	private void enlarge() {
		// touched keeps repeated enlarge and shrink calls from compounding the scale.
		if(touched) {
			return;
		}
		transform.localScale = initialScale * 1.2f;
		touched = true;
	}

	private void shrink() {
		if(!touched) {
			return;
		}
		transform.localScale = initialScale;
		touched = false;
	}
}
