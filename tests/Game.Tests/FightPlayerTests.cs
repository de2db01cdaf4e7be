using System.Collections.Generic;
using System.Linq;
using protobuf;
using TinySkill;
using Xunit;

namespace Game.Tests
{
    // The player's side of level 1-2, or of 1-1 replayed (its guide's fixed hand is the swordsman, archer and mage of the
    // deck), on the 5 x 10 formation of FightTests; 1-1 has a star first. The first deck is saved with the cards a test
    // plays, so the hand holds exactly those cards, and is put back at the end.
    public class FightPlayerTests
    {
        static TeamModel Team => PresenterMgr.Instance.GetPresenter<TeamPresent>("team").GetModel<TeamModel>();

        static BattlePlayer Player => MapFight.Instance.localPlayer;

        static List<int> StartLevel(int level, params int[] cards)
        {
            GameHost.LogIn();
            LevelTests.Clear(16010001, 1);
            List<int> before = new List<int>(Team.GetDeck(1).card_list);
            SaveDeck(cards);
            PresenterMgr.Instance.GetPresenter<LevelPresent>("level").GetModel<LevelModel>().C2S_DungeonStart(level, 0, false);
            Assert.True(GameHost.RunUntil(() => MapFight.Instance != null && MapFight.Instance.Find<GameEnemy>().Count > 0, 20), "no enemy came");
            return before;
        }

        static void SaveDeck(IEnumerable<int> cards)
        {
            pbCardDeck deck = Team.GetDeck(1);
            deck.card_list.Clear();
            deck.card_list.AddRange(cards);
            Team.C2S_CardDeck(deck);
            Assert.True(GameHost.RunUntil(() => Host.Boot.Server.Logic.Profile.GetDeck(1).card_list.SequenceEqual(deck.card_list), 5));
        }

        static void Leave(List<int> deck)
        {
            LevelTests.BackToMain();
            SaveDeck(deck);
        }

        // The hand slot that holds the card (FightView keeps the card id first in the slot's data), once it is there and
        // affordable.
        static string Card(int id)
        {
            string slot = null;
            Assert.True(GameHost.RunUntil(() => Player.Cost >= Data.Cards[id].battle_cost[0] && (slot = Enumerable.Range(1, 4).Select(i => "Fight/HeroCard_0" + i)
                .FirstOrDefault(p => GameHost.Shown(p) is FairyGUI.GObject o && o.visible && o.data is int[] d && d[0] == id)) != null, 10), "card " + id + " not in hand");
            return slot;
        }

        static BattleHero Place(int card, int tile)
        {
            Assert.True(Host.Ui.Drag(Card(card) + " tile " + tile));
            Assert.True(GameHost.RunUntil(() => Player.GetHero(tile) != null, 3), "no hero on tile " + tile);
            return Player.GetHero(tile);
        }

        // The waves run at frame pace, for two minutes at most or until the level ends; each living enemy but the spared one
        // falls to the hero as it comes.
        static void FellEnemiesUntilTheEnd(BattleHero hero, GameEnemy spared = null)
        {
            for (float t = 0; t < 120 && !MapFight.Instance.LocalGameStage.IsFinish; t += 0.5f)
            {
                foreach (GameEnemy e in MapFight.Instance.Find<GameEnemy>(e => e != spared && !e._dead && e.hp > 0))
                    e.ApplyDamage(hero, e.hp);
                Frames.Run(0.5f);
            }
        }

        [Fact]
        public void DraggingACardOntoATilePlacesItsTroopInItsShapeForItsCost()
        {
            List<int> deck = StartLevel(16010002, 10010004);
            int spent = 0, last = Player.Cost;
            BattlePlayer.CostChange count = c => { spent += c < last ? last - c : 0; last = c; };
            Player.onCostChange += count;
            BattleHero pivot = Place(10010004, 25);
            Player.onCostChange -= count;

            // The spearman's troop (card_unit queue[0], troops_2): the pivot and one member at x + 1.
            TroopsEditor.Troops troop = Data.GetTroopByQueue(10010004, 1, Data.GetCardUnit(10010004, 1).queue[0]);
            Assert.Equal(new[] { "2,5", "3,5" }, Player.HeroList.Select(h => h.TilePos.x + "," + h.TilePos.y).OrderBy(p => p));
            Assert.True(pivot.IsPovit);
            Assert.Same(pivot, Player.GetHero(35).Povit);
            Assert.Equal(Data.Cards[10010004].battle_cost[troop.GetTroopsPeoNum() - 1], spent);
            Leave(deck);
        }

