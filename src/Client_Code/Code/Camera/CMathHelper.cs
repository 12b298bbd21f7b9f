using UnityEngine;

// Angle and interpolation helpers of the cameras and the cover code.
public class CMathHelper
{
    public enum InterpolateType
    {
        Linear = 0,
        EaseIn = 1,
        EaseOut = 2,
        EaseInOut = 3
    }

    //-------------------------------------------------------------------
    // angle in [0, 360)
    public static float BaseAngle(float angle)
    {
        // C#'s % keeps the sign of the dividend: -30 % 360 is -30, which is then shifted to 330.
        angle %= 360.0f;
        return angle < 0.0f ? angle + 360.0f : angle;
    }

    //-------------------------------------------------------------------
    // the angle itself when it lies in the arc from min to max (degrees, any winding), else the nearer end of the arc
    public static float ClampAngleToRange(float angle, float min, float max)
    {
        // Arcs may wrap past 0. For example, min 300 and max 60 give a half arc of 60 around
        // center 360.
        float halfArc = (max < min ? max - min + 360.0f : max - min) * 0.5f;
        float center = min + halfArc;
        float delta = BaseAngle(angle - center);

        // Folds delta into (-180, 180] so that its sign points to the nearer end of the arc.
        if (delta > 180.0f)
        {
            delta -= 360.0f;
        }
        if (Mathf.Abs(delta) <= halfArc)
        {
            // Inside the arc the input comes back unnormalized, e.g. -10 stays -10 for the arc
            // 300..60.
            return angle;
        }
        return BaseAngle(center + Mathf.Sign(delta) * halfArc);
    }

    //-------------------------------------------------------------------
    // progress 0..1 of an interpolation that has run for time out of duration, shaped by the type
    public static float InterpolateFactor(float time, float duration, InterpolateType type)
    {
        // A zero or negative duration counts as finished.
        float t = duration > 0.0f ? Mathf.Clamp01(time / duration) : 1.0f;

        switch (type)
        {
            case InterpolateType.EaseIn:
                return t * t;
            case InterpolateType.EaseOut:
                return t * (2.0f - t);
            case InterpolateType.EaseInOut:
                // This is smoothstep: 0.5 maps to 0.5, while EaseOut maps 0.5 to 0.75.
                return t * t * (3.0f - 2.0f * t);
        }
        return t;
    }

    //-------------------------------------------------------------------
    public static float InterpolateFactor(float time, float duration, int type)
    {
        // An int that names no member falls through to linear.
        return InterpolateFactor(time, duration, (InterpolateType)type);
    }

    //-------------------------------------------------------------------
    public static bool IsPointInCircle(Vector2 point, Vector2 center, float radius)
    {
        return (point - center).sqrMagnitude <= radius * radius;
    }
}
