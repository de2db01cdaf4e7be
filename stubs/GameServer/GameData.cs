// Stand-in for the game's server: its data. The starting values no table holds, the config tables it reads, and the one player's profile.
using System;
using System.Collections.Generic;
using System.IO;
using protobuf;

namespace GameServer
{
    /// <summary>
    /// Every starting value and rule number that no config table holds, in one place. Values a table
    /// does hold (vigor_init, vigor_max, vigor_recover_num, idle_*, gacha_cost) are read from it; the
    /// Fallback ones stand in only while the table leaves them 0.
    /// </summary>
    public static class StartValues
    {
        public const int Uid = 10001;
        public const string Name = "Player10001";
        public const int Lv = 1;
        public const int Exp = 0;
        public const ulong Gold = 1000;
        public const int Diamond = 300;

        /// <summary>
        /// The player starts with the first CardCount rows of card.json, each at level 1, step 0, no
        /// fragments; each of the DeckPages decks (ids 1..) holds the first DeckSize of them, in that order.
        /// </summary>
        public const int CardCount = 6;
        public const int DeckSize = 5;
        public const int DeckPages = 3;

        public const int VigorFallback = 100;
        /// <summary>
        /// The player starts VigorSpent below vigor_init, so the recovery countdown runs from the first login.
        /// </summary>
        public const int VigorSpent = 10;
        /// <summary>
        /// Seconds per vigor recovery; constant.json has no vigor_recover_interval.
        /// </summary>
        public const int VigorRecoverIntervalFallback = 300;
        public const int VigorRecoverNumFallback = 1;

        /// <summary>
        /// Challenge tries per day (UTC), refilled on the first login or challenge start of a day.
        /// </summary>
        public const int ChallengeTimesPerDay = 3;

        /// <summary>
        /// A draw gives GachaCards cards, GachaFragments fragments each; fragments past what the card
        /// can still use up to its max level overflow into gold, OverflowGold each.
        /// </summary>
        public const int GachaCards = 3;
        public const int GachaFragments = 10;
        public const int OverflowGold = 10;

        /// <summary>
        /// Break-throughs (3003) a card can take; each needs the card at its max level and costs nothing.
        /// </summary>
        public const int MaxStep = 3;

        /// <summary>
        /// [item id, count] pairs waiting for the notice (7001) at account creation.
        /// </summary>
        public static readonly int[][] NoticeRewards = new int[0][];
    }

    /// <summary>
    /// The config tables the server needs, read from Application.dataPath/JsonTable with
    /// ConfigTable.ReadJsonTable (a missing file reads as an empty table), plus their lookups.
    /// </summary>
    public class ServerTables
    {
        public List<config_card> Cards;
        public List<config_card_unit> CardUnits;
        public List<config_card_skill> CardSkills;
        public List<config_level> Levels;
        public List<config_chapter_star> ChapterStars;
        public List<config_gacha> Gachas;
        public config_constant Constant;

        public static ServerTables Load()
        {
            string dir = ConfigTable.GetTablePath();
            ServerTables t = new ServerTables();
            t.Cards = Read<config_card>(dir, "card.json");
            t.CardUnits = Read<config_card_unit>(dir, "card_unit.json");
            t.CardSkills = Read<config_card_skill>(dir, "card_skill.json");
            t.Levels = Read<config_level>(dir, "level.json");
            t.ChapterStars = Read<config_chapter_star>(dir, "chapter_star.json");
            t.Gachas = Read<config_gacha>(dir, "gacha.json");
            List<config_constant> constant = Read<config_constant>(dir, "constant.json");
            t.Constant = constant.Count > 0 ? constant[0] : new config_constant();
            Console.WriteLine("[GameServer] tables from " + dir + ": " + t.Cards.Count + " cards, " + t.Levels.Count + " levels, " + t.Gachas.Count + " gacha rows");
            return t;
        }

        static List<T> Read<T>(string dir, string file) where T : new()
        {
            return ConfigTable.ReadJsonTable<T>(Path.Combine(dir, file)) ?? new List<T>();
        }