        [Fact]
        public void TheSameCardStarsAHeroUpAndItsSkillHitsAnEnemy()
        {
            List<int> deck = StartLevel(16010002, 10010001);
            BattleHero hero = Place(10010001, 25);
            // Once the card is back in the hand (its slot's arrival done) the battle menu would offer the star-up too.
            Assert.True(GameHost.RunUntil(() => ((FightView)PresenterMgr.Instance.GetView("fight")).IsCanStarLv(hero), 10));
            // The refilled slot starts one drag, not one more for each fill.
            string slot = Card(10010001);
            int starts = 0;
            MessageCenter.MessageDelivery started = kv => starts++;
            MessageCenter.AddMsgListener("OnSelectBattleHero", started);
            Assert.True(Host.Ui.Drag(slot + " tile 25"));
            MessageCenter.RemoveMsgListener("OnSelectBattleHero", started);
            Assert.Equal(1, starts);
            Assert.True(GameHost.RunUntil(() => hero.StartLv == 2, 3), "no star-up");

            // The swordsman's star-2 skill hits every enemy in range for its attack times the frame's ratio.
            config_action_attack hit = SkillData.GetSkill(13000101).frames.Select(f => f.data).OfType<config_action_attack>().First();
            Dictionary<GameEnemy, int> hp = null;
            Assert.True(GameHost.RunUntil(() =>
            {
                if (hero.state.id != EState.Skill)
                    hp = MapFight.Instance.Find<GameEnemy>().ToDictionary(e => e, e => e.hp);
                return hp.Any(e => e.Key.hp == e.Value - (int)(hero.attack() * hit.dmg_radio));
            }, 20), "the skill hit no enemy");
            Leave(deck);
        }

        [Fact]
        public void ASkillCardStunsABuffLowersDefenceAndLowHpRaisesTheSwordsmansAttack()
        {
            List<int> deck = StartLevel(16010002, 10010001, 10020001);
            BattleHero hero = Place(10010001, 25);

            GameEnemy enemy = null;
            string card = Card(10020001);
            Assert.True(GameHost.RunUntil(() => (enemy = MapFight.Instance.FindOne<GameEnemy>(e => !e._dead && e.GetMapPoint().y >= 2 && e.GetMapPoint().y <= 6)) != null, 10));
            int hp = enemy.hp;
            Assert.True(Host.Ui.Drag(card + " tile " + (enemy.GetMapPoint().x * 10 + enemy.GetMapPoint().y)));
            Assert.True(GameHost.RunUntil(() => enemy.HasState(GameBattlerState.Stop), 2), "no stun");
            Assert.True(hp - enemy.hp >= 150);

            // The armour break (buff 15000002): defence times 1 + def_factor.
            int def = enemy.defense();
            enemy.AddBuff(15000002);
            Assert.Equal((int)(def * (1f + Data.GetBuff(15000002).def_factor)), enemy.defense());

            // Passive 13000201: below half HP the swordsman gains 30% of its base attack, and loses it when healed.
            int attack = hero.attack();
            hero.ChangeHP(-hero.hp * 3 / 4);
            Assert.Equal(attack + (int)(hero.base_attack * 0.3f), hero.attack());
            hero.ChangeHP(hero.maxHp);
            Assert.Equal(attack, hero.attack());
            Leave(deck);
        }

