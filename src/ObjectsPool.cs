using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps inactive copies of prefab to hand out and take back; makes a new one when none is free.
/// </summary>
public class ObjectsPool : MonoBehaviour {

	public GameObject prefab;
	public int initialCount;

	private List<GameObject> items = new List<GameObject>();

	public int avaialble { get { return items.Count; } }

	void Start () {
		for (int i = 0; i < initialCount; i++) {
			ReturnItem ((GameObject)Instantiate (prefab));
		}
	}

	public GameObject GetItem () {
		if (items.Count == 0) {
			ReturnItem ((GameObject)Instantiate (prefab));
		}
		GameObject item = items [items.Count - 1];
		items.RemoveAt (items.Count - 1);
		return item;
	}

	public void ReturnItem (GameObject item) {
		item.SetActive (false);
		items.Add (item);
	}
}
