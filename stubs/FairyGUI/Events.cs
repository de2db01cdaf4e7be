// Stand-in for FairyGUI's event types (FairyGUI): EventCallback0/1, EventListener, EventContext and InputEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();

    public delegate void EventCallback1(EventContext context);

    public class InputEvent
    {
        public int touchId { get; internal set; }
        internal Vector2 position { get; set; }
    }

    public class EventContext
    {
        public object sender { get; internal set; }
        public object data { get; internal set; }
        public InputEvent inputEvent { get; internal set; }

        internal bool isDefaultPrevented { get; private set; }

        public void PreventDefault()
        {
            isDefaultPrevented = true;
        }
    }

    // The listeners of one event of one owner; a callback added twice is kept once, as in FairyGUI.
    public class EventListener
    {
        readonly List<Delegate> m_Callbacks = new List<Delegate>();
        readonly object m_Owner;

        internal EventListener(object owner)
        {
            m_Owner = owner;
        }

        internal bool isEmpty
        {
            get { return m_Callbacks.Count == 0; }
        }

        public void Add(EventCallback0 callback)
        {
            AddDelegate(callback);
        }

        public void Add(EventCallback1 callback)
        {
            AddDelegate(callback);
        }

        public void Remove(EventCallback0 callback)
        {
            m_Callbacks.Remove(callback);
        }

        public void Remove(EventCallback1 callback)
        {
            m_Callbacks.Remove(callback);
        }

        public void Set(EventCallback0 callback)
        {
            m_Callbacks.Clear();
            AddDelegate(callback);
        }

        public void Set(EventCallback1 callback)
        {
            m_Callbacks.Clear();
            AddDelegate(callback);
        }

        public void Clear()
        {
            m_Callbacks.Clear();
        }

        public void Call()
        {
            Invoke(null, Stage.inst.CurrentInput());
        }

        void AddDelegate(Delegate callback)
        {
            if (callback == null)
                return;
            m_Callbacks.Remove(callback);
            m_Callbacks.Add(callback);
        }

        // Calls every listener with one context; returns whether a listener prevented the default action. A listener's
        // exception is logged and the dispatch goes on, as Unity does with an exception in its loop's callbacks.
        internal bool Invoke(object data, InputEvent input)
        {
            var context = new EventContext { sender = m_Owner, data = data, inputEvent = input };
            foreach (Delegate d in m_Callbacks.ToArray())
            {
                try
                {
                    if (d is EventCallback0 c0)
                        c0();
                    else
                        ((EventCallback1)d)(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return context.isDefaultPrevented;
        }
    }
}
