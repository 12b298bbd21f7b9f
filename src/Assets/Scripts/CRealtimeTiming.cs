/*
 * Keeps a real-time frame delta, unaffected by Time.timeScale, rounded to whole milliseconds, with
 * the rounding remainder carried over to the next call.
 */
using UnityEngine;

public static class CRealtimeTiming {
	public static void Init() {
		mTime = Time.realtimeSinceStartup;
	}
	private static float mActual;
	private static float mDelta;
	private static float mTime = 0;
	//================================
	public static float realTimeDelta {
        get { return mDelta; }
    }
	//================================
	public static void UpdateRealTimeDelta() {
		float time = Time.realtimeSinceStartup;
        float delta = time - mTime;
		mActual += Mathf.Max( 0, delta );
		// Example: an accumulated 0.0167 s yields 0.017 and leaves -0.0003 to be taken from the
		// next frame. Negative gaps are clamped to zero on the line above.
		mDelta = 0.001f * Mathf.Round( mActual * 1000 );
        mActual -= mDelta;
		mTime = time;
	}
}
