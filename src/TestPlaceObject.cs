using UnityEngine;

public class TestPlaceObject : MonoBehaviour {

	public PlaceType type;
	public Vector2[] pathPoints;
	public bool finishCut;

	/// <summary>
	/// GetKeyUp fires once per release, not while the key is held.
	/// </summary>
	void Update() 
	{
		if( Input.GetKeyUp( KeyCode.I ) )
		{
			placeObjectToScene( type, pathPoints, finishCut, true );
		}
	}

	private void placeObjectToScene ( PlaceType type, Vector2[] pathPoints, bool finishCut, bool interactive ) 
	{
		Debug.Log( ( interactive ? "[INTERACTIVE] " : string.Empty ) + Time.frameCount + " PLACING:" );
	}

	public enum PlaceType{
		completeHole,incompletePath
	}
}
