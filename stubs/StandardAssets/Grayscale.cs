// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Grayscale: the camera effect
// that shows the screen in grey. Nothing is drawn; whether it is on is its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour
    {
    }
}
