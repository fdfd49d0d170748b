using UnityEngine;

/// <summary>
/// Floating text that rises and fades out, then deactivates itself so it can be shown again.
/// </summary>
public class PopupMsgController : MonoBehaviour 
{
	
	private float time;
	
	public float timeToLive;
	public float upSpeed;
	
	public TextMesh line;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		time += Time.deltaTime;
		
		// Lifetime ends here; the object is hidden rather than destroyed, so Show can reuse it.
		if( time >= timeToLive )
		{
			EndPopup();
		}
		else 
		{
			// Fades only in the second half of the lifetime: with timeToLive 2, alpha goes 1 to 0
			// between 1 and 2 seconds.
			if( time >= timeToLive * 0.5f )
			{
				SetOpacity( TweenFunctions.linear( time - ( timeToLive * 0.5f ), 1, -1, timeToLive * 0.5f ) );
			}
			
			Vector3 position = transform.position;
			// Rises by the frame delta, so the climb speed does not depend on frame rate.
			position.y += upSpeed * Time.deltaTime;
			transform.position = position;
		}
	}
	
	private void SetOpacity( float opacity ) 
	{
		Color clr = line.renderer.material.color;
		clr.a = opacity;
		line.renderer.material.color = clr;
	}
	
	/// <summary>
	/// Resets time and opacity before activating, so a reused popup starts fully visible.
	/// </summary>
	public void Show ( string message, float x, float y ) 
	{
		Vector3 position = transform.position;
		position.Set( x, y, transform.position.z );
		transform.position = position;
		
		line.text = message;
		time = 0;
		SetOpacity( 1f );
		
		gameObject.SetActive( true );
	}
	
	public void EndPopup ()
	{
		time = 0;
		gameObject.SetActive( false );
	}
}
