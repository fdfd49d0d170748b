using UnityEngine;

/// <summary>
/// Easing curves: time runs from 0 to fullTime and the result goes from startVal to
/// startVal+deltaVal.
/// </summary>
public class TweenFunctions {
    public TweenFunctions() {
    }
    
    public static float linear(float time, float startVal, float deltaVal, float fullTime) {
        return startVal + deltaVal * (time/fullTime);
    }

    public static float elastic(float time, float startVal, float deltaVal, float fullTime) {
        float iterpolation = time/fullTime;
        float iterpolation2 = iterpolation * iterpolation;
        float iterpolation3 = iterpolation2 * iterpolation;
        // Polynomial coefficients add up to 1, so the curve ends exactly at startVal+deltaVal when
        // time equals fullTime.
        return startVal + deltaVal * (33.3025f * iterpolation3 * iterpolation2 + -106.3025f * iterpolation2 * iterpolation2 + 126 * iterpolation3 + -67 * iterpolation2 + 15 * iterpolation);
    }

    public static float inOutQuintic (float time, float startVal, float deltaVal, float fullTime) {
        float iterpolation = time/fullTime;
        float iterpolation2 = iterpolation * iterpolation;
        float iterpolation3 = iterpolation2 * iterpolation;
        // 6t^5-15t^4+10t^3 has zero slope and curvature at both ends; t=0.5 gives 0.5.
        return startVal + deltaVal * (6f * iterpolation3 * iterpolation2 + -15f * iterpolation2 * iterpolation2 + 10f * iterpolation3);
    }
}
