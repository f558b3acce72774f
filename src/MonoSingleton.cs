using UnityEngine;

/// <summary>
/// Gives the one live scene object of T. The object is looked up on first use and again whenever
/// the cached one is gone, e.g. destroyed by a scene load; with no such object in the scene the
/// answer is null. It defines no Unity messages, so subclasses keep their own Awake and Start.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Fields

    private static T sInstance;

    #endregion

    #region Properties

    public static T Instance
    {
        get
        {
            // A destroyed object compares equal to null, so a stale one is found again here.
            if (null == sInstance)
            {
                sInstance = FindObjectOfType<T>();
            }
            return sInstance;
        }
    }

    #endregion
}
