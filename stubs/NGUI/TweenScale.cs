// Stand-in for NGUI's TweenScale: tweens the local scale of its object from `from` to `to`.
using UnityEngine;

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    /// <summary>
    /// The object's local scale.
    /// </summary>
    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void applyFactor(float f)
    {
        value = new Vector3(lerp(from.x, to.x, f), lerp(from.y, to.y, f), lerp(from.z, to.z, f));
    }

    /// <summary>
    /// Tweens go's scale from its current one to scale over duration seconds.
    /// </summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        comp.finishAtOnce();
        return comp;
    }
}
