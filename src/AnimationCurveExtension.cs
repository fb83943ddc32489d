using UnityEngine;

public static class AnimationCurveExtension
{
    /// <summary>
    /// Returns the time of the curve's last key.
    /// </summary>
    public static float Duration(this AnimationCurve aCurve)
    {
        return aCurve[aCurve.length - 1].time;
    }
}
