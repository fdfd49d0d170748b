/*
 * Moves an enemy by its rigidbody: it launches at initialSpeed, pauses and resumes by saving and
 * restoring its velocity, scales its speed, hurts the player on some triggers and blows up. When a
 * SnakeController is on the same object, each of these calls is passed on to it so the body
 * segments follow.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour {

    PlayerController playerController;
    public Vector2 initialSpeed;
    private Vector2 currentSpeed;
    private bool initialized;

    public ParticleSystem enemyBlowEmitter;

    public SnakeController snake = null;

	public void launch() {
        if(rigidbody2D != null) {
            rigidbody2D.velocity = initialSpeed;
            if(snake != null) {
                snake.calcAngle();
            }
        }
	}

    public void pause() {
        if(rigidbody2D != null) {
            currentSpeed = rigidbody2D.velocity;
            rigidbody2D.velocity = Vector2.zero;
            if(snake != null) {
                snake.pause();
            }
        }
    }

    public void resume() {
        if(rigidbody2D != null) {
            // currentSpeed is zero before any pause and after each resume, so a resume with no
            // pause before it stops the body.
            rigidbody2D.velocity = currentSpeed;
            currentSpeed = Vector2.zero;
            if(snake != null) {
                snake.resume();
            }
        }
    }

	void Start () {
        init();
	}
	
    public void init() {
        // The initialized flag lets other code call this before Start without repeating the
        // lookups; an object tagged Player must exist.
        if(initialized) return;
        snake = GetComponent<SnakeController>();
        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        playerController = playerObject.GetComponent<PlayerController>();
        currentSpeed = Vector2.zero;
        initialized = true;
    }

    public void MulSpeedMagnitude(float coeff) {
        if (rigidbody2D != null) {
            Vector2 v = rigidbody2D.velocity;
            v *= coeff;
            rigidbody2D.velocity = v;
            if(snake != null) {
                snake.speedChanged(coeff);
            }
        }
    }

    void hitPlayer(bool explode) {
        if(explode) {
            playerController.explode();
        }
        playerController.decreaseLives(1);
    }

    void OnCollisionExit2D(Collision2D coll) {
        if(coll.gameObject.layer == 12 && snake != null) {
            snake.collisionEnded(coll);
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        // Entering a trigger on layer 17 or 15 explodes the player and takes one life.
        if(coll.gameObject.layer == 17 || coll.gameObject.layer == 15) {
            hitPlayer(true);
        }
    }

    public void blow() {

        enemyBlowEmitter.gameObject.SetActive(true);
        // The emitter is moved to the parent so it keeps showing after this object is deactivated.
        enemyBlowEmitter.transform.parent = transform.parent;
        enemyBlowEmitter.Emit(15);

        gameObject.SetActive(false);

        if(snake != null) {
            snake.blow();
        }

        // Random.Range with ints excludes its upper bound, so the sound id is 1 or 2.
        DataHolder.getInstance().PlaySFXSound(1 + Random.Range(0, 2));
    }
}
