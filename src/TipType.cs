using System;

/// <summary>
/// Bits of config_tips.type; 1 is the loading tip TransitionManager asks for.
/// </summary>
[Flags]
public enum TipType
{
    levelFail = 2
}
