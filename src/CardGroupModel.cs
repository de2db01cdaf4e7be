/*
 * Keeps the player's card list as sent by the server and sends card requests back to it. CardList
 * stays null until S2C_CardListInit assigns it, and GetCard, IsHasCard and S2C_UpdateCard all read
 * it, so the init message must arrive before they run. Each C2S_ method writes a protobuf body
 * between GameNetManager.BeginSend and EndSend. The matching S2C_ handler reacts with a tip, sound
 * or broadcast. S2C_UpdateCard merges partial card updates into the stored list field by field.
 */
using protobuf;
using System.IO;
public class CardGroupModel : IModel
{
    //---------- IModel
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return "cardgroup"; }
    }

    public void Clear() { }

    public void Init() { }

    /// <summary>
    /// Scans the list in order and returns the first card whose id matches, or null when none does;
    /// an entry with a null id never matches.
    /// </summary>
    public pbCard GetCard(int id)
    {
        for (int i = 0; i < CardList.card_list.Count; i++)
        {
            if (CardList.card_list[i].id == id)
            {
                return CardList.card_list[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A card counts as owned only if its entry exists and its lv is above 0; a listed card with a
    /// null lv compares false and so is not owned.
    /// </summary>
    public bool IsHasCard(int id)
    {
        for (int i = 0; i < CardList.card_list.Count; i++)
        {
            if (CardList.card_list[i].id == id)
            {
                if (CardList.card_list[i].lv > 0)
                {
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    //---------- net
    public const int CardListInit = 3001;   //列表初始化
    /// <summary>
    /// Null until S2C_CardListInit runs; later updates change this object in place.
    /// </summary>
    public pbCardList CardList;

    public const int Upgrade = 3002;        //升级
    public const int UpgradeStep = 3003;    //突破
    public const int ChangeTroop = 3004;    //整队
    public const int UpdateCard = 3005;     //卡牌更新

    public void RegistNetMessage()
    {
        // Each id is paired with the name of the S2C_ handler in this class as a string, so
        // renaming a handler is not caught at compile time.
        NetMessageManager.registMessage(CardListInit, "S2C_CardListInit", this);
        NetMessageManager.registMessage(Upgrade, "S2C_Upgrade", this);
        NetMessageManager.registMessage(UpgradeStep, "S2C_UpgradeStep", this);
        NetMessageManager.registMessage(ChangeTroop, "S2C_ChangeTroop", this);
        NetMessageManager.registMessage(UpdateCard, "S2C_UpdateCard", this);
    }

    public void SendNetMsg(short msgid)
    {
    }

    public void PreViewData( string[] param )
    {
    }

    //---------- list init
    void S2C_CardListInit(pbCardList list)
    {
        CardList = list;
    }

    //---------- upgrade
    public void C2S_Upgrade(int id)
    {
        // The body has to be serialized into the writer's stream after BeginSend and before
        // EndSend; here it is a pbId32 holding the card id.
        BinaryWriter writer = GameNetManager.BeginSend(Upgrade, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        pbId32 itemid = new pbId32();
        itemid.id = id;
        ProtoBuf.Serializer.Serialize(writer.BaseStream, itemid);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
        // Set after the send, tagging coin changes for the level-up channel.
        TGInterface.CoinChannel = EcoChannel.CardLevelup;
    }

    void S2C_Upgrade(object o = null)
    {
        TipsManager.inst.ShowTipsByCode("card_lvup_tips");
        SoundMgr.Instance.PlaySoundEffect(182001, 0f);
        // Broadcasts the ack with no payload, so listeners must reread the card data themselves.
        MessageCenter.SendMessage("card_upgrade_ack", null);
    }

    //---------- step
    public void C2S_UpgradeStep(int id)
    {
        BinaryWriter writer = GameNetManager.BeginSend(UpgradeStep, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        pbId32 itemid = new pbId32();
        itemid.id = id;
        ProtoBuf.Serializer.Serialize(writer.BaseStream, itemid);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    void S2C_UpgradeStep(object o = null)
    {
        TipsManager.inst.ShowTipsByCode("card_break_tips");
    }

    //---------- change
    public void C2S_ChangeTroop(pbCard card)
    {
        BinaryWriter writer = GameNetManager.BeginSend(ChangeTroop, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        // The whole pbCard, as the caller filled it, is the request body.
        ProtoBuf.Serializer.Serialize(writer.BaseStream, card);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    void S2C_ChangeTroop(object o = null)
    {
        TipsManager.inst.ShowTipsByCode("card_group_shape_change");
    }

    // update
    void S2C_UpdateCard(pbCard card)
    {
        // Stays true only if no stored entry matched the incoming id.
        bool isAdd = true; 
        // The loop does not stop at a match, so duplicate ids are each merged and each send their
        // own UpdateCard message.
        for (int i = 0; i < CardList.card_list.Count; i++)
        {
            if (CardList.card_list[i].id == card.id)
            {
                //有变化
                if (card.lv != null)
                {
                    // A stored lv without a value counts as the default level; the level-change hook fires only on a
                    // real change, e.g. 3 to 4, not on a repeat of 4.
                    if (CardList.card_list[i].lv.GetValueOrDefault() != card.lv.Value)
                    {
                        Singleton<TGInterface>.Instance.UpgradeCard(card.id.Value, CardList.card_list[i].lv.GetValueOrDefault(), card.lv.Value);
                    }
                    CardList.card_list[i].lv = card.lv;
                }
                // A null field in the update means unchanged; for example, an update carrying only
                // frag = 5 leaves lv, step and queue_id as stored.
                if (card.step != null)
                {
					CardList.card_list[i].step = card.step;
				}
                if (card.frag != null)
                {
					CardList.card_list[i].frag = card.frag;
                }
                if (card.queue_id != null)
                {
                    CardList.card_list[i].queue_id = card.queue_id;
                }
                // The broadcast carries the merged stored entry, not the partial incoming card.
                KeyValuesUpdate kv = new KeyValuesUpdate("", CardList.card_list[i]);
                MessageCenter.SendMessage("UpdateCard", kv);
                isAdd = false;
            }
        }
        
        //没找到id
        if(isAdd)
        {
            // An unknown id is appended as received, null fields included.
            CardList.card_list.Add(card);
            KeyValuesUpdate kv = new KeyValuesUpdate("", card);
            MessageCenter.SendMessage("UpdateCard", kv);
        }
    }
}
