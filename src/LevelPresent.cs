using System.Collections.Generic;
using FairyGUI;
using protobuf;

public class LevelPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    /// <summary>
    /// A level whose info the level view opens the next time it opens (after a fight: the next
    /// level or the same one again); 0 for none.
    /// </summary>
    public int _openLevel;

    private LevelModel Model
    {
        get { return GetModel<LevelModel>(); }
    }

    //---------- levels
    /// <summary>
    /// A level is finished once it was cleared with at least one star.
    /// </summary>
    public bool CheckLevelHasFinish(int id)
    {
        pbDungeon d;
        return Model.allLevelData.TryGetValue(id, out d) && d.star.GetValueOrDefault() > 0;
    }

    public int GetLevelStar(int id)
    {
        pbDungeon d;
        return Model.allLevelData.TryGetValue(id, out d) ? d.star.GetValueOrDefault() : 0;
    }

    /// <summary>
    /// The stars a level can give: its wall hp.
    /// </summary>
    public int GetLevelMaxStar(int id)
    {
        config_level cfg;
        return Data.Levels.TryGetValue(id, out cfg) ? cfg.hp : 0;
    }

    /// <summary>
    /// Open when cleared, when no level leads to it (the first level), or when a level leading to
    /// it (nextid) is cleared.
    /// </summary>
    public bool CheckLevelUnlock(int id)
    {
        if (CheckLevelHasFinish(id))
        {
            return true;
        }
        bool hasPrev = false;
        foreach (config_level cfg in Data.Levels.Values)
        {
            if (cfg.nextid == id && GameUtil.GetSubType(cfg.id) == DXSubType.Level)
            {
                hasPrev = true;
                if (CheckLevelHasFinish(cfg.id))
                {
                    return true;
                }
            }
        }
        return !hasPrev;
    }

    //---------- chapters
    /// <summary>
    /// Levels are grouped in chapters by hundreds: levels 1601 0000 to 1601 0099 form chapter
    /// 1600 0001, 1601 0100 to 1601 0199 chapter 1600 0002, and so on.
    /// </summary>
    public static int GetChapterId(int levelId)
    {
        return (int)DXSubType.Chapter * 10000 + 1 + (levelId % 10000) / 100;
    }

    /// <summary>
    /// The chapters that hold levels, in order.
    /// </summary>
    public List<int> GetAllChapters()
    {
        List<int> chapters = new List<int>();
        foreach (int id in Data.Levels.Keys)
        {
            if (GameUtil.GetSubType(id) != DXSubType.Level)
            {
                continue;
            }
            int chapter = GetChapterId(id);
            if (!chapters.Contains(chapter))
            {
                chapters.Add(chapter);
            }
        }
        chapters.Sort();
        return chapters;
    }

    /// <summary>
    /// The chapter's levels by id.
    /// </summary>
    public List<int> GetChapterLevels(int chapter)
    {
        List<int> levels = new List<int>();
        foreach (int id in Data.Levels.Keys)
        {
            if (GameUtil.GetSubType(id) == DXSubType.Level && GetChapterId(id) == chapter)
            {
                levels.Add(id);
            }
        }
        levels.Sort();
        return levels;
    }

    /// <summary>
    /// The chapter of the furthest open level.
    /// </summary>
    public int GetCurrentChapter()
    {
        List<int> chapters = GetAllChapters();
        int current = chapters.Count > 0 ? chapters[0] : 0;
        for (int i = 0; i < chapters.Count; i++)
        {
            List<int> levels = GetChapterLevels(chapters[i]);
            if (levels.Count > 0 && CheckLevelUnlock(levels[0]))
            {
                current = chapters[i];
            }
        }
        return current;
    }

    /// <summary>
    /// {stars got, stars possible} over the chapter's levels.
    /// </summary>
    public int[] ChapterHasGetAndMaxStarNum(int chapter)
    {
        int[] stars = new int[2];
        List<int> levels = GetChapterLevels(chapter);
        for (int i = 0; i < levels.Count; i++)
        {
            stars[0] += GetLevelStar(levels[i]);
            stars[1] += GetLevelMaxStar(levels[i]);
        }
        return stars;
    }

    /// <summary>
    /// How many of the chapter's star boxes are claimed; boxes are claimed in index order.
    /// </summary>
    public int GetChapterBoxNum(int chapter)
    {
        pbKv kv = Model.GetChapterBox(chapter);
        return kv == null ? 0 : kv.value.GetValueOrDefault();
    }

    /// <summary>
    /// 2 when the box is claimed, 1 when it is the next box and the chapter has its stars, else 0.
    /// </summary>
    public int CheckChapterBoxIndexCanGet(int chapter, config_chapter_star box)
    {
        int claimed = GetChapterBoxNum(chapter);
        if (box.index <= claimed)
        {
            return 2;
        }
        if (box.index == claimed + 1 && ChapterHasGetAndMaxStarNum(chapter)[0] >= box.star)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// True when some box of the chapter can be claimed now.
    /// </summary>
    public bool CheckChapterHasBoxToGet(int chapter)
    {
        config_chapter_star box;
        int next = GetChapterBoxNum(chapter) + 1;
        return Data.Chapter_stars.TryGetValue(new ChapterStar(chapter, next), out box)
            && CheckChapterBoxIndexCanGet(chapter, box) == 1;
    }

    //---------- icons
    /// <summary>
    /// Fills an icon component with an enemy (data a config_enemy, lv its level) or an item (data
    /// {item id, count}, lv BaseItemFlag.Prop). The icon goes to the loader "icon" (or "icon_prop"),
    /// the level or count to the text "num" (or "propnum01") when showNum is set; com.data keeps
    /// the enemy or item.
    /// </summary>
    public void InitEnemyOrProp<T>(T data, GComponent com, int lv, bool showNum)
    {
        if (com == null)
        {
            return;
        }
        object boxed = data;
        com.data = boxed;
        string icon = null;
        string num = null;
        config_enemy enemy = boxed as config_enemy;
        int[] prop = boxed as int[];
        if (enemy != null)
        {
            icon = string.IsNullOrEmpty(enemy.head_icon) ? enemy.icon : enemy.head_icon;
            num = lv == BaseItemFlag.Prop ? "" : "Lv." + lv;
            Controller boss = com.GetController("boss");
            if (boss != null)
            {
                boss.selectedIndex = enemy.is_boss == 1 ? 1 : 0;
            }
        }
        else if (prop != null && prop.Length > 0)
        {
            config_item item;
            if (Data.Items.TryGetValue(prop[0], out item))
            {
                icon = item.icon;
            }
            num = prop.Length > 1 ? prop[1].ToString() : "";
        }
        GObject loader = com.GetChild("icon") ?? com.GetChild("icon_prop");
        if (loader != null && loader.asLoader != null)
        {
            loader.asLoader.url = icon;
        }
        GObject text = com.GetChild("num") ?? com.GetChild("propnum01");
        if (text != null)
        {
            text.visible = showNum;
            text.text = num ?? "";
        }
    }
}
