// Stand-in for the EasyTouch Controls (ETC) package's ETCButton: an on-screen button whose onUp
// event the start program fires when the button is tapped.
using UnityEngine;
using UnityEngine.Events;

public class ETCButton : MonoBehaviour
{
    [System.Serializable]
    public class OnUpHandler : UnityEvent
    {
    }

    /// <summary>
    /// The finger left the button.
    /// </summary>
    public OnUpHandler onUp = new OnUpHandler();
}
