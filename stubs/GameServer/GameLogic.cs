// Stand-in for the game's server: its rules. Each request id has a handler that reads the request, checks it against the profile and the tables, changes the profile and answers with what changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using protobuf;

namespace GameServer
{
    /// <summary>
    /// What one request produces: the messages of the reply frame (packet id PacketId, normally the
    /// request id) and of a push frame sent after it (packet id 0). Bodies are serialized when added;
    /// null is an empty body.
    /// </summary>
    public class Reply
    {
        public short PacketId;
        public readonly List<KeyValuePair<short, byte[]>> Messages = new List<KeyValuePair<short, byte[]>>();
        public readonly List<KeyValuePair<short, byte[]>> Pushes = new List<KeyValuePair<short, byte[]>>();

        public Reply(int packetId)
        {
            PacketId = (short)packetId;
        }

        public void Add(int id, object message)
        {
            Messages.Add(new KeyValuePair<short, byte[]>((short)id, Serialize(message)));
        }

        public void Push(int id, object message)
        {
            Pushes.Add(new KeyValuePair<short, byte[]>((short)id, Serialize(message)));
        }

        public static byte[] Serialize(object message)
        {
            if (message == null)
            {
                return new byte[0];
            }
            using (MemoryStream ms = new MemoryStream())
            {
                ProtoBuf.Serializer.NonGeneric.Serialize(ms, message);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// The codes of pbError; the client shows "error_code_&lt;code&gt;" when the error table has it,
    /// else the message.
    /// </summary>
    public static class ErrorCode
    {
        public const int UnknownRequest = 1;
        public const int BadRequest = 2;
        public const int NotLoggedIn = 3;
        public const int NotFound = 4;
        public const int Locked = 5;
        public const int NotEnough = 6;
        public const int NotAllowed = 7;
    }

    public class RequestRefused : Exception
    {
        public readonly int Code;

        public RequestRefused(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>
    /// The request table. Handle is thread-safe (one lock around the profile); until the first login
    /// there is no profile and every request but login and heartbeat is refused.
    /// </summary>
    public class GameLogic
    {
        public const int Login = 1001;
        public const int UserInfo = 1002;
        public const int ServerTime = 1003;
        public const int UserSearch = 1004;
        public const int Error = 1999;
        public const int DeckList = 2001;
        public const int DeckSave = 2002;
        public const int CardList = 3001;
        public const int CardUpgrade = 3002;
        public const int CardStep = 3003;
        public const int CardTroop = 3004;
        public const int CardUpdate = 3005;
        public const int GachaDraw = 4001;
        public const int DungeonData = 5001;
        public const int DungeonStart = 5002;
        public const int DungeonSettle = 5003;
        public const int ChapterBox = 5004;
        public const int IdleShow = 5005;
        public const int IdleTake = 5006;
        public const int ChallengeData = 5021;
        public const int ChallengeUpdate = 5022;
        public const int ChallengeStart = 5023;
        public const int ChallengeSettle = 5024;
        public const int GuideData = 6001;
        public const int GuideGroup = 6002;
        public const int GuideStep = 6003;
        public const int NoticeReward = 7001;
        public const int Heartbeat = 9006;

        readonly object mLock = new object();
        readonly ServerTables mTables;
        readonly Dictionary<int, Action<byte[], Reply>> mHandlers = new Dictionary<int, Action<byte[], Reply>>();
        readonly List<int> mChangedCards = new List<int>();
        /// <summary>
        /// Notice rewards queued before the account exists; it gets them when created.
        /// </summary>
        readonly List<int[]> mPendingNotice = new List<int[]>();
        PlayerProfile mProfile;

        /// <summary>
        /// Unix seconds; tests may replace it to move time on.
        /// </summary>
        public Func<int> Clock = () => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Picks the draws; tests may seed it.
        /// </summary>
        public Random Random = new Random();

        public GameLogic(ServerTables tables)
        {
            mTables = tables;
            mHandlers[Login] = OnLogin;
            mHandlers[UserInfo] = OnUserInfo;
            mHandlers[UserSearch] = OnUserSearch;
            mHandlers[DeckSave] = OnDeckSave;
            mHandlers[CardUpgrade] = OnCardUpgrade;
            mHandlers[CardStep] = OnCardStep;
            mHandlers[CardTroop] = OnCardTroop;
            mHandlers[GachaDraw] = OnGachaDraw;
            mHandlers[DungeonStart] = OnDungeonStart;
            mHandlers[DungeonSettle] = OnDungeonSettle;
            mHandlers[ChapterBox] = OnChapterBox;
            mHandlers[IdleShow] = OnIdleShow;
            mHandlers[IdleTake] = OnIdleTake;
            mHandlers[ChallengeStart] = OnChallengeStart;
            mHandlers[ChallengeSettle] = OnChallengeSettle;
            mHandlers[GuideGroup] = OnGuideGroup;
            mHandlers[GuideStep] = OnGuideStep;
            mHandlers[NoticeReward] = OnNoticeReward;
            mHandlers[Heartbeat] = OnHeartbeat;
        }

        public ServerTables Tables
        {
            get { return mTables; }
        }

        /// <summary>
        /// The profile (null before the first login). Read it under SyncRoot while a client is linked.
        /// </summary>
        public PlayerProfile Profile
        {
            get { return mProfile; }
        }

        public object SyncRoot
        {
            get { return mLock; }
        }

        /// <summary>
        /// Queues a reward for the player's notice (7001); it is granted when the notice claims it.
        /// </summary>
        public void AddNoticeReward(int item, int count)
        {
            lock (mLock)
            {
                if (mProfile == null)
                {
                    mPendingNotice.Add(new[] { item, count });
                }
                else
                {
                    mProfile.NoticeRewards.Add(new[] { item, count });
                }
            }
        }

        /// <summary>
        /// Answers one request; a refusal, an unreadable body or an unknown id is a pbError (1999)
        /// in the reply frame.
        /// </summary>
        public Reply Handle(int id, byte[] body)
        {
            lock (mLock)
            {
                Reply reply = new Reply(id);
                mChangedCards.Clear();
                try
                {
                    Action<byte[], Reply> handler;
                    if (!mHandlers.TryGetValue(id, out handler))
                    {
                        throw new RequestRefused(ErrorCode.UnknownRequest, "unknown request " + id);
                    }
                    if (mProfile == null && id != Login && id != Heartbeat)
                    {
                        throw new RequestRefused(ErrorCode.NotLoggedIn, "request " + id + " before login");
                    }
                    handler(body, reply);
                }
                catch (Exception e)
                {
                    RequestRefused refused = e as RequestRefused;
                    int code = refused != null ? refused.Code : ErrorCode.BadRequest;
                    string msg = refused != null ? e.Message : "bad request " + id + ": " + e.Message;
                    Console.WriteLine("[GameServer] refused " + id + ": " + msg);
                    reply = new Reply(id);
                    pbError error = new pbError();
                    error.code = code;
                    error.req_id = id;
                    error.msg = msg;
                    reply.Add(Error, error);
                }
                return reply;
            }
        }

        static T Read<T>(byte[] body)
        {
            using (MemoryStream ms = new MemoryStream(body))
            {
                return ProtoBuf.Serializer.Deserialize<T>(ms);
            }
        }

        static void Require(bool condition, int code, string msg)
        {
            if (!condition)
            {
                throw new RequestRefused(code, msg);
            }
        }

        int Now()
        {
            return Clock();
        }

        //---------- changes
        void Touch(pbCard card)
        {
            if (!mChangedCards.Contains(card.id.Value))
            {
                mChangedCards.Add(card.id.Value);
            }
        }

        /// <summary>
        /// 3005 for every card changed by this request, then 1002 when a profile field changed.
        /// </summary>
        void AddChanges(Reply reply)
        {
            foreach (int id in mChangedCards)
            {
                reply.Add(CardUpdate, mProfile.GetCard(id));
            }
            mChangedCards.Clear();
            pbUserInfo diff = mProfile.TakeUserInfo(mTables, false);
            if (diff.name != null || diff.lv != null || diff.exp != null || diff.gold != null || diff.diamond != null
                || diff.vigor != null || diff.vigor_next_ts != null || diff.create_ts != null)
            {
                reply.Add(UserInfo, diff);
            }
        }

        long Balance(int item)
        {
            PlayerProfile p = mProfile;
            switch (item)
            {
                case Ids.Gold:
                    return (long)Math.Min(p.Gold, (ulong)long.MaxValue);
                case Ids.Diamond:
                    return p.Diamond;
                case Ids.Vigor:
                    return p.Vigor;
            }
            if (Ids.IsFrag(item))
            {
                pbCard card = p.GetCard(Ids.FragToCard(item));
                return card == null ? 0 : card.frag.GetValueOrDefault();
            }
            long count;
            p.Items.TryGetValue(item, out count);
            return count;
        }

        /// <summary>
        /// Refuses unless every [item, count] pair can be paid, then pays them all.
        /// </summary>
        void Pay(IEnumerable<int[]> pairs, string what)
        {
            List<int[]> list = new List<int[]>();
            foreach (int[] pair in pairs)
            {
                if (pair != null && pair.Length > 1 && pair[1] > 0)
                {
                    Require(Balance(pair[0]) >= pair[1], ErrorCode.NotEnough, what + ": not enough of item " + pair[0] + " (" + pair[1] + " needed)");
                    list.Add(pair);
                }
            }
            foreach (int[] pair in list)
            {
                Take(pair[0], pair[1]);
            }
        }

        void Take(int item, int count)
        {
            PlayerProfile p = mProfile;
            switch (item)
            {
                case Ids.Gold:
                    p.Gold -= (ulong)count;
                    return;
                case Ids.Diamond:
                    p.Diamond -= count;
                    return;
                case Ids.Vigor:
                    p.RecoverVigor(mTables, Now());
                    p.Vigor -= count;
                    return;
            }
            if (Ids.IsFrag(item))
            {
                pbCard card = p.GetCard(Ids.FragToCard(item));
                card.frag = card.frag.GetValueOrDefault() - count;
                Touch(card);
                return;
            }
            p.Items[item] = Balance(item) - count;
        }

        /// <summary>
        /// Currencies go to the profile; a card id gives the card (level 1) when not owned, else
        /// count fragments of it; a fragment id gives fragments (a card not owned yet is listed at
        /// level 0); anything else is kept in Items. Each grant is listed in granted.
        /// </summary>
        void Grant(int item, int count, List<pbRewardItem> granted)
        {
            if (count <= 0)
            {
                return;
            }
            PlayerProfile p = mProfile;
            if (item == Ids.Gold)
            {
                p.Gold += (ulong)count;
            }
            else if (item == Ids.Diamond)
            {
                p.Diamond += count;
            }
            else if (item == Ids.Vigor)
            {
                p.RecoverVigor(mTables, Now());
                p.Vigor += count;
            }
            else if (Ids.IsCard(item) || Ids.IsFrag(item))
            {
                int id = Ids.IsCard(item) ? item : Ids.FragToCard(item);
                pbCard card = p.GetCard(id) ?? p.AddCard(id, 0);
                if (Ids.IsCard(item) && card.lv.GetValueOrDefault() <= 0)
                {
                    card.lv = 1;
                }
                else
                {
                    card.frag = card.frag.GetValueOrDefault() + count;
                }
                Touch(card);
            }
            else
            {
                p.Items[item] = Balance(item) + count;
            }
            if (granted != null)
            {
                pbRewardItem r = new pbRewardItem();
                r.base_id = item;
                r.num = count;
                granted.Add(r);
            }
        }

        void GrantAll(int[][] pairs, List<pbRewardItem> granted)
        {
            if (pairs == null)
            {
                return;
            }
            foreach (int[] pair in pairs)
            {
                if (pair != null && pair.Length > 1)
                {
                    Grant(pair[0], pair[1], granted);
                }
            }
        }

        //---------- 1001 login, 1002 user info, 1004 search, 9006 heartbeat
        void OnLogin(byte[] body, Reply reply)
        {
            pbLoginReq req = Read<pbLoginReq>(body);
            Require(!string.IsNullOrEmpty(req.account), ErrorCode.BadRequest, "login without an account");
            int now = Now();
            bool isNew = mProfile == null;
            if (isNew)
            {
                mProfile = PlayerProfile.Create(mTables, req.account, now);
                mProfile.NoticeRewards.AddRange(mPendingNotice);
                mPendingNotice.Clear();
            }
            PlayerProfile p = mProfile;
            p.RecoverVigor(mTables, now);
            p.RefreshChallengeTimes(now);
            Console.WriteLine("[GameServer] login " + req.account + (isNew ? " (new account)" : ""));

            pbLoginAck ack = new pbLoginAck();
            ack.uid = p.Uid;
            ack.is_new = isNew ? 1 : 0;
            ack.create_ts = p.CreateTs;
            reply.Add(Login, ack);

            pbId32 time = new pbId32();
            time.id = now;
            reply.Push(ServerTime, time);
            reply.Push(UserInfo, p.TakeUserInfo(mTables, true));
            reply.Push(CardList, p.CardList());
            reply.Push(DeckList, p.DeckList());
            reply.Push(DungeonData, p.DungeonData());
            reply.Push(ChallengeData, p.ChallengeData());
            reply.Push(GuideData, p.GuideData());
        }

        void OnUserInfo(byte[] body, Reply reply)
        {
            mProfile.RecoverVigor(mTables, Now());
            reply.Add(UserInfo, mProfile.TakeUserInfo(mTables, false));
        }

        void OnUserSearch(byte[] body, Reply reply)
        {
            pbUserSearchReq req = Read<pbUserSearchReq>(body);
            Require(req.uid == mProfile.Uid, ErrorCode.NotFound, "no user " + req.uid);
            mProfile.RecoverVigor(mTables, Now());
            reply.Add(UserSearch, mProfile.TakeUserInfo(mTables, true));
        }

        void OnHeartbeat(byte[] body, Reply reply)
        {
            reply.PacketId = 0;
            reply.Add(Heartbeat, null);
        }

        //---------- 2002 deck save
        void OnDeckSave(byte[] body, Reply reply)
        {
            pbCardDeck req = Read<pbCardDeck>(body);
            PlayerProfile p = mProfile;
            int id = req.id.GetValueOrDefault();
            Require(id >= 1 && id <= p.Decks.Count + 1, ErrorCode.BadRequest, "deck id " + id + " is not 1.." + (p.Decks.Count + 1));
            List<int> seen = new List<int>();
            foreach (int card in req.card_list)
            {
                Require(p.Owns(card), ErrorCode.NotAllowed, "deck " + id + ": card " + card + " is not owned");
                Require(!seen.Contains(card), ErrorCode.BadRequest, "deck " + id + ": card " + card + " twice");
                seen.Add(card);
            }
            pbCardDeck deck = p.GetDeck(id);
            if (deck == null)
            {
                deck = new pbCardDeck();
                deck.id = id;
                p.Decks.Add(deck);
            }
            deck.card_list.Clear();
            deck.card_list.AddRange(seen);
            reply.Add(DeckSave, deck);
        }

        //---------- 3002 level up, 3003 break through, 3004 troop shape
        pbCard OwnedCard(int id)
        {
            pbCard card = mProfile.GetCard(id);
            Require(card != null && card.lv.GetValueOrDefault() > 0, ErrorCode.NotAllowed, "card " + id + " is not owned");
            return card;
        }

        void OnCardUpgrade(byte[] body, Reply reply)
        {
            int id = Read<pbId32>(body).id.GetValueOrDefault();
            pbCard card = OwnedCard(id);
            int lv = card.lv.Value;
            int frag;
            int[][] other;
            bool hasNext = mTables.LevelCost(id, lv + 1, out frag, out other);
            Require(lv < mTables.MaxLv(id) && hasNext, ErrorCode.NotAllowed, "card " + id + " is at its max level");
            Require(card.frag.GetValueOrDefault() >= frag, ErrorCode.NotEnough, "card " + id + ": " + frag + " fragments needed");
            Pay(other ?? new int[0][], "card " + id + " level up");
            card.frag = card.frag.GetValueOrDefault() - frag;
            card.lv = lv + 1;
            Touch(card);
            reply.Add(CardUpgrade, null);
            AddChanges(reply);
        }

        void OnCardStep(byte[] body, Reply reply)
        {
            int id = Read<pbId32>(body).id.GetValueOrDefault();
            pbCard card = OwnedCard(id);
            Require(card.lv.Value >= mTables.MaxLv(id), ErrorCode.NotAllowed, "card " + id + " must be at its max level " + mTables.MaxLv(id));
            Require(card.step.GetValueOrDefault() < StartValues.MaxStep, ErrorCode.NotAllowed, "card " + id + " has all its break-throughs");
            card.step = card.step.GetValueOrDefault() + 1;
            Touch(card);
            reply.Add(CardStep, null);
            AddChanges(reply);
        }

        void OnCardTroop(byte[] body, Reply reply)
        {
            pbCard req = Read<pbCard>(body);
            int id = req.id.GetValueOrDefault();
            int queue = req.queue_id.GetValueOrDefault();
            pbCard card = OwnedCard(id);
            config_card_unit unit = mTables.Unit(id, card.lv.Value);
            Require(unit != null && unit.queue != null && Array.IndexOf(unit.queue, queue) >= 0, ErrorCode.NotAllowed, "card " + id + " has no troop shape " + queue);
            card.queue_id = queue;
            Touch(card);
            reply.Add(CardTroop, null);
            AddChanges(reply);
        }

        //---------- 4001 draw
        /// <summary>
        /// The last "id","num" pair of gacha_cost (the pair DrawCardView shows), or null.
        /// </summary>
        int[] GachaCost()
        {
            string cost = mTables.Constant.gacha_cost;
            if (string.IsNullOrEmpty(cost))
            {
                return null;
            }
            MatchCollection pairs = Regex.Matches(cost, "(?<id>\\d+)\",\"(?<num>\\d+)");
            if (pairs.Count == 0)
            {
                return null;
            }
            Match last = pairs[pairs.Count - 1];
            return new[] { int.Parse(last.Groups["id"].Value), int.Parse(last.Groups["num"].Value) };
        }

        /// <summary>
        /// The cards a draw picks from: the gacha rows' ids that are cards of card.json, or every card
        /// of card.json when the gacha table lists none.
        /// </summary>
        List<int> GachaPool()
        {
            List<int> pool = new List<int>();
            foreach (config_gacha g in mTables.Gachas)
            {
                if (mTables.Card(g.id) != null && !pool.Contains(g.id))
                {
                    pool.Add(g.id);
                }
            }
            if (pool.Count == 0)
            {
                foreach (config_card c in mTables.Cards)
                {
                    if (!pool.Contains(c.id))
                    {
                        pool.Add(c.id);
                    }
                }
            }
            return pool;
        }

        /// <summary>
        /// Fragments the card can still use: the costs of its levels above lv up to max, less what it
        /// holds.
        /// </summary>
        int FragRoom(pbCard card)
        {
            int id = card.id.Value;
            int need = 0;
            for (int lv = Math.Max(card.lv.GetValueOrDefault(), 1) + 1; lv <= mTables.MaxLv(id); lv++)
            {
                int frag;
                int[][] other;
                if (mTables.LevelCost(id, lv, out frag, out other))
                {
                    need += frag;
                }
            }
            return Math.Max(0, need - card.frag.GetValueOrDefault());
        }

        void OnGachaDraw(byte[] body, Reply reply)
        {
            int type = Read<pbId32>(body).id.GetValueOrDefault();
            List<int> pool = GachaPool();
            Require(pool.Count > 0, ErrorCode.NotFound, "no cards to draw");
            int[] cost = GachaCost();
            if (cost != null)
            {
                Pay(new[] { cost }, "draw");
            }
            PlayerProfile p = mProfile;
            pbGachaDo result = new pbGachaDo();
            result.type = type;
            for (int i = 0; i < StartValues.GachaCards; i++)
            {
                int id = pool[Random.Next(pool.Count)];
                pbCard card = p.GetCard(id) ?? p.AddCard(id, 1);
                if (card.lv.GetValueOrDefault() <= 0)
                {
                    card.lv = 1;
                }
                int num = StartValues.GachaFragments;
                int kept = Math.Min(num, FragRoom(card));
                int overflow = num - kept;
                card.frag = card.frag.GetValueOrDefault() + kept;
                Touch(card);

                pbGachaReward r = new pbGachaReward();
                r.id = id;
                r.num = num;
                r.overflow = overflow;
                if (overflow > 0)
                {
                    pbKv gold = new pbKv();
                    gold.key = Ids.Gold;
                    gold.value = overflow * StartValues.OverflowGold;
                    r.overflow_rewards.Add(gold);
                    Grant(Ids.Gold, gold.value.Value, null);
                }
                result.reward_list.Add(r);
            }
            foreach (int id in mChangedCards)
            {
                reply.Add(CardUpdate, p.GetCard(id));
            }
            mChangedCards.Clear();
            reply.Add(GachaDraw, result);
            AddChanges(reply);
        }

        //---------- 5002 level start, 5003 settle, 5004 chapter box, 5005/5006 idle rewards
        bool Cleared(int level)
        {
            int star;
            return mProfile.LevelStars.TryGetValue(level, out star) && star > 0;
        }

        /// <summary>
        /// As LevelPresent.CheckLevelUnlock: cleared, or no level leads to it, or one that does is
        /// cleared.
        /// </summary>
        bool LevelOpen(int id)
        {
            if (Cleared(id))
            {
                return true;
            }
            bool hasPrev = false;
            foreach (config_level l in mTables.Levels)
            {
                if (l.nextid == id && Ids.IsLevel(l.id))
                {
                    hasPrev = true;
                    if (Cleared(l.id))
                    {
                        return true;
                    }
                }
            }
            return !hasPrev;
        }

        config_level LevelRow(int id, bool challenge)
        {
            config_level level = mTables.Level(id);
            Require(level != null && (challenge ? Ids.IsChallenge(id) : Ids.IsLevel(id)), ErrorCode.NotFound, (challenge ? "no challenge " : "no level ") + id);
            return level;
        }

        void OnDungeonStart(byte[] body, Reply reply)
        {
            pbDungeonStartReq req = Read<pbDungeonStartReq>(body);
            int id = req.dungeon_id.GetValueOrDefault();
            int deck = req.deck_id.GetValueOrDefault();
            config_level level = LevelRow(id, false);
            Require(LevelOpen(id), ErrorCode.Locked, "level " + id + " is locked");
            Require(mProfile.GetDeck(deck) != null, ErrorCode.NotFound, "no deck " + deck);
            if (req.restart.GetValueOrDefault() != 1 && level.cost > 0)
            {
                Pay(new[] { new[] { Ids.Vigor, level.cost } }, "level " + id);
            }
            mProfile.DungeonDeck = deck;
            AddChanges(reply);
            reply.Add(DungeonStart, null);
        }

        void OnDungeonSettle(byte[] body, Reply reply)
        {
            pbDungeonSettleReq req = Read<pbDungeonSettleReq>(body);
            int id = req.dungeon_id.GetValueOrDefault();
            int star = req.star.GetValueOrDefault();
            config_level level = LevelRow(id, false);
            Console.WriteLine("[GameServer] level settle (" + DungeonSettle + ") " + id + ", star " + star);
            pbDungeonSettleAck ack = new pbDungeonSettleAck();
            if (star > 0)
            {
                int best;
                mProfile.LevelStars.TryGetValue(id, out best);
                mProfile.LevelStars[id] = Math.Max(best, star);
                GrantAll(level.rewards, ack.reward_list);
            }
            int stored;
            mProfile.LevelStars.TryGetValue(id, out stored);
            ack.dungeon_id = id;
            ack.star = stored;
            AddChanges(reply);
            reply.Add(DungeonSettle, ack);
        }

        void OnChapterBox(byte[] body, Reply reply)
        {
            pbChapterBoxReq req = Read<pbChapterBoxReq>(body);
            int chapter = req.chapter_id.GetValueOrDefault();
            int index = req.index.GetValueOrDefault();
            config_chapter_star box = mTables.ChapterStar(chapter, index);
            Require(box != null, ErrorCode.NotFound, "chapter " + chapter + " has no box " + index);
            int claimed;
            mProfile.ChapterBoxes.TryGetValue(chapter, out claimed);
            Require(index == claimed + 1, ErrorCode.NotAllowed, "chapter " + chapter + ": box " + (claimed + 1) + " is next, not " + index);
            int stars = 0;
            foreach (KeyValuePair<int, int> kv in mProfile.LevelStars)
            {
                if (Ids.IsLevel(kv.Key) && Ids.ChapterOf(kv.Key) == chapter && mTables.Level(kv.Key) != null)
                {
                    stars += kv.Value;
                }
            }
            Require(stars >= box.star, ErrorCode.NotEnough, "chapter " + chapter + " has " + stars + " stars, box " + index + " needs " + box.star);
            mProfile.ChapterBoxes[chapter] = index;
            pbChapterBoxAck ack = new pbChapterBoxAck();
            ack.chapter_id = chapter;
            ack.index = index;
            GrantAll(box.rewards, ack.reward_list);
            AddChanges(reply);
            reply.Add(ChapterBox, ack);
        }

        /// <summary>
        /// Whole idle_output_freq periods since the last claim (at most idle_max_time), times the
        /// last cleared level's idle_fix_rewards (idle_init_fix_rewards before any clear).
        /// </summary>
        List<int[]> IdleRewards(int now)
        {
            List<int[]> rewards = new List<int[]>();
            config_constant c = mTables.Constant;
            if (c.idle_output_freq <= 0)
            {
                return rewards;
            }
            int elapsed = Math.Max(0, now - mProfile.IdleTakeTs);
            if (c.idle_max_time > 0)
            {
                elapsed = Math.Min(elapsed, c.idle_max_time);
            }
            int periods = elapsed / c.idle_output_freq;
            config_level last = null;
            foreach (KeyValuePair<int, int> kv in mProfile.LevelStars)
            {
                config_level l = mTables.Level(kv.Key);
                if (kv.Value > 0 && Ids.IsLevel(kv.Key) && l != null)
                {
                    last = l;
                }
            }
            int[][] each = last != null && last.idle_fix_rewards != null ? last.idle_fix_rewards : c.idle_init_fix_rewards;
            if (each == null || periods <= 0)
            {
                return rewards;
            }
            foreach (int[] pair in each)
            {
                if (pair != null && pair.Length > 1 && pair[1] > 0)
                {
                    rewards.Add(new[] { pair[0], (int)Math.Min(int.MaxValue, (long)pair[1] * periods) });
                }
            }
            return rewards;
        }

        void OnIdleShow(byte[] body, Reply reply)
        {
            pbRewardItemList list = new pbRewardItemList();
            foreach (int[] pair in IdleRewards(Now()))
            {
                pbRewardItem r = new pbRewardItem();
                r.base_id = pair[0];
                r.num = pair[1];
                list.reward_list.Add(r);
            }
            reply.Add(IdleShow, list);
        }

        void OnIdleTake(byte[] body, Reply reply)
        {
            int now = Now();
            pbIdleRewardAck ack = new pbIdleRewardAck();
            GrantAll(IdleRewards(now).ToArray(), ack.reward_list);
            mProfile.IdleTakeTs = now;
            ack.take_ts = now;
            AddChanges(reply);
            reply.Add(IdleTake, ack);
        }

        //---------- 5023 challenge start, 5024 settle
        void OnChallengeStart(byte[] body, Reply reply)
        {
            pbChallengeStartReq req = Read<pbChallengeStartReq>(body);
            int id = req.challenge_id.GetValueOrDefault();
            int deck = req.deck_id.GetValueOrDefault();
            LevelRow(id, true);
            Require(mProfile.GetDeck(deck) != null, ErrorCode.NotFound, "no deck " + deck);
            mProfile.RefreshChallengeTimes(Now());
            if (req.restart.GetValueOrDefault() != 1)
            {
                Require(mProfile.ChallengeTimes > 0, ErrorCode.NotEnough, "no challenge tries left today");
                mProfile.ChallengeTimes--;
            }
            mProfile.ChallengeDeck = deck;
            pbChallengeData update = new pbChallengeData();
            update.defalut_deck_id = deck;
            update.rest_times = mProfile.ChallengeTimes;
            reply.Add(ChallengeUpdate, update);
            reply.Add(ChallengeStart, null);
        }

        void OnChallengeSettle(byte[] body, Reply reply)
        {
            pbChallengeSettleReq req = Read<pbChallengeSettleReq>(body);
            int id = req.challenge_id.GetValueOrDefault();
            int star = req.star.GetValueOrDefault();
            int score = req.score.GetValueOrDefault();
            config_level level = LevelRow(id, true);
            Console.WriteLine("[GameServer] challenge settle (" + ChallengeSettle + ") " + id + ", star " + star + ", score " + score);
            pbChallengeSettleAck ack = new pbChallengeSettleAck();
            if (star > 0)
            {
                int best;
                mProfile.ChallengeStars.TryGetValue(id, out best);
                mProfile.ChallengeStars[id] = Math.Max(best, star);
                mProfile.ChallengeScores.TryGetValue(id, out best);
                mProfile.ChallengeScores[id] = Math.Max(best, score);
                GrantAll(level.rewards, ack.reward_list);
            }
            int stored;
            mProfile.ChallengeStars.TryGetValue(id, out stored);
            ack.challenge_id = id;
            ack.star = stored;
            ack.score = score;
            AddChanges(reply);
            reply.Add(ChallengeSettle, ack);
        }

        //---------- 6002 guide group, 6003 guide step
        void OnGuideGroup(byte[] body, Reply reply)
        {
            pbGuideGroupReq req = Read<pbGuideGroupReq>(body);
            int group = req.group_id.GetValueOrDefault();
            int status = req.status.GetValueOrDefault();
            Require(req.group_id != null && status >= 1 && status <= 3, ErrorCode.BadRequest, "guide group " + group + " status " + status);
            mProfile.GuideGroupStatus[group] = status;
            Console.WriteLine("[GameServer] guide group " + group + " status " + status);
            if (status >= 2 && !mProfile.GuideGroups.Contains(group))
            {
                mProfile.GuideGroups.Add(group);
            }
            reply.Add(GuideGroup, req);
        }

        void OnGuideStep(byte[] body, Reply reply)
        {
            pbId32 req = Read<pbId32>(body);
            Require(req.id != null, ErrorCode.BadRequest, "guide step without an id");
            mProfile.GuideId = req.id.Value;
            Console.WriteLine("[GameServer] guide step " + req.id.Value);
            reply.Add(GuideStep, req);
        }

        //---------- 7001 notice rewards
        void OnNoticeReward(byte[] body, Reply reply)
        {
            pbRewardItemList list = new pbRewardItemList();
            GrantAll(mProfile.NoticeRewards.ToArray(), list.reward_list);
            mProfile.NoticeRewards.Clear();
            AddChanges(reply);
            reply.Add(NoticeReward, list);
        }
    }
}
