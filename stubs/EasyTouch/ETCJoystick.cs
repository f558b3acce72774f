// Stand-in for the EasyTouch Controls (ETC) package's ETCJoystick: an on-screen stick whose events
// the start program fires from typed input (touch start, a direction every frame while held,
// move end and touch up on release).
using UnityEngine;
using UnityEngine.Events;

public class ETCJoystick : MonoBehaviour
{
    [System.Serializable]
    public class OnMoveHandler : UnityEvent<Vector2>
    {
    }

    [System.Serializable]
    public class OnMoveEndHandler : UnityEvent
    {
    }

    [System.Serializable]
    public class OnTouchStartHandler : UnityEvent
    {
    }

    [System.Serializable]
    public class OnTouchUpHandler : UnityEvent
    {
    }

    /// <summary>
    /// The stick's direction, each axis from -1 to 1.
    /// </summary>
    public OnMoveHandler onMove = new OnMoveHandler();

    /// <summary>
    /// The stick came back to the centre.
    /// </summary>
    public OnMoveEndHandler onMoveEnd = new OnMoveEndHandler();

    public OnTouchStartHandler onTouchStart = new OnTouchStartHandler();

    public OnTouchUpHandler onTouchUp = new OnTouchUpHandler();
}
