using System.Collections.Generic;
using System.Reflection;
using TinyNet;
using UnityEngine;

/// <summary>
/// Message id → handler. registMessage finds the instance method by name (non-public or public),
/// replaces an earlier handler of the id, and maps the id to the handler's parameter type in
/// PbMapping, the type the body is deserialized into. A handler taking object gets a plain object,
/// so its message must come with an empty body.
/// </summary>
public static class NetMessageManager
{
    private static Dictionary<int, NetMessage> messages = new Dictionary<int, NetMessage>();

    public static void registMessage(int id, string handlerName, object obj)
    {
        MethodInfo handler = null;
        foreach (MethodInfo m in obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (m.Name == handlerName && m.GetParameters().Length == 1)
            {
                handler = m;
                break;
            }
        }
        if (handler == null)
        {
            Debug.LogError("NetMessageManager: " + obj.GetType().Name + " has no handler " + handlerName + "(x) for message " + id);
            return;
        }
        messages[id] = new NetMessage((short)id, handlerName, handler, obj);
        PbMapping.registPbMap((short)id, handler.GetParameters()[0].ParameterType);
    }

    public static NetMessage getMessage(int id)
    {
        NetMessage msg;
        messages.TryGetValue(id, out msg);
        return msg;
    }
}
