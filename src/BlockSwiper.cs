/*
 * Horizontal pager for a strip of blocks 18 world units wide. Update reads mouse input into a
 * small touch state machine. Once a drag passes a threshold, it moves the strip with the pointer
 * and turns levelsTouchable off. On release, defineBlocksPosition picks the next, previous or same
 * block. FixedUpdate then slides the strip there over 0.4 s and turns levelsTouchable back on. An
 * indicator dot is positioned from two reference children found at Start.
 */
using UnityEngine;

public class BlockSwiper : MonoBehaviour {

	public TouchState touchState;

	private float scrollTime;
	private bool scroll;

	private Vector3 fromPosition;
	private Vector3 targetPosition;

	private Camera mainCamera;

	public Vector3 convertedPosition;

	private float blockWidth = 18.0f;
	private float swipeStartTime;

	public GameObject blocks;
	public int currentBlock;
	public int blockCount = 6;

	private Vector2 touchStartPosition = Vector2.zero;
	private Vector2 touchPosition = Vector2.zero;
	private Vector2 touchDeltaPosition = Vector2.zero;
	private Vector2 touchMovingPosition = Vector2.zero;

	/// <summary>
	/// Screen pixels per world unit, measured at Start from the camera.
	/// </summary>
	private float dpi;
	private float minDeltaSqr;
	
	private float prevXDelta;
	public float xDelta;

	public bool levelsTouchable = true;

	private GameObject point;
	private float startPointPosition;
	private float deltaPointPosition;

	// Use this for initialization
	void Start () {
		scroll = false;
		mainCamera = GameObject.Find("Main Camera").camera;

		// get dpi (screen pixels per world unit)
		Vector3 origPoint = mainCamera.WorldToScreenPoint(Vector3.zero);
		Vector3 testPoint = mainCamera.WorldToScreenPoint(Vector3.right);
		dpi = Mathf.Abs(testPoint.x - origPoint.x);
		// set minimal swipe distance
		minDeltaSqr = 12.0f;

		// The indicator dot's x for block n is Block0's x plus n times the Block0-to-Block1
		// spacing.
		startPointPosition = transform.FindChild("BlockIndicator").FindChild("Background").FindChild("Block0").position.x;
		deltaPointPosition = transform.FindChild("BlockIndicator").FindChild("Background").FindChild("Block1").position.x - startPointPosition;
		point = transform.FindChild("BlockIndicator").FindChild("CurrentBlock").gameObject;

		setCurrentBlock(DataHolder.getInstance().loadCurrentBlock());
		DataHolder.getInstance().restartCount = 0;
	}


	public void setCurrentBlock(int inBlockIndex) {
		currentBlock = inBlockIndex;
		Vector3 pos = blocks.transform.position;
		// The strip sits at -index × 18, for example block 2 at x -36, so the chosen block is
		// centred at x 0.
		pos.x = -inBlockIndex*blockWidth;
		blocks.transform.position = pos;

		setPointPosition(inBlockIndex);
	}

	void setPointPosition(int blockIndex) {
		Vector3 pos = point.transform.position;
		pos.x = startPointPosition + blockIndex*deltaPointPosition;
		point.transform.position = pos;
	}

	public enum TouchState {
		None,
		Began,
		Moving,
		Ended,
	}

	// returns if Mouse is touched
	bool MouseTouched () {
		bool ret = Input.GetMouseButton(0);
		// On release this returns true for one more frame with state Ended, so Update can settle
		// the swipe. The following frame resets everything and returns false.
		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		if (ret) {
			// Mouse began or moving
			if (touchState == TouchState.None || touchState == TouchState.Ended) {
				touchState = TouchState.Began;
				touchStartPosition.Set(Input.mousePosition.x, Input.mousePosition.y);
			} else {
				touchState = TouchState.Moving;
				touchPosition.Set(Input.mousePosition.x, Input.mousePosition.y);
				touchDeltaPosition = touchPosition-touchStartPosition;
			}
		} else {
			if (touchState == TouchState.Began || touchState == TouchState.Moving) {
				// Mouse ended
				touchState = TouchState.Ended;
				touchPosition.Set(Input.mousePosition.x, Input.mousePosition.y);
				touchDeltaPosition = touchPosition-touchStartPosition;

				ret = true;
			} else if (touchState == TouchState.Ended) {
				touchState = TouchState.None;
				ret = false;
				touchStartPosition.Set(0,0);
				touchPosition.Set(0,0);
				touchDeltaPosition.Set(0,0);
				touchMovingPosition.Set(0,0);
			}
		}
		return ret;
	}

