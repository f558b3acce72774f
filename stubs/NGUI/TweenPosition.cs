// Stand-in for NGUI's TweenPosition: tweens the position of its object (local, or world with
// worldSpace) from `from` to `to`.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    /// <summary>
    /// Whether from, to and value are world positions rather than local ones.
    /// </summary>
    public bool worldSpace = false;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set
        {
            if (worldSpace)
            {
                transform.position = value;
            }
            else
            {
                transform.localPosition = value;
            }
        }
    }

    protected override void applyFactor(float f)
    {
        value = new Vector3(lerp(from.x, to.x, f), lerp(from.y, to.y, f), lerp(from.z, to.z, f));
    }

    /// <summary>
    /// Tweens go from its current position to pos over duration seconds.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = begin<TweenPosition>(go, duration);
        comp.worldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;
        comp.finishAtOnce();
        return comp;
    }
}
