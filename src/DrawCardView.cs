/*
 * Main draw screen: it shows backgrounds and idle effects, reads the gacha price from
 * configuration, and checks the player's currency before sending a draw request. On the S2C_Draw
 * reply it plays a 2.5 s animation, then opens drawcardshow with the reply. It also opens a
 * description popup, and DrawCardShowView calls OnDrawAgain to repeat a draw with the same price
 * check.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Currency id and amount for one draw type.
/// </summary>
public class KeyValueItem
{
    public int Key;
    public int Value;
}

public class DrawCardView : BaseView
{
    #region [Params Private]

    private DrawCardPresent _present;
    private DrawCardModel _model;

    #endregion

    #region [Elements Private]

    #endregion

    private GComponent _tip;
    private GGraph _holder;

    private GGraph _starHolder;

    /// <summary>
    /// Maps draw type to price; Init only ever fills key 3.
    /// </summary>
    private Dictionary<int, KeyValueItem> _costDic = new Dictionary<int, KeyValueItem>(3);

    #region [Public Method]

    public DrawCardView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre as DrawCardPresent;
        _model = pre.GetModel<DrawCardModel>();

        InitOnce();

        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        // The draw reply listener is registered only while this view is open.
        MessageCenter.AddMsgListener("S2C_Draw", OnDraw);

        Init();
    }

    private void OnViewClose(BaseView v)
    {
        MessageCenter.RemoveMsgListener("S2C_Draw", OnDraw);
    }

    #endregion

    #region [Elements Event]

    private void Init()
    {
        LevelPresent levelPresent = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");


        GObject bg1 = FGUIComp.GetChild("bg1");
        GObject bg2 = FGUIComp.GetChild("bg2");

        if (levelPresent.CheckLevelHasFinish(16010020))
        {
            bg1.visible = false;
            bg2.visible = true;
            FGUIComp.GetChild("yadianna").asLoader.url = "ui://Call/Ui_Call_img_tuzi";
        }
        else
        {
            bg1.visible = true;
            bg2.visible = false;
        }

        // Each effect is loaded once, and its holder is kept across openings.
        if (_starHolder == null)
        {
            _starHolder = FGUIComp.GetChild("starholder").asGraph;

            ResMgr.Instance.LoadGameObject("Fx_ui_call_spot", rs =>
            {
                rs.transform.position = Vector3.zero;
                rs.transform.localScale = Vector3.one;

                GoWrapper wraper = new GoWrapper(rs);
                _starHolder.SetNativeObject(wraper);
            });
        }

        if (_holder == null)
        {
            _holder = FGUIComp.GetChild("holder").asGraph;

            ResMgr.Instance.LoadGameObject("ui_card1", rs =>
            {
                rs.transform.position = Vector3.zero;
                rs.transform.localScale = Vector3.one;

                GoWrapper wraper = new GoWrapper(rs);
                _holder.SetNativeObject(wraper);
                _holder.visible = false;
            });
        }


        GButton description = FGUIComp.GetChild("btn_description").asButton;

        description.data = 0;
        description.onClick.Add(OnButtonClick);


        _costDic.Clear();
        // Each match captures a single-digit id and a following run of digits, separated by a
        // quote-comma-quote; for example, the text 2","150 yields id 2 and amount 150.
        string pattern = "(?<id>\\d)\",\"(?<num>\\d+)";
        var cost = Regex.Matches(Data.Constant.gacha_cost, pattern).GetEnumerator();

        // Every match writes to btn_wish03 and key 3, so the last match in the string sets the
        // price.
        while (cost.MoveNext())
        {
            GButton b = FGUIComp.GetChild("btn_wish0" + (3)).asButton;

            b.data = 3;

            b.onClick.Add(OnButtonClick);
            var m = cost.Current as Match;
            GLoader icon = b.GetChild("icon_money").asLoader;
            GTextField costText = b.GetChild("cost").asTextField;
            if (m.Success)
            {
                int costId = int.Parse(m.Groups["id"].Value);
                icon.url = Data.Items[costId].icon;

                KeyValueItem kvPair = new KeyValueItem();
                kvPair.Key = costId;
                kvPair.Value = int.Parse(m.Groups["num"].Value);
                _costDic[3] = kvPair;
                costText.text = m.Groups["num"].Value;

                // DrawCardShowView shows this amount on its again button.
                _present.Cost = kvPair.Value;
            }
        }
    }

    private void OnCloseTip()
    {
        _tip.Dispose();
    }

    /// <summary>
    /// Called by DrawCardShowView after the cards are collected. It repeats the type 3 draw if the
    /// player holds enough of the currency; otherwise it shows the not_enough_currency_ tip for
    /// that currency id.
    /// </summary>
    public void OnDrawAgain()
    {
        TGInterface.Instance.ClickButton(UIButtonID.DrawCardAgain);

        KeyValueItem kv = _costDic[3];
        int assId = kv.Key;
        UserPresent userPresent = PresenterMgr.Instance.GetPresenter<UserPresent>("user");
        if ((int) userPresent.GetCurrencyValue(assId) < kv.Value)
        {
            TipsManager.inst.ShowTipsByCode("not_enough_currency_" + assId);
            return;
        }

        _model.C2S_Draw(3);
    }

    private void OnButtonClick(EventContext context)
    {
        // The button's data picks the action: 0 opens the description, and any other value is a
        // draw type looked up in _costDic.
        int type = (int) (context.sender as GButton).data;

        switch (type)
        {
            case 0:
                // The popup closes through its close button, the screen mask or its inner mask,
                // and each of these disposes _tip.
                _tip = UIPackage.CreateObject("Call", "description").asCom;
                GComponent tipsMask = PresenterMgr.Instance.ShowMask(_tip, true);
                _tip.GetChild("btn_close").asButton.onClick.Add(OnCloseTip);
                tipsMask.onClick.Add(OnCloseTip);
                var mask = _tip.GetChild("mask").asCom;
                mask.onClick.Add(OnCloseTip);
                _tip.GetTransition("start").Play();

                TGInterface.Instance.ClickButton(UIButtonID.DrawCardInfo);

                break;
            default:

                TGInterface.Instance.ClickButton(UIButtonID.DrawCard);

                // The currency balance, cast to int, is compared with the stored amount; for
                // example, a balance of 120 against a price of 150 shows the tip and sends
                // nothing.
                KeyValueItem kv = _costDic[type];
                int assId = kv.Key;
                UserPresent userPresent = PresenterMgr.Instance.GetPresenter<UserPresent>("user");
                if ((int) userPresent.GetCurrencyValue(assId) < kv.Value)
                {
                    TipsManager.inst.ShowTipsByCode("not_enough_currency_" + assId);
                    return;
                }

                _model.C2S_Draw(type);

                break;
        }
    }

    /// <summary>
    /// Handles the draw reply: it blocks input and shows the draw animation holder, then after 2.5
    /// s hides the holder and opens drawcardshow with the reply, whose pbGachaDo DrawCardShowView
    /// reads from Param. That view unlocks input after the last card.
    /// </summary>
    private void OnDraw(KeyValuesUpdate kvu)
    {
        SoundMgr.Instance.PlaySoundEffect(182003);
        _holder.visible = true;

        GRoot.inst.touchable = false;

        GTween.DelayedCall(2.5f).OnComplete(() =>
        {
            _holder.visible = false;
            var view = PresenterMgr.Instance.OpenView("drawcardshow");
            view.SetParam(kvu);
        });
    }

    #endregion

    #region [Private Method]

    #endregion
}
