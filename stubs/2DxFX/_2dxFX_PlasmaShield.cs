// Stand-in for the 2DxFX package's _2dxFX_PlasmaShield: the plasma shield sprite effect. Nothing is
// drawn; it keeps the settings the game gives it.
using UnityEngine;

public class _2dxFX_PlasmaShield : MonoBehaviour
{
    /// <summary>
    /// Scroll offset of the plasma pattern.
    /// </summary>
    public float _Offset = 0.0f;

    /// <summary>
    /// Opacity of the effect, 0 to 1.
    /// </summary>
    public float _Alpha = 1.0f;
}
