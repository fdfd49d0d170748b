/*
 * Drives one pooled amoeba: init places it at the top or bottom edge with a random velocity, and
 * FixedUpdate animates it each physics step until it drifts past the vertical limit. Once y leaves
 * that limit, the amoeba goes back to parentPool. The three tails share one phase built from time
 * and cycleTime. Each tail's chunks lag behind the one before it, so the swing ripples down the
 * tail. The eye drifts toward a new random target every few seconds.
 */
using UnityEngine;

public class AmoebaController : MonoBehaviour {
	public ObjectsPool parentPool;
	public Rigidbody2D rigidBody;
	public Transform eye;

	public Transform tail1Chunk1;
	public Transform tail1Chunk2;
	public Transform tail1Chunk3;

	public Transform tail2Chunk1;
	public Transform tail2Chunk2;
	public Transform tail2Chunk3;

	public Transform tail3Chunk1;
	public Transform tail3Chunk2;
	public Transform tail3Chunk3;

	private float time;
	/// <summary>
	/// Phase period in seconds. init multiplies it by scaleFactor, so an amoeba at scale 2 swings
	/// half as fast, with a 1 s cycle.
	/// </summary>
	private float cycleTime = 0.5f;

	private float eyeTime;
	private float eyeMoveTime;
	private float eyeTargetPosition;

	/// <summary>
	/// Amoebas spawn 0.5 inside this bound and are pooled once |y| exceeds it.
	/// </summary>
	private float limitYAbs = 7.0f;

	// Use this for initialization
	public void init (bool top, ObjectsPool amoebasPool, int level, float scaleFactor) {
		cycleTime *= scaleFactor;
		parentPool = amoebasPool;

		Vector3 pos = transform.position;
		Vector2 vel = Vector3.zero;
		// Vertical speed range, e.g. scaleFactor 2 gives 0.25..1.8, scaleFactor 0.5 gives
		// 0.4..2.4.
		float minY = Mathf.Min(0.5f/scaleFactor, 0.4f);
		float maxY = Mathf.Max(1.2f/scaleFactor, 1.8f);
		if (top) {
			// Top spawns start at y 6.5 and always move down; bottom spawns start at -6.5 and move
			// up.
			pos.y = limitYAbs-0.5f;
			vel.y = Random.Range (-1.0f*maxY, -1.0f*minY);
		} else {
			pos.y = 0.5f-limitYAbs;
			vel.y = Random.Range (minY, maxY);
		} 
		pos.x = Random.Range(-9.0f, 9.0f);
		// Spawns beyond |x| 7 get a horizontal speed of 0.1..2.5 toward the centre, for example x
		// -8 moves right. The rest drift at -1..1.
		if (Mathf.Abs(pos.x)>7) {
			vel.x = ((pos.x<0)? 1 : -1)*Random.Range(0.1f, 2.5f);
		} else {
			vel.x = Random.Range (-1.0f, 1.0f);
		}
		// Depth is set from level, which the emitter draws from 1..199: level 50 gives z 1.51, and
		// level 150 gives 1.01 + 2 + 1.5 = 4.51. So the upper levels sit in a separate band behind
		// the lower ones.
		pos.z = 1.01f + ((level>100)? 2 : 0) + level*0.01f;
		transform.position = pos;
		rigidbody2D.velocity = vel;
		// Points the sprite's up axis along its travel direction.
		rigidbody2D.transform.up = rigidbody2D.velocity;
	}

	// Use this for initialization
	void Start () {
		// Random start phase, so that amoebas spawned together do not wag in step. Start runs once
		// per component, so a reused pooled amoeba keeps its current phase.
		time = Random.Range(0.0f, 0.5f);
	}

	void FixedUpdate() {
		if (Mathf.Abs(transform.position.y) > limitYAbs) {
			// Scale and cycleTime go back to their defaults before pooling, because init
			// multiplies cycleTime by the next scaleFactor. Without this reset, scale factors
			// would compound across reuses.
			transform.localScale = Vector3.one;
			cycleTime = 0.5f;
			parentPool.ReturnItem(this.gameObject);
		}
		time += Time.fixedDeltaTime;
		// Wraps time into [0, cycleTime), so time/cycleTime is a phase from 0 to 1.
		if (time >= cycleTime) {
			time -= cycleTime;
		}
		updateTail();
		updateEye();
	}

	void updateTail () {
		float cTime = time;
		// The second chunk lags a quarter cycle and the third half a cycle; the larger multipliers
		// give the tip a wider swing.
		float delta = -0.25f;

		updateTailChunk(cTime/cycleTime, tail1Chunk1, 0.2f);
		updateTailChunk(cTime/cycleTime+delta, tail1Chunk2, 0.22f);
		updateTailChunk(cTime/cycleTime+delta*2, tail1Chunk3, 0.26f);

		updateTailChunk(cTime/cycleTime, tail2Chunk1, 0.2f);
		updateTailChunk(cTime/cycleTime+delta, tail2Chunk2, 0.22f);
		updateTailChunk(cTime/cycleTime+delta*2, tail2Chunk3, 0.26f);

		updateTailChunk(cTime/cycleTime, tail3Chunk1, 0.2f);
		updateTailChunk(cTime/cycleTime+delta, tail3Chunk2, 0.22f);
		updateTailChunk(cTime/cycleTime+delta*2, tail3Chunk3, 0.26f);
	}

	void updateTailChunk (float currentTime, Transform tailChunk, float multiplier) {
		float value = 0;
		// Brings a lagged phase back into 0..1. For example, phase 0.1 with lag -0.25 becomes
		// 0.85.
		if (currentTime > 1) currentTime--; 
		if (currentTime < 0) currentTime++;
		// The first half of the cycle eases from 0.25 toward -0.25 and the second half eases back.
		// The offset is scaled by the chunk multiplier into local x.
		if (currentTime > 0.5f) {
			value = TweenFunctions.inOutQuintic(currentTime-0.5f, -0.25f, 0.5f, 0.5f);
		} else {
			value = TweenFunctions.inOutQuintic(currentTime, 0.25f, -0.5f, 0.5f);
		}
		Vector3 pos = tailChunk.localPosition;
		pos.x = value*multiplier;
		tailChunk.localPosition = pos;
	}

	void updateEye () {
		// Starts a new 1..3 s eye interval. The target is snapped to steps of 0.02 within ±0.3,
		// matching the step size used below.
		if (eyeTime <= 0) {
			eyeTime = Random.Range(1.0f,3.0f);
			eyeMoveTime = eyeTime-0.3f;
			eyeTargetPosition = Mathf.Round(Random.Range(-0.3f,0.3f)*50)/50;
		} else {
			eyeTime -= Time.fixedDeltaTime;
			// The eye moves only during the first 0.3 s of each interval, 0.02 per step, and stops
			// once within 0.02 of the target. At a 0.02 s fixed step that is 15 steps, enough to
			// cover up to 0.3.
			if (eyeTime >= eyeMoveTime) {
				Vector3 pos = eye.localPosition;
				if (Mathf.Abs(pos.x - eyeTargetPosition) > 0.02f) {
					if (pos.x > eyeTargetPosition) {
						pos.x -= 0.02f;
					} else {
						pos.x += 0.02f;
					}
				}
				eye.localPosition = pos;
			}
		}
	}

}
