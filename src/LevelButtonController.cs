using UnityEngine;

/// <summary>
/// Menu button of one level: a release over it, while the blocks stand still and the level is
/// open, loads the Game scene at that level, opening on its start board.
/// </summary>
public class LevelButtonController : MonoBehaviour {

	public enum InputSource {
		FromMouse,
		FromTouch
	}

	private delegate void UpdateDelegate();
	private UpdateDelegate generalUpdate;

	private BoxCollider2D thisCollider;
	private Vector3 convertedPosition;
	private Camera mainCamera;

	public int level;
	public BlockSwiper swiper;
	// Shown while the level is locked.
	public GameObject lockSign;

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
		lockSign.SetActive(DataHolder.getInstance().getLock(level));
		generalUpdate();
	}

	void mouseUpdate() {
		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		if (thisCollider.OverlapPoint(convertedPosition) && Input.GetMouseButtonUp(0)) {
			doJob();
		}
	}

	void doJob () {
		// The lock is read at the tap, so levels opened meanwhile (a win, the egg) can be picked.
		DataHolder holder = DataHolder.getInstance();
		if (!swiper.levelsTouchable || holder.getLock(level)) return;
		holder.levelToLoad = level;
		holder.showStartInfo = true;
		Application.LoadLevel("Game");
	}

	void touchUpdate() {
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			convertedPosition = mainCamera.ScreenToWorldPoint(touch.position);

			if (thisCollider.OverlapPoint(convertedPosition)) {
				// Only release counts, so a held finger does not start the level.
				if (touch.phase == TouchPhase.Ended) doJob ();
			}
		}
	}
}
