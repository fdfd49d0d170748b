using UnityEngine;

/// <summary>
/// Places and shows an explosion; EndAnimation hides it again.
/// </summary>
public class ExplosionController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Explode(float x, float y) {
        Vector3 vector = transform.position;
        vector.Set(x, y, 0);
        transform.position = vector;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the object when its animation ends.
    /// </summary>
    public void EndAnimation() {
        gameObject.SetActive(false);
    }
}