	// returns if Touch is touched
	bool Touched () {
		// Only the first touch is read. With no touch, convertedPosition is set to infinity so it
		// cannot overlap any collider.
		bool ret = Input.touchCount > 0;
		if (ret) {
			Touch touch = Input.GetTouch(0);
			convertedPosition = mainCamera.ScreenToWorldPoint(touch.position);
			switch (touch.phase) {
			case TouchPhase.Began:
				touchState = TouchState.Began;
				touchStartPosition.Set(touch.position.x, touch.position.y);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				touchState = TouchState.Moving;
				touchPosition.Set(touch.position.x, touch.position.y);
				touchDeltaPosition = touchPosition-touchStartPosition;
				break;
			case TouchPhase.Canceled:
			case TouchPhase.Ended:
				touchState = TouchState.Ended;
				// Ended and Canceled both count as a release here.
				touchPosition.Set(Input.mousePosition.x, Input.mousePosition.y);
				touchDeltaPosition = touchPosition-touchStartPosition;
				break;
			}
		} else {
			touchState = TouchState.None;
			touchStartPosition.Set(0,0);
			touchPosition.Set(0,0);
			touchDeltaPosition.Set(0,0);
			touchMovingPosition.Set(0,0);

			convertedPosition.Set(Mathf.Infinity,Mathf.Infinity,0);
		}
		return ret;
	}

	// Update is called once per frame
	void Update () {
		if (MouseTouched()) {
			if (touchState == TouchState.Moving) {
				if (touchMovingPosition == Vector2.zero) {
					// pre-move: test movement beyound min delta
					if (touchDeltaPosition.sqrMagnitude >= minDeltaSqr*dpi) {
						touchMovingPosition = touchPosition;
						SetLevelsTouchable(false);
						swipeStartTime = Time.time;
					} 
				} else {
					// visually move
					xDelta = (touchPosition.x-touchMovingPosition.x)/dpi;
					blocks.transform.Translate(xDelta-prevXDelta,0,0);
					prevXDelta = xDelta;
				}
			} else if (touchState == TouchState.Ended) {
				// This runs even when no drag passed the threshold; xDelta is then 0 and the strip
				// just settles back onto the current block.
				defineBlocksPosition(xDelta);
				xDelta = 0;
				prevXDelta = 0;
			}
		}
	}

	void FixedUpdate() {
		if (scroll) {
			scrollTime += Time.fixedDeltaTime;
			Vector3 pos = blocks.transform.position;
			pos.x = TweenFunctions.linear(scrollTime, fromPosition.x, targetPosition.x - fromPosition.x, 0.4f);
			blocks.transform.position = pos;
			if (scrollTime >= 0.4f) {
				SetLevelsTouchable(true);
				scroll = false;
			}

		}
	}

	void defineBlocksPosition(float delta) {
		// A swipe under 0.05 s needs only 2.5% of a block width (0.45 units) to change page;
		// slower swipes need 5% (0.9 units).
		float swipeTime = Time.time-swipeStartTime;
		float minDelta = 0.05f;
		if (swipeTime < 0.05f) minDelta = 0.025f;

		if (Mathf.Abs(delta) >= blockWidth*minDelta) {
			int dir = 0;
			// Dragging right (positive delta) goes back one block and dragging left goes forward.
			// The result is clamped to 0..blockCount-1.
			if (delta > 0) {
				dir = -1;
			} else {
				dir = 1;
			}
			currentBlock += dir;
			if (currentBlock < 0) currentBlock = 0;
			if (currentBlock >= blockCount) currentBlock = blockCount-1;
		}
		targetPosition.Set(-currentBlock*blockWidth, 0, 0);
		// The slide starts from wherever the drag left the strip, so the tween in FixedUpdate
		// continues smoothly from the pointer position.
		fromPosition.Set(blocks.transform.position.x, 0, 0);
		scrollTime = 0;
		scroll = true;

		setPointPosition(currentBlock);
		swipeStartTime = 0;
	}

	void onCompleteDefBlock() {
		SetLevelsTouchable(true);
	}

	void SetLevelsTouchable(bool touchable) {
		levelsTouchable = touchable;
	}
}
