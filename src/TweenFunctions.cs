/*
 * Static easing curves: each maps a time from 0 to fullTime onto a value running from startVal to
 * startVal + deltaVal.
 */
using UnityEngine;

public class TweenFunctions {
    public TweenFunctions() {
    }
    
    public static float linear(float time, float startVal, float deltaVal, float fullTime) {
        return startVal + deltaVal * (time/fullTime);
    }

    /// <summary>
    /// The coefficients sum to 1 (33.3025 - 106.3025 + 126 - 67 + 15), so the curve ends on
    /// startVal + deltaVal.
    /// </summary>
    public static float elastic(float time, float startVal, float deltaVal, float fullTime) {
        float interpolation = time/fullTime;
        float interpolation2 = interpolation * interpolation;
        float interpolation3 = interpolation2 * interpolation;
        return startVal + deltaVal * (33.3025f * interpolation3 * interpolation2 + -106.3025f * interpolation2 * interpolation2 + 126 * interpolation3 + -67 * interpolation2 + 15 * interpolation);
    }

    /// <summary>
    /// 6t^5 - 15t^4 + 10t^3 has zero slope at both ends, so motion eases in and out.
    /// </summary>
    public static float inOutQuintic (float time, float startVal, float deltaVal, float fullTime) {
        float interpolation = time/fullTime;
        float interpolation2 = interpolation * interpolation;
        float interpolation3 = interpolation2 * interpolation;
        return startVal + deltaVal * (6f * interpolation3 * interpolation2 + -15f * interpolation2 * interpolation2 + 10f * interpolation3);
    }
}
