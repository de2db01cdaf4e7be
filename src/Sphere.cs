using System;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// A hit sphere: center is an offset in the user's local space.
/// </summary>
[Serializable]
[ProtoContract]
public class Sphere
{
    [ProtoMember(1, IsRequired = true)]
    public float radius;

    public Vector3 center;

    [ProtoMember(2)]
    private float centerX
    {
        get { return center.x; }
        set { center.x = value; }
    }

    [ProtoMember(3)]
    private float centerY
    {
        get { return center.y; }
        set { center.y = value; }
    }

    [ProtoMember(4)]
    private float centerZ
    {
        get { return center.z; }
        set { center.z = value; }
    }
}
