/*
 * Block categories as single-bit flags, combinable and testable with bitwise operators.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;

public class BlockType
{
    public const uint None = (uint)0;
    public const uint Scene = (uint)1;
    public const uint Hero = (uint)2;
    public const uint Machine = (uint)4;
    /// <summary>
    /// Every bit set, so it matches any category.
    /// </summary>
    public const uint All = (uint)0xffffffff;
}
