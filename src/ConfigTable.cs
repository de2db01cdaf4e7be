/*
 * Holds every config table as a list of rows read from JSON files in a folder that depends on the
 * platform. Load fills all the lists. LoadUpdateJson refills all but MachineGears and
 * UnusualConditions, and TryLoadJsonTable runs it on a fresh instance for Data.TryUpdateJson.
 * ReadJsonTable returns null for a missing file, so each list holds either parsed rows or null.
 * Data then turns the lists into keyed lookups.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// As a ScriptableObject, the table can be saved as an editor asset from this menu entry or created
/// at runtime with CreateInstance.
/// </summary>
[CreateAssetMenu(fileName = "config", menuName = "创建配置表打包对象", order = 50)]
public class ConfigTable : ScriptableObject
{
    #region Config表初始化

    /// <summary>
    ///     提示表
    /// </summary>
    public List<config_tips> Tipss;

    /// <summary>
    ///     机器档位表
    /// </summary>
    public List<config_machine_gear> MachineGears;

    /// <summary>
    ///     棋子配置表
    /// </summary>
    public List<config_buff> Buffs;

    /// <summary>
    ///     指引
    /// </summary>
    public List<config_guide> Guides;

    /// <summary>
    ///     英雄配置表
    /// </summary>
    public List<config_hero> Heros;

    /// <summary>
    /// 语言表
    /// </summary>
    public List<config_language> Languages;

    /// <summary>
    ///     道具配置表
    /// </summary>
    public List<config_item> Items;

    /// <summary>
    ///     章
    /// </summary>
    public List<config_chapter> Chapters;

    /// <summary>
    ///     章节星星
    /// </summary>
    public List<config_chapter_star> Chapter_stars;

    /// <summary>
    ///     触发器
    /// </summary>
    public List<config_trigger> Triggers;

    /// <summary>
    ///     属性表
    /// </summary>
    public List<config_attribute> Attributes;

    /// <summary>
    ///     怪物信息表
    /// </summary>
    public List<config_enemy> Enemys;

    /// <summary>
    ///     场景
    /// </summary>
    public List<config_scene> Scenes;

    /// <summary>
    ///     波次
    /// </summary>
    public List<config_wave> Waves;

    /// <summary>
    ///     阶段
    /// </summary>
    public List<config_stage> Stages;

    /// <summary>
    ///     关卡配置表
    /// </summary>
    public List<config_level> Levels;

    /// <summary>
    ///     怪物路径表
    /// </summary>
    public List<config_enemy_group> Enemy_groups;

    /// <summary>
    ///     界面配置表
    /// </summary>
    public List<config_view> Views;

    /// <summary>
    ///     音频配置表
    /// </summary>
    public List<config_sound> Sounds;

    /// <summary>
    ///     特效表
    /// </summary>
    public List<config_effect> Effects;

    /// <summary>
    ///     被动技能表
    /// </summary>
    public List<config_passive> Passives;

    /// <summary>
    ///     错误代码表
    /// </summary>
    public List<config_error_code> Error_codes;

    /// <summary>
    /// Data keeps only the first row of this list as its constant set.
    /// </summary>
    public List<config_constant> Constant;
    public List<config_card> Cards;
    /// <summary>
    /// Data keeps card skills and card units as lists and searches them by id and level together.
    /// </summary>
    public List<config_card_skill> CardSkills;
    public List<config_card_unit> CardUnits;
    public List<config_gacha> Gachas;
    /// <summary>
    /// Only Load reads this table; LoadUpdateJson leaves it unset.
    /// </summary>
    public List<config_unusual_condition> UnusualConditions;

    /// <summary>
    /// Console builds and Android read from the StreamingAssets folder. Every other platform, the
    /// editor included, reads JsonTable under the data folder, which in the editor is the project's
    /// Assets folder.
    /// </summary>
    public static string GetTablePath()
    {
        if (Application.isConsolePlatform || Application.platform == RuntimePlatform.Android)
            return Application.streamingAssetsPath + "/JsonTable/";

        return Application.dataPath + "/JsonTable/";
    }

    /// <summary>
    ///     载入Config表
    /// </summary>
    public void Load()
    {
        // Each read is independent: a missing file leaves only that field null and the other
        // tables still load. GetTablePath is evaluated again for every file.
        Tipss = ReadJsonTable<config_tips>(Path.Combine(GetTablePath(), "tips.json"));
        // Data builds its Gears lookup from this list only in InitConfig; the hot update path
        // never refreshes it.
        MachineGears = ReadJsonTable<config_machine_gear>(Path.Combine(GetTablePath(), "machine_gear.json"));
        Buffs = ReadJsonTable<config_buff>(Path.Combine(GetTablePath(), "buff.json"));
        Guides = ReadJsonTable<config_guide>(Path.Combine(GetTablePath(), "guide.json"));
        Heros = ReadJsonTable<config_hero>(Path.Combine(GetTablePath(), "hero.json"));
        // Data keys language rows by their key_id string rather than by an int id.
        Languages = ReadJsonTable<config_language>(Path.Combine(GetTablePath(), "language.json"));
        Items = ReadJsonTable<config_item>(Path.Combine(GetTablePath(), "item.json"));
        Chapters = ReadJsonTable<config_chapter>(Path.Combine(GetTablePath(), "chapter.json"));
        Chapter_stars = ReadJsonTable<config_chapter_star>(Path.Combine(GetTablePath(), "chapter_star.json"));
        Triggers = ReadJsonTable<config_trigger>(Path.Combine(GetTablePath(), "trigger.json"));
        Attributes = ReadJsonTable<config_attribute>(Path.Combine(GetTablePath(), "attribute.json"));
        Enemys = ReadJsonTable<config_enemy>(Path.Combine(GetTablePath(), "enemy.json"));
        Scenes = ReadJsonTable<config_scene>(Path.Combine(GetTablePath(), "scene.json"));
        Waves = ReadJsonTable<config_wave>(Path.Combine(GetTablePath(), "wave.json"));
        Stages = ReadJsonTable<config_stage>(Path.Combine(GetTablePath(), "stage.json"));
        Levels = ReadJsonTable<config_level>(Path.Combine(GetTablePath(), "level.json"));
        Enemy_groups = ReadJsonTable<config_enemy_group>(Path.Combine(GetTablePath(), "enemy_group.json"));
        Views = ReadJsonTable<config_view>(Path.Combine(GetTablePath(), "view.json"));
        Sounds = ReadJsonTable<config_sound>(Path.Combine(GetTablePath(), "sound.json"));
        Effects = ReadJsonTable<config_effect>(Path.Combine(GetTablePath(), "effect.json"));
        // Passive rows come from passive_skill.json, unlike the other tables, whose file name
        // matches the table name.
        Passives = ReadJsonTable<config_passive>(Path.Combine(GetTablePath(), "passive_skill.json"));
        // Data keys these rows by their error_code field, not by id.
        Error_codes = ReadJsonTable<config_error_code>(Path.Combine(GetTablePath(), "error_code.json"));
        Constant = ReadJsonTable<config_constant>(Path.Combine(GetTablePath(), "constant.json"));
        Cards = ReadJsonTable<config_card>(Path.Combine(GetTablePath(), "card.json"));
        CardSkills = ReadJsonTable<config_card_skill>(Path.Combine(GetTablePath(), "card_skill.json"));
        CardUnits = ReadJsonTable<config_card_unit>(Path.Combine(GetTablePath(), "card_unit.json"));
        Gachas = ReadJsonTable<config_gacha>(Path.Combine(GetTablePath(), "gacha.json"));
        UnusualConditions = ReadJsonTable<config_unusual_condition>(Path.Combine(GetTablePath(), "unusual_condition.json"));
    }

    public void Dispose()
    {

    }

    /// <summary>
    ///     只载入Json表，不是所有表都需要热支持
    /// </summary>
    public void LoadUpdateJson()
    {
        // Reads the same files as Load except machine_gear.json and unusual_condition.json, so on
        // a fresh instance MachineGears and UnusualConditions stay null.
        Tipss = ReadJsonTable<config_tips>(Path.Combine(GetTablePath(), "tips.json"));
        Buffs = ReadJsonTable<config_buff>(Path.Combine(GetTablePath(), "buff.json"));
        Guides = ReadJsonTable<config_guide>(Path.Combine(GetTablePath(), "guide.json"));
        Heros = ReadJsonTable<config_hero>(Path.Combine(GetTablePath(), "hero.json"));
        Languages = ReadJsonTable<config_language>(Path.Combine(GetTablePath(), "language.json"));
        Items = ReadJsonTable<config_item>(Path.Combine(GetTablePath(), "item.json"));
        Chapters = ReadJsonTable<config_chapter>(Path.Combine(GetTablePath(), "chapter.json"));
        Chapter_stars = ReadJsonTable<config_chapter_star>(Path.Combine(GetTablePath(), "chapter_star.json"));
        Triggers = ReadJsonTable<config_trigger>(Path.Combine(GetTablePath(), "trigger.json"));
        Attributes = ReadJsonTable<config_attribute>(Path.Combine(GetTablePath(), "attribute.json"));
        Enemys = ReadJsonTable<config_enemy>(Path.Combine(GetTablePath(), "enemy.json"));
        Scenes = ReadJsonTable<config_scene>(Path.Combine(GetTablePath(), "scene.json"));
        Waves = ReadJsonTable<config_wave>(Path.Combine(GetTablePath(), "wave.json"));
        Stages = ReadJsonTable<config_stage>(Path.Combine(GetTablePath(), "stage.json"));
        Levels = ReadJsonTable<config_level>(Path.Combine(GetTablePath(), "level.json"));
        Enemy_groups = ReadJsonTable<config_enemy_group>(Path.Combine(GetTablePath(), "enemy_group.json"));
        Views = ReadJsonTable<config_view>(Path.Combine(GetTablePath(), "view.json"));
        Sounds = ReadJsonTable<config_sound>(Path.Combine(GetTablePath(), "sound.json"));
        Effects = ReadJsonTable<config_effect>(Path.Combine(GetTablePath(), "effect.json"));
        Passives = ReadJsonTable<config_passive>(Path.Combine(GetTablePath(), "passive_skill.json"));
        Error_codes = ReadJsonTable<config_error_code>(Path.Combine(GetTablePath(), "error_code.json"));
        Constant = ReadJsonTable<config_constant>(Path.Combine(GetTablePath(), "constant.json"));
        Cards = ReadJsonTable<config_card>(Path.Combine(GetTablePath(), "card.json"));
        CardSkills = ReadJsonTable<config_card_skill>(Path.Combine(GetTablePath(), "card_skill.json"));
        CardUnits = ReadJsonTable<config_card_unit>(Path.Combine(GetTablePath(), "card_unit.json"));
        Gachas = ReadJsonTable<config_gacha>(Path.Combine(GetTablePath(), "gacha.json"));
    }

    /// <summary>
    /// 有可能不需要替换
    /// </summary>
    /// <returns></returns>
    public static ConfigTable TryLoadJsonTable()
    {
        // Unity creates ScriptableObjects through CreateInstance rather than a constructor.
        var configs = CreateInstance<ConfigTable>();
        // Any file missing at this point leaves its list null, which Data.TryOverlapConfig reads
        // as "keep the current lookup".
        configs.LoadUpdateJson();
        return configs;
    }

    #endregion

    public static ConfigTable LoadConfig()
    {
        return null;
    }

    /// <summary>
    ///     Localize下的lua表转code
    /// </summary>
    public static void LoadLanuageConfig()
    {
    }

    /// <summary>
    /// Load and LoadUpdateJson read only JSON and never call this; it hands its arguments straight
    /// to CsvReader.
    /// </summary>
    public static List<T> ReadCSVTable<T>(string path, int data_start_line = 3, Dictionary<string, string> key2key = null) where T : new()
    {
        return CsvReader.ReadCSVTable<T>(path, data_start_line, key2key);
    }
    
    public static List<T> ReadJsonTable<T>(string path) where T : new()
    {
        // Absence is reported as null instead of an exception, so optional tables can be skipped.
        // File.Exists also returns false for a null, empty or invalid path.
        if (File.Exists(path) == false)
        {
            return null;
        }
        return JsonReader.ReadJsonTable<T>(path);
    }
}
