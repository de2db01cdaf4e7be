/*
 * Exposes the user model's fields through the presenter, with each accessor casting the shared
 * model to UserModel; the currency lookup maps an item id to gold, diamond or vigor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using protobuf;
using DG.Tweening;
using FairyGUI;

public class UserPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    public UserModel GetModel()
    {
        return model as UserModel;
    }
    public int GetUserId()
    {
        return (model as UserModel).GetUserId();
    }

    public string GetUserName()
    {
        return (model as UserModel).GetUserName();
    }

    public ulong GetGold()
    {
        return (model as UserModel).GetGold();
    }

    public int GetDiamond()
    {
        return (model as UserModel).GetDiamond();
    }

    /// <summary>
    /// The id's subtype selects the balance, and any other subtype yields 0; diamond and vigor are
    /// cast to ulong.
    /// </summary>
    public ulong GetCurrencyValue(int id)
    {
        var m=model as UserModel;
        var type = GameUtil.GetSubType(id);
        if (type == DXSubType.Gold) return m.GetGold();
        if (type == DXSubType.Diamond) return (ulong) m.GetDiamond();
        if (type == DXSubType.Vigor) return (ulong)m.GetVigor();
        return 0;
    }
    
    public int GetLevel()
    {
        return (model as UserModel).GetLv();
    }

    public int GetExp()
    {
        return (model as UserModel).GetExp();
    }
    
    public bool CheckEnoughCoin(int type, ulong count)
    {
        return false;
    }

    /// <summary>
    /// Forwards the search to the model with the given id and _search value.
    /// </summary>
    public void SearchUser(int id,int _search=0)
    {
        (model as UserModel).C2S_UserSearch(id, _search);
    }
}
