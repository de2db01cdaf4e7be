/*
 * Head bar that follows a battle unit on screen. Init binds to the owner's HP-change event and
 * picks a layout by owner type. Heroes get an HP bar, a star-level list, three temporary star
 * images and a star-up button; enemies use the root itself as the progress bar. SetHp keeps the
 * last percentage in val, Update moves the bar every frame through RefreshBarPos, and OnDestroy
 * disposes the root and unsubscribes.
 */
using UnityEngine;
using FairyGUI;


public class UIHeadBar
{
    private GComponent root;
    public GProgressBar hpBar;
    public GList starLevelList; //处于战斗状态中显示的星级
    public GImage[] stars;//跃升起始星级显示的小红星
    private GameBattler _owner;
    private string packageName;
    private string componentName;
    /// <summary>
    /// Last HP percentage; it is 0 until SetHp runs, so a bar built earlier starts empty.
    /// </summary>
    private int val;
    public GButton starLevelUpBtn;
    public void Init(GComponent _root, GameBattler battler)
    {
        root = _root;
		_owner = battler;
        _owner.onChangeHP += ChangeHp;
        if (_owner is BattleHero)
        {
            hpBar = root.GetChild("HP").asProgress;
            starLevelList = root.GetChild("starlevel").asList;
            starLevelList.itemRenderer = RenderStarLevel;

            stars = new GImage[3];
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = root.GetChild(string.Format("star0{0}", i + 1)).asImage;
                stars[i].visible = false;
            }
            // Starts the list with one item per starting star level.
            starLevelList.numItems = (_owner as BattleHero).StartLv;
            
            hpBar.value = val;

            starLevelUpBtn = root.GetChild("n72").asButton;
            starLevelUpBtn.visible = false;
            // Ignored while the fight is in cache pause. The tile key flattens the hero's tile:
            // for example, x=2 and y=3 with DimensionY 5 give 13.
            starLevelUpBtn.onClick.Add((EventContext context) => {
                if (MapFight.Instance.isCachePause)
                {
                    return;
                }
                if (_owner is BattleHero)
                {
                    BattleHero hero = _owner as BattleHero;
                    int id = hero._data.id;
                    config_card CardCfg = Data.Cards[id];
                    int posKey = hero.TilePos.x * hero.mapData.DimensionY + hero.TilePos.y;
                    MapFight.Instance.localPlayer.SendDragStarLvUp(hero._data.id, hero._data.level, hero.troopsIndex, posKey, hero.mapData.ID);
                }
            });
        }
        else if (_owner is GameEnemy)
        {
            hpBar = root.asProgress;
            hpBar.value = val;
        }
        // The bar starts hidden for every owner type until ShowOrHideBar reveals it.
        ShowOrHideBar(false);
    }

    void ChangeHp(GameBattler user)
    {
        _owner.UpdateHeadInfo();
    }

    /// <summary>
    /// Integer percentage that truncates: 37 of 120 gives 3700/120 = 30. maxHp must be non-zero.
    /// The value is stored even when no bar exists.
    /// </summary>
    public void SetHp(int curHp, int maxHp)
    {
        val = curHp * 100 / maxHp;
        if (hpBar != null)
        {
            hpBar.value = val;
        }
    }

    /// <summary>
    /// 战斗中显示跃升星级
    /// </summary>
    /// <param name="starLv"></param>
    /// <param name="isShow"></param>
    public void ShowOrHideTempStarLevel(int starLv ,bool isShow)
    {
        // Only valid for heroes, because stars and starLevelList are set only for them. The level
        // is capped at the three star images, so 5 shows 3.
        if (isShow)
        {
            int sourceStarLv = starLv;
            int allStarLvCount = stars.Length;
            starLv = Mathf.Min(starLv, stars.Length);
            starLevelList.numItems = starLv;
            for (int i = 0; i < starLv; i++)
            {
                stars[i].visible = true;
            }
            if (starLv == 2)
            {
                root.GetTransition("star1-star2").Play();
            }
            else if(starLv == 3)
            {
                // Sets the second star fully opaque after stopping the first transition, whatever
                // state that transition left it in, before playing the next one.
                root.GetTransition("star1-star2").Stop();
                stars[1].alpha = 1;
                root.GetTransition("star2-star3").Play();
            }
            starLevelList.visible = false;
        }
        else
        {
            // Hiding restores the list with one item fewer than the given level and hides all star
            // images.
            starLevelList.numItems = starLv - 1;
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].visible = false;
            }
            starLevelList.visible = true;
        }
    }

    public void ChangeStarLevel(int starLv)
    {
        starLevelList.numItems = starLv;
    }

    public void ShowOrHideBar(bool isShow)
    {
        root.visible = isShow;
    }

    /// <summary>
    /// Only valid for heroes. Shows or hides the star-up button and plays t0 when showing it.
    /// </summary>
    public void ShowOrHideStarLv(bool isShow)
    {
        starLevelUpBtn.visible = isShow;
        if (isShow)
        {
            root.GetTransition("t0").Play();
        }
    }

    void RenderStarLevel(int index, GObject obj)
    {

    }

    public void Update(float delta)
    {
        if (_owner != null && root != null)
        {
            RefreshBarPos();     
        }
    }

    /// <summary>
    /// 刷新业务的头顶血条位置
    /// </summary>
    public void RefreshBarPos()
    {      
        // Projects a point offset from the owner onto the screen. The y value is flipped because
        // screen coordinates start at the bottom while GRoot's start at the top, and the point is
        // then converted into GRoot space.
        Vector3 position = Camera.main.WorldToScreenPoint(_owner.position + new Vector3(-0.5f, 0, 1));
        position.y = Screen.height - position.y;
        Vector2 v2 = GRoot.inst.GlobalToLocal(position);
        // Adds the config offset for the owner's type, x then y; owners of other types are not
        // moved.
        if (_owner is GameEnemy)
        {
            var pos = (_owner as GameEnemy).EnemyCfg.headbar_offset;
            root.position = v2 + new Vector2(pos[0],pos[1]);
        }
        else if (_owner is BattleHero)
        {
            var pos = (_owner as BattleHero)._data.headbar_offset;
            root.position = v2 + new Vector2(pos[0], pos[1]);
        }
    }

    public void OnDestroy()
    {
        this.RemoveHeadBar(root);
        _owner.onChangeHP -= ChangeHp;
    }

    public void AddComp(GComponent panel)
    {
        GRoot.inst.AddChild(panel);
        // Index 0 puts the panel behind every other GRoot child.
        GRoot.inst.SetChildIndex(panel, 0);
    }

    /// <summary>
    /// Removes and disposes the panel, which cannot be used afterwards.
    /// </summary>
    public void RemoveHeadBar(GComponent panel)
    {
        GRoot.inst.RemoveChild(panel);
        panel.Dispose();
    }
}
