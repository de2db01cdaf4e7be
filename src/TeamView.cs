/*
 * Deck editor with two lists: the top slots of the selected deck page and a reserve of owned cards
 * that are not in that page. Opening the view snapshots the decks with a protobuf deep clone and
 * builds both lists; picking a page tab rebuilds them. A click selects a card and marks the other
 * list exchangeable. Clicking a card in the other list while one is selected swaps the two
 * ItemData objects, rewrites the deck's card id and keeps _cardVacant aligned. Each swap runs
 * CheckChangeAndSave, which sends only the decks that differ from the snapshot and then takes a
 * new snapshot; a long press opens the "common" view with the card id.
 */
using System;
using System.Collections.Generic;
using protobuf;
using FairyGUI;
using System.Linq;

using UnityEngine;

public class TeamView : BaseView
{
    /// <summary>
    /// Per-button state. IsSelected drives the toggle in the click handlers, while swap detection
    /// reads the GButton's own selected flag. A null Card marks an empty slot.
    /// </summary>
    private class ItemData
    {
        public bool IsSelected;
        public pbCard Card;
    }



    Presenter _present;
    TeamModel _model;
    CardGroupModel _cmodel;
    IEnumerable<int> CardsInTeam
    {
        get{
            return _model.CardList.list.Select(l => l.id.Value);
        }
    }
    List<GButton> _topItems = new List<GButton>();
    GList _totalList;
    GList _pageList;
    List<GButton> _downItems = new List<GButton>();
    /// <summary>
    /// Reserve cards in reserve-list order. InitVacantList reads this by item index, so swaps
    /// replace entries in place instead of reordering them.
    /// </summary>
    List<pbCard> _cardVacant = new List<pbCard>();
    /// <summary>
    /// Text of the chosen page tab, which also serves as the deck id: GetCurrentPage matches it as
    /// a string and InitContent parses it as an int.
    /// </summary>
    string _selectPage = "";
    /// <summary>
    /// Set once any deck has been sent to the server; OnBackBt then shows the update tip.
    /// </summary>
    private bool _dirty = false;
    /// <summary>
    /// Deep copy of the decks as last sent; CheckChangeAndSave diffs the model against it.
    /// </summary>
    pbCardDeckList _lastCardDectList;
    private LongPressGesture _currentGesture;
    /// <summary>
    /// Buttons that already own a LongPressGesture. HashSet.Add returns false for a repeat, so
    /// rebuilding the lists never stacks a second gesture on the same button.
    /// </summary>
    HashSet<GObject> _longPressHosts = new HashSet<GObject>();
    float _itemPos;
    public TeamView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre;
        _model = pre.GetModel<TeamModel>();
        _cmodel = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
        InitOnce();
        return base.Init(name, pre);
    }
    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    void OnViewOpen(BaseView v)
    {
        Init();
    }

    void OnViewClose(BaseView v)
    {

    }

    /// <summary>
    /// Ignores a click on the tab that is already chosen; otherwise rebuilds both lists for the new
    /// page.
    /// </summary>
    void OnSelectPage(EventContext context)
    {
        GButton btn = (GButton)context.sender;
        if (btn.text != _selectPage)
        {
            _selectPage = btn.text;
            InitContent();
        }
    }

    /// <summary>
    /// Returns the deck whose id prints the same as _selectPage, or null when none matches.
    /// </summary>
    pbCardDeck GetCurrentPage()
    {
        for (int i = 0; i < _model.CardList.list.Count; i++)
        {
            if (_model.CardList.list[i].id.ToString() == _selectPage)
            {
                return _model.CardList.list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces the first slot holding card1's id with card2's id; if card1 is not in the page,
    /// nothing changes. It then diffs against the snapshot and sends any changed deck.
    /// </summary>
    void UpdatePageData(pbCard card1, pbCard card2)
    {
        pbCardDeck currentPage = GetCurrentPage();
        for (int i = 0; i < currentPage.card_list.Count; i++)
        {
            if (currentPage.card_list[i] == card1.id)
            {
                currentPage.card_list[i] = card2.id.Value;
                break;
            }
        }

        CheckChangeAndSave();
    }

    /// <summary>
    /// Handles a click on a deck slot. If a reserve card is selected, the two cards swap; otherwise
    /// the click toggles this slot's own selection.
    /// </summary>
    void OnClickItem(EventContext context)
    {
        GButton btn1 = context.sender as GButton;
        GButton btn2 = null;
        for (int i = 0; i < this._downItems.Count; i++)
        {
            if (this._downItems[i].selected)
            {
                btn2 = this._downItems[i];
                break;
            }
        }

        if (btn2 != null) // 交换
        {
            ItemData item1 = btn1.data as ItemData;
            ItemData item2 = btn2.data as ItemData;

            // The slot card leaves the deck and the reserve card takes its place. The slot card
            // then takes over the reserve card's _cardVacant entry, so later renders by index show
            // it. Example: with _cardVacant [A,B,C], swapping slot X with B puts B's id in the
            // deck and makes _cardVacant [A,X,C].
            UpdatePageData(item1.Card, item2.Card);
            int vacantIndex = _cardVacant.IndexOf(item2.Card);
            if (vacantIndex >= 0)
                _cardVacant[vacantIndex] = item1.Card;
            // Swapping the data objects rather than the buttons keeps each button in its own list.
            // UpdateItem redraws both, and ResetList(2) clears every selection.
            btn2.data = item1;
            btn1.data = item2;
            UpdateItem(btn1);
            UpdateItem(btn2);
            ResetList(2);
        }
        else
        {
            Controller state = btn1.GetController("change");
            btn1.GetTransition("swing").Stop();
            ItemData item1 = (ItemData)btn1.data;

            // A second click on a selected slot deselects it and resets the reserve list, undoing
            // the exchangeable marks that the first click set.
            if (item1.IsSelected)
            {
                item1.IsSelected = false;
                btn1.selected = false;
                state.selectedIndex = 1;
                ResetList(1);
                
            }
            else
            {
                item1.IsSelected = true;
                state.selectedIndex = 1;
                MarkDownListExchangeable();
            }

            // Keeps a single slot selected: every other top slot is cleared and its swing
            // transition stopped.
            for (int i = 0; i < _topItems.Count; i++)
            {
                if (_topItems[i] != btn1)
                {
                    var data = _topItems[i].data as ItemData;

                    data.IsSelected = false;

                    Controller state2 = _topItems[i].GetController("change");
                    _topItems[i].GetTransition("swing").Stop();
                    state2.selectedIndex = 1;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of OnClickItem for the reserve list. Here btn1 is the reserve card and btn2 the
    /// selected slot, so the UpdatePageData arguments are reversed to keep the deck card first.
    /// </summary>
    void OnClickCandidateItem(EventContext context)
    {
        GButton btn1 = context.sender as GButton;
        GButton btn2 = null;
        for (int i = 0; i < this._topItems.Count; i++)
        {
            if (this._topItems[i].selected)
            {
                btn2 = this._topItems[i];
                break;
            }
        }

        if (btn2 != null) // 交换
        {
            ItemData item1 = btn1.data as ItemData;
            ItemData item2 = btn2.data as ItemData;

            UpdatePageData(item2.Card, item1.Card);
            int vacantIndex = _cardVacant.IndexOf(item1.Card);
            if (vacantIndex >= 0)
                _cardVacant[vacantIndex] = item2.Card;
            btn2.data = item1;
            btn1.data = item2;
            UpdateItem(btn1);
            UpdateItem(btn2);
            ResetList(2);
        }
        else
        {
            Controller state = btn1.GetController("change");
            btn1.GetTransition("swing").Stop();
            ItemData item1 = (ItemData)btn1.data;
            if (item1.IsSelected)
            {
                item1.IsSelected = false;
                btn1.selected = false;
                state.selectedIndex = 1;

                ResetList(0);
            }
            else
            {
                item1.IsSelected = true;
                state.selectedIndex = 1;

                MarkUpListExchangeable();
            }

            for (int i = 0; i < _downItems.Count; i++)
            {
                if (_downItems[i] != btn1)
                {
                    var data = _downItems[i].data as ItemData;
                    data.IsSelected = false;
                    Controller state2 = _downItems[i].GetController("change");
                    _downItems[i].GetTransition("swing").Stop();

                    state2.selectedIndex = 1;
                }
            }
        }
    }

    /// <summary>
    /// Clears selection, stops the swing transition and sets the change controller to 1. Type 0
    /// resets the top list, 1 resets the reserve list, and any other value, such as ResetList(2),
    /// resets both.
    /// </summary>
    private void ResetList(int type = 0)
    {
        if (type == 0)
        {
            for (int i = 0; i < _topItems.Count; i++)
            {
                _topItems[i].selected = false;
                (_topItems[i].data as ItemData).IsSelected = false;

                var state2 = _topItems[i].GetController("change");
                this._topItems[i].GetTransition("swing").Stop();
                state2.selectedIndex = 1;
            }
            return;
        }
        else if (type == 1)
        {
            for (int i = 0; i < _downItems.Count; i++)
            {
                _downItems[i].selected = false;
                (_downItems[i].data as ItemData).IsSelected = false;
                var state2 = _downItems[i].GetController("change");
                this._downItems[i].GetTransition("swing").Stop();
                state2.selectedIndex = 1;
            }
            return;
        }

        for (int i = 0; i < _topItems.Count; i++)
        {
            _topItems[i].selected = false;
            (_topItems[i].data as ItemData).IsSelected = false;
            var state2 = _topItems[i].GetController("change");
            this._topItems[i].GetTransition("swing").Stop();
            state2.selectedIndex = 1;
        }
        for (int i = 0; i < _downItems.Count; i++)
        {
            _downItems[i].selected = false;
            (_downItems[i].data as ItemData).IsSelected = false;
            var state2 = _downItems[i].GetController("change");
            this._downItems[i].GetTransition("swing").Stop();
            state2.selectedIndex = 1;
        }
    }

    /// <summary>
    /// Clears selection on every top slot and sets its change controller to 0, the exchangeable
    /// state; MarkDownListExchangeable does the same for the reserve list.
    /// </summary>
    void MarkUpListExchangeable()
    {
        for (int i = 0; i < _topItems.Count; i++)
        {
            _topItems[i].selected = false;
            (_topItems[i].data as ItemData).IsSelected = false;
            Controller state = _topItems[i].GetController("change");

            state.selectedIndex = 0;
        }
    }

    void MarkDownListExchangeable()
    {
        for (int i = 0; i < _downItems.Count; i++)
        {
            _downItems[i].selected = false;
            (_downItems[i].data as ItemData).IsSelected = false;
            Controller state = _downItems[i].GetController("change");

            state.selectedIndex = 0;
        }
    }

    void OnLongPressAction(EventContext context)
    {
        // Skipped while the list is being dragged, so a slow scroll does not open the card
        // details. CancelClick keeps the same touch from also counting as a click, which would
        // select the card.
        if (!_totalList.scrollPane.isDragged)
        {
            LongPressGesture gesture = context.sender as LongPressGesture;
            Stage.inst.CancelClick(context.inputEvent.touchId);
            var data = gesture.host.data as ItemData;
            var cardInforPresent = PresenterMgr.Instance.OpenView("common", false);
            cardInforPresent.SetParam(data.Card.id.Value);
           
            _totalList.scrollPane.CancelDragging();
        }
    }
    /// <summary>
    /// Shows the update tip only if a deck has been sent; the view closes either way.
    /// </summary>
    void OnBackBt()
    {
        if (_dirty)
        {
            TipsManager.inst.ShowTipsByCode("team_update");
        }
        this.Close();
        
    }

    /// <summary>
    /// Per-open setup. The snapshot is taken before any edit made on this open, so only later edits
    /// count as changes.
    /// </summary>
    void Init()
    {
        _lastCardDectList = ProtoBuf.Serializer.DeepClone<pbCardDeckList>(_model.CardList);
        FGUIComp.GetController("heroinfo").SetSelectedIndex(0);
        FGUIComp.GetChild("btn_return").asButton.onClick.Add(OnBackBt);
        _totalList = FGUIComp.GetChild("totalcardlist").asList;
        InitContent();
    }

    /// <summary>
    /// Hides empty slots (Card null) and has the presenter's InitCard draw the rest.
    /// </summary>
    void UpdateItem(GButton item)
    {
        ItemData data = item.data as ItemData;

        if (data.Card == null)
        {
            item.visible = false;
            return;
        }

        item.visible = true;
        (_present as TeamPresent).InitCard(data.Card, item, 1);
    }

    void OnDragStart()
    {
        
    }

    /// <summary>
    /// Rebuilds both lists for _selectPage. The first child of _totalList holds the page tabs, the
    /// deck slots and the average cost; the second child holds the reserve list.
    /// </summary>
    public void InitContent()
    {
        _downItems.Clear();
        _topItems.Clear();
        int pageCount = _totalList.numChildren;
        GComponent listComp = _totalList.GetChildAt(0).asCom;
        _pageList = listComp.GetChild("teamlist").asList;
        for (int i = 0; i < _pageList.numItems; i++)
        {
            var btn = _pageList.GetChildAt(i).asButton;
            btn.onClick.Add(OnSelectPage);
            // Runs only while no page is chosen: the first tab becomes selected and its text
            // becomes the page key. Later tabs then see a non-empty key and are left alone.
            if (string.IsNullOrEmpty(_selectPage))
            {
                btn.selected = true;
                _selectPage = btn.text;
            }
        }

        int pageIndex = 1;
        // TryParse writes 0 to pageIndex when it fails, so a non-numeric key matches only a deck
        // with id 0.
        int.TryParse(_selectPage,out pageIndex);
        pbCardDeck currentPage = null;
        for (int i = 0; i < _model.CardList.list.Count; i++)
        {
            if (_model.CardList.list[i].id == pageIndex)
            {
                currentPage = _model.CardList.list[i];
                break;
            }
        }

        List<int> inSlot = new List<int>();
        // With no matching deck, inSlot stays empty and every owned card goes to the reserve.
        if (currentPage != null)
        {
            GList _pageContent = listComp.GetChild("teamcardlist").asList;
            for (int k = 0; k < _pageContent.numItems; k++)
            {
                ItemData data = new ItemData();
                GButton btn = _pageContent.GetChildAt(k).asButton;

                btn.data = data;
                // Slots past the deck's length keep a null card and are hidden by UpdateItem. Only
                // filled slots get click and long-press handlers.
                if (k < currentPage.card_list.Count) // 卡牌存在
                {
                    int tid = currentPage.card_list[k];
                    inSlot.Add(tid);
                    var card = _cmodel.GetCard(tid);

                    data.Card = card;
                    btn.onClick.Add(OnClickItem);
                    if (_longPressHosts.Add(btn))
                    {
                        var longPress = new LongPressGesture(btn);
                        longPress.once = true;
                        longPress.trigger = 0.5f;
                        longPress.onAction.Add(OnLongPressAction);
                    }
                    btn.data = data;
                }
                UpdateItem(btn);
                _topItems.Add(btn);
            }
            var holder = listComp.GetChild("totalcostnum").asTextField;
            var avgCost = (_present as TeamPresent).CalAverageCost(currentPage);
            holder.text = avgCost.ToString();
        }

        GList cardCost = _totalList.GetChildAt(1).asCom.GetChild("reservecardlist").asList;
        _cardVacant.Clear();
        int count = 0;
        for (int i = 0; i < _cmodel.CardList.card_list.Count; i++)
        {
            pbCard card = _cmodel.CardList.card_list[i];
            if (!inSlot.Contains(card.id.Value))
            {
                _cardVacant.Add(card);
                count++;
            }
        }

        // The renderer is set before numItems, because setting numItems is what renders the items
        // through it.
        cardCost.itemRenderer = InitVacantList;
        cardCost.numItems = count;

        // Starts the page with nothing selected in either list.
        ResetList(2);
    }

    /// <summary>
    /// Item renderer for the reserve list, where ind indexes _cardVacant. The Contains check keeps
    /// _downItems free of duplicates when the list renders the same button again.
    /// </summary>
    void InitVacantList(int ind, GObject obj)
    {
        GButton btn = obj as GButton;
        ItemData data = new ItemData();

        btn.data = data;
        if (!this._downItems.Contains(btn))
            this._downItems.Add(btn);
        btn.onClick.Add(OnClickCandidateItem);

        pbCard card = this._cardVacant[ind];

        data.Card = card;
        if (_longPressHosts.Add(btn))
        {
            var longPress = new LongPressGesture(btn);
            longPress.once = true;
            longPress.trigger = 0.5f;
            longPress.onAction.Add(OnLongPressAction);
        }
        UpdateItem(btn);
    }

    /// <summary>
    /// For each current deck, finds the snapshot deck with the same id and sends the deck once if
    /// it is new, has a different length or differs at any position. Example: snapshot [3,7,9] and
    /// current [3,8,9] mismatch at j=1, so the deck is sent and the inner loop stops. Unchanged
    /// decks are not sent.
    /// </summary>
    public void CheckChangeAndSave()
    {
        List<pbCardDeck> lastDeck = _lastCardDectList.list;
        List<pbCardDeck> newDecks = _model.CardList.list;
		bool change = false;
		for (int i = 0; i < newDecks.Count; i++) {
			pbCardDeck newDeck = newDecks[i];
			pbCardDeck lastDeck_ = lastDeck.Find (s => (s.id == newDeck.id));
			if (lastDeck_ == null || newDeck.card_list.Count != lastDeck_.card_list.Count) { // 新增或长度不一
				_dirty = true;
				_model.C2S_CardDeck (newDeck);
				change = true;
			} else {
				for (int j = 0; j < newDeck.card_list.Count; j++) {
					if (newDeck.card_list [j] != lastDeck_.card_list [j]) {
						_dirty = true;
						_model.C2S_CardDeck (newDeck);
						change = true;
						break;
					}
				}
			}

		}
		// Taking a new snapshot makes the next call send only later edits. The average cost label
		// is refreshed for the current page.
		if (change) {	
			_lastCardDectList = ProtoBuf.Serializer.DeepClone<pbCardDeckList> (_model.CardList);
			_totalList.GetChildAt (0).asCom.GetChild ("totalcostnum").asTextField.text = (_present as TeamPresent).CalAverageCost (GetCurrentPage ()).ToString ();
		}
    }
}