        [Fact]
        public void AnArrowWhoseEnemyLeavesAtTheWallFliesOffTheMapAndIsGone()
        {
            List<int> deck = StartLevel(16010002, 10010002);
            BattleHero archer = Place(10010002, 25);
            // Once the archer has shot (its arrows loaded), one more bouncing arrow of its is shot at an enemy that then reaches
            // the wall and leaves the map: it meets no one.
            Assert.True(GameHost.RunUntil(() => MapFight.Instance.Find<BattleBullet>().Count > 0, 10), "the archer did not shoot");
            GameEnemy enemy = MapFight.Instance.FindOne<GameEnemy>(e => !e._dead);
            Effect shot = new Effect();
            shot.Init(archer, archer.GetNormalSkill());
            // The enemy is the shot's only target, so the one new bullet is that arrow.
            shot.skill.SkillTargets.Clear();
            shot.skill.SkillTargets.Add(enemy);
            action_bullet_shoot fire = new action_bullet_shoot();
            fire.init(shot, SkillData.GetSkill(shot.skill.data.id).frames.First(f => f.data is config_action_bullet_shoot));
            List<BattleBullet> before = MapFight.Instance.Find<BattleBullet>();
            fire.begin();
            enemy.isDeadForWall = true;
            enemy.Die();
            BattleBullet arrow = null;
            Assert.True(GameHost.RunUntil(() => (arrow = MapFight.Instance.FindOne<BattleBullet>(b => !before.Contains(b))) != null, 2), "no arrow");
            // The map spans 5 x 10 around its middle: the arrow is gone before it is 10 away.
            Assert.True(GameHost.RunUntil(() => arrow.isDestroyed || arrow.position.magnitude > 10, 5));
            Assert.True(arrow.isDestroyed, "the arrow flies on past the map's edge");
            Leave(deck);
        }

        [Fact]
        public void ARangedEnemyBornInReachOfAHeroFightsAndTheLevelEnds()
        {
            List<int> deck = StartLevel(16010001, 10010001);
            BattleHero hero = Place(10010001, 12);
            // The ranged enemy (attack range 2) is born at (1, 0), in reach of the swordsman on (1, 2), as a trigger's
            // create-enemy action spawns it; its AI tries the attack before the walk.
            List<GameEnemy> before = MapFight.Instance.Find<GameEnemy>();
            CreateEnemyExec create = new CreateEnemyExec();
            create.init(MapFight.Instance.LocalGameStage, new[] { "11009002,1,10" });
            create.exec();
            GameEnemy ranged = MapFight.Instance.FindOne<GameEnemy>(e => !before.Contains(e));

            // The waves' enemies fall as they come: only the ranged one can keep the level from ending.
            FellEnemiesUntilTheEnd(hero, ranged);
            Assert.True(MapFight.Instance.LocalGameStage.IsFinish, "the ranged enemy stayed in its birth: the level did not end");
            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Result") != null, 10), "no result");
            Assert.True(Host.Ui.Click("Result/win_btnlist/quit"));
            LevelTests.WaitForMain();
            SaveDeck(deck);
        }

        [Fact]
        public void KillingEveryEnemyWinsTheLevelWhichSettlesWithThreeStars()
        {
            List<int> deck = StartLevel(16010001, 10010001);
            BattleHero hero = Place(10010001, 25);
            lock (Host.Boot.Server.Logic.SyncRoot)
                Host.Boot.Server.Logic.Profile.LevelStars[16010001] = 1;
            // Every enemy falls to the hero as it comes, so the wall keeps its 3 hp.
            FellEnemiesUntilTheEnd(hero);
            Assert.Equal(12, Player.killEnemys.Values.Sum());

            Assert.True(GameHost.RunUntil(() => GameHost.Shown("Result") != null, 10), "no result");
            Assert.Equal("win", (GameHost.Shown("Result") as FairyGUI.GComponent).GetController("status").selectedPage);
            Assert.Equal(3, Host.Boot.Server.Logic.Profile.LevelStars[16010001]);
            Assert.Equal(3, GameHost.Shown("Result/starflaglist").asCom._children.Count(c => c.asCom.GetController("status").selectedPage == "on"));
            // The fight's end reaches analytics as a level's (fight type 1).
            Assert.Equal("1", ThinkingAnalytics.ThinkingAnalyticsAPI.Recorded.Last(c => c.Name == "fight_result").Properties["fight_type"].ToString());
            Assert.True(Host.Ui.Click("Result/win_btnlist/quit"));
            LevelTests.WaitForMain();
            SaveDeck(deck);
        }
    }
}
