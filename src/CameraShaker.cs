/*
 * Shakes the camera around the position saved in Start. startShake sets the duration in seconds,
 * since decreaseFactor is 1. Update adds two sine oscillations along fixed axes whose amplitude
 * fades linearly to zero, then restores the position. For example, after startShake(0.5), at 0.25
 * s the amplitude scale is 0.25/0.5*0.6=0.3.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour {
    public Camera _Camera;

    private float shakeAmount = 0.6f;
    private float decreaseFactor = 1.0f;

    private float shake;
    private float startShakeValue;
    private Vector3 initialPosition;

    private Vector3 shakeX;
    private Vector3 shakeY;

    private float shakePeriodX;
    private float shakePeriodY;

    void Start () {
        initialPosition = _Camera.transform.position;
    }

    void Update()
    {

        if (shake > 0)
        {
            _Camera.transform.position = initialPosition + shakeX * (shake / startShakeValue * shakeAmount * getShakeAmount(shakePeriodX, shake))
                + shakeY * (shake / startShakeValue * shakeAmount * getShakeAmount(shakePeriodY, shake));
            shake -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shake = 0;
            _Camera.transform.position = initialPosition;
        }
    }

    private float getShakeAmount(float shakePeriod, float currentShake)
    {
        // The phase is elapsed time over the period, so a 0.1 period gives ten cycles per second.
        return Mathf.Sin(2 * Mathf.PI * (startShakeValue - currentShake) / (shakePeriod));
    }

    public void startShake(float newShake)
    {
        this.shake = newShake;
        startShakeValue = shake;
        shakeX.Set(0.0f, 0.3f, 0.0f);
        shakePeriodX = 0.1f;
        shakeY.Set(-0.9f, 0, 0.0f);
        shakePeriodY = 0.25f;
    }
}
