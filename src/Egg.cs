/*
 * Hidden tap counter on this object's collider. Each release over it is counted, and on the 50th
 * tap the counter resets and DataHolder.updateLock is called with false for every level from 0 to
 * maxLevelNumber. Start picks a mouse or touch handler for Update to call.
 */
using UnityEngine;

public class Egg : MonoBehaviour {

	public enum InputSource {
		FromMouse,
		FromTouch
	}

	private delegate void UpdateDelegate();
	private UpdateDelegate generalUpdate;

	private BoxCollider2D thisCollider;
	private Vector3 convertedPosition;
	private Camera mainCamera;

	private int tapCount;
	
	public InputSource inputSource = InputSource.FromTouch;
	
	// Use this for initialization
	void Start () {
		mainCamera = GameObject.Find("Main Camera").camera;
		thisCollider = GetComponent<BoxCollider2D>();
		if (inputSource == InputSource.FromMouse) {
			generalUpdate = mouseUpdate;
		} else {
			generalUpdate = touchUpdate;
		}
	}
	
	// Update is called once per frame
	void Update () {
		generalUpdate();
	}
	void mouseUpdate() {
		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		if (thisCollider.OverlapPoint(convertedPosition)) {
			if (Input.GetMouseButtonUp(0)) {
				doJob();
			}
		}
	}
	
	void doJob () {
		// Taps 1 to 49 only increment the counter; the 50th falls through.
		if (tapCount < 49) {
			tapCount++;
			return;
		}
		tapCount = 0;
		DataHolder dh = DataHolder.getInstance ();
		int maxLev = dh.maxLevelNumber;
		// The loop includes maxLevelNumber itself.
		for (int i=0; i<=maxLev; i++) dh.updateLock(i, false);
	}
	
	void touchUpdate() {
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			convertedPosition = mainCamera.ScreenToWorldPoint(touch.position);
			
			if (thisCollider.OverlapPoint(convertedPosition)) {
				// Only a touch ending over the collider counts; dragging off and lifting does not.
				if (touch.phase == TouchPhase.Ended) doJob ();
			}
		}
	}
}
