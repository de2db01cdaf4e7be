/*
 * A growable array list: the backing array doubles when full (at least 16 slots), and _count
 * tracks how many slots are in use. Removal shifts later elements left by one; Clear drops the
 * array entirely. Sort is a bubble sort driven by a caller-supplied comparer. The indexer, Head
 * and Tail read the backing array without checking _count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class TYList<T>
{
    protected T[] dataSet = null;
    protected int _count = 0;

    public delegate int CompareFunc(T left, T right);

    void AllocateMore()
    {
        // For example, null or empty gives 16, and 16 grows to 32.
        int newSize = ((dataSet == null) ? 0 : (dataSet.Length << 1)/*扩展两倍*/);
        if (newSize < 16)
            newSize = 16;

        T[] newArr = new T[newSize];

        // The whole old array is copied; it fits because the new array is twice as large.
        if (null != dataSet && _count > 0)
            dataSet.CopyTo(newArr, 0);

        dataSet = newArr;
    }

    public IEnumerator<T> GetEnumerator()
    {
        if (dataSet != null)
        {
            for (int i = 0; i < _count; ++i)
            {
                yield return dataSet[i];
            }
        }
    }

    public T this[int i]
    {
        // No check against _count: writing at an index beyond Count stores the value without
        // changing Count.
        set { dataSet[i] = value; }
        get { return dataSet[i]; }
    }

    public int Count
    {
        get { return _count; }
    }

    public T Head()
    {
        return dataSet[0];
    }

    public T Tail()
    {
        return dataSet[_count - 1];
    }

    public void Add(T obj)
    {
        if (null == dataSet || _count == dataSet.Length)
            AllocateMore();

        dataSet[_count++] = obj;
    }

    public void Insert(int index, T obj)
    {
        if (null == dataSet || _count == dataSet.Length)
            AllocateMore();

        // An index equal to Count, or outside the range, appends instead. Capacity was ensured
        // above, so slot _count exists for the shift.
        if (index > -1 && index < _count)
        {
            for (int i = _count; i > index; --i)
            {
                dataSet[i] = dataSet[i - 1];
            }

            dataSet[index] = obj;
            ++_count;
        }
        else
        {
            //如果索引超出范围
            this.Add(obj);
        }
    }

    public bool Contains(T obj)
    {
        if (null == dataSet)
            return false;

        for (int i = 0; i < _count; ++i)
        {
            T e = dataSet[i];
            // Calls Equals on the stored element, so for reference types the list must hold no
            // null entries here; Remove uses EqualityComparer instead.
            if (e.Equals(obj))
                return true;
        }

        return false;
    }

    public int IndexOf(T obj)
    {
        if (null == dataSet)
            return -1;

        for (int i = 0; i < _count; ++i)
        {
            T e = dataSet[i];
            if (e.Equals(obj))
                return i;
        }

        return -1;
    }

    public bool Empty()
    {
        if (dataSet == null || _count < 1)
            return true;

        return false;
    }

    public bool Remove(T obj)
    {
        if (null != dataSet)
        {
            EqualityComparer<T> comparer_inst = EqualityComparer<T>.Default;
            for (int i = 0; i < _count; ++i)
            {
                if (comparer_inst.Equals(dataSet[i], obj))
                {
                    // Only the first match is removed. After the decrement, j + 1 reaches at most
                    // the old last index, so the shift stays in bounds.
                    if (_count > 0)
                        --_count;

                    dataSet[i] = default(T);

                    for (int j = i; j < _count; ++j)
                    {
                        dataSet[j] = dataSet[j + 1];
                    }
                    return true;
                }
            }
        }

        return false;
    }

    public void RemoveAt(int index)
    {
        if (null != dataSet && index > -1 && index < _count)
        {
            if (_count > 0)
                --_count;

            dataSet[index] = default(T);

            // The last shifted slot keeps its old value, but it lies beyond Count.
            for (int j = index; j < _count; ++j)
            {
                dataSet[j] = dataSet[j + 1];
            }
        }
    }

    public void PopFront()
    {
        RemoveAt(0);
    }

    public void Clear()
    {
        _count = 0;
        // The array is discarded, so the next Add allocates 16 slots again.
        dataSet = null;
    }


    /// <summary>
    /// Repeats passes until one makes no swap; swapping only when the comparer returns more than 0
    /// keeps equal items in order. While a pass has seen no swap, downLimit moves to one before the
    /// current pair, so the next pass skips the sorted prefix. Example: [3,1,2] becomes [1,3,2],
    /// then [1,2,3] in the first pass, and the second pass swaps nothing. Count 0 makes upLimit -1,
    /// so no pass runs.
    /// </summary>
    public void Sort(CompareFunc comparer)
    {
        int downLimit = 0;
        int upLimit = _count - 1;
        bool bOutOfSort = true;
        while (bOutOfSort)
        {
            bOutOfSort = false;
            for (int i = downLimit; i < upLimit; ++i)
            {

                if (comparer(dataSet[i], dataSet[i + 1]) > 0)
                {
                    T tmp = dataSet[i];
                    dataSet[i] = dataSet[i + 1];
                    dataSet[i + 1] = tmp;
                    bOutOfSort = true;
                }
                else
                {
                    if (false == bOutOfSort)
                    {
                        downLimit = (i == 0) ? 0 : i - 1;
                    }
                }
            }
        }
    }
}
