// Stand-in for the Android display-metrics helper (read by TouchGesturesReceiver on Android only):
// there is no device here, so it gives the screen's dpi.
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static float DensityDPI { get { return Screen.dpi; } }
}
