/*
 * Drives the battle screen's FairyGUI layer. It binds the fight component's named children and
 * lays out a hand of up to four card slots. Slots are fed from a queue of upcoming card ids, and
 * the view shows cost, HP, waves, boss warnings, damage popups and time-stop state pushed from
 * MapFight and the local player. Init plays the opening transition, which runs InitData; InitData
 * builds the hand through ResetCardBag, ResetCardGroup and AddTowers, and sets fightInitSuc, which
 * gates all card input, only after the deal animation ends. Playing a card goes through
 * RemoveCard, which frees the slot and queues the card, then SetCardInBag and RefreshNextCard
 * refill free slots one at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using protobuf;

public class FightView : BaseView
{
    /// <summary>
    /// Presenter handed to Init; kept for the view's lifetime.
    /// </summary>
    private Presenter _present;
    public GButton BtnBg;
    public GButton bottom;
    public GTextField normalDamageText;
    public GTextField repressDamageText;
    public GTextField criticalDamageText;
    public GProgressBar bossHp;
    public GTextField playerHpText;
    public GTextField goldText;
    public GLoader goldIcon;
    public GProgressBar goldBar;
    public GComponent goldAniT;
    public GComponent goldAniK;
    public GProgressBar boNumBar;
    public GImage boNumImg;
    public GTextField battleNumText;
    public GTextField killNumText;
    public GTextField gameTimeLab;
    public GGroup bossComingTips;
    public GButton newMonsterTips;
    public GComponent cardInfoTips;
    public GComponent readyCountDownComp;
    public GButton btnMenu;    
    public GButton btnHandBook;
    public GButton btnStarUp;
    public GGroup giveUpArea;
    public GLoader enemyBossImg;
    public GComponent nextCard;
    public GLoader nextCardIcon;
    public GLoader nextCardRace;
    public GButton cachePauseBtn;
    public GProgressBar cachePauseBar;
    public Controller cachePauseCtrl;
    public Controller cachePauseCountTimeCtrl;
    public GGroup cachePauseGroup;
    public GTextField cachePauseCountTimeLab;
    public GComponent pausePop;
    public Controller pausePopCtrl;
    public GButton resumeBtn;
    public GButton exitBtn;
    public GButton againBtn;
    public GComponent battleMenu;
    public GButton btnStarLv;
    public GButton btnCancel;
    public GTextField starlv_cost;
    public GTextField reback_cost;

    public GTextField labName;

    /// <summary>
    /// Cards dealt straight into the hand at reset, in slot order; cleared by each ResetCardGroup.
    /// </summary>
    private List<config_card> curCards;
    /// <summary>
    /// Pool that NextCard draws from: the whole default deck, or, when the level has a spec_deck,
    /// only the spec_deck cards that are also in that deck.
    /// </summary>
    private List<config_card> allCards;
    /// <summary>
    /// Player's pbCard for each id in the default deck, keyed by card id. It supplies the level and
    /// queue id that every cost lookup needs, so AddTowers and CopyHeroCard expect every card they
    /// show to have an entry.
    /// </summary>
    private Dictionary<int, pbCard> allCardDic;
    /// <summary>
    /// FIFO queue of card ids waiting for a free slot. Index 0 is shown as the next card and is the
    /// next one dealt, and RemoveCard appends played cards at the end.
    /// </summary>
    private List<int> _nextCardId;

    /// <summary>
    /// Per-slot fill order: 0 means the slot holds a card, and a non-zero value marks a free slot,
    /// with smaller values filled first. With four slots, ResetCardBag writes [1,2,3,4], and four
    /// AddTowers calls, each followed by RefreshCardIndex, end at [0,0,0,0].
    /// </summary>
    private int[] cardFlags;
    /// <summary>
    /// Card id held by each slot, 0 for an empty slot; indexed the same way as cardFlags and
    /// cardComps.
    /// </summary>
    private int[] cardIds;    
    /// <summary>
    /// One card component per slot, length maxBagCount; ResetCardBag fills only the first four
    /// entries.
    /// </summary>
    private GComponent[] cardComps;
    /// <summary>
    /// The four background slot components, all four always looked up whatever maxBagCount is.
    /// </summary>
    private GComponent[] cardBgComps;
    /// <summary>
    /// Number of playable slots: the spec_deck length, or the default deck size capped at
    /// mapData.cardMaxNum.
    /// </summary>
    private int maxBagCount;

    private HeroInfo heroInfo;
    private SkillInfo skillInfo;

    /// <summary>
    /// Set while a card drag is in progress and cleared on touch end; it stops the long-press info
    /// box and RefreshCost's star-flag pass.
    /// </summary>
    private bool isDraging;

    /// <summary>
    /// One long-press gesture per slot component. Having an entry also marks that the slot's touch
    /// begin and end handlers were already added.
    /// </summary>
    private Dictionary<GComponent, LongPressGesture> cardGestures = new Dictionary<GComponent, LongPressGesture>();

    /// <summary>
    /// Damage popups still on screen; ShowDamageAni removes each one when its transition ends and
    /// clears the whole list once it holds more than five.
    /// </summary>
    private List<GComponent> dmgComps;

    /// <summary>
    /// False while the hand is being dealt; card drag, touch and long-press handlers return early
    /// until the deal or countdown callback sets it.
    /// </summary>
    private bool fightInitSuc = false;
    private TeamModel teamM;
    private CardGroupModel _cardGroupM;
    private LevelModel levelM;
    private LevelPresent LevelP;

    /// <summary>
    /// Slot index of the last card whose drag actually started; ShowLine uses it for the line's
    /// start point.
    /// </summary>
    private int ind;
    /// <summary>
    /// Set on the first Init of a guide map so later Init calls skip the start transition and
    /// InitData.
    /// </summary>
    private bool isSkipInitData = false;
    /// <summary>
    /// Set at the end of the first InitData on a guide map so later runs skip the deal transition.
    /// </summary>
    private bool isSkipAddCardAni = false;
    public bool isClickBattleMenu = false;
    /// <summary>
    /// True while the boss warning sequence runs; the background, pause and time-stop clicks are
    /// ignored meanwhile.
    /// </summary>
    private bool isShowMonsterComing = false;
    /// <summary>
    /// True only after the unit menu's open transition has finished, so the close-on-click checks
    /// ignore a menu that is still animating in.
    /// </summary>
    private bool battleMenuShowSuc;

    /// <summary>
    /// Allocates the card lists once; their per-fight contents are cleared in ResetCardGroup, not
    /// here.
    /// </summary>
    public FightView(string name) : base(name)
    {
        curCards = new List<config_card>();
        allCards = new List<config_card>();
        allCardDic = new Dictionary<int, pbCard>();
        _nextCardId = new List<int>();
        removeCards = new List<int>();
    }

    /// <summary>
    /// Runs InitOnce before base.Init, so the open and close handlers are subscribed before the
    /// base view is set up.
    /// </summary>
    public override bool Init(string name, Presenter pre)
    {
        _present = pre;
        InitOnce();
        return base.Init(name, pre);
    }

    /// <summary>
    /// Subscribes the open and close handlers and caches the team, card-group and level models that
    /// ResetCardGroup and ResetCardBag read.
    /// </summary>
    private void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
        teamM = PresenterMgr.Instance.GetPresenter<TeamPresent>("team").GetModel<TeamModel>();
        _cardGroupM = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
        LevelP = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");
        levelM = LevelP.GetModel<LevelModel>();

    }
    /// <summary>
    /// Re-resolves every named child on each open, so the fields always point at the current
    /// component tree; Init and InitData read these fields and need this to have run first.
    /// </summary>
    private void OnViewOpen(BaseView v)
    {
        BtnBg = FGUIComp.GetChild("btnBg").asButton;
        bottom = FGUIComp.GetChild("cardgroupbtm").asButton;
        normalDamageText = FGUIComp.GetChild("norblood").asTextField;
        repressDamageText = FGUIComp.GetChild("attributeblood").asTextField;
        criticalDamageText = FGUIComp.GetChild("critblood").asTextField;
        GGroup gold = FGUIComp.GetChild("money").asGroup;
        goldText = FGUIComp.GetChildInGroup(gold, "moneynum").asTextField;
        goldIcon = FGUIComp.GetChildInGroup(gold, "icon_money").asLoader;
        goldBar = FGUIComp.GetChildInGroup(gold, "producetime").asProgress;
        goldAniK = FGUIComp.GetChild("n93").asCom;
        goldAniT = FGUIComp.GetChild("addmoney").asCom;
        GGroup playerHP = FGUIComp.GetChild("playerHP").asGroup;
        playerHpText = FGUIComp.GetChildInGroup(playerHP, "HPnum").asTextField;
        battleNumText = FGUIComp.GetChild("teamnum").asTextField;
        killNumText = FGUIComp.GetChild("killnum").asTextField;
        gameTimeLab = FGUIComp.GetChild("gametime").asTextField;
        boNumBar = FGUIComp.GetChild("progress").asProgress;
        boNumImg = boNumBar.GetChild("bar1").asImage;
        enemyBossImg = FGUIComp.GetChild("last_icon").asLoader;

        bossComingTips = FGUIComp.GetChild("bosswarning").asGroup;
        cardInfoTips = FGUIComp.GetChild("heroinfobox").asCom;
        heroInfo = new HeroInfo(cardInfoTips);
        skillInfo = new SkillInfo(cardInfoTips);
        btnMenu = FGUIComp.GetChild("btn_pause").asButton;
        btnStarUp = FGUIComp.GetChild("btn_upgrade").asButton;
        btnHandBook = FGUIComp.GetChild("btn_book").asButton;
        newMonsterTips = FGUIComp.GetChild("newmonster").asButton;
        giveUpArea = FGUIComp.GetChild("discardarea").asGroup;
        nextCard = FGUIComp.GetChild("nextcard").asCom;
        nextCardIcon = nextCard.GetChild("n13").asLoader;
        nextCardRace = nextCard.GetChild("n24").asLoader;
        cachePauseBtn = FGUIComp.GetChild("btn_heromove").asButton;
        cachePauseBar = cachePauseBtn.GetChild("energybar").asProgress;
        cachePauseCtrl = cachePauseBtn.GetController("status");
        cachePauseCountTimeCtrl = FGUIComp.GetController("move");
        cachePauseGroup = FGUIComp.GetChild("timepause").asGroup;
        cachePauseCountTimeLab = FGUIComp.GetChildInGroup(cachePauseGroup, "time").asTextField;
        pausePop = FGUIComp.GetChild("pausepop").asCom;
        pausePopCtrl = FGUIComp.GetController("pause");
        exitBtn = pausePop.GetChild("btn_exit").asButton;
        resumeBtn = pausePop.GetChild("btn_continue").asButton;
        againBtn = pausePop.GetChild("btn_return").asButton;
        readyCountDownComp = FGUIComp.GetChild("n94").asCom;
        bossHp = FGUIComp.GetChild("BossHP").asProgress;
        battleMenu = FGUIComp.GetChild("list").asCom;
        btnStarLv = battleMenu.GetChild("btn_upgrade2").asButton;
        btnCancel = battleMenu.GetChild("btn_cancel").asButton;

        labName = battleMenu.GetChild("lab_name").asTextField;
        starlv_cost = btnStarLv.GetChild("costnum").asTextField;
        reback_cost = btnCancel.GetChild("costnum").asTextField;

        // "fight" opens twice (hidden while loading, then shown), so the handlers are set, not
        // added, and each click runs once.
        BtnBg.onClick.Set(() =>
        {
            // While the boss warning runs, taps on the background do nothing.
            if (isShowMonsterComing)
            {
                return;
            }
            // ShowBattleMenu with the default isShow of false hides the menu, so a tap on the
            // background closes an open unit menu.
            if (battleMenuShowSuc && battleMenu.visible)
            {
                ShowBattleMenu(curHero);
            }
           
        });
        btnMenu.onClick.Set(() =>
        {
            if (isShowMonsterComing)
            {
                return;
            }
            if (battleMenuShowSuc && battleMenu.visible)
            {
                ShowBattleMenu(curHero);
            }
           
            // Index 1 shows the pause popup; resumeBtn and Init set it back to 0.
            pausePopCtrl.SetSelectedIndex(1);
            GameMap.Instance.PauseAll();

           
        });
        bottom.onDrop.Set((context) =>
        {
            // Dropping a dragged card on the bottom bar cancels the drag, so the card is not
            // placed.
            SoundMgr.Instance.PlaySoundEffect(181007);
            UIDragManager.inst.Cancel();
        });
        cachePauseBtn.onClick.Set(() =>
        {
            if (isShowMonsterComing)
            {
                return;
            }
            if (battleMenuShowSuc && battleMenu.visible)
            {
                ShowBattleMenu(curHero);
            }
            
            // Closes any open unit menu first, then toggles time-stop through
            // ChangeCachePauseState.
            ChangeCachePauseState();
        });
        resumeBtn.onClick.Set(() =>
        {
            pausePopCtrl.SetSelectedIndex(0);
            GameMap.Instance.ResumeAll();
        });
        exitBtn.onClick.Set(() =>
        {
            // Exit hides the popup and resumes before ending the map, and removes the player
            // handlers so cost and HP events stop reaching this view.
            pausePopCtrl.SetSelectedIndex(0);
            GameMap.Instance.ResumeAll();
            MapFight.Instance.localPlayer.onCostChange -= OnCostChange;
            MapFight.Instance.localPlayer.onCostChangeAni -= OnCostChangeAni;
            MapFight.Instance.localPlayer.onHpChange -= OnHpChange;
            GameMap.Instance.EndMap();
        });
        againBtn.onClick.Set(() =>
        {
            // Leaves pausePopCtrl as it is; Init sets it back to 0 when the fight restarts.
            GameMap.Instance.ResumeAll();
            MapFight.Instance.AgainGame();
        });

    }
    /// <summary>
    /// Removes the handlers AddDelegate added; the null checks cover a close after MapFight or its
    /// player is gone.
    /// </summary>
    private void OnViewClose(BaseView v)
    {
        if (MapFight.Instance != null && MapFight.Instance.localPlayer != null)
        {
            MapFight.Instance.localPlayer.onCostChange -= OnCostChange;
            MapFight.Instance.localPlayer.onCostChangeAni -= OnCostChangeAni;
            MapFight.Instance.localPlayer.onHpChange -= OnHpChange;
        }
    }

    /// <summary>
    /// Cancels any drag in progress once the end transition finishes.
    /// </summary>
    public void IntoFightResult()
    {
        FGUIComp.GetTransition("end").Play(()=> {
            UIDragManager.inst.Cancel();
        });
    }

    /// <summary>
    /// Starts a fight. On a normal map the start transition runs and then InitData. On a guide map
    /// the first call still runs InitData, but sets isSkipInitData first, so InitData skips the
    /// countdown; OnFightInitSuc is sent at once, and later calls skip InitData entirely. Cost and
    /// handlers are refreshed on every call.
    /// </summary>
    public void Init()
    {
        BtnBg.touchable = true;
        pausePopCtrl.SetSelectedIndex(0);
        if (!isSkipInitData)
        {
            FGUIComp.GetTransition("start").Play(() =>
            {
                InitData();
            });
        }
        if (MapFight.Instance.GetType() == typeof(MapGuide))
        {
            isSkipInitData = true;
            MessageCenter.SendMessage("OnFightInitSuc");
        }
        RefreshCost(MapFight.Instance.localPlayer.Cost);
        AddDelegate();
        SoundMgr.Instance.PlaySoundEffect(180006);
    }

    /// <summary>
    /// Uses +=, so every call adds another subscription; exitBtn and OnViewClose remove them.
    /// </summary>
    public void AddDelegate() {
        MapFight.Instance.localPlayer.onCostChange += OnCostChange;
        MapFight.Instance.localPlayer.onHpChange += OnHpChange;
        MapFight.Instance.localPlayer.onCostChangeAni += OnCostChangeAni;
    }

    /// <summary>
    /// Shows the first stage's boss warning and new-monster tip, then the wave markers. With four
    /// stages, markers for stages 0 to 2 go at width/3 times their index on the bar, and the last
    /// stage's ui_sign goes on enemyBossImg; a single-stage level hides both the bar and the image.
    /// </summary>
    public void InitWaveInfo()
    {
        if (MapFight.Instance != null)
        {
            if (MapFight.Instance.LocalGameStage != null)
            {
                FightStage fs = MapFight.Instance.LocalGameStage as FightStage;
                ShowOrHideBossComing(fs.first_stage.tip);
                if (fs.first_stage.ui_new_tip > 0)
                {
                    ShowNewMonster(fs.first_stage.ui_new_tip);
                }
                int stageCount = MapFight.Instance.levelConfig.stages.Length;
                boNumBar.visible = stageCount > 1;
                for (int i = 0; i < stageCount - 1; i++)
                {
                    config_stage config = Data.Stages[MapFight.Instance.levelConfig.stages[i]];
                    if (!string.IsNullOrEmpty(config.ui_sign))
                    {
                        ShowSirIcon(i, stageCount - 1, config.ui_sign);
                    }
                }
                config_stage last_config = Data.Stages[MapFight.Instance.levelConfig.stages[stageCount - 1]];
                if (!string.IsNullOrEmpty(last_config.ui_sign))
                {
                    enemyBossImg.visible = stageCount > 1;
                    enemyBossImg.url = last_config.ui_sign;
                }
                else
                {
                    enemyBossImg.visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Shows a "+val" pop for a cost gain: goldAniK when isAuto is set, goldAniT otherwise, hidden
    /// again when its transition ends. Zero or negative values show nothing.
    /// </summary>
    private void OnCostChangeAni(int val, bool isAuto)
    {
        if (val <= 0) return;
      
        if (isAuto)
        {
            goldAniK.visible = true;
            goldAniK.GetChild("crystal").asTextField.text = string.Format("+{0}", val);

            goldAniK.GetTransition("t0").Play(() =>
            {
                goldAniK.visible = false;
            });
        }
        else {
            goldAniT.visible = true;
            goldAniT.GetChild("crystal").asTextField.text = string.Format("+{0}", val);

            goldAniT.GetTransition("t0").Play(() =>
            {
                goldAniT.visible = false;
            });
        }

    }

    private void OnCostChange(int cost)
    {
        RefreshCost(cost);
    }

    private void OnHpChange(int hp)
    {
        RefreshHp(hp);
    }

    /// <summary>
    /// Builds the hand and the queue. On a spec_deck level, maxBagCount equals the spec_deck length
    /// and resCards is filtered from spec_deck, so every card goes straight to a slot. Otherwise up
    /// to twice maxBagCount cards are drawn by weight, and any beyond maxBagCount are queued.
    /// </summary>
    private void ResetCardGroup()
    {
        removeCards.Clear();
        curCards.Clear();
        allCards.Clear();
        allCardDic.Clear();
        Data.CardBag.Clear();
        _nextCardId.Clear();
        boNumImg.visible = true;
        RefreshBoNum(0, 100);
        List<config_card> resCards = new List<config_card>();
        if (MapFight.Instance.levelConfig.spec_deck.Length != 0) {
            int defaultDeckId = levelM.allDungeonData.defalut_deck_id.GetValueOrDefault();
            // Deck ids are 1-based: defalut_deck_id 1 reads list[0]. An unset id gives index -1.
            List<int> cardIds =  teamM.CardList.list[defaultDeckId - 1].card_list;
            for (int i = 0; i < cardIds.Count; i++)
            {
                allCardDic.Add(cardIds[i], _cardGroupM.GetCard(cardIds[i]));
            }
            int matchCardCount = MapFight.Instance.levelConfig.spec_deck.Length;

            for (int i = 0; i < matchCardCount; i++)
            {
                int confCardId = MapFight.Instance.levelConfig.spec_deck[i];
                // Spec_deck ids the player doesn't own are skipped, so they leave their slots
                // empty and are never drawn.
                if (allCardDic.ContainsKey(confCardId))
                {
                    config_card card = Data.Cards[confCardId];
                    resCards.Add(card);
                    allCards.Add(card);
                }
            }
                
        }
        else {
            int defaultDeckId = levelM.allDungeonData.defalut_deck_id.GetValueOrDefault();
            List<int> cardIds = teamM.CardList.list[defaultDeckId - 1].card_list;
            for (int i = 0; i < cardIds.Count; i++)
            {
                allCards.Add(Data.Cards[cardIds[i]]);
                allCardDic.Add(cardIds[i], _cardGroupM.GetCard(cardIds[i]) );
            }
            // GetCardList returns min(requested, available) cards in weighted random order.
            resCards = GetCardList(allCards, maxBagCount * 2);
        }
        
        // Example: deck of 6 and cardMaxNum 4 gives maxBagCount 4; 8 are requested and 6 come
        // back, so 4 go to slots and 2 to the queue. A deck of 4 or fewer fills the slots with
        // nothing queued.
        if (resCards.Count > maxBagCount)
        {
            for (int i = 0; i < maxBagCount; i++)
            {
                curCards.Add(resCards[i]);
                cardIds[i] = resCards[i].id;
            }
            for (int i = maxBagCount; i < resCards.Count; i++)
            {
                _nextCardId.Add(resCards[i].id);
            }
        }
        else
        {
            for (int i = 0; i < resCards.Count; i++)
            {
                curCards.Add(resCards[i]);
                Data.CardBag.Add(resCards[i].id);
                cardIds[i] = resCards[i].id;
            }
        }

    }

    /// <summary>
    /// Builds a random permutation by inserting each item at a random position among those already
    /// placed; the input list is left unchanged.
    /// </summary>
    private List<T> RandomSortList<T>(List<T> ListT)
    {
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            newList.Insert(random.Next(newList.Count + 1), item);
        }
        return newList;
    }

    /// <summary>
    /// Resets labels and the hand, then deals. fightInitSuc is set false before AddTowers so no
    /// card input is accepted until the deal transition, and on normal maps the countdown, has
    /// finished.
    /// </summary>
    private void InitData()
    {
        cardInfoTips.visible = false;
        btnStarUp.visible = false;
        giveUpArea.visible = false;
        normalDamageText.text = "";
        repressDamageText.text = "";
        criticalDamageText.text = "";
        killNumText.text = "";
        battleNumText.text = "";      
        ShowOrHideBossComing();
        goldIcon.url = Data.Items[99].icon;

        dmgComps = new List<GComponent>();

        ResetCardBag();
        ResetCardGroup();
        // Cleared after the reset and before the slots are filled, so no card handler acts on a
        // half-built hand.
        fightInitSuc = false;

        for (int i = 0; i < curCards.Count; i++)
        {
            AddTowers(curCards[i].id, i);
        }

        // On a guide map these buttons appear only when the guide allows time-stop or pausing.
        cachePauseBtn.visible =  MapGuide.Instance == null || MapGuide.Instance.CheckFightCanTimeStop();
        btnMenu.visible = MapGuide.Instance == null || MapGuide.Instance.CheckFightCanStop(); 

        // Status index 0 shows time-stop as ready, 1 as recharging; ChangeCachePauseState uses 2
        // while it is active.
        if (MapFight.Instance.isCouldIntoCachePause)
        {
            cachePauseCtrl.SetSelectedIndex(0);
        }
        else if (!MapFight.Instance.isCouldIntoCachePause)
        {
            cachePauseCtrl.SetSelectedIndex(1);
        }
        cachePauseCountTimeCtrl.SetSelectedIndex(0);

        if (!isSkipAddCardAni)
        {
            // Once the deal transition ends, the queue head is shown and may be dealt. On a normal
            // map the countdown then plays before wave info and input are enabled.
            FGUIComp.GetTransition("sendcard_start").Play(() =>
            {
                nextCard.visible = true;
                RefreshNextCard();
                if (!isSkipInitData)
                {
                    readyCountDownComp.visible = true;
                    readyCountDownComp.GetTransition("t0").Play(() =>
                    {
                        InitWaveInfo();
                        readyCountDownComp.visible = false;
                        fightInitSuc = true;
                        MessageCenter.SendMessage("OnFightInitSuc");
                    });
                }
                else
                {
                    fightInitSuc = true;
                }
            });
        }
        // On a guide map, wave info is shown at once instead of after the countdown.
        if(MapFight.Instance.GetType() == typeof(MapGuide))
        {
            isSkipAddCardAni = true;
            InitWaveInfo();
        }
    }

    /// <summary>
    /// If the queue has cards, shows its head and deals it when a slot is free; OnSetCardAni calls
    /// back here after each deal, so free slots fill one after another until none is free or the
    /// queue is empty.
    /// </summary>
    public void RefreshNextCard()
    {
        if (_nextCardId.Count > 0)
        {
            ShowNextCard(_nextCardId[0]);
            if (GetFreeCardIndex() >= 0)
            {
                SetCardInBag();
            }
        }
        else
        {
            ShowNextCard();
        }
    }

    /// <summary>
    /// Fills slot ind with cardId: stores the card's data, sets cost and graphics, and adds drag,
    /// touch and long-press handling. Afterwards it marks the slot occupied and calls
    /// RefreshCardIndex, which shifts the free-slot order.
    /// </summary>
    private void AddTowers(int cardId, int ind)
    {
        
        if (ind >= 0)
        {
            GComponent heroItem = cardComps[ind];
            if (heroItem != null && !MapFight.Instance.isGameResult)
            {
                heroItem.visible = true;
                heroItem.draggable = true;
                // Slot data layout: [0] card id, [1] level, [2] queue id (0 for skills), [3] level
                // again (read as star level by the long-press box), [4] slot index, [5] attack
                // area.
                int[] data = new int[6];

                data[0] = cardId;
                data[1] = allCardDic[cardId].lv.Value;
    
                int initPower = 0;
                var heroStatus = heroItem.GetController("status");
                if (GameUtil.GetSubType(cardId) == DXSubType.Skill)
                {
                    var conf = Data.GetSkillUnit(cardId, allCardDic[cardId].lv.Value);                        
                    data[2] = 0;
                    data[5] = conf.att_area;
                    heroStatus.SetSelectedIndex(0);
                }
                else {
                    var conf =  Data.GetCardUnit(cardId, allCardDic[cardId].lv.Value);
                    // A queue id of 0 on the player's card means none was chosen, so the unit
                    // config's first queue is used.
                    if (allCardDic[cardId].queue_id.GetValueOrDefault() == 0)
                    {
                        data[2] = conf.queue[0];
                    }
                    else {
                        data[2] = allCardDic[cardId].queue_id.GetValueOrDefault();
                    }
                    RefreshFormation(heroItem, data[0], data[1], data[2]);
                    // Cost index is the troop's head count minus one: a troop of 3 reads
                    // battle_cost[2]. Skills keep index 0.
                    initPower = Data.GetTroopByQueue(cardId, data[1], data[2]).GetTroopsPeoNum() -1 ;
                    heroStatus.SetSelectedIndex(1);
                    data[5] = conf.att_area;
                }
                
                data[3] = allCardDic[cardId].lv.Value;
                data[4] = ind;
                heroItem.data = data;
                heroItem.gameObjectName = "" + cardId;

                config_card card = Data.Cards[cardId];
                heroItem.GetChild("moneynum").asTextField.text = string.Format("{0}", card.battle_cost[initPower]);
                if(MapFight.Instance.localPlayer != null)
                {
                    // The card is greyed while the player's cost is below its price.
                    heroItem.grayed = MapFight.Instance.localPlayer.Cost < card.battle_cost[initPower];
                }
                else
                {
                    heroItem.grayed = false;
                }

                GLoader heroIcon = heroItem.GetChild("hero").asLoader;
                GLoader costIcon = heroItem.GetChild("icon_money").asLoader;
                GLoader btmCardBtm = heroItem.GetChild("btm_card").asLoader;
                GLoader btmSkillBtm = heroItem.GetChild("skillbtm").asLoader;
                GLoader btmFomationQuality = heroItem.GetChild("formationbtmquality").asLoader;
                GLoader btmName = heroItem.GetChild("btm_name").asLoader;
                GTextField nameLab = heroItem.GetChild("name").asTextField;

                heroIcon.url = string.Format("{0}", card.avatar);
                costIcon.url = Data.Items[99].icon;
                btmCardBtm.url = string.Format("ui://Common/Ui_Common_icon_cardbtm_00{0}", card.quality);
                btmSkillBtm.url = string.Format("ui://Common/Ui_Common_icon_cardskillbtm_00{0}", card.quality);
                btmFomationQuality.url = string.Format("ui://Common/Ui_Common_icon_cardformationgbtm_00{0}", card.quality);
                btmName.url = string.Format("ui://Common/Ui_Common_icon_cardinfo_00{0}", card.quality);
                nameLab.text = card.name;

                //卡牌拖拽

                heroItem.onDragStart.Set((context) =>
                {
                    // Starting a drag closes any open unit menu first.
                    if(battleMenuShowSuc && battleMenu.visible)
                    {
                        ShowBattleMenu(curHero);
                    }
                        
                    if (!fightInitSuc)
                    {
                        return;
                    }
                    // PreventDefault stops the component's own drag. The card is dragged through
                    // UIDragManager instead, and only when the player can afford it.
                    context.PreventDefault();

                    // Every slot is made untouchable during the drag; touch end turns them back
                    // on.
                    foreach (var cardComp in cardComps)
                    {
                        cardComp.touchable = false;
                    }

                    isDraging = true;
                    context.PreventDefault();

                    // 移动，则展示对应目标UI
                    MessageCenter.SendMessage("OnSelectBattleHero");
                    int[] newData = (int[])heroItem.data;
                    config_card newCard = Data.Cards[newData[0]];
                          

                    int pow = 0;
                    //处理技能情况
                  
                    if (GameUtil.GetSubType(newData[0]) != DXSubType.Skill) {
                        pow= Data.GetTroopByQueue(newData[0], newData[1], newData[2]).GetTroopsPeoNum() - 1;
                    }
                    if (MapFight.Instance.localPlayer.Cost >= newCard.battle_cost[pow])
                    {
                        UIDragManager.inst.StartDrag(heroItem, heroIcon.icon, heroIcon.icon, bottom, (int)context.data);
                        // Records which slot started the drag, for ShowLine.
                        this.ind = ind;
                    }

                });

                // The touch handlers are added on a slot's first fill only: Set would also take off the
                // handlers that draggable adds to the same events.
                if (!cardGestures.ContainsKey(heroItem))
                {
                    // Touching a card closes the unit menu, and during time-stop shows a tip while
                    // the card is touched.
                    heroItem.onTouchBegin.Add((context) =>
                    {
                        if (battleMenuShowSuc && battleMenu.visible)
                        {
                            ShowBattleMenu(curHero);
                        }

                        if (!fightInitSuc)
                        {
                            return;
                        }
                        if (MapFight.Instance.isCachePause)
                        {
                            TipsManager.inst.ShowTipsByCode("fight_timestop_tips");
                        }
                    });

                    // Touch end always re-enables every slot, whether or not a drag started.
                    heroItem.onTouchEnd.Add((context) =>
                    {
                        if (!fightInitSuc)
                        {
                            return;
                        }
                        isDraging = false;
                        foreach (var cardComp in cardComps)
                        {
                            cardComp.touchable = true;
                        }
                    });
                }

                GLoader raceIcon = heroItem.GetChild("attribute").asLoader;
                if (GameUtil.GetSubType(cardId) != DXSubType.Skill)
                {
                    Data.GetCardUnit(card.id);
                    // The race icon url uses race + 1: race 0 loads the "_01" icon. Skills show no
                    // race icon.
                    raceIcon.url = string.Format("ui://Common/Ui_Common_icon_attribute_0{0}", card.race + 1);
                }
                // Marks the slot occupied and records its card for cost checks and
                // GetCardIndexById.
                cardFlags[ind] = 0;
                cardIds[ind] = cardId;

                LongPressGesture oldGesture;
                // A refilled slot disposes its old gesture before a new one is built, so only one
                // long-press is live per slot.
                if (cardGestures.TryGetValue(heroItem, out oldGesture))
                {
                    oldGesture.Dispose();
                }
                LongPressGesture g = new LongPressGesture(heroItem);
                cardGestures[heroItem] = g;
                // once makes the gesture fire a single time per press, and trigger sets the hold
                // time in seconds before onAction fires.
                g.once = true;
                g.trigger = 0.05f;

                g.onAction.Add((context) =>
                {
                    if (!fightInitSuc)
                    {
                        return;
                    }
                    if (!isDraging)
                    {
                        // Reads the slot's current data rather than the captured cardId, since the
                        // slot may have been refilled.
                        int[] curData = (int[])heroItem.data;
                        int id = curData[0];
                        int lv = curData[1];
                        int starLv = curData[3];
                        cardInfoTips.visible = true;
                        FGUIComp.GetTransition("messagebox").Play();
                        Controller infoTipsStatus = cardInfoTips.GetController("status");
                        if (GameUtil.GetSubType(curData[0]) == DXSubType.Skill)
                        {
                            infoTipsStatus.SetSelectedIndex(1);
                            skillInfo.RefreshSkillData(Data.Cards[id], starLv, lv);
                        }
                        else {
                            infoTipsStatus.SetSelectedIndex(0);
                            heroInfo.RefreshHeroData(Data.Cards[id], starLv, lv);
                        }
                       
                    }
                });

                // Releasing a long press hides the info box.
                g.onEnd.Add((context) =>
                {
                    if (!fightInitSuc)
                    {
                        return;
                    }
                    isDraging = false;
                    HideCardInfoTips();
                });
            }
            else
            {
                Debug.LogError("找不到heroitem");
                if (heroItem != null)
                {
                    heroItem.visible = false;
                }
            }
        }
        // Runs even when ind is negative or the slot is missing, so the free-slot order still
        // shifts.
        RefreshCardIndex();
    }

    public void HideCardInfoTips() {
        cardInfoTips.visible = false;
    }

    /// <summary>
    /// Sets the slot count and the initial fill order (slot i gets flag i + 1), and shows only the
    /// first maxBagCount of the four slot components.
    /// </summary>
    private void ResetCardBag()
    {
        
        if (MapFight.Instance.levelConfig.spec_deck.Length != 0)
        {
            maxBagCount = MapFight.Instance.levelConfig.spec_deck.Length;
        }
        else
        {
            int defaultDeckId = levelM.allDungeonData.defalut_deck_id.GetValueOrDefault();
            int cardCount = teamM.CardList.list[defaultDeckId - 1].card_list.Count;
            if (cardCount > MapFight.Instance.mapData.cardMaxNum)
            {
                cardCount = MapFight.Instance.mapData.cardMaxNum;
            }
            maxBagCount = cardCount;
        }

        // 初始化卡牌位置
        cardFlags = new int[maxBagCount];
        cardIds = new int[maxBagCount];
        cardComps = new GComponent[maxBagCount];
        int allCardCount = 4;
        cardBgComps = new GComponent[allCardCount];
        for (int i = 0; i < maxBagCount; i++)
        {
            cardFlags[i] = i + 1;
            cardIds[i] = 0;
        }
        for (int i = 0; i < allCardCount; i++)
        {
            var bgComp = FGUIComp.GetChild("cardslot0" + (i + 1)).asCom;
            cardBgComps[i] = bgComp;
            // Background status 0 marks a usable slot, 1 an unused one.
            bgComp.GetController("status").SetSelectedIndex(i < maxBagCount ? 0 : 1);
            var fcomp = FGUIComp.GetChild(string.Format("HeroCard_0{0}", i + 1)).asCom;
            fcomp.visible = i < maxBagCount;
            if (i < maxBagCount)
            {
                cardComps[i] = fcomp;
            }
        }
        // Disposes leftover damage popups from the tracked list.
        if (dmgComps.Count > 0)
        {
            for (int i = 0; i < dmgComps.Count; i++)
            {
                FGUIComp.RemoveChild(dmgComps[i]);
                dmgComps[i].Dispose();
            }
            dmgComps.Clear();
        }
    }

    /// <summary>
    /// Deals the queue head into a free slot; callers are expected to have a free slot ready.
    /// </summary>
    public void SetCardInBag()
    {
        if (_nextCardId.Count>0)
        {     
            OnSetCardAni(_nextCardId[0]);
        }
    }

    /// <summary>
    /// Records the card in Data.CardBag, hides the next-card preview and plays slot index+1's deal
    /// transition. Only when that ends is the slot filled, the card removed from the queue and the
    /// next deal tried, so the queue head stays in place while the animation plays.
    /// </summary>
    public void OnSetCardAni(int cardId)
    {
        Data.CardBag.Add(cardId);
        nextCard.visible = false;
        nextCardIcon.visible = false;
        nextCardRace.visible = false;
        int index = GetFreeCardIndex();
        cardComps[index].visible = true;
        GLoader heroIcon = cardComps[index].GetChild("hero").asLoader;        
        config_card card = Data.Cards[cardId];
        heroIcon.url = string.Format("{0}", card.avatar);
       
        // Slot index 0 plays "sendcard_1", index 3 plays "sendcard_4".
        FGUIComp.GetTransition("sendcard_" + (index + 1)).Play(() =>
        {
            AddTowers(cardId, index);
            _nextCardId.Remove(cardId);
            MapFight.Instance.localPlayer.isShowCardBag = true;
            MapFight.Instance.localPlayer.showCardTime = 0;
            ShowStarLvFlag();
            RefreshNextCard();
        });
    }

    /// <summary>
    /// bossId 0 hides the warning. 1 or more shows it once, and isShowMonsterComing stops a second
    /// run while one is playing. bossId 1 only plays the warning; above 1, the boss entrance
    /// sequence follows.
    /// </summary>
    public void ShowOrHideBossComing(int bossId = 0)
    {
        var v = bossId >= 1;
        bossComingTips.visible = v;
        if (v && !isShowMonsterComing)
        {
            SoundMgr.Instance.PlayBgMusic(183001);
            isShowMonsterComing = true;
            FGUIComp.GetTransition("t0").Play(() =>
            {
                SoundMgr.Instance.PlayBgMusic(180007);
                // For a real boss: cancel drags, close the menu, pause the map after "t_end", then
                // after 1 s show the boss and after a further 3.1 s resume.
                if (bossId > 1)
                {
                    UIDragManager.inst.Cancel();
                    if(battleMenuShowSuc && battleMenu.visible)
                    {
                        ShowBattleMenu(curHero);
                    }
                    FGUIComp.GetTransition("t_end").Play(() => {
                        MapFight.Instance.BossComingPause();
                    });
                    float currentValue = 0f;
                    // Tweening a throwaway float from 0 to 1 serves only as a timer for the
                    // OnComplete callback.
                    DOTween.To(() => currentValue, x => currentValue = x, 1, 1).OnComplete(() =>
                    {
                        var list = MapFight.Instance.Find<GameEnemy>((enemy) => {
                            return !enemy._dead && !enemy._dying;
                        });
                        GameEnemy boss = null;
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Every living is_boss enemy is put into Appear; the last one found is
                            // kept and set back to Move when the sequence ends.
                            if (list[i].EnemyCfg.is_boss == 1)
                            {
                                boss = list[i];
                                boss.ChangeState(EState.Appear);
                            }
                        }

                        ShowBossAvator(bossId);
                        currentValue = 0f;
                        DOTween.To(() => currentValue, x => currentValue = x, 1, 3.1f).OnComplete(() =>
                        {
                            isShowMonsterComing = false;
                            MapFight.Instance.BossComingResume();
                            FGUIComp.GetTransition("t_start").Play();
                            if (boss != null)
                            {
                                boss.ChangeState(EState.Move);
                            }
                        });
                    });
                }
                else
                {
                    isShowMonsterComing = false;
                }
            });
        }
    }
    /// <summary>
    /// Shows the boss portrait and name from Data.Enemys[bossId]; the popup removes and disposes
    /// itself when its transition ends.
    /// </summary>
    private void ShowBossAvator(int bossId)
    {
        GComponent bossAppear = UIPackage.CreateObject(Data.Views["fight"].package, "BOSSappearance").asCom;
        GLoader bossIcon = bossAppear.GetChild("icon_boss").asLoader;
        config_enemy enemy = Data.Enemys[bossId];
        bossIcon.url = enemy.icon;
        GLoader bossName = bossAppear.GetChild("bossname").asLoader;
        bossName.url = enemy.name_url;
        FGUIComp.AddChild(bossAppear);
        bossAppear.GetTransition("t0").Play(() => {
            FGUIComp.RemoveChild(bossAppear);
            bossAppear.Dispose();
            bossAppear = null;
        });

    }
    /// <summary>
    /// The bar takes a 0–100 value, the image a 0–1 fill: curTime 30 of 120 gives 25 and 0.25.
    /// </summary>
    public void RefreshBoNum(float curTime, float maxTime)
    {

        boNumBar.value = curTime * 100 / maxTime;
        boNumImg.fillAmount = (curTime * 1f) / maxTime;
    }

    /// <summary>
    /// An id of 0 or less hides the preview. Otherwise the small avatar is shown; the race url is
    /// set for non-skills, but the race loader stays hidden.
    /// </summary>
    private void ShowNextCard(int id = -1)
    {
        if (id > 0)
        {
            config_card card = Data.Cards[id];
            nextCard.visible = true;
            nextCardIcon.visible = true;
            nextCardRace.visible = false;
            nextCardIcon.url = string.Format("{0}", card.little_avatar);
            if (GameUtil.GetSubType(id) != DXSubType.Skill)
            {
                Data.GetCardUnit(id);
                nextCardRace.url = string.Format("ui://Common/Ui_Common_icon_attribute_0{0}", card.race + 1);
            }
        }
        else
        {
            nextCard.visible = false;
            nextCardIcon.visible = false;
            nextCardRace.visible = false;
        }
    }

    /// <summary>
    /// Updates the cost label and greys each slot: empty slots always, filled slots when
    /// localPlayer.Cost is below their price. Prices use the same troop-size index as AddTowers,
    /// and the check reads localPlayer.Cost rather than the argument.
    /// </summary>
    public void RefreshCost(int cost)
    {
        goldText.text = cost + "";
        if (cardComps != null && cardComps.Length != 0)
        {
            for (int i = 0; i < cardComps.Length; i++)
            {
                if (cardIds[i] != 0)
                {
                    int ind = 0;
                    if (GameUtil.GetSubType(cardIds[i]) != DXSubType.Skill)
                    {
                        if (allCardDic[cardIds[i]].queue_id.GetValueOrDefault() == 0)
                        {
                            var conf = Data.GetCardUnit(cardIds[i], allCardDic[cardIds[i]].lv.GetValueOrDefault());
                           
                            ind = Data.GetTroopByQueue(cardIds[i], allCardDic[cardIds[i]].lv.GetValueOrDefault(), conf.queue[0]).GetTroopsPeoNum() - 1;
                        }
                        else
                        { 
                            ind = Data.GetTroopByQueue(cardIds[i], allCardDic[cardIds[i]].lv.GetValueOrDefault(), allCardDic[cardIds[i]].queue_id.GetValueOrDefault()).GetTroopsPeoNum() - 1;
                        }
                       
                    }
                    cardComps[i].grayed = MapFight.Instance.localPlayer.Cost < Data.Cards[cardIds[i]].battle_cost[ind];
                }
                else
                {
                    cardComps[i].grayed = true;
                }
            }
        }

        // The unit menu's star-up button follows the same affordability rule as IsCanStarLv.
        btnStarLv.grayed = !IsCanStarLv(curHero);
        if (!isDraging)
        {
            ShowStarLvFlag();
        }
    }

    public void RefreshHp(int hp)
    {
        playerHpText.text = hp + "";
    }

    private List<int> removeCards;
    /// <summary>
    /// Frees the slot holding cardId and sends the card to the back of the queue. The freed slot
    /// gets the highest flag + 1, so it fills after slots freed earlier. removeCards is FIFO, so
    /// overlapping star-up animations queue cards in the order they were removed.
    /// </summary>
    public void RemoveCard(int cardId, Vector3 pos, bool isStarLv = false)
    {
        // Example: flags [0,0,1,0] give max 1, so the freed slot gets 2 and fills after the slot
        // with flag 1.
        int ind = GetMaxCardFlag();
        int removeInd = GetCardIndexById(cardId);
        removeCards.Add(cardId);
        if (removeInd >= 0)
        {
            if (isStarLv)
            {
                FGUIComp.GetChild("HeroCard_0" + (removeInd + 1)).asCom.visible = false;

                btnStarUp.position = pos;
                var card = CopyHeroCard(cardId, FGUIComp.GetChild("HeroCard_0" + (removeInd + 1)).asCom, FGUIComp);
                card.visible = true;
                card.position = FGUIComp.GetChild("HeroCard_0" + (removeInd + 1)).asCom.position;
                // The copy shrinks toward btnStarUp, which was first moved to pos, over 0.35 s
                // before the slot is freed.
                card.displayObject.cachedTransform.DOScale(0.1f, 0.35f);

                card.displayObject.cachedTransform.DOMove(btnStarUp.displayObject.cachedTransform.position, 0.35f).OnComplete(() =>
                {
                    card.visible = false;
                    GRoot.inst.RemoveChild(card);
                    cardFlags[removeInd] = ind + 1;
                    cardIds[removeInd] = 0;
                    _nextCardId.Add(removeCards[0]);
                    SetCardInBag();
                    // The player's star-up is triggered only after the card has flown off and the
                    // slot has been refilled.
                    MapFight.Instance.localPlayer.StarLvUp();
                    removeCards.RemoveAt(0);
                });
            }
            else
            {
                FGUIComp.GetChild("HeroCard_0" + (removeInd + 1)).asCom.visible = false;
                cardFlags[removeInd] = ind + 1;
                cardIds[removeInd] = 0;
                _nextCardId.Add(removeCards[0]);
                SetCardInBag();
                removeCards.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Draws one new card for the queue from pool cards neither queued nor in Data.CardBag. The
    /// last played card resets to init_weight and the others gain add_weight, so cards passed over
    /// grow likelier. Weights live on the shared config_card objects from Data.Cards.
    /// </summary>
    private void NextCard(int lastCardId)
    {
        List<config_card> tempCards = new List<config_card>();
        for (int i = 0; i < allCards.Count; i++)
        {
            if (!isHasInNextCard(allCards[i]) && !isHasInCardBag(allCards[i]))
            {
                if (allCards[i].id == lastCardId)
                {
                    allCards[i].weight = allCards[i].init_weight;
                }
                else
                {
                    allCards[i].weight += allCards[i].add_weight;
                }
                tempCards.Add(allCards[i]);
            }
        }
        var cards = GetCardList(tempCards);
        if (cards != null && cards.Count > 0)
        {
            _nextCardId.Add(cards[0].id);
        }
    }

    private bool isHasInNextCard(config_card card)
    {
        bool hasIt = false;
        for (int i = 0; i < _nextCardId.Count; i++)
        {
            if (_nextCardId[i] == card.id)
            {
                hasIt = true;
                break;
            }
        }
        return hasIt;
    }

    private bool isHasInCardBag(config_card card)
    {
        bool hasIt = false;
        for (int i = 0; i < Data.CardBag.Count; i++)
        {
            if (Data.CardBag[i] == card.id)
            {
                hasIt = true;
                break;
            }
        }
        return hasIt;
    }

    /// <summary>
    /// Shifts every free slot's order down by one, clamped at 0; runs after each slot fill.
    /// </summary>
    private void RefreshCardIndex()
    {
        for (int i = 0; i < cardFlags.Length; i++)
        {
            cardFlags[i] -= 1;
            cardFlags[i] = Mathf.Max(cardFlags[i], 0);
        }
    }

    private int GetCardIndexById(int id)
    {
        for (int i = 0; i < cardIds.Length; i++)
        {
            if (cardIds[i] == id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the free slot with the smallest non-zero flag, or -1 when all flags are 0. [0,3,0,1]
    /// returns 3: index 1 is taken first with min 3, then index 3 with min 1.
    /// </summary>
    private int GetFreeCardIndex()
    {
        int min = cardFlags[0];
        int index = 0;
        for (int i = 1; i < cardFlags.Length; i++)
        {
            if (min == 0 || (min > cardFlags[i] && cardFlags[i] != 0))
            {
                index = i;
                min = cardFlags[i];
            }
        }
        if (min == 0)
        {
            return -1;
        }
        return index;
    }

    /// <summary>
    /// Highest flag across all slots; 0 when every slot is occupied.
    /// </summary>
    private int GetMaxCardFlag()
    {
        int max = cardFlags[0];
        for (int i = 1; i < cardFlags.Length; i++)
        {
            if (max < cardFlags[i])
            {
                max = cardFlags[i];
            }
        }
        return max;
    }

    /// <summary>
    /// Builds a stand-alone copy of a card for the fly-out animation: same size, top-left pivot,
    /// topmost sorting order, untouchable, with its price from the same troop-size index as the
    /// slot.
    /// </summary>
    public GComponent CopyHeroCard(int cardId, GComponent heroComp, GComponent fcomp)
    {
        GComponent  icon = UIPackage.CreateObject(Data.Views["fight"].package, "HeroCard").asCom;
        icon.gameObjectName = "ItemAgent_" + cardId;
        icon.SetHome(GRoot.inst);
        icon.touchable = false;
        Vector2 size = heroComp.size;
        icon.SetSize(size.x, size.y);
        icon.SetPivot(0f, 0f, true);
        icon.sortingOrder = Int32.MaxValue;
        config_card card = Data.Cards[cardId];
        GLoader heroIcon = icon.GetChild("hero").asLoader;
        Data.GetCardUnit(cardId, allCardDic[cardId].lv.GetValueOrDefault());       
        heroIcon.url = string.Format("{0}", card.avatar);
        GTextField moneyNum = icon.GetChild("moneynum").asTextField;
        int ind = 0;
        if (GameUtil.GetSubType(cardId) != DXSubType.Skill)
        {
            if (allCardDic[cardId].queue_id.GetValueOrDefault() == 0)
            {
                var conf = Data.GetCardUnit(cardId, allCardDic[cardId].lv.GetValueOrDefault());
                ind = Data.GetTroopByQueue(cardId, allCardDic[cardId].lv.GetValueOrDefault(), conf.queue[0]).GetTroopsPeoNum()-1;
            }
            else
            {
                ind = Data.GetTroopByQueue(cardId, allCardDic[cardId].lv.GetValueOrDefault(), allCardDic[cardId].queue_id.GetValueOrDefault()).GetTroopsPeoNum()-1;
            }
            
        }
        moneyNum.text = string.Format("{0}", card.battle_cost[ind]);
        fcomp.AddChild(icon);
        return icon;
    }

    /// <summary>
    /// A dmg of 0 shows a dodge popup; otherwise shows a normal or crit number. The world point is
    /// offset, projected to the screen, and flipped on y because Unity's screen origin is
    /// bottom-left and GRoot's is top-left.
    /// </summary>
    public void ShowDamageAni(int dmg, Vector3 pos, bool isCrit)
    {
        if (dmg == 0)
        {
            var p = UnityEngine.Camera.main.WorldToScreenPoint(pos + new Vector3(-0.5f, 0f, 1f));
            p.y = Screen.height - p.y;
            var pp = GRoot.inst.GlobalToLocal(p);
            GComponent _missDmg = UIPackage.CreateObject(Data.Views["fight"].package, "DodgeDmg").asCom;
            _missDmg.position = pp;
            GRoot.inst.AddChild(_missDmg);
            _missDmg.sortingOrder = 0;
            _missDmg.visible = true;
            _missDmg.GetTransition("t0").Play(() => {
                if (_missDmg != null)
                {
                    GRoot.inst.RemoveChild(_missDmg);
                    _missDmg.Dispose();
                }
            });
        }
        else
        {
            // Once more than five popups are tracked, all are disposed before the new one is
            // added, which caps how many stay on screen.
            if (dmgComps.Count > 5)
            {
                for (int i = 0; i < dmgComps.Count; i++)
                {
                    var d = dmgComps[i];
                    if (d != null)
                    {
                        GRoot.inst.RemoveChild(d);
                        d.Dispose();
                    }
                }
                dmgComps.Clear();
            }

            Vector3 worldPos = UnityEngine.Camera.main.WorldToScreenPoint(pos + new Vector3(-0.5f, 0f, 1f));
            worldPos.y = Screen.height - worldPos.y;
            Vector2 trans = GRoot.inst.GlobalToLocal(worldPos);
            if (isCrit)
            {
                GComponent _critDmg = UIPackage.CreateObject(Data.Views["fight"].package, "CritDmg").asCom;
                _critDmg.position = trans;
                _critDmg.sortingOrder = 0;
                GRoot.inst.AddChild(_critDmg);
                _critDmg.visible = true;
                _critDmg.GetChild("critblood").asTextField.text = string.Format("-{0}", dmg);
                _critDmg.GetTransition("t0").Play(() =>
                {
                    if (_critDmg != null)
                    {
                        GRoot.inst.RemoveChild(_critDmg);
                        dmgComps.Remove(_critDmg);
                        _critDmg.Dispose();
                    }
                });
                dmgComps.Add(_critDmg);
            }
            else
            {
                GComponent _normalDmg = UIPackage.CreateObject(Data.Views["fight"].package, "NormalDmg").asCom;
                _normalDmg.position = trans;
                _normalDmg.sortingOrder = 0;
                GRoot.inst.AddChild(_normalDmg);
                _normalDmg.visible = true;
                _normalDmg.GetChild("norblood").asTextField.text = string.Format("-{0}", dmg);
                _normalDmg.GetTransition("t0").Play(() => {
                    GRoot.inst.RemoveChild(_normalDmg);
                    dmgComps.Remove(_normalDmg);
                    _normalDmg.Dispose();
                });
                dmgComps.Add(_normalDmg);
            }
        }

    }

    /// <summary>
    /// Spawns a new tip at newMonsterTips' position for each call; it stays until clicked, then
    /// plays "t1" and disposes itself.
    /// </summary>
    public void ShowNewMonster(int enemyId)
    {
        GButton newEnemyTips = UIPackage.CreateObject(Data.Views["fight"].package, "newmonster").asButton;
        FGUIComp.AddChild(newEnemyTips);
        newEnemyTips.position = newMonsterTips.position;
        GLoader monster = newEnemyTips.GetChild("monster").asLoader;
        monster.url = Data.Enemys[enemyId].head_icon;
        newEnemyTips.GetTransition("t0").Play();
        newEnemyTips.onClick.Add(() =>
        {
            newEnemyTips.GetTransition("t1").Play(() =>
            {
                FGUIComp.RemoveChild(newEnemyTips);
                newEnemyTips.Dispose();
            });
        });
    }

    /// <summary>
    /// Shows the full-screen notice behind a mask; clicking the mask disposes it and resumes the
    /// map.
    /// </summary>
    public void ShowBlockTips()
    {
        var newEnemyTips = UIPackage.CreateObject(Data.Views["fight"].package, "Blockroad").asCom;
        newEnemyTips.MakeFullScreen();
        PresenterMgr.Instance.ShowMask(newEnemyTips, false).onClick.Add(() =>
            {
                newEnemyTips.Dispose();
                newEnemyTips = null;
                MapFight.Instance.ResumeAll();
            });
        newEnemyTips.GetTransition("t0").Play();
    }

    private void OnCloseTip()
    {
    }

    /// <summary>
    /// Weighted random order: each card scores weight + 1 plus a random value from 0 up to the sum
    /// of all (weight + 1), and the highest scores come first. With weights 0 and 9 the total is
    /// 11, and the second card starts 9 ahead. An empty list returns an empty result.
    /// </summary>
    public List<config_card> GetCardList(List<config_card> cardList, int num = 1)
    {
        int totalWeight = 0;
        for (int i = 0; i < cardList.Count; i++)
        {
            totalWeight += cardList[i].weight + 1;
        }
        

        List<KeyValuePair<int, int>> cardIdInds = new List<KeyValuePair<int, int>>();
        for (int i = 0; i < cardList.Count; i++)
        {
            int result = cardList[i].weight + 1 + RandomManager.Range(0, totalWeight);
            cardIdInds.Add(new KeyValuePair<int, int>(i, result));
        }

        cardIdInds.Sort(delegate(KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2)
        {
            // Subtracting in this order sorts by score, descending.
            return kvp2.Value - kvp1.Value;
        });
        List<config_card> cards = new List<config_card>();
        // Asking for more cards than exist returns every card in shuffled order.
        if (num <= cardList.Count)
        {
            for (int i = 0; i < num; i++)
            {
                config_card card = cardList[cardIdInds[i].Key];
                cards.Add(card);
            }
        }
        else
        {
            for (int i = 0; i < cardList.Count; i++)
            {
                config_card card = cardList[cardIdInds[i].Key];
                cards.Add(card);
            }
        }
        
        return cards;
    }
    

    /// <summary>
    /// Toggles time-stop. Entering needs isCouldIntoCachePause; otherwise a cooldown tip is shown.
    /// While the guide sets UserCantCancelFightTimeStop, the toggle does nothing in either
    /// direction.
    /// </summary>
    public void ChangeCachePauseState()
    {
        if (!MapFight.Instance.isCachePause && !MapFight.Instance.isCouldIntoCachePause)
        {
            TipsManager.inst.ShowTipsByCode("cache_pause_cd_tips");
            return;
        }
        if(MapGuide.Instance != null && GameMap.Instance != null)
        {
            if (MapGuide.Instance.UserCantCancelFightTimeStop)
            {
                return;
            }
        }
        
        MapFight.Instance.isCachePause = !MapFight.Instance.isCachePause;
        // Receives the running state, the opposite of isCachePause.
        FightStartSceneAnims.Instance.OnCachePasuChanged(!MapFight.Instance.isCachePause);
        if (MapFight.Instance.isCachePause)
        {
            SoundMgr.Instance.PlayBgMusic(180008);
            Singleton<FightStatistics>.Instance.AddMove();
            Singleton<TGInterface>.Instance.FightPause(Singleton<FightStatistics>.Instance.fighttype, Singleton<FightStatistics>.Instance.levelid, MapFight.Instance.localPlayer.Cost, (int)(GameMap.Instance as MapFight).game_time);
            MapFight.Instance.cachePausetime = 0;
            PauseManager.Instance.PauseGame();

            // During time-stop, cards can't be dragged and every battler's animator is frozen.
            for (int i = 0; i < cardComps.Length; i++)
            {
                cardComps[i].draggable = false;
            }
            var enemies = MapFight.Instance.Find<GameBattler>((v) => {
                return v != null;
            });
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].PauseAnimator(true);
            }
            cachePauseCtrl.SetSelectedIndex(2);
            FGUIComp.GetTransition("t_end").Play(()=> {
                // The countdown label is shown only after the "t_end" transition.
                cachePauseCountTimeCtrl.SetSelectedIndex(1);
            });
            MapFight.Instance.OnChangeCachePause(MapFight.Instance.isCachePause);
        }
        else
        {
            SoundMgr.Instance.PlayBgMusic(180002);
            PauseManager.Instance.ResumeGame();
            MapFight.Instance.cachePauseAccruedTime = 0;
            // Leaving time-stop clears the charge, so it must recharge before it can be used
            // again.
            MapFight.Instance.isCouldIntoCachePause = false;
            for (int i = 0; i < cardComps.Length; i++)
            {
                cardComps[i].draggable = true;
            }
            var enemies = MapFight.Instance.Find<GameBattler>((v) => {
                return v != null;
            });
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].PauseAnimator(false);
            }
            if (!MapFight.Instance.localPlayer.isDestroyed)
            {
                MapFight.Instance.localPlayer._controller.DragEnd();

                // With a unit selected, this call uses the default isShow of false, so the menu is
                // closed.
                if(curHero != null)
                {
                    ShowBattleMenu(curHero);
                }
            }
            cachePauseCtrl.SetSelectedIndex(1);
            cachePauseCountTimeCtrl.SetSelectedIndex(0);
            FGUIComp.GetTransition("t_start").Play();
            MapFight.Instance.OnChangeCachePause(MapFight.Instance.isCachePause);

            GameMap.Instance.ActiveBattlerAI();
        }
        
    }

    /// <summary>
    /// Clears every hero's star-up marker, then sets it on pivot heroes whose card is in
    /// Data.CardBag, is priced above 0 and affordable, and whose StartLv is at most 2. Guide maps
    /// can block this, and nothing is shown while the view is hidden.
    /// </summary>
    public void ShowStarLvFlag()
    {
        var list = MapFight.Instance.localPlayer.HeroList;
        var count = list.Count;
        for (int i = 0; i < count; i++)
        {
            BattleHero hero = list[i];
            hero.ShowStarLvUpUI();
            var levelId = MapFight.Instance.levelConfig.id;
            if (hero.IsPovit && hero._data.id > 0)
            {
                if (MapGuide.Instance == null || MapGuide.Instance.CheckFightCanStarUp())
                {
                    if (FGUIComp.visible)
                    {
                            var id = hero._data.id;
                            var index = 0;
                            if (GameUtil.GetSubType(id) != DXSubType.Skill)
                            {
                                if (allCardDic.ContainsKey(id))
                                {
                                    if (allCardDic[id].queue_id.GetValueOrDefault() == 0)
                                    {
                                        var conf = Data.GetCardUnit(id, allCardDic[id].lv.GetValueOrDefault());
                                        index = Data.GetTroopByQueue(id, allCardDic[id].lv.GetValueOrDefault(), conf.queue[0]).GetTroopsPeoNum() - 1;
                                    }
                                    else
                                    {
                                        index = Data.GetTroopByQueue(id, allCardDic[id].lv.GetValueOrDefault(), allCardDic[id].queue_id.GetValueOrDefault()).GetTroopsPeoNum() - 1;
                                    }
                                }
                                else {
                                    // Cards missing from allCardDic fall back to cost index 0.
                                    index = 0;
                                }
                                
                            }
                            config_card card = Data.Cards[id];
                            if (card != null && card.battle_cost[index] > 0 && card.battle_cost[index] <= MapFight.Instance.localPlayer.Cost)
                            {
                                if (hero.StartLv <= 2 && isHasInCardBag(card))
                                {
                                    hero.ShowStarLvUpUI(true);
                                }
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears every hero's star-up marker and effect, then sets both to isShow for heroes with
    /// towerId that are not being dragged and are below star 3.
    /// </summary>
    public void ShowStarLvFlag(int towerId, bool isShow = false)
    {
        var list = MapFight.Instance.localPlayer.HeroList;
        var count = list.Count;
        for (int i = 0; i < count; i++)
        {
            BattleHero hero = list[i];
            hero.ShowStarLvUpUI();
            hero.ShowStarLvEffect();

            var levelId = MapFight.Instance.levelConfig.id;
            if (!hero.isDragState)
            {
                if (MapGuide.Instance == null || MapGuide.Instance.CheckFightCanStarUp())
                {
                    if (FGUIComp.visible)
                    {
                        if (hero._data.id == towerId && hero.StartLv <= 2)
                        {
                            hero.ShowStarLvEffect(isShow);
                            hero.ShowStarLvUpUI(isShow);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like ShowStarLvFlag(towerId, isShow), but only when the given tower is at star 1; matching
    /// heroes still must be below star 3.
    /// </summary>
    public void ShowStarLvEffect(BattleHero tower, bool isShow = false)
    {
        var list = MapFight.Instance.localPlayer.HeroList;
        var count = list.Count;
        for (int i = 0; i < count; i++)
        {
            BattleHero hero = list[i];
            hero.ShowStarLvUpUI();
            hero.ShowStarLvEffect();

            var levelId = MapFight.Instance.levelConfig.id;
            if (!hero.isDragState)
            {
                if (MapGuide.Instance == null || MapGuide.Instance.CheckFightCanStarUp())
                {
                    if (FGUIComp.visible)
                    {
                        if (hero._data.id == tower._data.id && tower.StartLv == 1 && hero.StartLv <= 2)
                        {                          
                            hero.ShowStarLvUpUI(isShow);
                            hero.ShowStarLvEffect(isShow);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bar in percent, label rounded up: 2.3 of 10 gives 23 and "3".
    /// </summary>
    public void ShowCachePauseBarProgress(float currentProgress, float maxProgress)
    {
        if (cachePauseBar != null)
        {
            cachePauseBar.value = currentProgress * 100 / maxProgress;
        }

        if (cachePauseCountTimeLab != null)
        {
            cachePauseCountTimeLab.text = string.Format("{0}", (Mathf.CeilToInt(currentProgress)));
        }
    }

    /// <summary>
    /// Guide variant: full bar and no countdown number.
    /// </summary>
    public void ShowCachePauseBarInGuide()
    {
        if (cachePauseBar != null)
        {
            cachePauseBar.value = 100;
        }

        if (cachePauseCountTimeLab != null)
        {
            cachePauseCountTimeLab.text = "";
        }
    }

    /// <summary>
    /// Shows the time-stop button as ready (0) or recharging (1).
    /// </summary>
    public void ChangeCachePauseBtnState()
    {
        if (MapFight.Instance.isCouldIntoCachePause)
        {
            cachePauseCtrl.SetSelectedIndex(0);
        }
        else if (!MapFight.Instance.isCouldIntoCachePause)
        {
            cachePauseCtrl.SetSelectedIndex(1);
        }
    }

    /// <summary>
    /// Position of id in queue; an id not found also returns 0, same as the first entry.
    /// </summary>
    public int GetTroopIndex(int[] queue, int id)
    {
        for (int i = 0; i < queue.Length; i++)
        {
            if (queue[i] == id)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Line start x moves 1.5 per slot from -1.75: slot 0 gives -1.75, slot 3 gives 2.75.
    /// </summary>
    public void ShowLine(Vector3 endPos)
    {
        Vector3 startPos = new Vector3(-1.75f + 1.5f * ind, 0, -10);
        MapFight.Instance.arrowCurve.ShowLine(startPos, endPos);
    }

    /// <summary>
    /// Places a wave marker at width / max × index: index 2 of 3 on a 300-wide bar sits at x 200.
    /// </summary>
    public void ShowSirIcon(int index, int max, string url)
    {
        GComponent comp = UIPackage.CreateObject(Data.Views["fight"].package, "SirIcon").asCom;
        boNumBar.AddChild(comp);
        comp.GetChild("icon").asLoader.url = url;
        comp.SetXY(boNumBar.width / max * index, 0);
        
    } 

    /// <summary>
    /// Shows the troop's cells on a 3×3 grid. formation01–09 map in order to _formationPos, and
    /// (0,0) is always added, so formation05 is always visible.
    /// </summary>
    public void RefreshFormation(GComponent heroComp, int cardId, int lv, int queId)
    {
        List<Vector2Int> vs = Data.GetTroopByQueue(cardId, lv, queId).GetTroopsInfoByUI();
        vs.Add(Vector2Int.zero);
        for (int i = 0; i < 9; i++)
        {
           
            heroComp.GetChild("formation0" + (i+1)).visible = vs.Contains(_formationPos[i]) ;
        }
    }

    /// <summary>
    /// Grid offsets in row order from (-1,-1) to (1,1); the index + 1 names the child formation0N.
    /// </summary>
    private readonly List<Vector2Int> _formationPos = new List<Vector2Int>
    {
        new Vector2Int(-1, -1),
        new Vector2Int(0, -1),
        new Vector2Int(1, -1),
        new Vector2Int(-1, 0),
        new Vector2Int(0, 0),
        new Vector2Int(1, 0),
        new Vector2Int(-1, 1),
        new Vector2Int(0, 1),
        new Vector2Int(1, 1)
    };

    /// <summary>
    /// Bar value in percent: 3 of 5 gives 60.
    /// </summary>
    public void RefreshCostAddBar(float curBar, float maxBar)
    {
        if (goldBar != null)
        {
            goldBar.value = curBar * 100 / maxBar;
        }
    }

    /// <summary>
    /// Formats seconds as mm:ss: 125 gives "02:05"; 100 minutes or more show three minute digits.
    /// </summary>
    public void RefreshGameTime(int time)
    {
        if (gameTimeLab != null)
        {
            gameTimeLab.text = (time / 60).ToString("D2") + ":" + (time%60).ToString("D2");
        }
    }

    /// <summary>
    /// Component of the slot holding cardId, or null when no slot holds it.
    /// </summary>
    public GComponent GetCardCompById(int cardId)
    {
        if (cardIds != null && cardIds.Length != 0)
        {
            for (int i = 0; i < cardIds.Length; i++)
            {
                if (cardIds[i] == cardId)
                {
                    return cardComps[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Integer percent: 333 of 1000 gives 33. maxHp must be non-zero, since integer division by
    /// zero throws.
    /// </summary>
    public void ShowBossHeadBar(int hp, int maxHp)
    {
        if (!bossHp.visible)
        {
            bossHp.visible = true;
        }
        bossHp.value = hp * 100 / maxHp;
    }

    //显示战斗菜单
    private BattleHero curHero;
    /// <summary>
    /// isShow true opens the menu for a living hero: it stores curHero, hides the menu if the hero
    /// dies, and sets the costs and both button actions. The default false closes it, unsubscribes
    /// the death handler and removes the attack range. The click handlers are Set, so each open
    /// replaces the previous hero's actions.
    /// </summary>
    public void ShowBattleMenu(BattleHero hero, bool isShow = false)
    {
        if (isShow)
        {
            if (hero._dead)
            {
                return;
            }
            curHero = hero;
            hero.onDead += BattleDead;
            // Cleared until the open transition ends, so outside taps don't close a menu that is
            // still animating in.
            battleMenuShowSuc = false;
            battleMenu.visible = true;

            Vector3 offsetHeroPosition = new Vector3(curHero._data.menu_offset[0], 0, curHero._data.menu_offset[1]);
            // Screen point from the hero's position plus a fixed offset and the card's
            // menu_offset, flipped on y for GRoot.
            Vector3 worldPos = UnityEngine.Camera.main.WorldToScreenPoint(hero.position + new Vector3(-1.5f, 0f, 2.5f) + offsetHeroPosition);

            worldPos.y = Screen.height - worldPos.y;

            Vector2 trans = GRoot.inst.GlobalToLocal(worldPos);
            battleMenu.position = trans;
            battleMenu.GetTransition("t0").Play(() => {
                battleMenuShowSuc = true;
            });
            labName.text = curHero._data.name + " LV" + curHero.level;
            // Star-up price uses the hero's own level and troop: a troop of 4 reads
            // battle_cost[3].
            var power = Data.GetTroopByQueue(curHero._data.id, curHero.level, curHero.troopsIndex).GetTroopsPeoNum() - 1;
            starlv_cost.text = "" + Data.Cards[curHero._data.id].battle_cost[power];
            // Refund price by star level: StartLv 2 reads battle_cost_back[1].
            reback_cost.text = "" + Data.Cards[curHero._data.id].battle_cost_back[curHero.StartLv - 1];

            btnStarLv.grayed = !IsCanStarLv(hero);
            btnStarLv.onClick.Set(() => {

                if (IsCanStarLv(hero))
                {
                    int cardId = hero._data.id;
                    var cc = Data.Cards[cardId];
                    // Flattens the tile position row-major: tile (2,3) with DimensionY 5 gives 13.
                    int index = hero.TilePos.x * hero.mapData.DimensionY + hero.TilePos.y;
                    MapFight.Instance.localPlayer.SendDragStarLvUp(hero._data.id, hero._data.level, hero.troopsIndex, index, hero.mapData.ID);
                    battleMenu.visible = false;
                    battleMenuShowSuc = false;
                    if (MapFight.Instance.localPlayer._controller != null)
                    {
                        MapFight.Instance.localPlayer._controller.Drag.RemoveAttackRange();
                        MapFight.Instance.localPlayer._controller.DragCancel();
                    }
                }
            
            });

            // Recalling hides the menu and drops the drag preview before sending the recall.
            btnCancel.onClick.Set(() => {
                battleMenu.visible = false;
                battleMenuShowSuc = false;
                if (MapFight.Instance.localPlayer._controller != null)
                {
                    MapFight.Instance.localPlayer._controller.Drag.RemoveAttackRange();
                    MapFight.Instance.localPlayer._controller.DragCancel();
                }
                MapFight.Instance.localPlayer.SendRebackHero(hero);
            });

            MapFight.Instance.localPlayer._controller.Drag.ShowAttackRange();
            var status = btnStarLv.GetController("status");
            // Status 1 shows the button at max star; IsCanStarLv also refuses StartLv 3.
            if (hero.StartLv < 3)
            {
                status.SetSelectedIndex(0);
            }
            else
            {
                status.SetSelectedIndex(1);
            }
        }
        else
        {
            hero.onDead -= BattleDead;
            battleMenu.visible = false;
            curHero = null;
            if (MapFight.Instance.localPlayer._controller != null)
            {
                MapFight.Instance.localPlayer._controller.Drag.RemoveAttackRange();
            }
        }
    }

    /// <summary>
    /// Only hides the menu; curHero and the death subscription stay until the next close.
    /// </summary>
    private void BattleDead(GameBattler gb)
    {
        battleMenu.visible = false;
    }

    /// <summary>
    /// True when a hand slot holds the hero's card, that card's price is above 0 and within the
    /// player's cost, and the hero is below star 3. A null hero returns false.
    /// </summary>
    public bool IsCanStarLv(BattleHero hero)
    {
        if (hero == null || hero.StartLv == 3)
        {
            return false;
        }
        for (int i = 0; i < cardIds.Length; i++)
        {
            var id = cardIds[i];
            if (id != 0)
            {
                int ind = 0;
                if (GameUtil.GetSubType(id) != DXSubType.Skill)
                {
                    if (allCardDic.ContainsKey(id))
                    {
                        if (allCardDic[id].queue_id.GetValueOrDefault() == 0)
                        {
                            var conf = Data.GetCardUnit(id, allCardDic[id].lv.GetValueOrDefault());
                            ind = Data.GetTroopByQueue(id, allCardDic[id].lv.GetValueOrDefault(), conf.queue[0]).GetTroopsPeoNum() - 1;
                        }
                        else
                        {
                            ind = Data.GetTroopByQueue(id, allCardDic[id].lv.GetValueOrDefault(), allCardDic[id].queue_id.GetValueOrDefault()).GetTroopsPeoNum() - 1;
                        }
                    }
                    else {
                        ind = 0;
                    }
                   
                }
                config_card card = Data.Cards[id];
                if (cardIds[i] == hero._data.id && card != null && card.battle_cost[ind] > 0 && card.battle_cost[ind] <= MapFight.Instance.localPlayer.Cost)
                {
                    return true;
                }

            }
        }
        return false;
    }

    /// <summary>
    /// True only when the menu has finished opening and is still visible.
    /// </summary>
    public bool isOpenBattleMenu()
    {
        return battleMenuShowSuc && battleMenu.visible;
    }

}
