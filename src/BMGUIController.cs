/*
 * Shows the player's lives, the filled percentage and the level timer on text meshes, and animates
 * a child clock as the timer's alert level changes. FixedUpdate polls the three values and raises
 * needUpdate when any differs from its cached copy. Update redraws only when that flag is set and
 * then clears it. Rising alert levels move the clock up, enlarge it and drain its green, firing
 * lightning at levels 1, 5 and 9. Alert 0 restores the clock once.
 */
using UnityEngine;

public class BMGUIController : MonoBehaviour {

	public ObjectsManager manager;
	public FieldTimer timer;
	public PlayerController playerController;
	bool needUpdate = false;
	int lives;
	float percentage;
	TextMesh txtMesh;
	TextMesh clockMesh;
	Transform clockTransform;
	Vector3 ctInitialPosition;
	Vector3 ctInitialScale;
	string timeStr = string.Empty;
	Vector3 deltaPosition;
	Vector3 deltaScale;
	int prevAlertLevel = 0;

	// Use this for initialization
	void Start () {
		txtMesh =  this.GetComponent<TextMesh> ();
		// A child named "Clock" with a TextMesh must exist; its starting position and scale are
		// the base that every alert offset is added to.
		clockTransform = transform.FindChild ("Clock");
		ctInitialPosition = clockTransform.position;
		ctInitialScale = clockTransform.localScale;
		deltaPosition = new Vector3 (0f, 0.015f, 0f);
		deltaScale = new Vector3 (0.06f, 0.06f, 0.06f);
		clockMesh = clockTransform.gameObject.GetComponent<TextMesh> ();
	}
	// FIXEDUPDATE IS USED FOR CHECKING IF OBJECT HAS BEEN CHANGED
	void FixedUpdate(){
		if (playerController.lives != lives) {
			lives = playerController.lives; needUpdate = true;
				}
		if (manager.levelInfo.current_percentage != percentage) {
			percentage = manager.levelInfo.current_percentage; needUpdate = true;
		}
		string newTimeStr = timer.getThisTimeStr ();
		if (newTimeStr != timeStr) {
			timeStr = newTimeStr; needUpdate = true;
		}
	}

	//UPDATE IS USED FOR APPLIYNG CHANGES TO GUI
	void Update () {
		if (needUpdate == true) {
			// The percentage is padded to two digits with one decimal, for example 7.5 shows as
			// "07.5".
			txtMesh.text = "| " + lives.ToString () + "   % " + percentage.ToString ("00.0");
			clockMesh.text = "_ "+timeStr;
			// The alert level is read only when a watched value changed, so a new level shows up
			// on the next redraw, such as a tick of the timer string.
			int curAlert =  timer.getAlertLevel();
			if (curAlert>0){
				// Effects run only when the level differs from the last applied one, so each
				// lightning call fires once per level.
				if(prevAlertLevel != curAlert){
					if(curAlert==1){
						playerController.lightning(1);
					}else if(curAlert==5){
						playerController.lightning(2);
					}
					else if(curAlert==9){
						playerController.lightning(3);
					}
					// Green falls linearly with level: alert 5 gives about 0.41, and alert 10
					// would give 0.
					float green = Mathf.Lerp(0.81960785f,0, (float)curAlert/10);
					Color clockColor = clockMesh.color;
					clockColor.g = green;
					clockMesh.color = clockColor;

					// Offsets are computed from the initial values, not accumulated; alert 3
					// raises the clock 0.045 and adds 0.18 to each scale axis.
					clockTransform.position = ctInitialPosition + deltaPosition*curAlert;
					clockTransform.localScale = ctInitialScale + deltaScale*curAlert;
					prevAlertLevel = curAlert;
				}
			}
			else{
				// The reset happens once when the alert drops back to 0 and is skipped while it
				// stays at 0.
				if(prevAlertLevel > 0){
					Color clockColor = clockMesh.color;
					clockColor.g = 0.81960785f;
					clockMesh.color = clockColor;
					clockTransform.position = ctInitialPosition;
					clockTransform.localScale = ctInitialScale;
					prevAlertLevel = 0;
				}
			}
			needUpdate = false;
		}
	}
}
