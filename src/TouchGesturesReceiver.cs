/*
 * Turns left mouse button gestures into movement commands. A quick press that barely moves is a
 * tap, giving Stop. A longer drag finished within the flick time gives a direction by its dominant
 * axis. The movement threshold scales with screen DPI. commandReceived is true only during the
 * frame a gesture ends, and an optional filter lets just two commands through.
 */
using UnityEngine;

public class TouchGesturesReceiver : MonoBehaviour 
{
	/// <summary>
	/// Seconds a press may last to count as a tap or as a flick.
	/// </summary>
	private float maxTapTime = 0.15f;
	private float maxFlickTime = 0.5f;
	private float mult_mouse = 34;
	/// <summary>
	/// At the 240 dpi base, the squared threshold is 34 * 10 = 340, a distance of about 18.4
	/// pixels.
	/// </summary>
	private float maxDeltaSqr_mouse = 10;
	private float dpi_initial = 240;

	public bool filtered;

	public PlayerController.MovingCommand allowed1;
	public PlayerController.MovingCommand allowed2;

	/// <summary>
	/// Reset at the start of every Update, so it is true only in the frame a gesture is recognised;
	/// lastCommand keeps its value.
	/// </summary>
	public bool commandReceived;
	public PlayerController.MovingCommand lastCommand;

	public TouchState touchState;
	public enum TouchState
	{
		None,Began,Moving,Ended
	}


	/// <summary>
	/// The squared threshold grows linearly with dpi: at 480 dpi it is 680, about 26.1 pixels.
	/// </summary>
	private float maxDeltaSqr;
	private float dpi_current;

	private Vector2 touchStartPosition = Vector2.zero;
	private Vector2 touchPosition = Vector2.zero;
	private Vector2 touchDeltaPosition = Vector2.zero;
	/// <summary>
	/// Summed frame by frame while the button is held; the press frame starts it at zero.
	/// </summary>
	private float touchDeltaTime;

