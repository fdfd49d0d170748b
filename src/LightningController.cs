using UnityEngine;

public class LightningController : MonoBehaviour {

	float angle;
	int loops = 3;
	Vector3 angles = Vector3.zero;

	public void startLightning (int inLoops) {
		loops = inLoops;
		gameObject.SetActive (true);
		angle = 0;
		SetRotation ();
	}
	
	public void EndAnimation () {
		loops --;
		if (loops <= 0) {
			gameObject.SetActive (false);
		} else {
			angle += loops%2 == 0 ? 180 : 90;
			SetRotation ();
		}
	}

	void SetRotation()
	{
		angles.Set (0, 0, angle);
		// The angle is set, not added, so three loops turn 0, 180, then 270 degrees.
		transform.localRotation = Quaternion.Euler (angles);
	}
}
