/*
 * Leads a chain of SnakePartController segments. initialize places the head, aims it along the
 * initial speed and builds the chain. On each physics step the head then feeds its position to the
 * first segment, which passes it on. pause, resume and blow are handed down the chain.
 */
using UnityEngine;

public class SnakeController : MonoBehaviour {

	public int length;
    public Transform midPrefab1;
    public Transform midPrefab2;
    public Transform tail1Prefab;
    public Transform tail2Prefab;

    private SnakePartController nextPart;

    public bool paused;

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

    public void initialize(EnemyInfo enemyInfo) {
        length = enemyInfo.snakeLength;

        Vector3 pos = transform.position;
        pos.Set(enemyInfo.initialPosition.x, enemyInfo.initialPosition.y, -0.1f);
        transform.position = pos;

        rigidbody2D.transform.up = enemyInfo.initialSpeed;

        float speedMgnt = enemyInfo.initialSpeed.magnitude;
        if (length > 0) {
            // Builds length-1 segments behind the head: length 4 gives a mid segment with rest 2
            // followed by the two tail prefabs, four objects in all.
            addNextPart(length - 1, speedMgnt);
        }
    }

    private void addNextPart(int rest, float speedMgnt) {
        // The first segment is always midPrefab1 and gets the wider 0.55 gap through init(…,
        // true).
        Transform part = (Transform)Instantiate(midPrefab1);
        part.parent = transform.parent;
        part.position = transform.position;
        part.name = name + " " + rest;
        
        part.rigidbody2D.transform.up = rigidbody2D.transform.up;
        SnakePartController partController = part.GetComponent<SnakePartController>();
        
        partController.prevPart = transform;
        partController.head = this;
        partController.rest = rest - 1;
        partController.init(speedMgnt, true);
        nextPart = partController;
        partController.addNextPart();
    }

    void FixedUpdate() {
        // A paused head stops feeding positions, so the trail behind it holds still.
        if(paused) return;
        if (nextPart != null) {
            nextPart.setTargetPos(transform.position);
        }
    }

    public void speedChanged(float coeff) {
    }

    public void collisionEnded(Collision2D coll) {
        calcAngle();
    }

    public void calcAngle() {
        // Turns the head to face its velocity; this runs at launch and after each layer-12
        // collision ends.
        rigidbody2D.transform.up = rigidbody2D.velocity;
    }

    public void blow() {
        if (nextPart != null) {
            nextPart.blow();
        }
    }
}
