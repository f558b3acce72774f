using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour
{
    /// <summary>
    /// Starts true so the first pause callback reports a pause; each callback flips it, so pause
    /// and resume calls must alternate.
    /// </summary>
    private bool isPause = true;

    // Use this for initialization
    void Start()
    {
        // Keeps this object alive across scene loads so later pause and quit events still reach
        // it.
        DontDestroyOnLoad(transform.gameObject) ;
        Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
    }

    void OnApplicationPause()
    {
        if( isPause )
        {
            Analytics.onPause();
        }
        else
        {
            Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
        }
        isPause = !isPause;
    }

    void OnApplicationQuit()
    {
        Analytics.onKillProcess();
    }
}
