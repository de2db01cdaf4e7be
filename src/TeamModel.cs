using System.IO;
using protobuf;

public class TeamModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.TeamM; }
    }

    public void Init() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    //---------- net
    public const int CardDeckList = 2001;   //卡组列表
    public const int CardDeckSave = 2002;   //保存卡组

    /// <summary>
    /// All deck pages, ordered by id (ids start at 1); null until the deck list arrives.
    /// </summary>
    public pbCardDeckList CardList;

    public void RegistNetMessage()
    {
        NetMessageManager.registMessage(CardDeckList, "S2C_CardDeckList", this);
        NetMessageManager.registMessage(CardDeckSave, "S2C_CardDeck", this);
    }

    /// <summary>
    /// The page with this id, or null.
    /// </summary>
    public pbCardDeck GetDeck(int id)
    {
        if (CardList == null)
        {
            return null;
        }
        for (int i = 0; i < CardList.list.Count; i++)
        {
            if (CardList.list[i].id == id)
            {
                return CardList.list[i];
            }
        }
        return null;
    }

    void S2C_CardDeckList(pbCardDeckList list)
    {
        list.list.Sort((a, b) => a.id.GetValueOrDefault().CompareTo(b.id.GetValueOrDefault()));
        CardList = list;
    }

    /// <summary>
    /// Sends the whole page; the server keeps it and answers with the page as stored.
    /// </summary>
    public void C2S_CardDeck(pbCardDeck deck)
    {
        BinaryWriter writer = GameNetManager.BeginSend(CardDeckSave, TinyNet.ClientType.Game, TinyNet.PackageType.Normal);
        ProtoBuf.Serializer.Serialize(writer.BaseStream, deck);
        GameNetManager.EndSend(TinyNet.ClientType.Game, false);
    }

    /// <summary>
    /// The local pages are already current (the team view edits them before saving), so the answer
    /// only adds a page the client did not have yet.
    /// </summary>
    void S2C_CardDeck(pbCardDeck deck)
    {
        pbCardDeck local = GetDeck(deck.id.GetValueOrDefault());
        if (local == null)
        {
            CardList.list.Add(deck);
            CardList.list.Sort((a, b) => a.id.GetValueOrDefault().CompareTo(b.id.GetValueOrDefault()));
            local = deck;
        }
        MessageCenter.SendMessage("CardDeckChange", new KeyValuesUpdate("", local));
    }
}
