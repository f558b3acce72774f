using UnityEngine;

/// <summary>
/// Put on the camera: while enabled it glides after target on the ground plane (x and z), keeping
/// its own height, and lags by about smoothTime seconds. With no target it stays where it is.
/// </summary>
public class SmoothFollow2D : MonoBehaviour
{
    #region Fields

    public Transform target;

    [SerializeField]
    protected float smoothTime = 0.3f;

    protected Vector3 velocity = Vector3.zero;

    #endregion

    #region MonoBehaviour Function

    private void OnEnable()
    {
        // A follow restarted after a pause starts from rest.
        velocity = Vector3.zero;
    }

    private void LateUpdate()
    {
        if (null == target)
        {
            return;
        }

        Vector3 pos = transform.position;
        Vector3 goal = target.position;
        pos.x = Mathf.SmoothDamp(pos.x, goal.x, ref velocity.x, smoothTime);
        pos.z = Mathf.SmoothDamp(pos.z, goal.z, ref velocity.z, smoothTime);
        transform.position = pos;
    }

    #endregion
}
