// Stand-in for NGUI's TweenColor: tweens the colour of its object's SpriteRenderer, or else of its
// UI Graphic (Image, Text), from `from` to `to`.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    /// <summary>
    /// Kept when the object has nothing coloured.
    /// </summary>
    protected Color ownColor = Color.white;

    /// <summary>
    /// The colour of the object's SpriteRenderer or Graphic.
    /// </summary>
    public Color value
    {
        get
        {
            SpriteRenderer spr = GetComponent<SpriteRenderer>();
            if (null != spr)
            {
                return spr.color;
            }
            Graphic gfx = GetComponent<Graphic>();
            if (null != gfx)
            {
                return gfx.color;
            }
            return ownColor;
        }
        set
        {
            ownColor = value;
            SpriteRenderer spr = GetComponent<SpriteRenderer>();
            if (null != spr)
            {
                spr.color = value;
                return;
            }
            Graphic gfx = GetComponent<Graphic>();
            if (null != gfx)
            {
                gfx.color = value;
            }
        }
    }

    protected override void applyFactor(float f)
    {
        value = new Color(lerp(from.r, to.r, f), lerp(from.g, to.g, f), lerp(from.b, to.b, f), lerp(from.a, to.a, f));
    }
}
