// Stand-in for NGUI's UITweener: the base of the tween components. While enabled, each Update
// moves the tween factor over the duration (game time) and applies the value between from and to.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        /// <summary>
        /// Plays from start to end once, then disables itself.
        /// </summary>
        Once,
        /// <summary>
        /// Starts over from the beginning each time it reaches the end.
        /// </summary>
        Loop,
        /// <summary>
        /// Goes back and forth between start and end.
        /// </summary>
        PingPong,
    }

    #region Members
    public Style style = Style.Once;

    /// <summary>
    /// Seconds from start to end.
    /// </summary>
    public float duration = 1.0f;

    /// <summary>
    /// Position along the tween, 0 at from and 1 at to.
    /// </summary>
    protected float factor = 0.0f;
    protected float direction = 1.0f;
    protected bool finished = false;
    #endregion

    #region MonoBehaviour
    protected void OnEnable()
    {
        // A Once tween enabled again after it ended plays again from the start.
        if (finished)
        {
            resetFactor();
        }
    }

    protected void Update()
    {
        float step = (duration > 0.0f) ? (Time.deltaTime / duration) : 1.0f;
        factor += direction * step;

        if (Style.Once == style)
        {
            if (factor >= 1.0f)
            {
                factor = 1.0f;
                applyFactor(factor);
                finished = true;
                enabled = false;
                return;
            }
        }
        else if (Style.Loop == style)
        {
            if (factor > 1.0f)
            {
                factor -= (float)System.Math.Floor(factor);
            }
        }
        else
        {
            // Reflect off either end; a step longer than the whole tween is folded back in.
            while (factor > 1.0f || factor < 0.0f)
            {
                if (factor > 1.0f)
                {
                    factor = 2.0f - factor;
                    direction = -1.0f;
                }
                else
                {
                    factor = -factor;
                    direction = 1.0f;
                }
            }
        }
        applyFactor(factor);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Puts the tween back at its start, playing forward.
    /// </summary>
    protected void resetFactor()
    {
        factor = 0.0f;
        direction = 1.0f;
        finished = false;
    }

    /// <summary>
    /// Applies the value at factor f (0 = from, 1 = to) to the object.
    /// </summary>
    protected abstract void applyFactor(float f);

    protected static float lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    /// <summary>
    /// Finds or adds the tween of type T on go, starts it over with the given duration and
    /// enables it. A duration of 0 or less jumps straight to the end.
    /// </summary>
    protected static T begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (null == comp)
        {
            comp = go.AddComponent<T>();
        }
        comp.duration = duration;
        comp.resetFactor();
        comp.enabled = true;
        return comp;
    }

    /// <summary>
    /// For Begin with no duration: applies the end value at once and stops.
    /// </summary>
    protected void finishAtOnce()
    {
        if (duration <= 0.0f)
        {
            factor = 1.0f;
            applyFactor(factor);
            finished = true;
            enabled = false;
        }
    }
    #endregion
}
