using System;
using System.Collections.Generic;

/// <summary>
/// Get takes a released object, or makes a new one when none is left.
/// </summary>
public class ObjectPool<T> where T : new()
{
    public Stack<T> m_Stack = new Stack<T>();
    private Action<T> m_ActionOnGet;
    private Action<T> m_ActionOnRelease;

    public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease)
    {
        m_ActionOnGet = actionOnGet;
        m_ActionOnRelease = actionOnRelease;
    }

    public T Get()
    {
        T element = m_Stack.Count == 0 ? new T() : m_Stack.Pop();
        if (m_ActionOnGet != null)
        {
            m_ActionOnGet(element);
        }
        return element;
    }

    public void Release(T element)
    {
        if (m_ActionOnRelease != null)
        {
            m_ActionOnRelease(element);
        }
        m_Stack.Push(element);
    }
}
