/*
 * Makes each snake segment trail the one ahead by replaying that segment's positions a set number
 * of physics steps later. The segment ahead writes its position into the last slot of a queue.
 * This segment moves to the first slot, faces that step, shifts the queue forward and feeds its
 * own position on. addNextPart builds the chain recursively, counting rest down, and pause, resume
 * and blow pass down it.
 */
using UnityEngine;

public class SnakePartController : MonoBehaviour {

	public SnakeController head;
    public int rest;
    public Transform prevPart;
    public SnakePartController nextPart;

    Vector2 curPosition = Vector2.zero;
    Vector2 curVelocity = Vector2.zero;
    Vector2 prevVelocity = Vector2.zero;

    private Vector2[] targetPositions;
    public int frameDelta;
    public bool paused;

    private float speedMgnt;

    public ParticleSystem enemyBlowEmitter;

    public void init(float inSpeedMgnt, bool first) {
        speedMgnt = inSpeedMgnt;
        float rad = first ? 0.55f : 0.35f;
        
        // The delay in steps covers the gap distance at this speed: 0.55/(2*0.02) = 13.75 rounds
        // to 14, and 0.35 gives 8.75, which rounds to 9.
        frameDelta = Mathf.RoundToInt((rad) / (speedMgnt * Time.fixedDeltaTime));
        targetPositions = new Vector2[frameDelta];

        // Every slot starts at the head's position, so new segments start stacked on the head and
        // spread out as it moves.
        for (int i = 0; i < frameDelta; i++) {
            targetPositions[i].Set(head.transform.position.x, head.transform.position.y);
        }
    }

    public void pause() {
        paused = true;
        if (nextPart != null) {
            nextPart.pause();
        }
    }

    public void resume() {
        paused = false;
        if (nextPart != null) {
            nextPart.resume();
        }
    }

    void FixedUpdate() {

        if(paused) return;

        curPosition.Set(transform.position.x, transform.position.y);

        rigidbody2D.MovePosition(targetPositions[0]);

        curVelocity = targetPositions[0] - curPosition;
        // The segment is turned only when the step direction changes.
        if(curVelocity != prevVelocity) {
            rigidbody2D.transform.up = curVelocity;
            prevVelocity = curVelocity;
        }

        // The last slot keeps its value until setTargetPos overwrites it from the segment ahead.
        for (int i = 1; i < frameDelta; i++) {
            targetPositions[i-1] = targetPositions[i];
        }

        if (nextPart != null) {
            nextPart.setTargetPos(transform.position);
        }
    }

    public void addNextPart() {

        if(rest <= 0) {
            return;
        }

        Transform part;

        // rest picks the prefab: 2 and 1 give the two tail pieces, and larger values alternate
        // between the mid prefabs by parity.
        if(rest == 2) {
            part = (Transform)Instantiate(head.tail1Prefab);
        }
        else if(rest == 1) {
            part = (Transform)Instantiate(head.tail2Prefab);
        }
        else if(rest % 2 == 0) {
            part = (Transform)Instantiate(head.midPrefab1);
        }
        else {
            part = (Transform)Instantiate(head.midPrefab2);
        }

        part.parent = head.transform.parent;
        part.name = head.name + " " + rest;
        part.position = head.transform.position;

        part.rigidbody2D.transform.up = head.rigidbody2D.transform.up;

        SnakePartController partController = part.GetComponent<SnakePartController>();
        partController.prevPart = transform;
        partController.head = head;
        partController.rest = rest - 1;
        partController.init(speedMgnt, false);
        nextPart = partController;
        partController.addNextPart();
    }

    public void setTargetPos(Vector3 pos) {

        targetPositions[frameDelta - 1].Set(pos.x, pos.y);
    }

    public void blow() {

        if(enemyBlowEmitter != null) {
            enemyBlowEmitter.gameObject.SetActive(true);
            enemyBlowEmitter.transform.parent = transform.parent;
            // Segments with rest 2 emit 5 particles and all others 9, and the emitter is detached
            // so it outlives the deactivated segment.
            if(rest == 2) {
                enemyBlowEmitter.Emit(5);
            }
            else {
                enemyBlowEmitter.Emit(9);
            }
        }

        gameObject.SetActive(false);

        if(nextPart != null) {
            nextPart.blow();
        }
    }
}
