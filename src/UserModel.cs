using System.IO;
using protobuf;

public class UserModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.UserM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- data
    /// <summary>
    /// The player's profile; null until the first user info (1002) after login.
    /// </summary>
    public pbUserInfo userInfo;

    /// <summary>
    /// The last user found by C2S_UserSearch when it was not the player.
    /// </summary>
    public pbUserInfo searchInfo;

    public int GetUserId()
    {
        return userInfo == null ? UserProxy.UserID : userInfo.uid.GetValueOrDefault();
    }

    public string GetUserName()
    {
        return userInfo == null ? "" : userInfo.name ?? "";
    }

    public ulong GetGold()
    {
        return userInfo == null ? 0 : userInfo.gold.GetValueOrDefault();
    }

    public int GetDiamond()
    {
        return userInfo == null ? 0 : userInfo.diamond.GetValueOrDefault();
    }

    public int GetVigor()
    {
        return userInfo == null ? 0 : userInfo.vigor.GetValueOrDefault();
    }

    public int GetLv()
    {
        return userInfo == null ? 0 : userInfo.lv.GetValueOrDefault();
    }

    public int GetExp()
    {
        return userInfo == null ? 0 : userInfo.exp.GetValueOrDefault();
    }

    //---------- net
    public const int UserInfo = 1002;      //玩家信息（全量或增量）
    public const int UserSearch = 1004;    //查询玩家

    private bool _vigorTimer;
    private bool _vigorAsked;

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(UserInfo, "S2C_UserInfo", this);
        NetMessageManager.registMessage(UserSearch, "S2C_UserSearch", this);
    }

    /// <summary>
    /// The first info after login replaces the profile; later ones carry only the changed fields and
    /// are merged in. A gold change is reported to analytics with the current CoinChannel.
    /// </summary>
    void S2C_UserInfo(pbUserInfo info)
    {
        if (userInfo == null || (info.uid != null && info.uid != userInfo.uid))
        {
            userInfo = info;
            UserProxy.UserID = userInfo.uid.GetValueOrDefault();
        }
        else
        {
            ulong oldGold = GetGold();
            Util.IncUpdateData(userInfo, info, false, false);
            ulong newGold = GetGold();
            if (newGold > oldGold)
            {
                Singleton<TGInterface>.Instance.GetCoin((int)(newGold - oldGold), (int)newGold);
            }
            else if (newGold < oldGold)
            {
                Singleton<TGInterface>.Instance.UseCoin((int)(oldGold - newGold), (int)newGold);
            }
        }
        _vigorAsked = false;
        if (!_vigorTimer)
        {
            _vigorTimer = true;
            TimeManager.Instance.GetTimer("vigor_recover").RegistCallBack(1, 0, CheckVigorRecover, null, true);
        }
        MessageCenter.SendMessage("UserInfoChange", new KeyValuesUpdate("", userInfo));
    }

    /// <summary>
    /// Vigor grows on the server; once the server time reaches vigor_next_ts the profile is asked
    /// for again (once per reached time) to get the new vigor.
    /// </summary>
    private void CheckVigorRecover(object o)
    {
        if (userInfo == null || _vigorAsked)
        {
            return;
        }
        int next = userInfo.vigor_next_ts.GetValueOrDefault();
        int now = TimeManager.Instance.ServerTimeStamp;
        if (next > 0 && now > 0 && now >= next)
        {
            _vigorAsked = true;
            C2S_UserInfo();
        }
    }

    /// <summary>
    /// Asks for the profile; the server answers with a user info (1002) of what changed.
    /// </summary>
    public void C2S_UserInfo()
    {
        GameNetManager.BeginSend(UserInfo, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    /// <summary>
    /// Asks the server for the profile of user id; the reply arrives as S2C_UserSearch.
    /// </summary>
    public void C2S_UserSearch(int id, int search)
    {
        pbUserSearchReq req = new pbUserSearchReq();
        req.uid = id;
        req.search = search;
        BinaryWriter writer = GameNetManager.BeginSend(UserSearch, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    /// <summary>
    /// The player's own profile is merged into userInfo; another user's is kept in searchInfo. Both
    /// are announced with "UserInfoChange", the key telling which ("self" or "search").
    /// </summary>
    void S2C_UserSearch(pbUserInfo info)
    {
        if (userInfo != null && info.uid == userInfo.uid)
        {
            Util.IncUpdateData(userInfo, info, false, false);
            MessageCenter.SendMessage("UserInfoChange", new KeyValuesUpdate("self", userInfo));
        }
        else
        {
            searchInfo = info;
            MessageCenter.SendMessage("UserInfoChange", new KeyValuesUpdate("search", info));
        }
    }
}
