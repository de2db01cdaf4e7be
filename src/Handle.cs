/*
 * Generation-checked handles for pooled objects. A Handle pairs a 1-based slot id with a magic
 * counter. HandleMgr hands out slots and reuses released ones with the magic bumped. Its indexer
 * only returns an object whose stored handle equals the one requested, so a handle kept after its
 * release resolves to null.
 */
#region

using System;
using System.Collections.Generic;

#endregion

public struct Handle
{
    public uint magic;
    public int id;

    public long Value
    {
        // magic fills the high 32 bits and id the low ones: magic 2 with id 5 gives 2 * 2^32 + 5 =
        // 8589934597.
        get { return ((long) magic << 32) + (long) id; }
        set
        {
            magic = (uint) (value >> 32);
            id = (int) (value & 0x0FFFFFFF);
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == (object) this)
        {
            return true;
        }

        if (!(obj is Handle))
        {
            return false;
        }

        var h = (Handle) obj;
        return h.id == id && h.magic == magic;
    }

    public static bool operator ==(Handle a, Handle b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Handle a, Handle b)
    {
        return !a.Equals(b);
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }

    public bool IsNull()
    {
        // Ids start at 1, so 0 or below means no slot.
        return id <= 0;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    public void Reset()
    {
        magic = 0;
        id = 0;
    }
}

public class HandleMgr<T> where T : ObjectBase
{
    private Queue<Handle> FreeHandle = new Queue<Handle>();
    public List<T> Objects = new List<T>();

    public Handle Aquire(T o)
    {
        Handle ret;
        if (FreeHandle.Count > 0)
        {
            ret = FreeHandle.Dequeue();
            // Reusing slot 3 that was released with magic 1 yields the handle (3, 2), and the old
            // handle (3, 1) then fails the indexer's equality test.
            ret.magic += 1;
            Objects[ret.id - 1] = o;
        }
        else
        {
            Objects.Add(o);
            ret.id = Objects.Count;
            ret.magic = 1;
        }
        return ret;
    }

    public T Release(Handle v)
    {
        // Stale or unknown handles return null and are not queued again.
        if (this[v] != null)
        {
            T ret = Objects[v.id - 1];
            Objects[v.id - 1] = null;
            FreeHandle.Enqueue(v);
            return ret;
        }
        return null;
    }

    public T this[Handle v]
    {
        get
        {
            if (v.id > 0 && v.id <= Objects.Count && Objects[v.id - 1] != null && Objects[v.id - 1].id == v)
            {
                return Objects[v.id - 1];
            }
            return null;
        }
    }
}
