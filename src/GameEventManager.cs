using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide events by name; fireIn calls the listeners of an event right away, in the order they
/// were added.
/// </summary>
public static class GameEventManager
{
    public const string NetWorkConnected = "NetWorkConnected";

    private static Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

    public static void AddListener(string evt, Action<object> listener)
    {
        List<Action<object>> list;
        if (!listeners.TryGetValue(evt, out list))
        {
            list = new List<Action<object>>();
            listeners[evt] = list;
        }
        if (!list.Contains(listener))
        {
            list.Add(listener);
        }
    }

    public static void fireIn(string evt, object param)
    {
        List<Action<object>> list;
        if (!listeners.TryGetValue(evt, out list))
        {
            return;
        }
        foreach (Action<object> listener in list.ToArray())
        {
            listener(param);
        }
    }
}
