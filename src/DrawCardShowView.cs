/*
 * Plays the reveal sequence for a three-card gacha result, then sends the cards flying to the main
 * view's navigation bar. On open, Init reads the pbGachaDo carried in Param, fills three reward
 * slots and starts a pooled CardShowItem on the first slot. Each item's OnFinished leads to
 * OnShowCardFinished, which either opens the drawcardresult view for a new card or calls OnResume;
 * closing that result view with value 0 also reaches OnResume, so cards are revealed one after
 * another. After the last card, OnResume unlocks input and shows the collect and again buttons.
 * OnClose builds copies of the cards on GRoot and Timer tweens each one to the navigation button,
 * and after the third lands a pending draw-again is handed to DrawCardView.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using protobuf;
using UnityEngine;
using Object = UnityEngine.Object;
using Tweener = FairyGUI.GTweener;

public class DrawCardShowView : BaseView
{
    /// <summary>
    /// Mutable holder that the DOTween getter and setter lambdas in Timer read and write while a
    /// card copy moves and shrinks.
    /// </summary>
    public class AnimParam
    {
        public Vector3 Pos;
        public Vector2 Scale;
    }

    #region [Params Private]

    private Presenter _present;
    private DrawCardModel _model;

    /// <summary>
    /// Set by DrawAgain and cleared when the third card copy reaches the navigation bar, where it
    /// triggers DrawCardView.OnDrawAgain.
    /// </summary>
    private bool _drawAgain;

    /// <summary>
    /// Temporary card copies built by OnClose on GRoot; Timer reads them by _ind and disposes each
    /// one when its tween ends.
    /// </summary>
    private List<GComponent> _items = new List<GComponent>();

    /// <summary>
    /// _ind picks which copy the next Timer call animates, and _count tallies finished fly tweens
    /// so that the third one (count 3) runs the landing effects; OnClose resets both to 0.
    /// </summary>
    private int _ind;
    private int _count;

    #endregion

    #region [Elements Private]

    #endregion

    /// <summary>
    /// Runs one card's reveal: a trail effect flies from tailPos to the card, a glow appears, the
    /// card pops from 0.02 to 1.1 scale and settles back to 1, and OnFinished fires. The effect
    /// holders are created on the first run and reused afterwards.
    /// </summary>
    public class CardShowItem
    {
        private GComponent _target;
        private GComponent _fguiComp;
        private GObject _tailPos;
        private GGraph _flyHolder;
        private GGraph _starHolder;
        private GoWrapper _frameWrap;
        /// <summary>
        /// Static, so it outlives each opening of the view; Get(n) returns the nth item (1-based),
        /// which means a given slot always reuses the same instance and its loaded effects.
        /// </summary>
        private static List<CardShowItem> _pool = new List<CardShowItem>();

        public Action<GComponent> OnFinished;
        private List<GObject> _objs = new List<GObject>();

        public CardShowItem()
        {
            // Each instance subscribes to the message keyed by the show view's view_name, and that
            // message disposes its quality frame effect.
            MessageCenter.AddMsgListener(Data.Views["drawcardshow"].view_name, OnViewClose);
        }

        private void OnViewClose(KeyValuesUpdate kvu)
        {
            if (_frameWrap != null)
            {
                _frameWrap.Dispose();
            }
        }

        /// <summary>
        /// Grows the pool until it holds ind items, then returns item ind-1. For example, Get(2) on
        /// an empty pool creates two items and returns the second. ind must be at least 1.
        /// </summary>
        public static CardShowItem Get(int ind)
        {
            while (_pool.Count < ind)
            {
                CardShowItem item = new CardShowItem();

                _pool.Add(item);
            }

            return _pool[ind - 1];
        }

        /// <summary>
        /// The slot's data must already hold its pbGachaReward, because the card config and its
        /// quality are looked up from it.
        /// </summary>
        public void Init(GComponent target, GComponent _comp)
        {
            _target = target;
            _fguiComp = _comp;

            pbGachaReward reward = target.data as pbGachaReward;

            config_card cfg = Data.Cards[reward.id.Value];

            int qulity = cfg.quality;


            // A reused pool item still holds the previous card's frame wrapper, so that wrapper is
            // disposed before a new one is loaded.
            if (_frameWrap != null)
            {
                _frameWrap.Dispose();
            }

            // The effect name ends in the quality value, so quality 3 loads
            // Fx_ui_call_luck_quality_3; the loaded object is wrapped into the slot's FrameEff
            // graph.
            ResMgr.Instance.LoadGameObject("Fx_ui_call_luck_quality_" + cfg.quality, rs =>
            {
                rs.transform.position = Vector3.zero;
                rs.transform.localScale = Vector3.one;

                _frameWrap = new GoWrapper(rs);
                _target.GetChild("FrameEff").asGraph.SetNativeObject(_frameWrap);
            });
        }

        /// <summary>
        /// tailPos is read from the parent component given to Init, so Init must run first. A
        /// positive delay defers Run through a GTween delayed call.
        /// </summary>
        public void Excute(float delay = 0)
        {
            _tailPos = _fguiComp.GetChild("tailPos");

            if (delay > 0)
            {
                GTween.DelayedCall(delay).OnComplete(Run);
            }
            else
            {
                Run();
            }
        }

        private void Run()
        {
            // Offset from the card's position to the point where the trail ends and the glow
            // appears; OnCardAppear uses the same offset.
            Vector3 endPos = _target.position + new Vector3(94, 135, 0);

            // The first run loads the trail effect into a new 2x2 holder and records it in _objs
            // for later removal. Later runs reuse that holder and replay the same 0.2 s flight.
            if (_flyHolder == null)
            {
                ResMgr.Instance.LoadGameObject("Fx_ui_call_luck", rs =>
                {
                    _flyHolder = new GGraph();
                    _objs.Add(_flyHolder);

                    _flyHolder.SetSize(2, 2);
                    _flyHolder.DrawRect(2, 2, 0, Color.white, Color.white);
                    _fguiComp.AddChild(_flyHolder);
                    _flyHolder.pivot = _target.pivot;
                    _flyHolder.position = _tailPos.position;

                    rs.transform.position = Vector3.zero;
                    rs.transform.localScale = Vector3.one;

                    GoWrapper wraper = new GoWrapper(rs);
                    _flyHolder.SetNativeObject(wraper);

                    GTween.To(_flyHolder.position, endPos, 0.2f).SetTarget(_flyHolder)
                        .OnUpdate(s => { _flyHolder.position = s.value.vec3; })
                        .OnComplete(tweener =>
                        {
                            _flyHolder.visible = false;

                            OnCardAppear();
                        });
                });
            }
            else
            {
                // OnComplete detaches the holder from its parent after each reveal, so it is added
                // back before it flies again.
                _fguiComp.AddChild(_flyHolder);
                _flyHolder.pivot = _target.pivot;
                _flyHolder.position = _tailPos.position;

                _flyHolder.visible = true;
                GTween.To(_flyHolder.position, endPos, 0.2f).SetTarget(_flyHolder)
                    .OnUpdate(s => { _flyHolder.position = s.value.vec3; })
                    .OnComplete(tweener =>
                    {
                        _flyHolder.visible = false;
                        OnCardAppear();
                    });
            }
        }

        /// <summary>
        /// Plays the reveal sound, places the glow holder at the trail's end point, then makes the
        /// card visible and pops it from 0.02 to 1.1 scale in 0.1 s. It follows the same
        /// create-once-then-reuse pattern as Run.
        /// </summary>
        private void OnCardAppear()
        {
            SoundMgr.Instance.PlaySoundEffect(182004);
            Vector3 endPos = _target.position + new Vector3(94, 135, 0);

            if (_starHolder == null)
            {
                ResMgr.Instance.LoadGameObject("Fx_ui_call_luck_glow", rs =>
                {
                    _starHolder = new GGraph();
                    _objs.Add(_starHolder);

                    _starHolder.SetSize(2, 2);
                    _starHolder.DrawRect(2, 2, 0, Color.white, Color.white);
                    _fguiComp.AddChild(_starHolder);
                    _starHolder.pivot = _target.pivot;
                    _starHolder.position = endPos;

                    rs.transform.position = Vector3.zero;
                    rs.transform.localScale = Vector3.one;

                    GoWrapper wraper = new GoWrapper(rs);
                    _starHolder.SetNativeObject(wraper);

                    _target.visible = true;
                    GTween.To(Vector2.one * 0.02f, Vector2.one * 1.1f, 0.1f)
                        .SetTarget(_target)
                        .OnUpdate(s => { _target.scale = s.value.vec2; }).OnComplete(OnScaleBack);
                });
            }
            else
            {
                _fguiComp.AddChild(_starHolder);
                _starHolder.pivot = _target.pivot;
                _starHolder.position = endPos;

                _starHolder.visible = true;
                _target.visible = true;
                GTween.To(Vector2.one * 0.02f, Vector2.one * 1.1f, 0.1f)
                    .SetTarget(_target)
                    .OnUpdate(s => { _target.scale = s.value.vec2; }).OnComplete(OnScaleBack);
            }
        }

        /// <summary>
        /// Starts the 0.05 s settle from 1.1 back to 1 and calls OnComplete straight away, without
        /// waiting for the settle to finish.
        /// </summary>
        private void OnScaleBack()
        {
            GTween.To(Vector2.one * 1.1f, Vector2.one, 0.05f)
                .SetTarget(_target)
                .OnUpdate(s => { _target.scale = s.value.vec2; });

            OnComplete();
        }

        /// <summary>
        /// OnFinished runs at once so the view can move on. Two seconds later the trail and glow
        /// holders are detached from their parent but kept for the next run.
        /// </summary>
        private void OnComplete()
        {
            OnFinished?.Invoke(_target);
            GTween.DelayedCall(2).OnComplete(() =>
            {
                for (int i = 0; i < _objs.Count; i++)
                {
                    _objs[i].RemoveFromParent();
                }
            });
        }

        /// <summary>
        /// Disposes every effect holder collected in _objs.
        /// </summary>
        private void OnDispose()
        {
            for (int i = 0; i < _objs.Count; i++)
            {
                _objs[i].Dispose();
            }
        }
    }

    /// <summary>
    /// Wrapper for the background halo effect, created on the first Init and kept across openings.
    /// </summary>
    private GoWrapper _bgEffWraper;

    private GButton _btBack;
    private GButton _btDrawAgain;

    /// <summary>
    /// The three slots reward01 to reward03, filled in Init; OnShowCardFinished finds a finished
    /// card's index by comparing references against this array.
    /// </summary>
    private GComponent[] _rewardItems = new GComponent[3];

    /// <summary>
    /// Index of the slot whose reveal finished last; OnResume advances from it, and Init resets it
    /// to 0.
    /// </summary>
    private int _cardInd;

    #region [Public Method]

    public DrawCardShowView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre;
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
        Init();
    }

    /// <summary>
    /// Removes the result listener, then pops and disposes every wrapper left on the shared
    /// WrapperPool stack until the stack is empty.
    /// </summary>
    private void OnViewClose(BaseView v)
    {
        MessageCenter.RemoveMsgListener("drawcardresult", OnResultViewClose);

        while (GameUtil.WrapperPool.m_Stack.Count > 0)
        {
            GoWrapper wrapper = GameUtil.WrapperPool.m_Stack.Pop();
            wrapper?.Dispose();
        }
    }

    /// <summary>
    /// A 0.5 s long press on a slot cancels the tap for that touch and opens the common view with
    /// the slot's card id, or 0 if the id has no value.
    /// </summary>
    private void OnLongPressAction(EventContext context)
    {
        LongPressGesture g = context.sender as LongPressGesture;
        Stage.inst.CancelClick(context.inputEvent.touchId);

        int id = (g.host.data as pbGachaReward).id.GetValueOrDefault();

        var view = PresenterMgr.Instance.OpenView("common");
        view.SetParam(id);
    }

    /// <summary>
    /// Runs when the drawcardresult message arrives. Value 0 continues with the next card; any
    /// other value leaves the sequence paused.
    /// </summary>
    private void OnResultViewClose(KeyValuesUpdate kvu)
    {
        int ind = (int) kvu.Values;

        if (ind == 0)
        {
            OnResume();
        }
    }

    #endregion

    #region [Elements Event]

    /// <summary>
    /// Collect button handler. It closes this view, then builds three reward01 copies on GRoot, one
    /// layer above the main view and at the positions of the slots, and starts one fly tween per
    /// copy. Input stays blocked until the third copy lands.
    /// </summary>
    private void OnClose()
    {
        _ind = 0;
        _count = 0;

        Close();
        _items.Clear();

        for (int i = 0; i < 3; i++)
        {
            GComponent item = UIPackage.CreateObject("Call", "reward01").asCom;
            item.sortingOrder = Data.Views["main"].layer + 1;
            GRoot.inst.AddChild(item);

            // The slots still carry their pbGachaReward in data, so InitCard renders each copy the
            // same way as its slot.
            GComponent comp = FGUIComp.GetChild("reward0" + (i + 1)).asCom;
            pbGachaReward r = comp.data as pbGachaReward;

            item.position = comp.position;

            InitCard(item, r);
            _items.Add(item);
        }

        GRoot.inst.touchable = false;

        // Each Timer call takes the next copy through _ind, so the three calls animate copies 0, 1
        // and 2 at the same time.
        for (int i = 0; i < 3; i++)
        {
            Timer(null);
        }
    }

    /// <summary>
    /// Moves _items[_ind] to the main view's first navigation bar button over 0.3 s while shrinking
    /// it to 0.05 scale over 0.31 s, then disposes it. The button position is converted into GRoot
    /// space so that it matches the copies' coordinates.
    /// </summary>
    private void Timer(object o)
    {
        GList comp = (PresenterMgr.Instance.GetView("main") as MainView).FGUIComp
            .GetChild("navigationbar").asList;
        GButton target = comp.GetChildAt(0).asButton;

        Vector2 targetPos = target.parent.TransformPoint(target.position, GRoot.inst);

        GComponent card = _items[_ind];
        AnimParam param = new AnimParam();
        Vector3 pos = new Vector3(targetPos.x, targetPos.y, card.z);

        param.Pos = card.position;
        DOTween.To(() => param.Pos, x => param.Pos = x, pos, 0.3f).onUpdate = () => { card.position = param.Pos; };

        param.Scale = card.scale;
        Tween wTween = DOTween.To(() => param.Scale, x => param.Scale = x, Vector2.one * 0.05f, 0.31f);
        wTween.onUpdate = () => { card.SetScale(param.Scale.x, param.Scale.y); };
        // The scale tween is the longer of the two, so the card is disposed here only after the
        // move tween has ended.
        wTween.onComplete = () =>
        {
            card.Dispose();
            _count++;

            // Only the third landing shakes the button, plays the Fx_get_01 effect and unlocks
            // input.
            if (_count == 3)
            {
                GTween.Shake(target.position, 6, 0.14f).SetTarget(target).OnUpdate(tweener =>
                {
                    target.position = new Vector3(tweener.value.x, tweener.value.y, target.position.z);
                });

                GGraph holder = target.GetChild("effect_holder").asGraph;
                holder.SetNativeObject(null);
                ResMgr.Instance.LoadGameObject("Fx_get_01", rs =>
                {
                    rs.transform.localScale = Vector3.one;

                    // The wrapper comes from GameUtil.WrapperPool. After 2 s its target is
                    // cleared, it goes back to the pool and the effect object is destroyed;
                    // wrappers still in the pool are disposed in OnViewClose.
                    GoWrapper wraper = GameUtil.WrapperPool.Get();

                    wraper.SetWrapTarget(rs, false);

                    holder.SetNativeObject(wraper);

                    GTween.DelayedCall(2.0f).OnComplete(() =>
                    {
                        wraper.SetWrapTarget(null, false);

                        GameUtil.WrapperPool.Release(wraper);

                        Object.Destroy(rs);
                    });
                });

                GRoot.inst.touchable = true;

                // The flag is cleared before the draw view is asked to repeat the draw, so each
                // press of the again button leads to one repeat.
                if (_drawAgain)
                {
                    _drawAgain = false;
                    DrawCardView view = PresenterMgr.Instance.GetView("drawcard") as DrawCardView;

                    if (view != null)
                    {
                        view.OnDrawAgain();
                    }
                }
            }
        };
        _ind++;
    }

    private void DrawAgain()
    {
        _drawAgain = true;
        OnClose();
    }

    #endregion

    #region [Private Method]

    /// <summary>
    /// Runs on every open. It resets the reveal index, wires the buttons (hidden until the last
    /// reveal) and fills the three slots from the pbGachaDo in Param before starting the first
    /// reveal.
    /// </summary>
    private void Init()
    {
        LevelPresent levelPresent = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");

        // Once level 16010020 is finished, the nvwushen loader switches to a different image.
        if (levelPresent.CheckLevelHasFinish(16010020))
        {
            FGUIComp.GetChild("nvwushen").asLoader.url = "ui://Call/Ui_Call_img_tuzi";
        }

        _cardInd = 0;

        if (_bgEffWraper == null)
        {
            _bgEffWraper = new GoWrapper();

            ResMgr.Instance.LoadGameObject("Fx_ui_call_luck_halo", rs =>
            {
                rs.transform.localScale = Vector3.one;
                rs.transform.position = Vector3.zero;

                _bgEffWraper.SetWrapTarget(rs, false);

                FGUIComp.GetChild("BgEff").asGraph.SetNativeObject(_bgEffWraper);
            });
        }

        // Listeners and click handlers here are added on every opening, and only
        // "drawcardresult" is removed on close.
        MessageCenter.AddMsgListener("drawcardresult", OnResultViewClose);
        _btBack = FGUIComp.GetChild("btn_get").asButton;
        _btBack.onClick.Add(OnClose);
        _btBack.visible = false;

        _btDrawAgain = FGUIComp.GetChild("btn_again").asButton;
        _btDrawAgain.onClick.Add(DrawAgain);
        // The again button shows the price that DrawCardView stored in DrawCardPresent.Cost while
        // parsing the gacha cost.
        _btDrawAgain.GetChild("cost").asTextField.text = PresenterMgr.Instance
            .GetPresenter<DrawCardPresent>("drawcard").Cost.ToString();
        _btDrawAgain.visible = false;

        KeyValuesUpdate kvu = Param as KeyValuesUpdate;

        CardGroupModel cardModel = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup")
            .GetModel<CardGroupModel>();

        pbGachaDo gachaDo = kvu.Values as pbGachaDo;

        // Every slot starts hidden and gets a one-shot 0.5 s long press. Only slots that have a
        // matching reward get data and card content, so with two rewards the third slot keeps no
        // reward data.
        for (int i = 0; i < 3; i++)
        {
            GComponent item = FGUIComp.GetChild("reward0" + (i + 1)).asCom;
            _rewardItems[i] = item;

            item.visible = false;

            LongPressGesture g = new LongPressGesture(item);
            g.once = true;
            g.trigger = 0.5f;
            g.onAction.Add(OnLongPressAction);

            if (i < gachaDo.reward_list.Count)
            {
                pbGachaReward r = gachaDo.reward_list[i];

                item.data = r;

                int id = r.id.GetValueOrDefault();

                InitCard(item, r);
            }

            // Only the first reveal starts here; the rest are chained through OnShowCardFinished
            // and OnResume.
            if (i == 0)
            {
                CardShowItem cardItem = CardShowItem.Get(1);

                cardItem.OnFinished = OnShowCardFinished;
                cardItem.Init(item, FGUIComp);
                cardItem.Excute();
            }
        }
    }

    /// <summary>
    /// Finds the slot of the finished card. If the card is new, it opens drawcardresult with the
    /// card's id and count and waits for that view; otherwise it resumes at once. Either way it
    /// then animates the overflow currency and the fragment bar.
    /// </summary>
    private void OnShowCardFinished(GComponent item)
    {
        for (int i = 0; i < _rewardItems.Length; i++)
        {
            if (_rewardItems[i] == item)
            {
                _cardInd = i;
            }
        }

        // The three branches differ only in the reward index they use; any slot index other than 0
        // or 1 is treated as 2.
        if (_cardInd == 0)
        {
            if (IsNewCard(0))
            {
                object[] values2 =
                    {_model.GachaDo.reward_list[0].id, _model.GachaDo.reward_list[0].num};

                PresenterMgr.Instance.OpenView("drawcardresult").SetParam(values2);
            }
            else
            {
                OnResume();
            }
        }
        else if (_cardInd == 1)
        {
            if (IsNewCard(1))
            {
                object[] values2 =
                    {_model.GachaDo.reward_list[1].id, _model.GachaDo.reward_list[1].num};

                PresenterMgr.Instance.OpenView("drawcardresult").SetParam(values2);
            }
            else
            {
                OnResume();
            }
        }
        else
        {
            if (IsNewCard(2))
            {
                object[] values2 =
                    {_model.GachaDo.reward_list[2].id, _model.GachaDo.reward_list[2].num};

                PresenterMgr.Instance.OpenView("drawcardresult").SetParam(values2);
            }
            else
            {
                OnResume();
            }
        }

        pbGachaReward r = item.data as pbGachaReward;

        int id = r.id.Value;

        // The overflow amounts are summed; for example, values 30 and 20 give 50, which
        // NumChangeEffect receives for the moneynum field that InitCard set to 0.
        if (r.overflow > 0)
        {
            int num = 0;

            foreach (pbKv kv in r.overflow_rewards)
            {
                num += kv.value.GetValueOrDefault();
            }

            GTextField text = item.GetChild("moneynum").asTextField;
            NumChangeEffect s = NumChangeEffect.Get();
            s.Init(text, false, 0.06f, 0.05f);
            s.SetStartValue();
            s.SetValue(num);
        }


        CardGroupModel cardModel = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup")
            .GetModel<CardGroupModel>();
        CardGroupPresent cardPresent = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup");
        pbCard card = cardModel.GetCard(id);

        int frag = card == null ? 0 : card.frag.GetValueOrDefault();

        int cost = 0;

        DXSubType subType = GameUtil.GetSubType(id);

        GProgressBar progress1 = item.GetChild("bar_unfull").asProgress;
        GProgressBar progress2 = item.GetChild("bar_full").asProgress;

        int lv = card.lv.GetValueOrDefault();

        int maxlv = cardPresent.GetMaxLv(id);

        // The target level is lv+1 capped at the card's max, so a card at level 10 with max 10
        // reads the cost of level 10.
        int toLv = lv + 1;

        if (toLv > maxlv)
        {
            toLv = maxlv;
        }

        if (subType == DXSubType.Skill)
        {
            cost = Data.GetSkillUnit(id, toLv).level_cost_frag;
        }
        else
        {
            cost = Data.GetCardUnit(id, toLv).level_cost_frag;
        }

        // Fills the unfull bar from 0 to the owned fragments over 1 s, but only when there is no
        // overflow and the fragments do not exceed the cost; for example, frag 4 with cost 10
        // tweens from 0 to 4.
        if (frag <= cost)
        {
            if (!(r.overflow > 0))
            {
                GTween.To(0, frag, 1).SetTarget(progress1).OnUpdate(v => { progress1.value = v.value.d; });
            }
        }
    }

    /// <summary>
    /// Reveals the slot after _cardInd using pool item ind+1, so slot 1 uses item 2 and slot 2 uses
    /// item 3. After slot 2 it unlocks input, which DrawCardView.OnDraw had locked, and shows the
    /// collect and again buttons.
    /// </summary>
    private void OnResume()
    {
        int ind = _cardInd + 1;

        if (ind < _rewardItems.Length)
        {
            CardShowItem cardItem = CardShowItem.Get(ind + 1);

            cardItem.OnFinished = OnShowCardFinished;
            cardItem.Init(_rewardItems[ind], FGUIComp);
            cardItem.Excute();
        }
        else
        {
            GRoot.inst.touchable = true;
            _btBack.visible = true;
            _btDrawAgain.visible = true;
        }
    }

    /// <summary>
    /// Tween callback that makes the tween's target component visible.
    /// </summary>
    private void OnShowCard(GTweener tweener)
    {
        (tweener.target as GComponent).visible = true;
    }

    /// <summary>
    /// Renders one reward card: new badge, skill or card layout, quality-based backgrounds, icon,
    /// count image and fragment bar. It returns without changes if the card id has no config entry.
    /// </summary>
    private void InitCard(GComponent item, pbGachaReward reward)
    {
        config_card card = null;
        int cardId = reward.id.Value;

        if (!Data.Cards.TryGetValue(cardId, out card))
        {
            return;
        }

        // A card counts as new unless its id appears in the card bag saved before the draw.
        bool isNew = true;

        CardGroupModel cardModel = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup")
            .GetModel<CardGroupModel>();

        CardGroupPresent cardPresent = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup");

        for (int i = 0; i < _model.LastCardBag.card_list.Count; i++)
        {
            pbCard c = _model.LastCardBag.card_list[i];

            if (c.id == cardId)
            {
                isNew = false;
                break;
            }
        }

        pbCard pCard = cardModel.GetCard(cardId);

        int lv = pCard.lv.GetValueOrDefault();

        int maxlv = cardPresent.GetMaxLv(cardId);

        int toLv = lv + 1;

        if (toLv > maxlv)
        {
            toLv = maxlv;
        }

        DXSubType subType = GameUtil.GetSubType(cardId);

        Controller c1 = item.GetController("status");

        item.GetController("new").selectedIndex = isNew ? 1 : 0;

        Controller c2 = item.GetController("barstatus");

        GProgressBar progress1 = item.GetChild("bar_unfull").asProgress;
        GProgressBar progress2 = item.GetChild("bar_full").asProgress;

        Controller c3 = progress2.GetController("status");

        Controller c4 = item.GetController("full");

        // An overflow reward switches both status controllers to the full state and resets
        // moneynum to 0, ready for the count in OnShowCardFinished.
        if (reward.overflow > 0)
        {
            c3.selectedIndex = 1;
            c4.selectedIndex = 1;

            int num = 0;

            foreach (pbKv kv in reward.overflow_rewards)
            {
                num += kv.value.GetValueOrDefault();
            }

            GTextField text = item.GetChild("moneynum").asTextField;

            text.text = "0";
        }
        else
        {
            c3.selectedIndex = 0;
            c4.selectedIndex = 0;
        }

        if (subType == DXSubType.Skill)
        {
            c1.selectedIndex = 1;
        }
        else
        {
            c1.selectedIndex = 0;
        }


        // The loader URLs append the quality and the reward count; for example, quality 4 gives
        // the _cardbtm_004 image and num 2 gives Ui_Call_img_X2.
        item.GetChild("cardback").asLoader.url = "ui://Common/Ui_Common_icon_cardbtm_00" + card.quality;
        item.GetChild("skillbg").asLoader.url = "ui://Common/Ui_Common_icon_cardskillbtm_00" + card.quality;
        item.GetChild("icon").asLoader.url = card.avatar;
        item.GetChild("num").asLoader.url = "ui://Call/Ui_Call_img_X" + reward.num;


        int frag = pCard == null ? 0 : pCard.frag.GetValueOrDefault();

        int cost = 0;

        if (subType == DXSubType.Skill)
        {
            cost = Data.GetSkillUnit(cardId, toLv).level_cost_frag;
        }
        else
        {
            cost = Data.GetCardUnit(cardId, toLv).level_cost_frag;
        }

        // Chooses the bar. Overflow shows the full bar at cost out of cost; fragments at or above
        // the cost show the full bar at frag; otherwise the unfull bar shows frag out of cost, for
        // example 6 out of 10.
        if (reward.overflow > 0)
        {
            c2.selectedIndex = 2;
            progress2.value = cost;
            progress2.min = 0;
            progress2.max = cost;
        }
        else if (frag >= cost)
        {
            c2.selectedIndex = 2;
            progress2.value = frag;
            progress2.min = 0;
            progress2.max = cost;
        }
        else
        {
            c2.selectedIndex = 1;
            progress1.value = frag;
            progress1.min = 0;
            progress1.max = cost;
        }
    }

    /// <summary>
    /// Uses the same newness test as InitCard but reads the reward from Param, and treats every
    /// card as new when no earlier bag is stored.
    /// </summary>
    private bool IsNewCard(int ind)
    {
        KeyValuesUpdate kvu = Param as KeyValuesUpdate;
        pbGachaDo gachaDo = kvu.Values as pbGachaDo;

        bool isNew = true;
        if (_model.LastCardBag != null)
        {
            pbGachaReward rw = gachaDo.reward_list[ind];

            for (int i = 0; i < _model.LastCardBag.card_list.Count; i++)
            {
                pbCard c = _model.LastCardBag.card_list[i];

                if (c.id == rw.id.Value)
                {
                    isNew = false;
                    break;
                }
            }
        }

        return isNew;
    }

    #endregion
}
