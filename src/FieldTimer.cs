/*
 * Counts down a level timer in fixed steps. When it runs out, the player explodes and loses a
 * life, and the countdown restarts from initialTime while lives remain. Pausing keeps the
 * remaining time, while stopTimer clears it.
 */
using UnityEngine;

public class FieldTimer : MonoBehaviour
{

    bool paused;
    bool started;
    public float initialTime = 60.0f;
    float time;

    public PlayerController player;

    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        if (started && (!paused))
        {
            time -= Time.fixedDeltaTime;
            // stopTimer runs before stopCallback so that a restart inside the callback is not
            // undone.
            if (time <= 0.0f)
            {
                stopTimer();
                stopCallback();
            }
        }
    }

    public int getAlertLevel()
    {
        if (started || paused)
        {
            // In the last ten seconds the level rises each second: 7.3 s left gives ceil(2.7) = 3,
            // and 0.5 s gives 10.
            if (time < 10)
            {
                return Mathf.CeilToInt(10f - time);
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    } 

    public string getThisTimeStr()
    {
        if (started || paused)
        {
            return getTimeStr(time);
        } else
        {
            return "00:00";
        }
    }

    public static string getTimeStr(float time)
    {
        // 125.4 seconds rounds to 125 and prints as "02:05".
        int seconds = Mathf.RoundToInt(time);
        int mins = seconds / 60;
        seconds %= 60;
        return mins.ToString("00") + ":" + seconds.ToString("00");
    }

    public void stopCallback()
    {
        player.explode();
        player.decreaseLives(1);
        if (player.lives > 0)
        {
            startTimer(initialTime);
        }

    }

    /// <summary>
    /// The paused flag keeps getAlertLevel and getThisTimeStr reporting the held time even though
    /// started is cleared.
    /// </summary>
    public void pause()
    {

        paused = true;
        started = false;
    }

    public void resume()
    {
        paused = false;
        started = true;
    }

    public void addTime(float _add)
    {
        time += _add;
    }

    public void stopTimer()
    {
        paused = false;
        started = false;
        time = 0;
    }

    public void startTimer(float _time)
    {
        time = _time;
        paused = false;
        started = true;
    }


}
