/*
 * Holds the game's runtime data as static state: config tables keyed for lookup, the player's
 * settings and assets loaded at startup. StartUp reads the saved protobuf settings or falls back
 * to defaults, and requests the behaviour tree and skill data. Once ResMgr delivers a ConfigTable,
 * it turns each list into a dictionary through ListToDictionary before running onComplete.
 * TryUpdateJson can later replace some of those dictionaries from JSON files on disk. The getters
 * read these statics and assume StartUp has finished; the troop getters also change the shared
 * troop objects they return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
///     引擎运行的一些数据结构
/// </summary>
public class Data
{
    #region Config 表结构

    /// <summary>
    ///     提示表
    /// </summary>
    public static Dictionary<int, config_tips> Tipss;

    /// <summary>
    ///     机器档位表
    /// </summary>
    public static Dictionary<int, config_machine_gear> Gears;
    
    /// <summary>
    ///     指引
    /// </summary>
    public static Dictionary<int, config_guide> Guides;

    /// <summary>
    ///     英雄配置表
    /// </summary>
    public static Dictionary<int, config_hero> Heros;

    /// <summary>
    ///     道具配置表
    /// </summary>
    public static Dictionary<int, config_item> Items;

    /// <summary>
    /// 
    /// 章
    /// </summary>
    public static Dictionary<int, config_chapter> Chapters;

    /// <summary>
    ///     章节星星
    /// </summary>
    public static Dictionary<ChapterStar, config_chapter_star> Chapter_stars;

    /// <summary>
    ///     触发器
    /// </summary>
    public static Dictionary<int, config_trigger> Triggers;

    /// <summary>
    ///     属性表
    /// </summary>
    public static Dictionary<int, config_attribute> Attributes;

    /// <summary>
    ///     怪物信息表
    /// </summary>
    public static Dictionary<int, config_enemy> Enemys;

    /// <summary>
    ///     场景
    /// </summary>
    public static Dictionary<int, config_scene> Scenes;

    /// <summary>
    ///     棋子配置表
    /// </summary>
    public static Dictionary<int, config_buff> Buffs;

    /// <summary>
    ///     波次
    /// </summary>
    public static Dictionary<int, config_wave> Waves;

    /// <summary>
    ///     阶段
    /// </summary>
    public static Dictionary<int, config_stage> Stages;

    /// <summary>
    ///     关卡配置表
    /// </summary>
    public static Dictionary<int, config_level> Levels;

    /// <summary>
    ///     怪物路径表
    /// </summary>
    public static Dictionary<int, config_enemy_group> Enemy_groups;

    /// <summary>
    ///     界面配置表
    /// </summary>
    public static Dictionary<string, config_view> Views;

    /// <summary>
    ///     错误代码表
    /// </summary>
    public static Dictionary<int, config_error_code> Error_codes;
    /// <summary>
    /// 卡片配置
    /// </summary>
    public static Dictionary<int, config_card> Cards;
    /// <summary>
    /// Kept as plain lists because GetSkillUnit and GetCardUnit match rows on both id and level,
    /// which one int key cannot hold.
    /// </summary>
    public static List<config_card_skill> CardSkills;
    public static List<config_card_unit> CardUnits;
    public static Dictionary<int, config_gacha> Gachas;
    public static Dictionary<int, config_unusual_condition> Unusual_Conditions;

    /// <summary>
    /// Settings in their current state. They are written to disk only when SaveGameSetting finds
    /// them different from _savedSetting.
    /// </summary>
    public static GameSetting Setting;
    /// <summary>
    /// Deep copy of Setting as last read or written. It lets SaveGameSetting tell whether anything
    /// changed since then.
    /// </summary>
    private static GameSetting _savedSetting;
    /// <summary>
    /// Assigned when the asset load requested in StartUp calls back.
    /// </summary>
    public static BT2.NodeAsset BTree;

    #endregion

    #region 栏位

    #region cfg
    /// <summary>
    ///     语言表
    /// </summary>
    public static Dictionary<string, config_language> Languages;

    /// <summary>
    ///     音频配置表
    /// </summary>
    public static Dictionary<int, config_sound> AllSounds;

    /// <summary>
    ///     特效表
    /// </summary>
    public static Dictionary<int, config_effect> AllEffects;

    /// <summary>
    ///     被动技能表
    /// </summary>
    public static Dictionary<int, config_passive> AllPassive;

    #region 攻击范围表
    public static Dictionary<int, TroopsEditor.TroopsRange> AllAttackRanges;
    #endregion

    #region 队伍表
    public static Dictionary<int, TroopsEditor.Troops> AllTroops;
    #endregion

    #endregion

    /// <summary>
    /// The first row of the constant table, taken in InitConfig.
    /// </summary>
    public static config_constant Constant;

    /// <summary>
    /// 强制引导组
    /// </summary>
    public static int ForceGuideGroup = 0;

    public static List<int> CardBag = new List<int>();

    #endregion

    #region 方法
    public static void StartUp(Action onComplete = null)
    {
        var timer = Time.realtimeSinceStartup;
        // A missing settings file goes straight to defaults. A file that fails to read or parse is
        // deleted first, then defaults are used.
        if (File.Exists(PathUtil.GameSettingPath))
        {
            try
            {
                using (var rb = new MemoryStream(File.ReadAllBytes(PathUtil.GameSettingPath)))
                {
                    Setting = ProtoBuf.Serializer.Deserialize<GameSetting>(rb);
                    // The clone becomes the baseline for SaveGameSetting, so merely reading the
                    // file never causes a rewrite.
                    _savedSetting = ProtoBuf.Serializer.DeepClone(Setting);
                }
            }
            catch
            {
                Debug.LogError("设置数据结构异常");
                // Deleting the bad file stops the same parse failure from repeating on the next
                // start.
                File.Delete(PathUtil.GameSettingPath);
                LoadDefaultSetting();
            }
        }
        else
        {
            LoadDefaultSetting();
        }

        ResMgr.Instance.LoadAsset<BT2.NodeAsset>("behavtree_ai", (rs) =>
        {
            BTree = rs;
        });
        // Skill data is loaded here, separately from the config tables handled below.
        TinySkill.SkillData.Load();

        // onComplete runs inside this callback, after InitConfig has filled the lookups and the
        // loaded table has been disposed. Code waiting for config data should hook onComplete
        // rather than run right after StartUp returns.
        ResMgr.Instance.LoadConfig((rs) =>
        {
            InitConfig(rs);
            rs.Dispose();
            onComplete?.Invoke();
        });
    }

    public static void TryUpdateJson()
    {
        // Reads a fresh ConfigTable from the JSON folder, without changing the table ResMgr loaded
        // at startup.
        var configs = ConfigTable.TryLoadJsonTable();
        TryOverlapConfig(configs);
        configs.Dispose();
    }

    private static void LoadDefaultSetting()
    {
        Setting = new GameSetting();
        // The clone is taken before the defaults below are assigned, so the baseline holds zero
        // volumes and false flags. The next SaveGameSetting therefore finds a difference and
        // writes the defaults to disk.
        _savedSetting = ProtoBuf.Serializer.DeepClone(Setting);
        Setting._bgmVolume = 1.0f;
        Setting._soundFxVolume = 1.0f;
        Setting._bgmEnabled = true;
        Setting._soundFxEnabled = true;
        Setting._openAi = false;
        // Takes the system language enum name in lower case; for example, SystemLanguage.English
        // gives "english".
        Setting.language = Application.systemLanguage.ToString().ToLower();
        Setting._firstFinishLevel = false;
    }

    public static void SaveGameSetting()
    {
        // Uses GameSetting's overloaded !=, which allows 0.001 of difference on volumes. A volume
        // change from 0.5 to 0.5005 therefore counts as no change and is not saved.
        if (_savedSetting != Setting)
        {
            using (var wb = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(wb, Setting);

                // The old file is removed before the new bytes are written.
                if (File.Exists(PathUtil.GameSettingPath))
                {
                    File.Delete(PathUtil.GameSettingPath);
                }
                File.WriteAllBytes(PathUtil.GameSettingPath, wb.ToArray());

                // After a successful write, the new clone becomes the baseline for the next
                // comparison.
                _savedSetting = ProtoBuf.Serializer.DeepClone(Setting);
            }
        }
    }

    #region 音效表
    public static config_sound GetSound(int id)
    {
        config_sound config = null;
        // An unknown id returns null.
        if (AllSounds.TryGetValue(id, out config))
        {
            // lower_param is parsed into lowerP once and cached on the shared config object, so
            // later calls skip the JSON parse. An empty lower_param leaves lowerP null.
            if (config.lowerP == null &&
                !string.IsNullOrEmpty(config.lower_param))
            {
                config.lowerP = fastJSON.JSON.ToObject<LowerParam>( config.lower_param);
            }
        }
        return config;
    }

    #endregion

    #region 关卡、动态收集的表
    /// <summary>
    /// 的表格填充
    /// </summary>
    /// <typeparam name="TK">key的类型</typeparam>
    /// <typeparam name="TV">数据类型</typeparam>
    /// <param name="datas">数据</param>
    /// <param name="key">字段：内部从左至右，从上至下的顺序</param>
    /// <returns></returns>
    public static Dictionary<TK, TV> ListToDictionary<TK, TV>(List<TV> datas, string key)
    {
        // A null list gives a null dictionary, which is how a missing JSON file ends up as an
        // unset lookup.
        if (datas == null)
        {
            return null;
        }
        // The key is read by reflection from the public field named by key, so the name must match
        // the field exactly: "ID" for sounds, "error_code" for error codes, "view_name" for views,
        // "key_id" for languages. FieldType must equal TK exactly, so an int field cannot key a
        // long dictionary.
        FieldInfo field = typeof(TV).GetField(key);
        if (field.FieldType == typeof(TK))
        {
            Dictionary<TK, TV> dic = new Dictionary<TK, TV>();
            for (var i = 0; i < datas.Count; i++)
            {
                // The indexer overwrites, so if two rows share id 5, the later row in the list is
                // the one kept.
                dic[(TK)field.GetValue(datas[i])] = datas[i];
            }
            return dic;
        }
        Debug.LogError("list 转dictionary失败，Key字段类型没对上");
        return null;
    }

    /// <summary>
    /// Replaces only the lookups tested below, and only when the new list is not null, so a missing
    /// file keeps the lookup built earlier. Gears, Error_codes, AllSounds, AllEffects, AllPassive,
    /// Cards, CardSkills, CardUnits, Constant and Unusual_Conditions are left as they are, even
    /// when their lists were read.
    /// </summary>
    private static void TryOverlapConfig(ConfigTable configs)
    {
        if (configs.Tipss != null)
        {
            Tipss = ListToDictionary<int, config_tips>(configs.Tipss, "id");
        }
        if (configs.Guides != null)
        {
            Guides = ListToDictionary<int, config_guide>(configs.Guides, "id");
        }
        if (configs.Heros != null)
        {
            Heros = ListToDictionary<int, config_hero>(configs.Heros, "id");
        }
        if (configs.Languages != null)
        {
            Languages = ListToDictionary<string, config_language>(configs.Languages, "key_id");
        }
        if (configs.Items != null)
        {
            Items = ListToDictionary<int, config_item>(configs.Items, "id");
        }
        if (configs.Chapters != null)
        {
            Chapters = ListToDictionary<int, config_chapter>(configs.Chapters, "id");
        }
        if (configs.Chapter_stars != null)
        {
            // Chapter stars are rebuilt in place: the existing dictionary is cleared and refilled,
            // not swapped for a new one.
            InitChapterStar(configs.Chapter_stars);
        }
        if (configs.Triggers != null)
        {
            Triggers = ListToDictionary<int, config_trigger>(configs.Triggers, "id");
        }
        if (configs.Attributes != null)
        {
            Attributes = ListToDictionary<int, config_attribute>(configs.Attributes, "id");
        }
        if (configs.Enemys != null)
        {
            Enemys = ListToDictionary<int, config_enemy>(configs.Enemys, "id");
        }
        if (configs.Scenes != null)
        {
            Scenes = ListToDictionary<int, config_scene>(configs.Scenes, "id");
        }
        if (configs.Waves != null)
        {
            Waves = ListToDictionary<int, config_wave>(configs.Waves, "id");
        }
        if (configs.Stages != null)
        {
            Stages = ListToDictionary<int, config_stage>(configs.Stages, "id");
        }
        if (configs.Levels != null)
        {
            Levels = ListToDictionary<int, config_level>(configs.Levels, "id");
        }
        if (configs.Enemy_groups != null)
        {
            Enemy_groups = ListToDictionary<int, config_enemy_group>(configs.Enemy_groups, "id");
        }
        if (configs.Views != null)
        {
            Views = ListToDictionary<string, config_view>(configs.Views, "view_name");
        }
        if (configs.Buffs != null)
        {
            Buffs = ListToDictionary<int, config_buff>(configs.Buffs, "id");
        }        
        if (configs.Gachas != null)
        {
            Gachas = ListToDictionary<int, config_gacha>(configs.Gachas, "id");
        }
    }
    
    private static void InitConfig(ConfigTable configs)
    {
        // Most tables may be null here, since ListToDictionary passes null through.
        // InitChapterStar and Constant, however, index their lists directly.
        Tipss = ListToDictionary<int, config_tips>(configs.Tipss, "id");
        Gears = ListToDictionary<int, config_machine_gear>(configs.MachineGears, "id");
        Buffs = ListToDictionary<int, config_buff>(configs.Buffs, "id");
        Guides = ListToDictionary<int, config_guide>(configs.Guides, "id");
        Heros = ListToDictionary<int, config_hero>(configs.Heros, "id");
        Languages = ListToDictionary<string, config_language>(configs.Languages, "key_id"); 
        Items = ListToDictionary<int, config_item>(configs.Items, "id");
        Chapters = ListToDictionary<int, config_chapter>(configs.Chapters, "id");
        Error_codes = ListToDictionary<int, config_error_code>(configs.Error_codes, "error_code");
        InitChapterStar(configs.Chapter_stars);
        Triggers = ListToDictionary<int, config_trigger>(configs.Triggers, "id");
        Attributes = ListToDictionary<int, config_attribute>(configs.Attributes, "id");
        Enemys = ListToDictionary<int, config_enemy>(configs.Enemys, "id");
        Scenes = ListToDictionary<int, config_scene>(configs.Scenes, "id");
        Waves = ListToDictionary<int, config_wave>(configs.Waves, "id");
        Stages = ListToDictionary<int, config_stage>(configs.Stages, "id");
        Levels = ListToDictionary<int, config_level>(configs.Levels, "id");
        Enemy_groups = ListToDictionary<int, config_enemy_group>(configs.Enemy_groups, "id");
        Views = ListToDictionary<string, config_view>(configs.Views, "view_name");
        Views = ListToDictionary<string, config_view>(configs.Views, "view_name");
        AllSounds = ListToDictionary<int, config_sound>(configs.Sounds, "ID");
        AllEffects = ListToDictionary<int, config_effect>(configs.Effects, "id");
        AllPassive = ListToDictionary<int, config_passive>(configs.Passives, "id");
        Cards = ListToDictionary<int, config_card>(configs.Cards, "id");
        // These two lists are shared with the ConfigTable rather than copied into a dictionary.
        CardSkills = configs.CardSkills;
        CardUnits = configs.CardUnits;
        Gachas = ListToDictionary<int, config_gacha>(configs.Gachas, "id");

        InitGuideGroup();
        // Recreates the troop and range dictionaries empty; their entries arrive later through
        // ResMgr callbacks.
        InitTroopAndRange();

        // Only the first constant row is used.
        Constant = configs.Constant[0];

        Unusual_Conditions = ListToDictionary<int, config_unusual_condition>(configs.UnusualConditions, "id");

        Debug.Log("InitConfig");
    }

    #region 章节星
    /// <summary>
    /// Keys each row by its (id, index) pair, so one chapter can hold several star rows. Add throws
    /// ArgumentException if a pair appears twice in the list.
    /// </summary>
    private static void InitChapterStar(List<config_chapter_star> allStart)
    {
        if (Chapter_stars == null)
        {
            Chapter_stars = new Dictionary<ChapterStar, config_chapter_star>();
        }
        // Clearing instead of reassigning keeps any existing reference to Chapter_stars valid.
        Chapter_stars.Clear();
        for (var i = 0; i < allStart.Count; i++)
        {
            Chapter_stars.Add(new ChapterStar(allStart[i].id, allStart[i].index), allStart[i]);
        }
    }
    #endregion

    #region 引导组
    private static void InitGuideGroup()
    {
    }
    #endregion

    #region 攻击范围表、队伍表
    /// <summary>
    /// Both lookups are filled by id from the assets of the labels "troops_range" and "troops"
    /// (loaded on later frames).
    /// </summary>
    private static void InitTroopAndRange()
    {
        AllAttackRanges = new Dictionary<int, TroopsEditor.TroopsRange>();
        AllTroops = new Dictionary<int, TroopsEditor.Troops>();
        // A later asset with the same id replaces the earlier one in the dictionary.
        ResMgr.Instance.LoadAssets<TroopsEditor.TroopsRange>(new List<object> { "troops_range" }, r => AllAttackRanges[r.id] = r);
        ResMgr.Instance.LoadAssets<TroopsEditor.Troops>(new List<object> { "troops" }, t => AllTroops[t.id] = t);
    }
    #endregion
    #endregion

    #region 接口
    public static string GetLanguage(string key_id)
    {
        config_language config = null;
        if (Languages.TryGetValue(key_id, out config))
        {
            // Always returns the chinesesimplified column; Setting.language is not consulted here.
            // A missing key gives an empty string.
            return config.chinesesimplified;
        }
        return "";
    }

    public static config_effect GetEffect(int effect_id)
    {
        config_effect config = null;
        if (AllEffects.TryGetValue(effect_id, out config))
        {
            return config;
        }
        return null;
    }

    /// <summary>
    /// An unknown id returns null rather than throwing.
    /// </summary>
    public static config_buff GetBuff(int id)
    {
        config_buff config = null;
        if (Buffs.TryGetValue(id, out config))
            return config;
        return null;
    }

    public static config_passive GetPassiveSkill(int id)
    {
        config_passive config = null;
        if (AllPassive.TryGetValue(id, out config))
            return config;
        return null;
    }

    /// <summary>
    /// 队伍表
    /// </summary>
    /// <param name="id">技能表ID</param>
    /// <param name="troopId"></param>
    /// <returns></returns>
    public static List<Vector2Int> GetTroopsInfo(int id, int troopId)
    {
        TroopsEditor.Troops config = null;
        List<Vector2Int> result = new List<Vector2Int>();
        // An unknown troopId gives an empty list, never null.
        if (AllTroops.TryGetValue(troopId, out config))
        {
            List<Vector2Int> list = config.GetTroopsInfo();
            for (int i = 0; i < list.Count;i++)
            {
                // Skips the (0,0) offset. For example, [(0,0),(1,0),(0,-1)] gives [(1,0),(0,-1)].
                if (list[i].x == 0)
                {
                    if (list[i].y == 0)
                    {
                        continue;
                    }
                }
                result.Add(list[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// 范围表
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <param name="troopIndex"></param>
    /// <returns></returns>
    public static List<Vector2Int> GetHeroAttackRange(int id, int lv, int troopIndex)
    {
        TroopsEditor.TroopsRange config = null;
        // Finds the card unit by id and level, then uses its att_area as the range id. An unknown
        // range id returns null.
        config_card_unit configCard = GetCardUnit(id, lv);
        if (AllAttackRanges.TryGetValue(configCard.att_area, out config))
        {
            return config.GetAttackRange();
        }
        return null;
    }

    /// <summary>
    /// 怪物的攻击范围 
    /// </summary>
    /// <param name="enemyId"></param>
    /// <returns></returns>
    public static List<Vector2Int> GetEnemyAttackRange(int enemyId)
    {
        TroopsEditor.TroopsRange config = null;
        // The enemy lookup uses the indexer, so an unknown enemyId throws KeyNotFoundException. An
        // unknown attack_range only returns null.
        config_enemy enemyConfig = Enemys[enemyId];
        if (AllAttackRanges.TryGetValue(enemyConfig.attack_range, out config))
        {
            return config.GetAttackRange();
        }
        return null;
    }

    /// <summary>
    /// 根据范围ID直接获得攻击范围
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static List<Vector2Int> GetAttackRange(int id)
    {
        TroopsEditor.TroopsRange config = null;
        if (AllAttackRanges.TryGetValue(id, out config))
        {
            return config.GetAttackRange();
        }
        return null;
    }

    /// <summary>
    /// 队伍表和攻击范围表
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <param name="troopIndex"></param>
    /// <returns></returns>
    public static TroopsEditor.Troops GetTroop(int id, int lv, int troopIndex)
    {
        TroopsEditor.Troops config = null;
        config_card_unit configCard = GetCardUnit(id, lv);
        // queue[troopIndex] picks the troop id for this slot of the card unit; for example, queue
        // {12, 15} with troopIndex 1 looks up troop 15.
        if (AllTroops.TryGetValue(configCard.queue[troopIndex], out config))
        {
            // Sets the range on the same Troops object stored in AllTroops, so the range stays set
            // for every later caller until another getter changes it. The range indexer throws if
            // att_area has no entry.
            config.CurTroopsRange = AllAttackRanges[configCard.att_area];
            config.OnTroopsRangeChange();       
            return config;
        }
        return null;
    }
    
    /// <summary>
    /// 根据队伍返回 队伍 + 攻击范围的list
    /// </summary>
    /// <param name="id">卡牌ID</param>
    /// <param name="lv">卡牌等级</param>
    /// <param name="queueId">队伍Id</param>
    /// <returns></returns>
    public static TroopsEditor.Troops GetTroopByQueue(int id, int lv,int queueId)
    {
        TroopsEditor.Troops config = null;
        config_card_unit configCard = GetCardUnit(id, lv);
        // queueId is used directly as the troop id; only the attack range comes from the card unit
        // for id and level.
        if (AllTroops.TryGetValue(queueId, out config))
        {
            config.CurTroopsRange = AllAttackRanges[configCard.att_area];
            config.OnTroopsRangeChange();
            return config;
        }
        return null;
    }

    /// <summary>
    /// 根据队伍返回 队伍 + 攻击范围的list
    /// </summary>
    /// <param name="id">卡牌ID</param>
    /// <param name="step">冲锋卡的队伍等级(冲锋卡需要)</param>
    /// <param name="queueId">队伍Id</param>
    /// <returns></returns>
    public static TroopsEditor.Troops GetTroopsByQueue(int id, int step, int queueId, int attack_area_id)
    {
        TroopsEditor.Troops config = null;
        if (AllTroops.TryGetValue(queueId, out config))
        {
            // Takes the range id from the caller instead of a card unit. id and step play no part
            // in the lookup.
            config.CurTroopsRange = AllAttackRanges[attack_area_id];
            config.OnTroopsRangeChange();
            return config;
        }
        return null;
    }

    public static config_card_unit GetCardUnit(int id, int level = 1)
    {
        // Linear scan that returns the first row matching both id and level, or null. The level
        // defaults to 1.
        for (var i = 0; i < CardUnits.Count; i++)
        {
            if (CardUnits[i].id == id && CardUnits[i].level == level)
            {
                return CardUnits[i];
            }
        }

        return null;
    }

    public static config_card_skill GetSkillUnit(int id, int level)
    {
        // Same first-match scan as GetCardUnit, over the skill rows.
        for (var i = 0; i < CardSkills.Count; i++)
        {
            if (CardSkills[i].id == id && CardSkills[i].level == level)
            {
                return CardSkills[i];
            }
        }

        return null;
    }

    #endregion

    public static byte[] Serialize<T>(T inst)
    {
        using (var stream = new MemoryStream())
        {
            // Serializes with protobuf-net into memory and returns the bytes; DeSerialize reverses
            // it.
            ProtoBuf.Serializer.Serialize<T>(stream, inst);
            return stream.ToArray();
        }
    }

    public static T DeSerialize<T>(byte[] data)
    {
        using (var stream = new MemoryStream(data))
        {
            return ProtoBuf.Serializer.Deserialize<T>(stream);
        }
    }

    public static int GetChapterBoxNum(int chapter)
    {
        var index = 0;
        ChapterStar lastStar;
        // Counts star rows with consecutive indices from 1. With rows (3,1) and (3,2), index
        // reaches 3, finds no key and returns 2. A gap stops the count, so rows (3,1) and (3,3)
        // give 1.
        do
        {
            index += 1;
            lastStar = new ChapterStar(chapter, index);
        } while (Chapter_stars.ContainsKey(lastStar));
        return index - 1;
    }

    public static int GetTipValue(int type,int curId = 0)
    {
        List<int> tips = new List<int>();
        PresenterMgr.Instance.GetPresenter<LevelPresent>("level");
        foreach (var kv in Tipss)
        {
            // The tip matches only if its type has every bit of type set; for example, tip type 6
            // (binary 110) matches type 2, but not type 1.
            if ((kv.Value.type & type) == type)
            {
                // Tips without condition rows are never picked.
                if (kv.Value.cods == null)
                {
                    continue;
                }
                for (var i = 0; i < kv.Value.cods.Length; i++)
                {
                    var sub = GameUtil.GetSubType(kv.Value.cods[i][0]);
                    if (sub == DXSubType.Level || sub == DXSubType.Challenge)
                    {
                        // Each condition row is [min] or [min, max]. A max of zero or below means
                        // open-ended: [1005] matches any LevelId of 1005 or more, and [1005, 1010]
                        // matches 1005 to 1010.
                        int min = kv.Value.cods[i][0];
                        int max = kv.Value.cods[i].Length > 1 ? kv.Value.cods[i][1] : 0;
                        // With no MapFight instance, no tip can match, so the method returns
                        // curId.
                        if (MapFight.Instance != null)
                        {
                            int id = MapFight.Instance.LevelId;

                            if (id >= min)
                            {
                                if (max <= 0 || id <= max)
                                {
                                    tips.Add(kv.Key);
                                    // One matching row is enough; break keeps the same tip from
                                    // being added twice.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        if (tips.Count == 0)
        {
            return curId;
        }
        // Random.Range with ints excludes its upper bound, so index lies between 0 and tips.Count
        // - 1.
        int index = UnityEngine.Random.Range(0, tips.Count);
        return tips[index];
    }
    
    #endregion
}
