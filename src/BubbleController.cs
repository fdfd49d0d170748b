using UnityEngine;

public class BubbleController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	/// <summary>
	/// z is always forced to 0. EndAnimation only hides the bubble, so it can be shown again.
	/// </summary>
	public void Bulb(float x, float y){
		Vector3 newPos = transform.position;
		newPos.Set (x, y, 0f);
		transform.position = newPos;
		gameObject.SetActive (true);
	}
	public void EndAnimation(){
		gameObject.SetActive (false);
	}
}
