using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Angle, field-of-view and shuffle helpers. Angles are in degrees, except the field of view of
/// IsSecondInFOVOfFirst, which is in radians. A signed angle about an axis is positive when the
/// turn is clockwise seen from the axis tip, as Unity turns for a positive angle, so on the ground
/// plane about Vector3.up the turn from +z toward +x is positive.
/// </summary>
public static class MathUtility
{
    #region Processors

    /// <summary>
    /// Facing angle of a ground direction, in (-180, 180]: the signed turn from dir to +z about
    /// Vector3.up. Straight up the screen (+z) is 0, leftward (-x) is 90, down (-z) is 180 and
    /// rightward (+x) is -90, so any leftward direction gives a value in (0, 180].
    /// </summary>
    public static float GetAngle(Vector3 dir)
    {
        return GetAngle(dir, Vector3.forward, Vector3.up);
    }

    /// <summary>
    /// Signed angle in [-180, 180] of the turn from 'from' to 'to' about the axis 'up'. Its size is
    /// the angle between the two vectors; its sign is the side of 'up' their cross product lies
    /// on, positive when on the same side or when the vectors are parallel.
    /// </summary>
    public static float GetAngle(Vector3 from, Vector3 to, Vector3 up)
    {
        float angle = unsignedAngle(from, to);
        float crossX = from.y * to.z - from.z * to.y;
        float crossY = from.z * to.x - from.x * to.z;
        float crossZ = from.x * to.y - from.y * to.x;
        float side = crossX * up.x + crossY * up.y + crossZ * up.z;
        return (0f > side) ? -angle : angle;
    }

    /// <summary>
    /// Signed angle of the turn from the forward axis to dir about up: the yaw that turns an
    /// object looking along forward to look along dir.
    /// </summary>
    public static float GetAngleByForward(Vector3 dir, Vector3 forward, Vector3 up)
    {
        return GetAngle(forward, dir, up);
    }

    /// <summary>
    /// Brings any angle into [0, 360), e.g. -90 gives 270 and 450 gives 90.
    /// </summary>
    public static float ClampAngle(float angle)
    {
        angle = angle % 360f;
        if (0f > angle)
        {
            angle += 360f;
        }
        // A tiny negative remainder can round up to 360 when it is moved into range.
        if (360f <= angle)
        {
            angle = 0f;
        }
        return angle;
    }

    /// <summary>
    /// True when posSecond lies within the view cone of an observer at posFirst looking along
    /// facingFirst, on the ground plane. fov is the full cone angle in radians, so the half-angle
    /// is fov / 2: pi means the whole half-plane in front of the observer.
    /// </summary>
    public static bool IsSecondInFOVOfFirst(Vector3 posFirst, Vector3 facingFirst, Vector3 posSecond, float fov)
    {
        float toX = posSecond.x - posFirst.x;
        float toZ = posSecond.z - posFirst.z;
        float toLen = Mathf.Sqrt(toX * toX + toZ * toZ);
        float faceLen = Mathf.Sqrt(facingFirst.x * facingFirst.x + facingFirst.z * facingFirst.z);
        float dot = 0f;
        if (0f < toLen && 0f < faceLen)
        {
            dot = (toX * facingFirst.x + toZ * facingFirst.z) / (toLen * faceLen);
        }
        return dot >= Mathf.Cos(fov * 0.5f);
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with UnityEngine.Random; every order is equally
    /// likely.
    /// </summary>
    public static void RandomShuffle<T>(ref List<T> list)
    {
        if (null == list)
        {
            return;
        }
        for (int i = list.Count - 1; i > 0; i--)
        {
            // The int Range leaves out its max, so j is in [0, i].
            int j = Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    #endregion

    /// <summary>
    /// Angle between two vectors in degrees, in [0, 180]; 0 when either is zero.
    /// </summary>
    private static float unsignedAngle(Vector3 from, Vector3 to)
    {
        float lenProduct = Mathf.Sqrt((from.x * from.x + from.y * from.y + from.z * from.z)
            * (to.x * to.x + to.y * to.y + to.z * to.z));
        if (1.0e-15f > lenProduct)
        {
            return 0f;
        }
        float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / lenProduct;
        cos = Mathf.Clamp(cos, -1f, 1f);
        return Mathf.Acos(cos) * Mathf.Rad2Deg;
    }
}
