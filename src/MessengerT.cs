using System.Collections.Generic;

/// <summary>
/// Broadcasts one-argument messages by name to the listeners added under that name, in the order
/// they were added. Messenger.RemoveAllListener clears this table too.
/// </summary>
public static class Messenger<T>
{
    #region Fields

    private static Dictionary<string, Callback<T>> sEventTable = new Dictionary<string, Callback<T>>();

    #endregion

    static Messenger()
    {
        Messenger.registerTable(sEventTable.Clear);
    }

    #region Processors

    public static void AddListener(string eventType, Callback<T> handler)
    {
        Callback<T> listeners;
        sEventTable.TryGetValue(eventType, out listeners);
        sEventTable[eventType] = listeners + handler;
    }

    public static void Broadcast(string eventType, T arg1)
    {
        Callback<T> listeners;
        if (sEventTable.TryGetValue(eventType, out listeners) && null != listeners)
        {
            listeners(arg1);
        }
    }

    #endregion
}