	// Use this for initialization
	void Start () 
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			dpi_current = DisplayMetricsAndroid.DensityDPI;
		}
		else
		{
			dpi_current = Screen.dpi;

			// Screen.dpi returns 0 when unknown; falling back to dpi_initial keeps the threshold at
			// its base value.
			if( dpi_current == 0 )
			{
				dpi_current = dpi_initial;
			}
		}

		commandReceived = false;
		lastCommand = PlayerController.MovingCommand.None;

		maxDeltaSqr = mult_mouse * maxDeltaSqr_mouse;
		maxDeltaSqr = maxDeltaSqr * ( dpi_current / dpi_initial );
	}
	
	// Update is called once per frame
	void Update () 
	{
		commandReceived = false;

		// MouseTouched runs first, so the gesture state advances every frame whatever touchState
		// holds.
		if( MouseTouched() && touchState == TouchState.Ended )
		{
			// A short press held longer than 0.15 s, or a long drag slower than 0.5 s, gives no
			// command.
			if( touchDeltaPosition.sqrMagnitude < maxDeltaSqr ) 
			{
				if( touchDeltaTime <= maxTapTime )
				{
					commandReceived = true;
					lastCommand = PlayerController.MovingCommand.Stop;
				}
				else
				{

				}
			}
			else 
			{
				if( touchDeltaTime <= maxFlickTime )
				{
					commandReceived = true;
					recognize( touchDeltaPosition );
				}
				else
				{
						
				}
			}
		
			// Both operands are plain bools, so the non-short-circuit & gives the same result as
			// &&.
			if( commandReceived & filtered )
			{
				checkFilter();
			}
		}
	}

	/// <summary>
	/// The inputs are matched exactly, so "UP" is accepted but "Up" becomes None.
	/// </summary>
	public void setFilter ( string command1, string command2 ) 
	{
		filtered = true;
		setFromString( ref allowed1, command1 );
		setFromString( ref allowed2, command2 );
	}


	private void setFromString ( ref PlayerController.MovingCommand toSet,  string input )
	{
		if ( input.Equals( "UP" ) )
		{
			toSet = PlayerController.MovingCommand.Up;
		}
		else if ( input.Equals( "DOWN" ))
		{
			toSet = PlayerController.MovingCommand.Down;
		}
		else if ( input.Equals( "LEFT" ))
		{
			toSet = PlayerController.MovingCommand.Left;
		}
		else if ( input.Equals( "RIGHT" ))
		{
			toSet = PlayerController.MovingCommand.Right;
		}
		else if ( input.Equals( "STOP" ))
		{
			toSet = PlayerController.MovingCommand.Stop;
		}
		else
		{
			toSet = PlayerController.MovingCommand.None;
		}
	}

	public void dismissFilter () 
	{
		filtered = false;
	}


	/// <summary>
	/// A command matching neither allowed value is dropped entirely: with Up and Stop allowed, a
	/// Left flick leaves commandReceived false and lastCommand None.
	/// </summary>
	private void checkFilter()
	{
		if( lastCommand != allowed1 && lastCommand != allowed2 )
		{
			commandReceived = false;
			lastCommand = PlayerController.MovingCommand.None;
		}
	}


	/// <summary>
	/// Ties go vertical; a delta of (30, -40) gives Down.
	/// </summary>
	private bool recognize ( Vector2 flickDelta )
	{
		float absX = Mathf.Abs( flickDelta.x );
		float absY = Mathf.Abs( flickDelta.y );

		if( absY >= absX )
		{
			if( flickDelta.y > 0 )
			{
				lastCommand = PlayerController.MovingCommand.Up;
			}
			else
			{
				lastCommand = PlayerController.MovingCommand.Down;
			}
		}
		else
		{
			if( flickDelta.x > 0 )
			{
				lastCommand = PlayerController.MovingCommand.Right;
			}
			else
			{
				lastCommand = PlayerController.MovingCommand.Left;
			}
		}

		return true;
	}

	/// <summary>
	/// Cycles None, Began, Moving, Ended, None. It returns true while held and on the release
	/// frame, then false on the next frame, which resets every touch value.
	/// </summary>
	private bool MouseTouched()
	{
		bool mouseTouched = Input.GetMouseButton( 0 );

		if( mouseTouched == true )
		{
			if( touchState == TouchState.None || touchState == TouchState.Ended )
			{
				touchState = TouchState.Began;

				touchStartPosition.Set( Input.mousePosition.x, Input.mousePosition.y );
				touchDeltaTime = 0;
			}
			else
			{
				touchState = TouchState.Moving;
				touchPosition.Set( Input.mousePosition.x, Input.mousePosition.y );
				touchDeltaPosition = touchPosition - touchStartPosition;
				touchDeltaTime += Time.deltaTime;
			}

		}
		else
		{
			if( touchState == TouchState.Began || touchState == TouchState.Moving )
			{
				touchState = TouchState.Ended;
				
				touchPosition.Set( Input.mousePosition.x, Input.mousePosition.y );
				touchDeltaPosition = touchPosition - touchStartPosition;

				// Reports the release frame as touched so Update can act on the Ended state.
				mouseTouched = true;

				touchDeltaTime += Time.deltaTime;
			}
			else if( touchState == TouchState.Ended )
			{
				touchState = TouchState.None;

				mouseTouched = false;

				touchStartPosition.Set( 0, 0 );
				touchPosition.Set( 0, 0 );
				touchDeltaPosition.Set( 0, 0 );
				touchDeltaTime = 0;
			}
		}

		return mouseTouched;
	}

	/// <summary>
	/// Tracks only the first touch, mapping its phase onto the same states; with no touches it
	/// resets to None.
	/// </summary>
	private bool Touched()
	{
		bool touched = Input.touchCount > 0;

		if( touched == true )
		{
			Touch touch = Input.GetTouch(0);
			
			switch( touch.phase )
			{
			case TouchPhase.Began:
				touchState = TouchState.Began;
				
				touchStartPosition.Set( touch.position.x, touch.position.y );
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				touchState = TouchState.Moving;
				
				touchPosition.Set( touch.position.x, touch.position.y );
				touchDeltaPosition = touchPosition - touchStartPosition;
				
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				touchState = TouchState.Ended;
				
				touchPosition.Set( Input.mousePosition.x, Input.mousePosition.y );
				touchDeltaPosition = touchPosition - touchStartPosition;
				
				break;
			}
		}
		else
		{
			touchState = TouchState.None;
			
			touchStartPosition.Set( 0, 0 );
			touchPosition.Set( 0, 0 );
			touchDeltaPosition.Set( 0, 0 );
		}

		return touched;
	}

}
