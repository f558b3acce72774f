using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// MonoBehaviour with delayed actions, run as coroutines in game time:
/// StartCoroutine(doDelayAction(t, done)) or StartCoroutine(doDelayAction(t, begin, end)).
/// Like any coroutine, they stop when the object is deactivated or destroyed.
/// </summary>
public class MonoEnhance : MonoBehaviour
{
    #region Processors

    /// <summary>
    /// Waits dTime seconds, then calls done.
    /// </summary>
    protected IEnumerator doDelayAction(float dTime, Action done)
    {
        yield return new WaitForSeconds(dTime);
        if (null != done)
        {
            done();
        }
    }

    /// <summary>
    /// Calls begin at once, waits dTime seconds, then calls end.
    /// </summary>
    protected IEnumerator doDelayAction(float dTime, Action begin, Action end)
    {
        if (null != begin)
        {
            begin();
        }
        yield return new WaitForSeconds(dTime);
        if (null != end)
        {
            end();
        }
    }

    #endregion
}
