/*
 * Shows a level's tip text and preview image when the view opens, with Param holding the level id.
 * An item renderer can also fill a list with the icons of the level's enemies.
 */
using UnityEngine;
using FairyGUI;

public class LevelEnemyView : BaseView
{
    private config_level level;

    private LevelPresent _present;

    public LevelEnemyView(string name) : base(name)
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
    }


    private void OnViewOpen(BaseView v)
    {
        Init();
    }

    private void OnViewClose(BaseView v)
    {
    }

    private void Init()
    {
        // Param must be a boxed int. An id that is missing from Data.Levels leaves the view
        // unchanged.
        int id = (int)Param;
        if (!Data.Levels.TryGetValue(id, out level))
        {
            return;
        }
        GTextField tipsField = FGUIComp.GetChild("").asTextField;
        tipsField.text = level.tip;

        GLoader loader = FGUIComp.GetChild("").asLoader;
        loader.url = level.view;
    }

    /// <summary>
    /// 初始化所有敌人基本信息
    /// </summary>
    private void InitAllEnemy()
    {
        GList enemyList = FGUIComp.GetChild("").asList;
        enemyList.numItems = level.main_id.Length;
        enemyList.itemRenderer = UpdateEnemy;
    }

    private void UpdateEnemy(int index, GObject go)
    {
        int enemyId = level.main_id[index];
        config_enemy enemy = null;
        // An enemy id that is missing from Data.Enemys leaves that list item as it was.
        if (!Data.Enemys.TryGetValue(enemyId, out enemy))
        {
            return;
        }
        GLoader icon = go.asLoader;
        icon.url = enemy.icon;
    }
}
