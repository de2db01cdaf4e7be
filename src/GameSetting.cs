/*
 * Player settings stored with protobuf-net. Data.StartUp reads them from disk and keeps a deep
 * clone; Data.SaveGameSetting compares the live settings to that clone with != to decide whether
 * to write.
 */
using System;
using ProtoBuf;

/// <summary>
/// The ProtoMember numbers are the tags in the saved file. Renumbering a field stops older files
/// from mapping onto the same fields.
/// </summary>
[ProtoContract]
public class GameSetting
{
    /// <summary>
    ///     音乐音量
    /// </summary>
    [ProtoMember(1)]
    public float _bgmVolume;

    /// <summary>
    ///     特效音量
    /// </summary>
    [ProtoMember(2)]
    public float _soundFxVolume;

    /// <summary>
    ///     音乐开关
    /// </summary>
    [ProtoMember(3)]
    public bool _bgmEnabled;

    /// <summary>
    ///     音效开关
    /// </summary>
    [ProtoMember(4)]
    public bool _soundFxEnabled;

    /// <summary>
    ///     是否开启人工智能
    /// </summary>
    [ProtoMember(5)]
    public bool _openAi;  

    /// <summary>
    /// 语言
    /// </summary>
    [ProtoMember(6)]
    public string language;

    /// <summary>
    /// 首通
    /// </summary>
    [ProtoMember(7)]
    public bool _firstFinishLevel;

    /// <summary>
    /// Volumes count as equal within 0.001, so 0.8 and 0.8005 match. The other fields, language
    /// included, must match exactly.
    /// </summary>
    public static bool operator ==(GameSetting lhs, GameSetting rhs)
    {
        return Math.Abs(lhs._bgmVolume - rhs._bgmVolume) < 0.001f 
            && Math.Abs(lhs._soundFxVolume - rhs._soundFxVolume) < 0.001f 
            && lhs._bgmEnabled == rhs._bgmEnabled 
            && lhs._soundFxEnabled == rhs._soundFxEnabled
            && lhs._openAi == rhs._openAi
            && lhs.language == rhs.language
            && lhs._firstFinishLevel == rhs._firstFinishLevel;
    }

    public static bool operator !=(GameSetting lhs, GameSetting rhs)
    {
        return Math.Abs(lhs._bgmVolume - rhs._bgmVolume) > 0.001f 
            || Math.Abs(lhs._soundFxVolume - rhs._soundFxVolume) > 0.001f 
            || lhs._bgmEnabled != rhs._bgmEnabled 
            || lhs._soundFxEnabled != rhs._soundFxEnabled
            || lhs._openAi != rhs._openAi
            || lhs.language != rhs.language
            || lhs._firstFinishLevel != rhs._firstFinishLevel;
    }

    /// <summary>
    /// Equals and GetHashCode stay reference-based, so they do not follow the operators.
    /// </summary>
    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
