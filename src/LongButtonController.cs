/*
 * Button that loads the scene named in levelToLoad. It grows by 10% while pressed and fires on a
 * mouse-up or touch end over its collider. Start picks the mouse or touch handler. Moving off or
 * cancelling restores the size without loading.
 */
using UnityEngine;

public class LongButtonController : MonoBehaviour {
	
	public enum InputSource {
		FromMouse,
		FromTouch
	}

	private delegate void UpdateDelegate();
	private UpdateDelegate generalUpdate;

	private bool large;

	private BoxCollider2D thisCollider;
	private Vector3 initialScale;
	private Vector3 convertedPosition;
	private Camera mainCamera;

	public string levelToLoad;
	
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
		generalUpdate();
	}
	void mouseUpdate() {
		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		if (thisCollider.OverlapPoint(convertedPosition)) {
			// Holding the button while over the collider enlarges it. Leaving the collider while
			// held shrinks it, so a release outside loads nothing.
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
		// Scene loading goes through Application.LoadLevel with the name set on the component.
		Application.LoadLevel(levelToLoad);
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
					// A Canceled touch only restores the size; only Ended triggers the load.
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
		// The saved scale and the large flag keep one 1.1× enlargement per press, so shrink
		// returns the button exactly to its earlier size.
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
