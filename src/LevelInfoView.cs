/*
 * A level detail popup. Each time it opens, it reads Param, shows the level name, its enemies and
 * the player's teams, and lets the player pick a team and start. Param's first entry selects the
 * "status" controller page: page 0 is a normal dungeon with an energy cost and a star rating, and
 * any other page is a challenge whose team id comes in as the third entry. The team tabs, the
 * selected team's card list and ClickStartGame all share curTeam. Touching an enemy icon shows its
 * tooltip until the touch ends.
 */
using UnityEngine;
using FairyGUI;
using protobuf;

public class LevelInfoView : BaseView
{
    private config_level level;
    /// <summary>
    /// The deck id of the selected team, which is sent with the start request.
    /// </summary>
    private int curTeam;

    private TeamModel teamM;
    private CardGroupModel _cardGroupM;
    private LevelPresent _present;
    private bool touchStart;

    Controller _typeCtrl;

    public LevelInfoView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre as LevelPresent;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        this.ViewOpenEvent += OnViewOpen;
        this.ViewCloseEvent += OnViewClose;
        // The team and card-group models are fetched once through their presenters and reused each
        // time the view opens.
        teamM = PresenterMgr.Instance.GetPresenter<TeamPresent>("team").GetModel<TeamModel>();
        _cardGroupM = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
    }

    private void OnViewOpen(BaseView v)
    {
        touchStart = false;
        Init();
    }

    private void OnViewClose(BaseView v)
    {
    }

    private void Init()
    {
        FGUIComp.GetChild("btn_fight").onClick.Add(ClickStartGame);
        FGUIComp.GetChild("btn_close").asButton.onClick.Add(ClickBack);
        FGUIComp.GetChild("mask").onClick.Add(ClickBack);
        FGUIComp.GetChild("btn_formation").asButton.onClick.Add(ClickOpenTeamBtn);

        _typeCtrl = FGUIComp.GetController("status");
        object[] param = Param as object[];
        // Param layout: [0] is the status page, [1] is the level id and [2] is the team id, which
        // is read only when the page is not 0.
        int state = (int)param[0];
        _typeCtrl.selectedIndex = state;
        int id = (int)param[1];
        Data.Levels.TryGetValue(id, out level);

        FGUIComp.GetChild("handuptime").text = level.name;

        if (state == 0)
        {
            LevelModel model = PresenterMgr.Instance.GetPresenter<LevelPresent>("level").GetModel<LevelModel>();
            // Uses the server's default deck id. When it is missing or 0, the first team in the
            // team list is chosen.
            curTeam = model.allDungeonData.defalut_deck_id == null ? 0 :
                model.allDungeonData.defalut_deck_id.Value;
            if (curTeam == 0)
            {
                curTeam = teamM.CardList.list[0].id.Value;
            }
            FGUIComp.GetChild("energynum").asTextField.text = level.cost.ToString();
            InitLevelScore();
        }
        else
        {
            curTeam = (int)param[2];
        }
        InitEnemys();
        InitAllTeam();
    }

    /// <summary>
    /// 关卡得分，评级
    /// </summary>
    private void InitLevelScore()
    {
        pbDungeon dungeon = null;
        _present.GetModel<LevelModel>().allLevelData.TryGetValue(level.id, out dungeon);
        // A level with no saved record counts as 0 stars.
        var score = dungeon == null ? 0 : dungeon.star.Value;
        int index = 1;

        // Flags are looked up as score01, score02 and so on until a name is missing, so the number
        // of flags comes from the layout. With 2 stars and three flags, score01 and score02 get
        // flag_002 and score03 gets flag_001.
        GObject scoreObj = FGUIComp.GetChild("score" + string.Format("{0:D2}", index));
        while (scoreObj != null)
        {
            scoreObj.asLoader.url = index > score ? "ui://Common/Ui_Common_img_flag_001" : "ui://Common/Ui_Common_img_flag_002";
            index++;
            scoreObj = FGUIComp.GetChild("score" + string.Format("{0:D2}", index));
        }
    }

    /// <summary>
    /// 初始化所有敌人
    /// </summary>
    private void InitEnemys()
    {
        GList monsterList = FGUIComp.GetChild("monsterlist").asList;
        // itemRenderer is set before numItems because assigning numItems renders the items
        // straight away.
        monsterList.itemRenderer = UpdateEnemyInfo;
        monsterList.numItems = level.main_id.Length;
    }

    private void UpdateEnemyInfo(int index, GObject go)
    {
        config_enemy enemy = null;
        Data.Enemys.TryGetValue(level.main_id[index], out enemy);
        // An enemy's index in main_id is also its index in main_id_lv, so the two arrays run in
        // parallel.
        _present.InitEnemyOrProp(enemy, go.asCom, level.main_id_lv[index], true);
        go.onTouchBegin.Add(EnemyTouchDown);
        go.onTouchEnd.Add(EnemyTouchUp);
    }

    /// <summary>
    /// 初始化关卡奖励
    /// </summary>
    private void InitLevelReward()
    {
        GList levelReward = FGUIComp.GetChild("").asList;
        levelReward.draggable = false;
        if (level.rewards.Length > 6)//最多6个奖励
        {
            levelReward.numItems = 6;
        }
        else
        {
            levelReward.numItems = level.rewards.Length;
        }
        levelReward.itemRenderer = UpdateEnemyInfo;
    }

    /// <summary>
    /// 初始化所有队伍
    /// </summary>
    private void InitAllTeam()
    {
        GList teamList = FGUIComp.GetChildByPath("team").asCom.GetChild("teamlist").asList;
        teamList.itemRenderer = UpdateTeamTabInfo;
        // Rendering each tab runs UpdateTeamTabInfo, which clicks the tab that matches curTeam so
        // that team's cards are shown.
        teamList.numItems = teamM.CardList.list.Count;
    }

    private void UpdateTeamTabInfo(int index, GObject obj)
    {
        GButton teamBtn = obj.asButton;
        teamBtn.onClick.Add(ClickTeamBtn);
        pbCardDeck cardGroup = teamM.CardList.list[index];
        // ClickTeamBtn reads the deck id back from data as the team id.
        teamBtn.data = cardGroup.id;
        teamBtn.text = cardGroup.id + "";

        if (cardGroup.id.Value == curTeam)
        {
            // Call runs the click handlers without user input. The id equals curTeam here, so
            // ClickTeamBtn shows no change tip.
            teamBtn.onClick.Call();
        }
    }

    /// <summary>
    /// 更新选中队伍卡牌
    /// </summary>
    /// <param name="card"></param>
    private void UpdateTeamCard(pbCardDeck card)
    {
        GList teamCardList = FGUIComp.GetChildByPath("team").asCom.GetChild("teamcardlist").asList;
        // The deck is stored on the list so that UpdateTeamCardInfo can read it for each item.
        teamCardList.data = card;
        teamCardList.itemRenderer = UpdateTeamCardInfo;
        teamCardList.numItems = card.card_list.Count;
    }

    private void UpdateTeamCardInfo(int index, GObject obj)
    {
        obj.asCom.GetController("change").SetSelectedIndex(1);//不显示等级关联组件
        obj.asCom.GetChild("selectbox").visible = false;
        obj.asCom.GetChild("name").visible = false;
        pbCardDeck dekData = FGUIComp.GetChildByPath("team").asCom.GetChild("teamcardlist").data as pbCardDeck;
        pbCard card = _cardGroupM.GetCard(dekData.card_list[index]);
        if (card != null)
            (teamM.presenter as TeamPresent).InitCard(card, obj, 1);

        // The average cost text is written again for every rendered card and ends up with the same
        // value each time.
        FGUIComp.GetChildByPath("team.totalcostnum").asTextField.text = (teamM.presenter as TeamPresent).CalAverageCost(dekData).ToString();

        obj.data = card;
        RigisterLongPressEvent(obj, null, 0, LongPressTeamCardAction, null);
    }

    private void LongPressTeamCardAction(EventContext context)
    {
        FairyGUI.LongPressGesture gesture = context.sender as FairyGUI.LongPressGesture;
        // Cancelling the click stops the touch that ends a long press from also firing click
        // handlers. The card info view then opens with the card's id.
        FairyGUI.Stage.inst.CancelClick(context.inputEvent.touchId);
        pbCard data = gesture.host.data as pbCard;
        PresenterMgr.Instance.OpenView("common", false).SetParam(data.id.Value);
    }

    private void ClickTeamBtn(EventContext context)
    {
        int teamId = (int)(context.sender as GButton).data;
        // The "change formation" tip appears only when a different team is picked. The loop stops
        // at the first deck with the chosen id.
        var isChangeTeam = teamId != curTeam;
        curTeam = teamId;
        for (int i = 0; i < teamM.CardList.list.Count; i++)
        {
            if (teamM.CardList.list[i].id.Value == curTeam)
            {
                UpdateTeamCard(teamM.CardList.list[i]);
                if (isChangeTeam)
                {
                    TipsManager.inst.ShowTips(Data.GetLanguage("change_formation_tips"));
                    return;
                }
                else
                {
                    break;
                }
            }
        }
    }

    private void ClickOpenTeamBtn()
    {
        (teamM.presenter as TeamPresent).OpenView("team", true);
        // Opening the team editor closes this popup.
        Close();
    }

    private void ClickOpenEnemy()
    {
        _present.OpenView("levelenemy", false).SetParam(level.id);
    }

    private void ClickStartGame()
    {
        // Page 0 sends a dungeon start request and any other page sends a challenge start request;
        // both carry the level id and curTeam.
        if (_typeCtrl.selectedIndex == 0)
        {
            _present.GetModel<LevelModel>().C2S_DungeonStart(level.id, curTeam, false);
        }
        else
        {
            PresenterMgr.Instance.GetPresenter<ChallengePresent>("challenge").GetModel<ChallengeModel>().C2S_ChallengeStart(level.id, curTeam, false);
        }
    }

    private void ClickBack()
    {
        Close();
    }

    /// <summary>
    /// 触摸敌人头像事件
    /// </summary>
    /// <param name="ec"></param>
    private void EnemyTouchDown(EventContext ec)
    {
        GComponent icon = ec.sender as GComponent;
        GImage arrow = FGUIComp.GetChild("arrow").asImage;
        GList list = icon.parent.asList;
        Vector2 vec2 = icon.parent.TransformPoint(icon.position, FGUIComp);
        // Only x changes. The arrow is placed at the horizontal centre of the touched icon in root
        // coordinates, plus the list's alignment offset, and its y and z are kept.
        arrow.position = new Vector3(list._alignOffset.x + vec2.x + icon.size.x * 0.5f, arrow.position.y, arrow.position.z);
        config_enemy enemy = icon.data as config_enemy;
        FGUIComp.GetChild("monstername").text = Data.GetLanguage(enemy.enemy_name);
        FGUIComp.GetChild("monstercontent").text = Data.GetLanguage(enemy.desc);

        GComponent monIcon = FGUIComp.GetChild("icon_monster04").asCom;
        // The icon's item index in the list is used as the enemy's index into main_id_lv.
        _present.InitEnemyOrProp(enemy, monIcon, level.main_id_lv[list.ChildIndexToItemIndex(list.GetChildIndex(icon))], true);

        touchStart = true;
        // Page 1 of "tipsbox" shows the tooltip; EnemyTouchUp sets it back to page 0.
        FGUIComp.GetController("tipsbox").SetSelectedIndex(1);
    }

    private void EnemyTouchUp()
    {
        touchStart = false;
        FGUIComp.GetController("tipsbox").SetSelectedIndex(0);
    }

    public override void UpdateView(float deltatime)
    {
        base.UpdateView(deltatime);
    }
}
