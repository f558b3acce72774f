using UnityEngine;

/// <summary>
/// Vector3 helpers for the top-down play field, where the ground is the XZ plane and y is height.
/// </summary>
public static class Vector3Extensions
{
    #region Fields

    /// <summary>
    /// Per-component tolerance of IsNearlyZero and IsEquals.
    /// </summary>
    private const float KINDA_SMALL_NUMBER = 1.0e-4f;

    #endregion

    #region Processors

    /// <summary>
    /// Length on the ground plane: y is left out, e.g. (3, 7, 4) gives 5.
    /// </summary>
    public static float Size2D(this Vector3 v)
    {
        return Mathf.Sqrt(v.x * v.x + v.z * v.z);
    }

    /// <summary>
    /// Squared length on the ground plane: y is left out, e.g. (3, 7, 4) gives 25.
    /// </summary>
    public static float SizeSquared2D(this Vector3 v)
    {
        return v.x * v.x + v.z * v.z;
    }

    /// <summary>
    /// True when every component is within KINDA_SMALL_NUMBER of zero.
    /// </summary>
    public static bool IsNearlyZero(this Vector3 v)
    {
        return Mathf.Abs(v.x) <= KINDA_SMALL_NUMBER
            && Mathf.Abs(v.y) <= KINDA_SMALL_NUMBER
            && Mathf.Abs(v.z) <= KINDA_SMALL_NUMBER;
    }

    /// <summary>
    /// A copy of v with the same components.
    /// </summary>
    public static Vector3 Clone(this Vector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    /// <summary>
    /// True when every component of v is within KINDA_SMALL_NUMBER of other's.
    /// </summary>
    public static bool IsEquals(this Vector3 v, Vector3 other)
    {
        return Mathf.Abs(v.x - other.x) <= KINDA_SMALL_NUMBER
            && Mathf.Abs(v.y - other.y) <= KINDA_SMALL_NUMBER
            && Mathf.Abs(v.z - other.z) <= KINDA_SMALL_NUMBER;
    }

    /// <summary>
    /// Sets the components of the variable v to those of other.
    /// </summary>
    public static void CopyFrom(ref this Vector3 v, Vector3 other)
    {
        v.x = other.x;
        v.y = other.y;
        v.z = other.z;
    }

    #endregion
}
