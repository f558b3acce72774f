using System.Collections.Generic;

/// <summary>
/// Broadcasts two-argument messages by name to the listeners added under that name, in the order
/// they were added. Messenger.RemoveAllListener clears this table too.
/// </summary>
public static class Messenger<T, U>
{
    #region Fields

    private static Dictionary<string, Callback<T, U>> sEventTable = new Dictionary<string, Callback<T, U>>();

    #endregion

    static Messenger()
    {
        Messenger.registerTable(sEventTable.Clear);
    }

    #region Processors

    public static void AddListener(string eventType, Callback<T, U> handler)
    {
        Callback<T, U> listeners;
        sEventTable.TryGetValue(eventType, out listeners);
        sEventTable[eventType] = listeners + handler;
    }

    public static void Broadcast(string eventType, T arg1, U arg2)
    {
        Callback<T, U> listeners;
        if (sEventTable.TryGetValue(eventType, out listeners) && null != listeners)
        {
            listeners(arg1, arg2);
        }
    }

    #endregion
}
