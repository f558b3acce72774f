// Stand-in for NGUI's TweenAlpha: tweens the alpha of its object's SpriteRenderer, or else of its
// UI Graphic (Image, Text), from `from` to `to`.
using UnityEngine;
using UnityEngine.UI;

public class TweenAlpha : UITweener
{
    public float from = 1.0f;
    public float to = 1.0f;

    /// <summary>
    /// Kept when the object has nothing coloured.
    /// </summary>
    protected float ownAlpha = 1.0f;

    /// <summary>
    /// The alpha of the object's SpriteRenderer or Graphic colour.
    /// </summary>
    public float value
    {
        get
        {
            SpriteRenderer spr = GetComponent<SpriteRenderer>();
            if (null != spr)
            {
                return spr.color.a;
            }
            Graphic gfx = GetComponent<Graphic>();
            if (null != gfx)
            {
                return gfx.color.a;
            }
            return ownAlpha;
        }
        set
        {
            ownAlpha = value;
            SpriteRenderer spr = GetComponent<SpriteRenderer>();
            if (null != spr)
            {
                Color c = spr.color;
                c.a = value;
                spr.color = c;
                return;
            }
            Graphic gfx = GetComponent<Graphic>();
            if (null != gfx)
            {
                Color c = gfx.color;
                c.a = value;
                gfx.color = c;
            }
        }
    }

    protected override void applyFactor(float f)
    {
        value = lerp(from, to, f);
    }
}
