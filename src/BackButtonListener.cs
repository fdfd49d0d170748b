using UnityEngine;

/// <summary>
/// Handles the device back button, which Unity reports as the Escape key.
/// </summary>
public class BackButtonListener : MonoBehaviour {

	/// <summary>
	/// Possible BackButton action
	public enum OnPressCommand{ Quit, GoToScene, Pause}
	
	/// <summary>
	/// which command to excute
	/// <summary>
	public OnPressCommand command = OnPressCommand.Quit;
	
	/// <summary>
	/// What scene to go to if the OnPressCommand is GoToScene.
	/// <summary>
	public string GotoSceneOnPress = string.Empty;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown (KeyCode.Escape)) {
			// While paused, Escape resumes play and skips the configured command; any other
			// state except Playing ignores the press.
			if(manager != null && manager.state == ObjectsManager.State.Paused)
			{
				manager.resumeAll();
				return;
			}else if(manager != null && manager.state != ObjectsManager.State.Playing){
				return;
			}
			switch(command){
			case OnPressCommand.Quit:
				Application.Quit();
				break;
			case OnPressCommand.GoToScene:
				Application.LoadLevel(GotoSceneOnPress);
				break;
			case OnPressCommand.Pause:
				// With no manager assigned, the state checks above are skipped and this call has
				// no target.
				manager.pauseAll();
				break;
			}
		}
	}
	
	public ObjectsManager manager;
}
