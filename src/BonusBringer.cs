/*
 * Spawns bonuses on a randomized fixed-step timer. Each firing picks a bonus type, finds a spot by
 * casting a 2D ray and snapping the first hit to one decimal, and passes both to the objects
 * manager. Spots alternate between the side opposite the player and a random search, and every
 * third bonus sends the next one to the random search. Setting paused freezes the timer without
 * resetting it.
 */
using UnityEngine;


public class BonusBringer : MonoBehaviour
{

    RaycastHit2D[] raycastResults;

    public ObjectsManager man;

    public bool FarestPoint = false;

    public float minTimeInterval;
    public float intervalDelta;
    float currentInterval;
    float bringerTimer;
    public bool paused;


    int counter = 0;


    // Use this for initialization
    void Start()
    {
        counter = 0;
    }

    /// <summary>
    /// Must run before the first unpaused FixedUpdate. It allocates the buffer that tracePosition
    /// fills, and without it currentInterval is 0, so a bonus fires at once.
    /// </summary>
    public void init(float inTimeInterval, float inDelta)
    {
        raycastResults = new RaycastHit2D[1];

        minTimeInterval = inTimeInterval;
        intervalDelta = inDelta;

        setCurrentInterval();
    }

    void setCurrentInterval()
    {
        // With min 5 and delta 3, the next bonus comes 5 to 8 seconds later. Any time past the
        // interval is dropped.
        currentInterval = minTimeInterval + Random.Range(0.0f, intervalDelta);
        bringerTimer = 0.0f;
    }

    void FixedUpdate()
    {

        if (paused)
        {
            return;
        }

        bringerTimer += Time.fixedDeltaTime;

        if (bringerTimer >= currentInterval)
        {
            bringBonus();
            setCurrentInterval();
        }

    }

    Vector2 getBonusPosition()
    {
        Vector2 result = Vector2.zero;
        Vector2 direction = Vector2.zero;
        
        if (FarestPoint)
        {
            // A player at (3, 4) gives direction (-0.6, -0.8), a start at (-6, -8), and a ray cast
            // back along (0.6, 0.8).
            result = -1 * man.player.transform.position;

                // A player at the origin has no opposite side, so (7, 0) is used, which normalizes
                // to (1, 0).
                if ((result.x == 0) && (result.y == 0))
                {
                    result.x = 7;
                }
            result = result.normalized;
            direction = -result;
            result = result * 10;

            if (tracePosition(ref result, direction))
            {
                return result;
            }

            else
            {
                return RandomBonusPosition();
            }
        }
        else
        {

            return RandomBonusPosition();

        }
    }


    Vector2 RandomBonusPosition()
    {
        Vector2 result = Vector2.zero;
        Vector2 direction = Vector2.zero;
        // Start in x -7..7, y -4.5..3.5 at 0.1 steps, casting right, left, up, then down.
        result.x = Mathf.Round(10*Random.Range(-7.0f, 7.0f))/10;
        result.y = Mathf.Round(10*Random.Range(-4.5f, 3.5f))/10;

        direction.Set(1, 0);

        if (tracePosition(ref result, direction))
        {
            return result;
        }

        direction.Set(-1, 0);
        if (tracePosition(ref result, direction))
        {
            return result;
        }

        direction.Set(0, 1);
        if (tracePosition(ref result, direction))
        {
            return result;
        }

        direction.Set(0, -1);
        if (tracePosition(ref result, direction))
        {
            return result;
        }

        // Retry from a box near the origin. If all eight casts miss, this point is returned
        // without being moved onto a hit.
        result.x = Mathf.Round(10 * Random.Range(-1.0f, 1.0f)) / 10;
        result.y = Mathf.Round(10 * Random.Range(-1.5f, 0.5f)) / 10;

        direction.Set(1, 0);

        if (tracePosition(ref result, direction))
        {
            return result;
        }

        direction.Set(-1, 0);
        if (tracePosition(ref result, direction))
        {
            return result;
        }

        direction.Set(0, 1);
        if (tracePosition(ref result, direction))
        {
            return result;
        }

        direction.Set(0, -1);
        if (tracePosition(ref result, direction))
        {
            return result;
        }

        return result;
    }


    bool tracePosition(ref Vector2 initialPoint, Vector2 direction)
    {

        // On a miss, initialPoint is left as it was. A hit at (2.347, -1.26) becomes (2.3, -1.3).
        int numRes = Physics2D.RaycastNonAlloc(initialPoint, direction, raycastResults, Mathf.Infinity , 71680);
        if (numRes > 0)
        {
            initialPoint.Set(Mathf.Round(10 * raycastResults[0].point.x) / 10, Mathf.Round(10 * raycastResults[0].point.y) / 10);
            return true;
        }

        return false;
    }

    void bringBonus()
    {
        BonusController.BonusType bonusType = BonusController.BonusType.PlusTime;
        int rand = Random.Range(1, 5);
        Vector2 pos = getBonusPosition();

        // Cases 1 and 4 both select PlusTime.
        switch (rand)
        {
            case 1: bonusType = BonusController.BonusType.PlusTime;
                break;
            case 2: bonusType = BonusController.BonusType.PlusLife;
                break;
            case 3: bonusType = BonusController.BonusType.Speed;
                break;
            case 4: bonusType = BonusController.BonusType.PlusTime;
                break;
            case 5: bonusType = BonusController.BonusType.EnemySlow;
                break;
        }

        man.PlaceBonus(pos, bonusType);

        counter++;
        if ((counter % 3) == 0)
        {
            FarestPoint = false;
        }
        else
        {
            FarestPoint = true;
        }
    }
}
