/// <summary>
/// Plain (non-scene) singleton: the one instance of T is made on first use and kept for the rest
/// of the run, across scene loads.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
    #region Fields

    private static T sInstance;

    #endregion

    #region Properties

    public static T Instance
    {
        get
        {
            if (null == sInstance)
            {
                sInstance = new T();
            }
            return sInstance;
        }
    }

    #endregion
}
