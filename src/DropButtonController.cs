/*
 * Press-and-release button that opens the warning panel. Start picks a mouse or touch handler, and
 * Update calls it unless blocked is set. A press over the collider scales the button up by 10%.
 * Moving off, cancelling or releasing restores the size, and only a release over the collider
 * calls warning.show.
 */
using UnityEngine;

public class DropButtonController : MonoBehaviour {
	
	public enum InputSource {
		FromMouse,
		FromTouch
	}	
	
	private bool large;
	
	private BoxCollider2D thisCollider;
	private Vector3 initialScale;
	private Vector3 convertedPosition;
	private Camera mainCamera;
	
	/// <summary>
	/// While set, Update skips all input, so the button neither reacts nor resizes.
	/// </summary>
	public bool blocked;
	
	private delegate void UpdateDelegate();
	private UpdateDelegate generalUpdate;
	
	public WarningController warning;
	
	public InputSource inputSource = InputSource.FromTouch;
	
	// Use this for initialization
	void Start () {
		mainCamera = GameObject.Find("Main Camera").camera;
		thisCollider = GetComponent<BoxCollider2D>();
		large = false;
		if (inputSource == InputSource.FromMouse) {
			generalUpdate = mouseUpdate;
		} else {
			generalUpdate = touchUpdate;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (blocked) return;
		generalUpdate();
	}
	void mouseUpdate() {
		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		// The mouse must still be over the collider when the button comes up; releasing elsewhere
		// only shrinks the button.
		if (thisCollider.OverlapPoint(convertedPosition)) {
			if (Input.GetMouseButton(0)) {
				enlarge();
			}
			if (Input.GetMouseButtonUp(0)) {
				shrink();
				doJob();
			}
		} else {
			shrink();
		}
	}
	
	void doJob () {
		warning.show();
	}
	
	void touchUpdate() {
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			convertedPosition = mainCamera.ScreenToWorldPoint(touch.position);
			
			if (thisCollider.OverlapPoint(convertedPosition)) {
				if (touch.phase != TouchPhase.Canceled 
				    && touch.phase != TouchPhase.Ended) {
					enlarge ();
				} else {
					shrink ();
					// A cancelled touch shrinks the button without running the action.
					if (touch.phase == TouchPhase.Ended) doJob ();
				}
			} else {
				shrink ();
			}
		} else {
			shrink ();
		}
	}
	
	void enlarge() {
		if (large) return;
		// The scale is saved before enlarging, and the large flag stops repeated presses from
		// compounding the 1.1 factor, so shrink restores it exactly.
		initialScale = transform.localScale;
		Vector3 scale = transform.localScale;
		scale *= 1.1f;
		transform.localScale = scale;
		large = true;
	}
	
	void shrink() {
		if (!large) return;
		transform.localScale = initialScale;
		large = false;
	}
}