        public int VigorInit
        {
            get { return Constant.vigor_init > 0 ? Constant.vigor_init : StartValues.VigorFallback; }
        }

        public int VigorCap
        {
            get { return Constant.vigor_max > 0 ? Constant.vigor_max : VigorInit; }
        }

        public int VigorInterval
        {
            get { return Constant.vigor_recover_interval > 0 ? Constant.vigor_recover_interval : StartValues.VigorRecoverIntervalFallback; }
        }

        public int VigorRecoverNum
        {
            get { return Constant.vigor_recover_num > 0 ? Constant.vigor_recover_num : StartValues.VigorRecoverNumFallback; }
        }

        public config_card Card(int id)
        {
            return Cards.Find(c => c.id == id);
        }

        public config_level Level(int id)
        {
            return Levels.Find(l => l.id == id);
        }

        public config_card_unit Unit(int id, int lv)
        {
            return CardUnits.Find(u => u.id == id && u.level == lv);
        }

        /// <summary>
        /// The highest level of the card's rows (card_skill for a skill card, card_unit otherwise);
        /// 1 when it has none, as CardGroupPresent.GetMaxLv.
        /// </summary>
        public int MaxLv(int id)
        {
            int max = 1;
            if (Ids.IsSkillCard(id))
            {
                foreach (config_card_skill s in CardSkills)
                {
                    if (s.id == id && s.level > max)
                    {
                        max = s.level;
                    }
                }
            }
            else
            {
                foreach (config_card_unit u in CardUnits)
                {
                    if (u.id == id && u.level > max)
                    {
                        max = u.level;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// The price of reaching level lv (on that level's row): fragments and [item, count] pairs;
        /// false when there is no such row.
        /// </summary>
        public bool LevelCost(int id, int lv, out int frag, out int[][] other)
        {
            frag = 0;
            other = null;
            if (Ids.IsSkillCard(id))
            {
                config_card_skill s = CardSkills.Find(x => x.id == id && x.level == lv);
                if (s == null)
                {
                    return false;
                }
                frag = s.level_cost_frag;
                other = s.level_cost_other;
                return true;
            }
            config_card_unit u = Unit(id, lv);
            if (u == null)
            {
                return false;
            }
            frag = u.level_cost_frag;
            other = u.level_cost_other;
            return true;
        }

        public config_chapter_star ChapterStar(int chapter, int index)
        {
            return ChapterStars.Find(s => s.id == chapter && s.index == index);
        }
    }

    /// <summary>
    /// The id rules of GameUtil.GetType/GetSubType/FragId2CardId and LevelPresent.GetChapterId, kept
    /// here so the server calls nothing of the game's that logs or holds state.
    /// </summary>
    public static class Ids
    {
        public const int Gold = (int)DXSubType.Gold;
        public const int Diamond = (int)DXSubType.Diamond;
        public const int Vigor = (int)DXSubType.Vigor;

        public static int Sub(int id)
        {
            return id < 100 ? id : id / 10000;
        }

        public static bool IsCard(int id)
        {
            return id >= 100 && id / 1000000 == (int)DXType.Card;
        }

        public static bool IsFrag(int id)
        {
            return id >= 100 && id / 1000000 == (int)DXType.Frag;
        }

        public static int FragToCard(int id)
        {
            return id - 10000000;
        }

        public static bool IsSkillCard(int id)
        {
            return Sub(id) == (int)DXSubType.Skill;
        }

        public static bool IsLevel(int id)
        {
            return Sub(id) == (int)DXSubType.Level;
        }

        public static bool IsChallenge(int id)
        {
            return Sub(id) == (int)DXSubType.Challenge;
        }

        public static int ChapterOf(int levelId)
        {
            return (int)DXSubType.Chapter * 10000 + 1 + (levelId % 10000) / 100;
        }
    }

    /// <summary>
    /// The one player: profile, currencies, cards, decks, level and challenge progress, guide
    /// progress, items without a message of their own, and notice rewards waiting.
    /// </summary>
    public class PlayerProfile
    {
        public int Uid;
        public string Account;
        public string Name;
        public int Lv;
        public int Exp;
        public ulong Gold;
        public int Diamond;
        public int Vigor;
        /// <summary>
        /// Start of the running vigor recovery period (unix seconds).
        /// </summary>
        public int VigorTs;
        public int CreateTs;

        public readonly List<pbCard> Cards = new List<pbCard>();
        public readonly List<pbCardDeck> Decks = new List<pbCardDeck>();

        public int DungeonDeck;
        public readonly SortedDictionary<int, int> LevelStars = new SortedDictionary<int, int>();
        public readonly SortedDictionary<int, int> ChapterBoxes = new SortedDictionary<int, int>();
        public int IdleTakeTs;

        public int ChallengeDeck;
        public int ChallengeTimes;
        public int ChallengeDay;
        public readonly SortedDictionary<int, int> ChallengeStars = new SortedDictionary<int, int>();
        public readonly Dictionary<int, int> ChallengeScores = new Dictionary<int, int>();

        public readonly List<int> GuideGroups = new List<int>();
        public readonly Dictionary<int, int> GuideGroupStatus = new Dictionary<int, int>();
        public int GuideId;

        public readonly SortedDictionary<int, long> Items = new SortedDictionary<int, long>();
        public readonly List<int[]> NoticeRewards = new List<int[]>();

        pbUserInfo mSentInfo;

        public static PlayerProfile Create(ServerTables tables, string account, int now)
        {
            PlayerProfile p = new PlayerProfile();
            p.Uid = StartValues.Uid;
            p.Account = account;
            p.Name = StartValues.Name;
            p.Lv = StartValues.Lv;
            p.Exp = StartValues.Exp;
            p.Gold = StartValues.Gold;
            p.Diamond = StartValues.Diamond;
            p.Vigor = tables.VigorInit - StartValues.VigorSpent;
            p.VigorTs = now;
            p.CreateTs = now;
            p.IdleTakeTs = now;

            foreach (config_card c in tables.Cards)
            {
                if (p.Cards.Count >= StartValues.CardCount)
                {
                    break;
                }
                if (p.GetCard(c.id) == null)
                {
                    p.AddCard(c.id, 1);
                }
            }
            for (int d = 1; d <= StartValues.DeckPages; d++)
            {
                pbCardDeck page = new pbCardDeck();
                page.id = d;
                for (int i = 0; i < p.Cards.Count && i < StartValues.DeckSize; i++)
                {
                    page.card_list.Add(p.Cards[i].id.Value);
                }
                p.Decks.Add(page);
            }
            pbCardDeck deck = p.Decks[0];
            p.DungeonDeck = deck.id.Value;
            p.ChallengeDeck = deck.id.Value;
            p.ChallengeTimes = StartValues.ChallengeTimesPerDay;
            p.ChallengeDay = now / 86400;
            foreach (int[] pair in StartValues.NoticeRewards)
            {
                p.NoticeRewards.Add(pair);
            }
            return p;
        }

        public pbCard GetCard(int id)
        {
            return Cards.Find(c => c.id == id);
        }

        public pbCard AddCard(int id, int lv)
        {
            pbCard card = new pbCard();
            card.id = id;
            card.lv = lv;
            card.step = 0;
            card.frag = 0;
            card.queue_id = 0;
            Cards.Add(card);
            return card;
        }

        public bool Owns(int id)
        {
            pbCard c = GetCard(id);
            return c != null && c.lv.GetValueOrDefault() > 0;
        }

        public pbCardDeck GetDeck(int id)
        {
            return Decks.Find(d => d.id == id);
        }

        //---------- vigor
        /// <summary>
        /// Adds the recovery due by now: RecoverNum per Interval up to the cap; a full bar keeps no
        /// period running.
        /// </summary>
        public void RecoverVigor(ServerTables t, int now)
        {
            if (Vigor >= t.VigorCap)
            {
                VigorTs = now;
                return;
            }
            int periods = (now - VigorTs) / t.VigorInterval;
            if (periods <= 0)
            {
                return;
            }
            Vigor = (int)Math.Min(t.VigorCap, Vigor + (long)periods * t.VigorRecoverNum);
            VigorTs = Vigor >= t.VigorCap ? now : VigorTs + periods * t.VigorInterval;
        }

        public int VigorNextTs(ServerTables t)
        {
            return Vigor >= t.VigorCap ? 0 : VigorTs + t.VigorInterval;
        }

        //---------- challenge tries
        public void RefreshChallengeTimes(int now)
        {
            if (ChallengeDay != now / 86400)
            {
                ChallengeDay = now / 86400;
                ChallengeTimes = StartValues.ChallengeTimesPerDay;
            }
        }

        //---------- messages
        /// <summary>
        /// The profile as the client last got it is remembered: full gives everything, otherwise
        /// only uid and the fields changed since.
        /// </summary>
        public pbUserInfo TakeUserInfo(ServerTables t, bool full)
        {
            pbUserInfo now = new pbUserInfo();
            now.uid = Uid;
            now.name = Name;
            now.lv = Lv;
            now.exp = Exp;
            now.gold = Gold;
            now.diamond = Diamond;
            now.vigor = Vigor;
            now.vigor_next_ts = VigorNextTs(t);
            now.create_ts = CreateTs;
            pbUserInfo sent = mSentInfo;
            mSentInfo = now;
            if (full || sent == null)
            {
                return now;
            }
            pbUserInfo diff = new pbUserInfo();
            diff.uid = Uid;
            if (now.name != sent.name) diff.name = now.name;
            if (now.lv != sent.lv) diff.lv = now.lv;
            if (now.exp != sent.exp) diff.exp = now.exp;
            if (now.gold != sent.gold) diff.gold = now.gold;
            if (now.diamond != sent.diamond) diff.diamond = now.diamond;
            if (now.vigor != sent.vigor) diff.vigor = now.vigor;
            if (now.vigor_next_ts != sent.vigor_next_ts) diff.vigor_next_ts = now.vigor_next_ts;
            if (now.create_ts != sent.create_ts) diff.create_ts = now.create_ts;
            return diff;
        }

        public pbCardList CardList()
        {
            pbCardList list = new pbCardList();
            list.card_list.AddRange(Cards);
            return list;
        }

        public pbCardDeckList DeckList()
        {
            pbCardDeckList list = new pbCardDeckList();
            list.list.AddRange(Decks);
            list.list.Sort((a, b) => a.id.GetValueOrDefault().CompareTo(b.id.GetValueOrDefault()));
            return list;
        }

        public pbDungeonData DungeonData()
        {
            pbDungeonData data = new pbDungeonData();
            data.defalut_deck_id = DungeonDeck;
            foreach (KeyValuePair<int, int> kv in LevelStars)
            {
                data.dungeon_list.Add(Dungeon(kv.Key, kv.Value));
            }
            foreach (KeyValuePair<int, int> kv in ChapterBoxes)
            {
                pbKv box = new pbKv();
                box.key = kv.Key;
                box.value = kv.Value;
                data.chapter_list.Add(box);
            }
            data.idle_rewards_take_ts = IdleTakeTs;
            return data;
        }

        public pbChallengeData ChallengeData()
        {
            pbChallengeData data = new pbChallengeData();
            data.defalut_deck_id = ChallengeDeck;
            data.rest_times = ChallengeTimes;
            foreach (KeyValuePair<int, int> kv in ChallengeStars)
            {
                data.challenge_list.Add(Dungeon(kv.Key, kv.Value));
            }
            return data;
        }

        public pbGuideData GuideData()
        {
            pbGuideData data = new pbGuideData();
            data.group_list.AddRange(GuideGroups);
            data.guide_id = GuideId;
            return data;
        }

        static pbDungeon Dungeon(int id, int star)
        {
            pbDungeon d = new pbDungeon();
            d.id = id;
            d.star = star;
            return d;
        }
    }
}
