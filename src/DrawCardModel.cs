using System.Collections.Generic;
using System.IO;
using protobuf;

public class DrawCardModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.DrawCardM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- data
    /// <summary>
    /// The reply of the last draw.
    /// </summary>
    public pbGachaDo GachaDo;

    /// <summary>
    /// A copy of the card collection taken just before the last draw, to tell new cards from known
    /// ones.
    /// </summary>
    public pbCardList LastCardBag;

    //---------- net
    public const int Draw = 4001;   //抽卡

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(Draw, "S2C_Draw", this);
    }

    /// <summary>
    /// type is the draw type (the cost entry of gacha_cost); the cost is checked by the caller.
    /// </summary>
    public void C2S_Draw(int type)
    {
        CardGroupModel cards = PresenterMgr.Instance.GetPresenter<CardGroupPresent>(AllView.CardGroupP).GetModel<CardGroupModel>();
        LastCardBag = cards.CardList == null ? new pbCardList() : ProtoBuf.Serializer.DeepClone(cards.CardList);
        pbId32 req = new pbId32();
        req.id = type;
        BinaryWriter writer = GameNetManager.BeginSend(Draw, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, req);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
        TGInterface.CoinChannel = EcoChannel.DrawCard;
    }

    /// <summary>
    /// The drawn cards were already added to the collection by card updates (3005); the draw view
    /// plays the reveal on "S2C_Draw".
    /// </summary>
    void S2C_Draw(pbGachaDo ack)
    {
        GachaDo = ack;
        List<int> ids = new List<int>();
        for (int i = 0; i < ack.reward_list.Count; i++)
        {
            ids.Add(ack.reward_list[i].id.GetValueOrDefault());
        }
        Singleton<TGInterface>.Instance.DrawCard(ids);
        MessageCenter.SendMessage("S2C_Draw", new KeyValuesUpdate("", ack));
    }
}
