using UnityEngine;

/// <summary>
/// Limits how often a task runs: IsReady answers true about UpdatesPerSecond times per second of
/// game time (Time.time) and false in between. The first call is ready at once; a rate of zero or
/// less is never ready.
/// </summary>
public class RegulatorTimer
{
    #region Fields

    protected float updatePeriod;
    protected float nextUpdateTime;

    #endregion

    public RegulatorTimer(float UpdatesPerSecond)
    {
        updatePeriod = (0f < UpdatesPerSecond) ? (1f / UpdatesPerSecond) : -1f;
        nextUpdateTime = Time.time;
    }

    #region Processors

    public bool IsReady()
    {
        if (0f > updatePeriod)
        {
            return false;
        }

        float now = Time.time;
        if (now < nextUpdateTime)
        {
            return false;
        }

        // Steps from the last due time so the rate does not drift with the frame length; after a
        // long gap (e.g. a paused bot) it restarts from now instead of firing to catch up.
        nextUpdateTime += updatePeriod;
        if (nextUpdateTime <= now)
        {
            nextUpdateTime = now + updatePeriod;
        }
        return true;
    }

    #endregion
}
