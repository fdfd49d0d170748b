/*
 * Spawns amoebas from two pools onto this object: four at once on the first physics step, then one
 * every 0.1..1.9 s. Each spawn picks an edge, a pool, a depth level and a size, then calls
 * AmoebaController.init. Pools are left with at least one available item.
 */
using UnityEngine;

public class AmoebasController : MonoBehaviour {
	public ObjectsPool amoebasPool1;
	public ObjectsPool amoebasPool2;
	private float time;

	private int emitCount;

	// Use this for initialization
	void Start () {
		time = 0;
		// The first emission releases this many amoebas together; after that, emitCount drops to
		// 1.
		emitCount = 4;
	}

	void FixedUpdate() {
		time -= Time.fixedDeltaTime;
		if (time <= 0) {
			time = Random.Range(0.1f, 1.9f);
			for (int i=0; i<emitCount; i++) emitAmoeba();
			emitCount = 1;
		}
	}

	void emitAmoeba() {
		// Integer Range excludes the upper bound, so roll is 1..7.
		float roll = Random.Range(1, 8);
		// Rolls 5..7 spawn at the top and 1..4 at the bottom, so about 3 in 7 start at the top.
		bool top = roll > 4 ? true : false;
		// Of the possible rolls, 2, 4 and 6 pick the first pool, so about 3 in 7 spawns come from
		// pool 1.
		bool pool1 = (roll == 2 || roll == 4 || roll == 6 || roll == 8) ? true : false;
		int level = Random.Range(1,200);
		GameObject item = null;
		AmoebaController amoebaController;
		// Size factor from 0.5 to 2.0. It scales the sprite and, through init, the speed range and
		// the tail period.
		float scaleFactor = Random.Range(0.5f, 2.0f);
		Vector3 scale = Vector3.one;

		if (pool1) {
			// The spawn is skipped when a pool is down to one item or fewer, so that last item is
			// never handed out.
			if (amoebasPool1.avaialble <= 1) return;
			item = amoebasPool1.GetItem();

			// Scale is set after activation and before init, since init reads scaleFactor for speed
			// and tail timing.
			item.transform.parent = transform;
			item.SetActive(true);

			scale *= scaleFactor;
			item.transform.localScale = scale;
			amoebaController = item.GetComponent<AmoebaController>();
			amoebaController.init(top, amoebasPool1, level, scaleFactor);
		} else {
			if (amoebasPool2.avaialble <= 1) return;
			item = amoebasPool2.GetItem();

			item.transform.parent = transform;
			item.SetActive(true);

			scale *= scaleFactor;
			item.transform.localScale = scale;
			amoebaController = item.GetComponent<AmoebaController>();
			amoebaController.init(top, amoebasPool2, level, scaleFactor);
		}
	}
}
