/*
 * OK or Cancel button inside the warning panel. At Start it finds the WarningController on its
 * parent transform and picks a mouse or touch handler. The button grows by 10% while pressed. A
 * release over it runs the choice: OK calls totals.drop first, then either type calls
 * parent.dismiss.
 */
using UnityEngine;

public class OKCancelButtonController : MonoBehaviour {
	
	public enum InputSource {
		FromMouse,
		FromTouch
	}

	public enum OKCancelType {
		OK,
		Cancel
	}

	private delegate void UpdateDelegate();
	private UpdateDelegate generalUpdate;

	public OKCancelType type;

	private bool large;

	private BoxCollider2D thisCollider;
	private Vector3 initialScale;
	private Vector3 convertedPosition;
	private Camera mainCamera;

	/// <summary>
	/// Replaced at Start by the WarningController on this object's parent transform, so any value
	/// assigned beforehand is overwritten.
	/// </summary>
	public WarningController parent;
	
	public InputSource inputSource = InputSource.FromTouch;

	/// <summary>
	/// Used only by the OK type.
	/// </summary>
	public TotalsController totals;

	// Use this for initialization
	void Start () {
		parent = transform.parent.gameObject.GetComponent<WarningController>();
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
		// Releasing the mouse outside the collider only shrinks the button; no choice is made.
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
		switch (type) {
		case OKCancelType.OK:
			// The OK type runs drop on the totals before the panel closes; the Cancel type skips
			// straight to dismissal.
			totals.drop();
			break;
		case OKCancelType.Cancel:
			break;
		}
		// Both types close the panel, so it is dismissed on any confirmed release.
		parent.dismiss ();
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
					// Only Ended confirms the choice; a Canceled touch shrinks the button and
					// leaves the panel open.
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
		// Saving the scale first and checking large keeps repeated frames from compounding the 1.1
		// factor.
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
