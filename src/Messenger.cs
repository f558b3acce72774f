using System;
using System.Collections.Generic;

/// <summary>
/// Broadcasts argument-less messages by name to the listeners added under that name, in the
/// order they were added. A message with no listener is dropped. Messenger&lt;T&gt; and
/// Messenger&lt;T, U&gt; keep their own tables for messages with arguments; RemoveAllListener here
/// clears every table, plain and generic.
/// </summary>
public static class Messenger
{
    #region Fields

    private static Dictionary<string, Callback> sEventTable = new Dictionary<string, Callback>();

    /// <summary>
    /// One clear action per generic table, added by each Messenger&lt;...&gt; on its first use.
    /// </summary>
    private static List<Action> sTableCleaners = new List<Action>();

    #endregion

    #region Processors

    public static void AddListener(string eventType, Callback handler)
    {
        Callback listeners;
        sEventTable.TryGetValue(eventType, out listeners);
        sEventTable[eventType] = listeners + handler;
    }

    public static void Broadcast(string eventType)
    {
        Callback listeners;
        if (sEventTable.TryGetValue(eventType, out listeners) && null != listeners)
        {
            listeners();
        }
    }

    public static void RemoveAllListener()
    {
        sEventTable.Clear();
        foreach (Action clearTable in sTableCleaners)
        {
            clearTable();
        }
    }

    internal static void registerTable(Action clearTable)
    {
        sTableCleaners.Add(clearTable);
    }

    #endregion
}
