// Stand-in for NGUI's TweenRotation: tweens the local rotation of its object between two sets of
// Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
    /// <summary>
    /// Euler angles in degrees.
    /// </summary>
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    /// <summary>
    /// The object's local rotation.
    /// </summary>
    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void applyFactor(float f)
    {
        value = Quaternion.Euler(new Vector3(lerp(from.x, to.x, f), lerp(from.y, to.y, f), lerp(from.z, to.z, f)));
    }
}
