/*
 * Keeps one multicast delegate per message name in a static dictionary: adding combines a handler
 * into it, removing takes one out and drops the name once none remain, and sending invokes
 * whatever chain is stored with the payload.
 */
using System.Collections.Generic;

/// <summary>
/// Global messages by name. A handler that removes itself or another while a message is being sent
/// does not change that delivery.
/// </summary>
public class MessageCenter
{
    public delegate void MessageDelivery(KeyValuesUpdate kv);

    private static Dictionary<string, MessageDelivery> _listeners = new Dictionary<string, MessageDelivery>();

    public static void AddMsgListener(string messageType, MessageDelivery handler)
    {
        MessageDelivery listeners;
        _listeners.TryGetValue(messageType, out listeners);
        // A missing name leaves listeners null, and null plus handler is just handler; adding the
        // same handler twice makes it run twice per send.
        _listeners[messageType] = listeners + handler;
    }

    public static void RemoveMsgListener(string messageType, MessageDelivery handler)
    {
        MessageDelivery listeners;
        if (!_listeners.TryGetValue(messageType, out listeners))
        {
            return;
        }
        // Removes only the last matching occurrence; an unknown handler leaves the chain
        // unchanged.
        listeners -= handler;
        if (listeners == null)
        {
            _listeners.Remove(messageType);
        }
        else
        {
            _listeners[messageType] = listeners;
        }
    }

    public static void SendMessage(string messageType, KeyValuesUpdate kv = null)
    {
        MessageDelivery listeners;
        // A name with no listeners drops the message silently; kv may be null.
        if (_listeners.TryGetValue(messageType, out listeners))
        {
            listeners(kv);
        }
    }
}
