using System;
using UnityEngine;

/// <summary>
/// A hit box: center is an offset in the user's local space, size the full edge lengths.
/// </summary>
[Serializable]
public class Box
{
    public Vector3 center;
    public Vector3 size;
}
