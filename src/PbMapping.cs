/*
 * Static lookup from a short command id to the Type registered for it; registering an id again
 * replaces it, and an unknown id returns null.
 */
using System;
using System.Collections.Generic;


public class PbMapping
{
    public static Type getPbType(short cmd)
    {
        Type rt = null;
        if (dicPbMap.TryGetValue(cmd, out rt))
        {
            return rt;
        }
        return null;
    }

    public static void registPbMap(short id, Type type)
    {
        dicPbMap[id] = type;
    }


    private static Dictionary<short, Type> dicPbMap = new Dictionary<short, Type>();

}
