using ProtoBuf;

[ProtoContract]
public class ProfileGameSetting
{
    /// <summary>
    /// 上次点击的比赛二级界面id
    /// </summary>
    [ProtoMember(1)] public int MatchSubId;

    /// <summary>
    /// The operators compare only MatchSubId. Equals still compares references, and a null operand
    /// equals only null.
    /// </summary>
    public static bool operator ==(ProfileGameSetting lhs, ProfileGameSetting rhs)
    {
        if (ReferenceEquals(lhs, rhs)) return true;
        if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null)) return false;
        return
            lhs.MatchSubId == rhs.MatchSubId;
            
    }

    public static bool operator !=(ProfileGameSetting lhs, ProfileGameSetting rhs)
    {
        return
            !(lhs == rhs);
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
