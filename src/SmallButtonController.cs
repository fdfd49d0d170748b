/*
 * Board button that grows by 10% while pointed at and runs its _type action on release. Start
 * picks mouse or touch handling once. The action reads the parent board's type and DataHolder's
 * restartCount and interstitial fields to choose between a plain scene load and
 * manager.loadLevelWithAds.
 */
using UnityEngine;

public class SmallButtonController : MonoBehaviour {

	public enum ButtonType {
		Restart,
			Menu,
			Continue,
			Next
	}

	public enum InputSource {
		FromMouse,
			FromTouch
	}

	bool large = false;
	Vector3 initialScale;

	public ButtonType _type;

	public InputSource inputSource = InputSource.FromTouch;

	public ObjectsManager manager;

	public string levelToLoad = string.Empty;

	DataHolder holder;

	delegate void UpdateDelegate();
	UpdateDelegate generalUpdate;
	
	private BoxCollider2D thisCollider;
	private Vector3 convertedPosition;
	private Camera mainCamera;

	public MessageBoardController parent;

	void Start() {
		mainCamera = GameObject.Find("Main Camera").camera;
		thisCollider = GetComponent<BoxCollider2D> ();

		holder = DataHolder.getInstance();

		large = false;

		if (inputSource == InputSource.FromMouse) {
			generalUpdate = new UpdateDelegate(mouseUpdate);
		}
		else {
			generalUpdate = new UpdateDelegate(touchUpdate);
		}
	}

	void Update() {
		generalUpdate ();
	}

	void mouseUpdate() {


		convertedPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		
		if (
				(thisCollider.OverlapPoint(convertedPosition) )
				) {
			enlarge();
			if (Input.GetMouseButtonUp(0)) {
				shrink();
				doJob ();
			}
			
		}
		else {
			shrink();
		}
	}

	/// <summary>
	/// Only the first touch counts; a cancelled touch shrinks the button without running the
	/// action.
	/// </summary>
	void touchUpdate() {
		if (Input.touchCount > 0) {

			Touch touch = Input.GetTouch(0);
			convertedPosition = mainCamera.ScreenToWorldPoint(touch.position);	
			
			if (
					thisCollider.OverlapPoint(convertedPosition) 
					) {
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					enlarge();
				}
				else if (touch.phase == TouchPhase.Ended) {
					shrink();
					doJob ();
				}
				else {
					shrink();
				}
			}
			else {
				shrink();
			}
		}
		else {
			shrink();
		}
	}

	void doJob() {
		switch (_type) {
		case ButtonType.Menu:
			if (levelToLoad != string.Empty) {
				// From the start screen or game over, the manager's interstitial is handed to
				// DataHolder. From the other boards, when no restart has happened, ads load with
				// the level, and any SystemException falls back to a plain load.
				if (parent.type == MessageBoardController.BoardType.StartScreen || parent.type == MessageBoardController.BoardType.GameOver) {
					if (parent.manager.doShowAds) {
						holder.interstitial = parent.manager.interstitial;
						holder.interstitialReady = true;
					}
					Application.LoadLevel(levelToLoad);
				} else {
					if (holder.restartCount == 0) {
						if (parent.manager.doShowAds) {
							try  {
								holder.interstitial = null;
								holder.interstitialReady = false;
								parent.manager.loadLevelWithAds (levelToLoad);
							}
							catch (System.SystemException e) {
								Debug.Log("Exception on ADS: "+e.Message);
								Application.LoadLevel(levelToLoad);
							}
						} else
							Application.LoadLevel(levelToLoad);
					}
					else
						Application.LoadLevel(levelToLoad);
				}
			}
				// Runs even when levelToLoad is empty, so restartCount resets and music starts
				// without a scene change.
				holder.restartCount = 0;
				holder.PlayClip(DataHolder.MUSIC_TYPE.BACKGROUND);
				break;
		case ButtonType.Continue:
			// Uses this button's own manager field rather than the parent's.
			manager.loadInterstitials();
			manager.resumeAll();
			break;
		case ButtonType.Next:
			int nextLevel = holder.levelToLoad + 1;
			// Wraps past the last level: levelToLoad 5 with maxLevelNumber 5 becomes 0. The
			// current scene is then reloaded with start info requested.
			if (nextLevel > holder.maxLevelNumber)
				nextLevel = 0;
			
			holder.levelToLoad = nextLevel;
			holder.showStartInfo = true;
			
			if (holder.restartCount == 0) {
				holder.interstitial = null;
				holder.interstitialReady = false;
				parent.manager.loadLevelWithAds (Application.loadedLevelName);
			}
			else
				Application.LoadLevel(Application.loadedLevelName);
				
						holder.restartCount = 0;
				break;
		case ButtonType.Restart:
				// Game over and pause reload directly; from the other boards restartCount rises,
				// and only the first restart, when it reaches 1, goes through loadLevelWithAds.
				if (parent.type == MessageBoardController.BoardType.GameOver || parent.type == MessageBoardController.BoardType.Pause) {
					if (parent.manager.doShowAds) {
						holder.interstitial = parent.manager.interstitial;
						holder.interstitialReady = true;
					}
					Application.LoadLevel(Application.loadedLevelName);			
				} else {
					holder.restartCount++;
					if (holder.restartCount == 1) {
						holder.interstitial = null;
						holder.interstitialReady = false;
						parent.manager.loadLevelWithAds (Application.loadedLevelName);
					}
					else
						Application.LoadLevel(Application.loadedLevelName);
				}
				break;
		}
	}

	/// <summary>
	/// The scale before growing is kept so shrink restores it exactly, and the large flag stops
	/// repeated calls from compounding the 10%.
	/// </summary>
	void enlarge() {
		if (large)
			return;
		initialScale = transform.localScale;
		Vector3 v = transform.localScale;
		v *= 1.1f;
		transform.localScale = v;
		large = true;
	}

	void shrink() {
		if (!large)
			return;
		transform.localScale = initialScale;
		large = false;
	}
}
