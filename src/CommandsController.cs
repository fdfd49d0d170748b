/*
 * Collects movement commands from the keyboard or from a touch gesture receiver, chosen by source,
 * and holds one pending command until a consumer takes it. Update reads the active source each
 * frame. getMovingCommand returns the pending command and clears it.
 */
using UnityEngine;

public class CommandsController : MonoBehaviour {

	public enum CommandSourceType{None, Keyboard, Gestures};

	public PlayerController.MovingCommand lastCommand;
	public TouchGesturesReceiver commandsReceiver;
	public CommandSourceType source = CommandSourceType.None;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		PlayerController.MovingCommand _tmpCommand = PlayerController.MovingCommand.None;
		if (source == CommandSourceType.Keyboard) {
						_tmpCommand = refreshMovingCommand ();
				} else if (source == CommandSourceType.Gestures) {
			_tmpCommand = refreshGestureMovingCommand();
		}
		// A pending command is replaced only by a new non-None one, so it survives empty frames:
		// Left in one frame followed by nothing still yields Left.
		if(lastCommand == PlayerController.MovingCommand.None || _tmpCommand != PlayerController.MovingCommand.None){ lastCommand = _tmpCommand;}
	}
	/// <summary>
	/// Read-and-clear: each command is returned once, and later calls give None until new input
	/// arrives.
	/// </summary>
	public PlayerController.MovingCommand getMovingCommand(){
		PlayerController.MovingCommand ret = lastCommand;
		lastCommand = PlayerController.MovingCommand.None;
		return ret;
	}


	private PlayerController.MovingCommand refreshGestureMovingCommand(){
		PlayerController.MovingCommand tmpCommand = commandsReceiver.lastCommand;
		// The receiver's slot is cleared after reading, so one gesture is not picked up on later
		// frames.
		commandsReceiver.lastCommand = PlayerController.MovingCommand.None;
		return tmpCommand;
	}
	private PlayerController.MovingCommand refreshMovingCommand(){
		// If several keys go down in the same frame, the first match in this order wins, with
		// Space (Stop) first.
		if(Input.GetKeyDown(KeyCode.Space)){
			return PlayerController.MovingCommand.Stop;
		}
		else if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			return PlayerController.MovingCommand.Left;
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow)){
			return PlayerController.MovingCommand.Right;
		}
		else if(Input.GetKeyDown(KeyCode.UpArrow)){
			return PlayerController.MovingCommand.Up;
		}
		else if(Input.GetKeyDown(KeyCode.DownArrow)){
			return PlayerController.MovingCommand.Down;
		}
		return PlayerController.MovingCommand.None;
		}

}
