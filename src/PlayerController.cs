/*
 * Drives a player that moves only along a 0.1-unit grid. Update polls the sibling
 * CommandsController for a move command, and FixedUpdate validates and applies it. FixedUpdate
 * snaps the player onto the grid, sets the rigidbody velocity, and uses point and line queries to
 * tell when the player leaves or rejoins the path. Those moments start, continue, turn and finish
 * a cut through the sibling CutController. Trigger hits from hazards cost a life, which respawns
 * the player dizzy or ends the game through the manager; bonus triggers add lives, time or speed
 * effects.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour 
{
	public static float playerWidth = 0.1f;

	public ObjectsManager manager;

	/// <summary>
	/// While true, Update only counts dizzyTime down and blinks, and FixedUpdate skips all
	/// movement.
	/// </summary>
	public bool dizzy;
	public float dizzyTime;
	public bool attackable;

	public Vector2 forward;

	public MovingCommand movingCommand;
	public MovingDirection movingDirection;

	/// <summary>
	/// Captured in Start and restored by moveToStartPosition after a life is lost.
	/// </summary>
	private Vector3 startPosition;
	/// <summary>
	/// Set by Update and consumed, then cleared, by the next FixedUpdate; while set, IsOnPath keeps
	/// the target already computed for the pending command.
	/// </summary>
	private bool CommandReceived;

	/// <summary>
	/// Grid point of the last turn or stop; defineIsInAreaOfPlayer linecasts back to it to find
	/// where the player left the path.
	/// </summary>
	public Vector2 previousTurnPosition;
	private Vector2 previousPosition;
	private Vector2 currentPosition;
	/// <summary>
	/// Next grid point ahead of the player; IsOnPath tests for a path collider at this point.
	/// </summary>
	public Vector2 nearestTargetPosition;

	private CutController cutController;
	private CommandsController comController;

	private bool paused;

	private GameObject perimeter;
	private GameObject perimeterAnimation;
	private Animator perimeterAnimator;

	public LightningController lightningController;

	private Vector2 currentSpeed;

	/// <summary>
	/// True while the player is on the path, false while it is cutting across open area.
	/// </summary>
	public bool isInAreaOfPlayer = true;

	/// <summary>
	/// Seconds of dizziness left at which blinking begins; before that the player is drawn fully
	/// clear.
	/// </summary>
	private float dizzyVisibleTime = 0.8f;

	public float pathSpeed = 1f;
	public int lives = 5;

	/// <summary>
	/// Reusable buffers for the NonAlloc physics queries, so at most four results are kept per
	/// query.
	/// </summary>
	private RaycastHit2D[] raycastRes = new RaycastHit2D[ 4 ];
	private Collider2D[] pointOverRes = new Collider2D[ 4 ];

	/// <summary>
	/// Grid point where the player last left or rejoined the path.
	/// </summary>
	public Vector3 positionOnPath = Vector3.zero;

	public enum MovingCommand
	{
		None,Stop,Left,Right,Up,Down
	}

	public enum MovingDirection
	{
		None,Left,Right,Up,Down
	}

	/// <summary>
	/// Needs child objects named PerimeterCollider and PerimeterAnimation; setAttackable runs last
	/// because it uses both of them.
	/// </summary>
	void Start () 
	{
		previousPosition = new Vector2();

		currentPosition = new Vector2();
		currentPosition.Set( transform.position.x, transform.position.y );

		previousTurnPosition = new Vector2();
		previousTurnPosition.Set( transform.position.x, transform.position.y );

		nearestTargetPosition = new Vector2();
		nearestTargetPosition.Set( transform.position.x, transform.position.y );

		startPosition = transform.position;

		movingDirection = MovingDirection.None;
		movingCommand = MovingCommand.None;

		cutController = gameObject.GetComponent<CutController>();
		comController = gameObject.GetComponent<CommandsController>();

		perimeter = transform.FindChild( "PerimeterCollider" ).gameObject;
		perimeterAnimation = transform.FindChild( "PerimeterAnimation" ).gameObject;
		perimeterAnimator = perimeterAnimation.GetComponent<Animator>();

		setAttackable( false );
	}

	/// <summary>
	/// When the dizzy timer reaches zero, control falls through so commands are polled in that same
	/// frame. No new command is read while one is pending, so FixedUpdate always applies the one
	/// that was validated.
	/// </summary>
	void Update () 
	{
		if( dizzy )
		{
			dizzyTime -= Time.deltaTime;

			blink();

			if( dizzyTime <= 0 )
			{
				setDizzy( false, 0 );
			}
			else
			{
				return;
			}
		}

		if( paused )
		{
			return;
		}

		if( !CommandReceived )
		{
			getMovingCommand();
		}
	}

	/// <summary>
	/// Order matters: the command is checked again because isInAreaOfPlayer may have changed since
	/// Update, and the target is computed before the path test that uses it.
	/// </summary>
	void FixedUpdate () 
	{
		if( dizzy || paused )
		{
			return;
		}

		currentPosition.Set( transform.position.x, transform.position.y );

		bool correctCommand = false;

		if( CommandReceived )
		{
			correctCommand = isCorrectCommand( movingCommand );
		}

		if( correctCommand )
		{
			computeNearestTarget();
		}

		// Taken before the area check so processCutTurn is told true only on the step where the
		// player has just left the path.
		bool wasInAreaOfPlayer = isInAreaOfPlayer;

		defineIsInAreaOfPlayer();

		if( cutController.Cutting )
		{
			cutController.continueCut();
		}

		if( CommandReceived )
		{
			if( correctCommand )
			{
				processMovingCommand();

				if( cutController.Cutting )
				{
					cutController.processCutTurn( wasInAreaOfPlayer && !isInAreaOfPlayer );
				}
			}

			CommandReceived = false;
		}

		previousPosition.Set( transform.position.x, transform.position.y );
	}

	/// <summary>
	/// resume restores the velocity stored here and clears it.
	/// </summary>
	public void pause () 
	{
		paused = true;

		currentSpeed = rigidbody2D.velocity;
		rigidbody2D.velocity = Vector2.zero;
	}

	public void resume () 
	{
		paused = false;

		rigidbody2D.velocity = currentSpeed;
		currentSpeed = Vector2.zero;
	}

	/// <summary>
	/// A command matching the current direction is dropped so that holding a direction does not
	/// snap the player again. Stop maps to None, so Stop while already stopped is dropped too.
	/// </summary>
	private void getMovingCommand () 
	{
		MovingCommand command = comController.getMovingCommand();

		if( command == MovingCommand.None )
		{
			return;
		}

		if( getDirectionFromCommand( command ) == movingDirection )
		{
			return;
		}

		if( isCorrectCommand( command ) )
		{
			movingCommand = command;
			CommandReceived = true;
		}
	}

	/// <summary>
	/// Both Stop and None give None.
	/// </summary>
	private MovingDirection getDirectionFromCommand ( MovingCommand command ) 
	{
		MovingDirection direction = MovingDirection.None;

		switch( command )
		{
		case MovingCommand.Up:
			direction = MovingDirection.Up;
			break;
		case MovingCommand.Down:
			direction = MovingDirection.Down;
			break;
		case MovingCommand.Left:
			direction = MovingDirection.Left;
			break;
		case MovingCommand.Right:
			direction = MovingDirection.Right;
			break;
		case MovingCommand.Stop:
			direction = MovingDirection.None;
			break;
		}

		return direction;
	}

	/// <summary>
	/// Every command is allowed on the path. While cutting, Stop and reversal are refused: moving
	/// Right, Left is rejected and Up is accepted.
	/// </summary>
	private bool isCorrectCommand ( MovingCommand command ) 
	{
		MovingDirection direction = getDirectionFromCommand( command );

		if( !isInAreaOfPlayer && command == MovingCommand.Stop )
		{
			return false;
		}

		if( !isInAreaOfPlayer )
		{
			if( ( direction == MovingDirection.Left && movingDirection == MovingDirection.Right ) ||
				( direction == MovingDirection.Right && movingDirection == MovingDirection.Left ) ||
				( direction == MovingDirection.Up && movingDirection == MovingDirection.Down ) ||
				( direction == MovingDirection.Down && movingDirection == MovingDirection.Up ) )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// The grid step is 1 / gridCoeff = 0.1. On a turn or a stop, the target is the next grid line
	/// ahead in the current direction; moving Right at x = 1.23 with Up commanded gives ceil(12.3)
	/// / 10 = 1.3. Otherwise the target is the next line in the commanded direction.
	/// </summary>
	private void computeNearestTarget () 
	{
		float gridCoeff = 10;

		bool turning = false;

		if( ( movingCommand == MovingCommand.Down || movingCommand == MovingCommand.Up ) &&
			( movingDirection == MovingDirection.Right || movingDirection == MovingDirection.Left ) )
		{
			turning = true;
		}

		if( ( movingCommand == MovingCommand.Right || movingCommand == MovingCommand.Left ) &&
			( movingDirection == MovingDirection.Up || movingDirection == MovingDirection.Down ) )
		{
			turning = true;
		}

		if( turning || movingCommand == MovingCommand.Stop )
		{
			switch( movingDirection )
			{
			case MovingDirection.Right:
				nearestTargetPosition.Set( Mathf.Ceil( gridCoeff * transform.position.x ) / gridCoeff, transform.position.y );
				break;
			case MovingDirection.Left:
				nearestTargetPosition.Set( Mathf.Floor( gridCoeff * transform.position.x ) / gridCoeff, transform.position.y );
				break;
			case MovingDirection.Up:
				nearestTargetPosition.Set( transform.position.x, Mathf.Ceil( gridCoeff * transform.position.y ) / gridCoeff );
				break;
			case MovingDirection.Down:
				nearestTargetPosition.Set( transform.position.x, Mathf.Floor( gridCoeff * transform.position.y ) / gridCoeff );
				break;
			}
		}
		else
		{
			// From rest on a grid line, x = 1.2 with Right would give ceil(12) / 10 = 1.2, the
			// same point; with 0.01 added it gives ceil(12.1) / 10 = 1.3.
			float epsilon = 0;

			if( movingDirection == MovingDirection.None )
			{
				epsilon = 0.01f;
			}

			switch( movingCommand )
			{
			case MovingCommand.Right:
				nearestTargetPosition.Set( Mathf.Ceil( gridCoeff * ( transform.position.x + epsilon ) ) / gridCoeff, transform.position.y );
				break;
			case MovingCommand.Left:
				nearestTargetPosition.Set( Mathf.Floor( gridCoeff * ( transform.position.x - epsilon ) ) / gridCoeff, transform.position.y );
				break;
			case MovingCommand.Up:
				nearestTargetPosition.Set( transform.position.x, Mathf.Ceil( gridCoeff * ( transform.position.y + epsilon ) ) / gridCoeff );
				break;
			case MovingCommand.Down:
				nearestTargetPosition.Set( transform.position.x, Mathf.Floor( gridCoeff * ( transform.position.y - epsilon ) ) / gridCoeff );
				break;
			}
		}
	}

	/// <summary>
	/// The snap uses the old direction before the new one is set, so each turn happens on a grid
	/// line: moving Up at y = 2.04 snaps to 2.1.
	/// </summary>
	private void processMovingCommand () 
	{
		Vector2 direction = Vector2.zero;
		Vector2 velocity = rigidbody2D.velocity;

		Vector3 position = transform.position;
		justifyPosition( ref position, true, 1 );
		transform.position = position;

		switch( movingCommand )
		{
		// stopMoving clears the velocity and sets movingCommand to Stop; the zero direction keeps
		// the velocity at zero below.
		case MovingCommand.Stop:
			stopMoving( true );
			direction = Vector2.zero;
			break;
		case MovingCommand.Up:
			movingDirection = MovingDirection.Up;
			direction = Vector2.up;
			break;
		case MovingCommand.Down:
			movingDirection = MovingDirection.Down;
			direction = -Vector2.up;
			break;
		case MovingCommand.Left:
			movingDirection = MovingDirection.Left;
			direction = -Vector2.right;
			break;
		case MovingCommand.Right:
			movingDirection = MovingDirection.Right;
			direction = Vector2.right;
			break;
		default:
			break;
		}

		velocity.Set( direction.x * pathSpeed, direction.y * pathSpeed );

		// The turn point only moves when the heading vector changes.
		if( direction != forward )
		{
			previousTurnPosition.Set( position.x, position.y );
		}

		forward = direction;

		rigidbody2D.velocity = velocity;
	}

	public void increaseLives ( int increaseDelta ) 
	{
		lives += increaseDelta;
	}

	/// <summary>
	/// With lives left, the player is dizzy for 1.6 s: clear for the first 0.8 s, then blinking. It
	/// is then respawned and the timer restarts. At zero or below, the game ends.
	/// </summary>
	public void decreaseLives ( int decreaseDelta ) 
	{
		setAttackable( false );

		lives -= decreaseDelta;

		if( lives > 0 )
		{
			setDizzy( true, 1.6f );

			manager.shakeAll();

			moveToStartPosition();

			manager.timer.startTimer( manager.timer.initialTime );
		}
		else
		{
			setDizzy( false, 0 );

			gameOver();
		}
	}

	/// <summary>
	/// Any unfinished cut path is removed before the player is teleported; moveToStartComplete then
	/// resets every tracker to the start point.
	/// </summary>
	private void moveToStartPosition () 
	{
		movingCommand = MovingCommand.None;
		movingDirection = MovingDirection.None;

		rigidbody2D.velocity = Vector2.zero;

		if( cutController.Cutting )
		{
			cutController.removeCutPath();
		}

		isInAreaOfPlayer = false;

		Vector3 position = transform.position;
		position.Set( startPosition.x, startPosition.y, startPosition.z );
		transform.position = position;

		moveToStartComplete();
	}

	private void moveToStartComplete () 
	{
		setAttackable( false );

		currentPosition.Set( transform.position.x, transform.position.y );

		isInAreaOfPlayer = true;

		previousTurnPosition.Set( transform.position.x, transform.position.y );
		nearestTargetPosition.Set( transform.position.x, transform.position.y );

		CommandReceived = false;

		movingCommand = MovingCommand.None;
		movingDirection = MovingDirection.None;
	}

	/// <summary>
	/// Entering dizziness clears movement and sets the manager's command filter with empty strings;
	/// leaving it restores the colour and dismisses the filter.
	/// </summary>
	public void setDizzy ( bool inDizzy, float inDizzyTime ) 
	{
		dizzy = inDizzy;

		if( dizzy )
		{
			dizzyTime = inDizzyTime;

			movingDirection = MovingDirection.None;
			movingCommand = MovingCommand.None;

			manager.setCommandsFilter( string.Empty, string.Empty );
		}
		else
		{
			dizzyTime = 0;

			stopBlinking();

			manager.dismissCommandsFilter();
		}
	}

	/// <summary>
	/// The phase flips about every 1/9 s: 0.4 s left gives RoundToInt(3.6) = 4, so green; 0.6 s
	/// left gives 5, so clear.
	/// </summary>
	public void blink () 
	{
		if( dizzyTime > dizzyVisibleTime )
		{
			gameObject.renderer.material.color = Color.clear;
			return;
		}

		int phase = Mathf.RoundToInt( dizzyTime * 9 ) % 2;

		switch( phase )
		{
		case 0:
			gameObject.renderer.material.color = Color.green;
			break;
		case 1:
			gameObject.renderer.material.color = Color.clear;
			break;
		}
	}

	public void stopBlinking () 
	{
		gameObject.renderer.material.color = Color.green;
	}

	/// <summary>
	/// The perimeter collider and the animator's "Cutting" flag always switch together.
	/// </summary>
	public void setAttackable ( bool inAttackable ) 
	{
		attackable = inAttackable;

		perimeter.SetActive( attackable );
		perimeterAnimator.SetBool( "Cutting", attackable );
	}

	private void gameOver () 
	{
		renderer.material.color = Color.clear;

		explode();

		manager.shakeAll();

		if( cutController.Cutting )
		{
			cutController.removeCutPath();
		}

		if( manager != null )
		{
			manager.state = ObjectsManager.State.Lost;
			manager.stopAll();
			manager.updateWinLoss( 0, 1 );
			manager.showBoard( MessageBoardController.BoardType.GameOver );
		}
	}

	/// <summary>
	/// Stops without a forward snap, so the position rounds to the nearest grid point.
	/// </summary>
	void OnCollisionEnter2D ( Collision2D collision ) 
	{
		if( collision.gameObject.layer == 10 )
		{
			stopMoving( false );
		}
	}

	void OnTriggerExit2D ( Collider2D other ) 
	{
	}

	/// <summary>
	/// Ignored while dizzy, so one respawn cannot cost a second life. Layer 8 with the Acid tag, or
	/// layer 15 except EdgeCutLine, costs one life. On layer 18 the tag picks the bonus, and
	/// TakeBonus is called even for an unknown tag, with an empty message.
	/// </summary>
	void OnTriggerEnter2D ( Collider2D other ) 
	{
		if( dizzy )
		{
			return;
		}

		if( other.gameObject.layer == 8 && other.gameObject.tag == "Acid" )
		{
			explode();
			decreaseLives( 1 );
			return;
		}

		if( other.gameObject.layer == 15 && other.gameObject.tag != "EdgeCutLine" )
		{
			explode();
			decreaseLives( 1 );
			return;
		}

		string message = string.Empty;

		if( other.gameObject.layer == 18 )
		{
			if( other.tag.Equals( "B_HEALTH" ) )
			{
				increaseLives( 1 );
				message = "+|";
			}
			else if( other.tag.Equals( "B_TIME" ) )
			{
				manager.timer.addTime( 15 );
				message = "+_";
			}
			else if( other.tag.Equals( "B_SPEED" ) )
			{
				manager.PlayerSpeedMultiplier( 2, 8 );
				message = "+speed";
			}
			else if( other.tag.Equals( "B_SLOWENEMY" ) )
			{
				manager.EnemySpeedMultiplier( 0.4f, 9 );
				message = "+slow";
			}
			else if( other.tag.Equals( "B_HEALTH_TEACH" ) )
			{
				increaseLives( 1 );
				message = "+|";
				manager.switchNextScenarioPart();
			}

			manager.TakeBonus( other.transform, message );
		}
	}

	/// <summary>
	/// pathSpeed is scaled too, so later commands keep the new speed; scaling by 2 and then 0.5
	/// restores the original.
	/// </summary>
	public void MulSpeedMagnitude ( float coeff ) 
	{
		Vector2 velocity = rigidbody2D.velocity;
		velocity *= coeff;
		rigidbody2D.velocity = velocity;

		pathSpeed *= coeff;
	}

	/// <summary>
	/// Off the path: once the target point touches the path, the player snaps there at z = -0.1,
	/// stops and finishes the cut. On the path: once the target point is clear, the first linecast
	/// hit back toward the last turn is where the path was left. That point is snapped backward
	/// onto the grid and a cut starts. With no hit, the player stays in the area.
	/// </summary>
	private bool defineIsInAreaOfPlayer () 
	{
		if( !isInAreaOfPlayer )
		{
			if( IsOnPath() )
			{
				positionOnPath.Set( nearestTargetPosition.x, nearestTargetPosition.y, 0 );

				Vector3 position = transform.position;
				position.Set( positionOnPath.x, positionOnPath.y, -0.1f );
				transform.position = position;

				isInAreaOfPlayer = true;

				stopMoving( true );

				cutController.finishCut();
			}
		}
		else if( !IsOnPath() )
		{
			int hitsCount = Physics2D.LinecastNonAlloc( currentPosition, previousTurnPosition, raycastRes, 73728 );

			if( hitsCount > 0 )
			{
				positionOnPath.Set( raycastRes[ 0 ].point.x, raycastRes[ 0 ].point.y, 0 );
				justifyPosition( ref positionOnPath, true, -1 );

				isInAreaOfPlayer = false;

				cutController.startCut();
			}
		}

		return isInAreaOfPlayer;
	}

	public Vector3 getPositionOnPath ( bool forward ) 
	{
		return positionOnPath;
	}

	/// <summary>
	/// The target is recomputed unless a command is pending, because FixedUpdate has already
	/// computed it for that command.
	/// </summary>
	public bool IsOnPath () 
	{
		if( !CommandReceived )
		{
			computeNearestTarget();
		}

		int overlapCount = Physics2D.OverlapPointNonAlloc( nearestTargetPosition, pointOverRes, 74752 );

		return overlapCount > 0;
	}

	/// <summary>
	/// justifyForward true snaps ahead along the heading; false rounds each axis to the nearest
	/// 0.1.
	/// </summary>
	public void stopMoving ( bool justifyForward ) 
	{
		Vector3 position = transform.position;
		justifyPosition( ref position, justifyForward, 1 );
		transform.position = position;

		previousTurnPosition.Set( position.x, position.y );

		movingDirection = MovingDirection.None;
		movingCommand = MovingCommand.Stop;

		rigidbody2D.velocity = Vector2.zero;
	}

	/// <summary>
	/// A positive sign rounds ahead in the direction of travel and a negative one rounds behind:
	/// moving Left at x = 3.47 gives 3.4 or 3.5. With no direction, or forward false, x, y and z
	/// all round to the nearest 0.1.
	/// </summary>
	private void justifyPosition ( ref Vector3 position, bool forward, float sign ) 
	{
		if( forward && movingDirection != MovingDirection.None )
		{
			switch( movingDirection )
			{
			case MovingDirection.Up:
				position.Set( position.x, ( sign > 0 ? Mathf.Ceil( 10 * position.y ) : Mathf.Floor( 10 * position.y ) ) / 10, position.z );
				break;
			case MovingDirection.Down:
				position.Set( position.x, ( sign > 0 ? Mathf.Floor( 10 * position.y ) : Mathf.Ceil( 10 * position.y ) ) / 10, position.z );
				break;
			case MovingDirection.Left:
				position.Set( ( sign > 0 ? Mathf.Floor( 10 * position.x ) : Mathf.Ceil( 10 * position.x ) ) / 10, position.y, position.z );
				break;
			case MovingDirection.Right:
				position.Set( ( sign > 0 ? Mathf.Ceil( 10 * position.x ) : Mathf.Floor( 10 * position.x ) ) / 10, position.y, position.z );
				break;
			}
		}
		else
		{
			position.Set( Mathf.Round( 10 * position.x ) / 10, Mathf.Round( 10 * position.y ) / 10, Mathf.Round( 10 * position.z ) / 10 );
		}
	}

	public void explode () 
	{
		manager.explode( transform.position.x, transform.position.y );
	}

	public void lightning ( int loops ) 
	{
		lightningController.startLightning( loops );
	}
}
