using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour
{
    /// <summary>
    /// The pause state the engine last reported; the app starts running.
    /// </summary>
    private bool isPause = false;

    // Use this for initialization
    void Start()
    {
        // Keeps this object alive across scene loads so later pause and quit events still reach
        // it.
        DontDestroyOnLoad(transform.gameObject) ;
        Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if( pauseStatus )
        {
            Analytics.onPause();
        }
        else
        {
            Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
        }
        isPause = pauseStatus;
    }

    void OnApplicationQuit()
    {
        Analytics.onKillProcess();
    }
}
