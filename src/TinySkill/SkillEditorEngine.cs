using UnityEngine;

namespace TinySkill
{
    /// <summary>
    /// Runs the skill editor scene: brings up ResMgr and SoundMgr, loads the config tables, opens
    /// GameMapSkillEditor on the scene's "GameMap" and ticks timers and the map every frame. Its
    /// heroes cast debug_skill_id over and over at the enemies, whose HP is logged.
    /// </summary>
    public class SkillEditorEngine : MonoBehaviour
    {
        public static SkillEditorEngine Instance;

        public int debug_skill_id;

        /// <summary>
        /// The enemy row (enemy.json) of the map's enemies; the heroes' card comes from the map's
        /// table_game_map_skill_editor.hero_id.
        /// </summary>
        public int enemy_id;

        private SoundMgr _sound;

        private void Awake()
        {
            Instance = this;
            SkillData.RegisterTypes();
            if (ResMgr.Instance == null)
            {
                gameObject.AddComponent<ResMgr>();
            }
            _sound = SoundMgr.Instance != null ? SoundMgr.Instance : gameObject.AddComponent<SoundMgr>();
        }

        private void Start()
        {
            Data.StartUp(() =>
            {
                _sound.Init();
                GameMap.ChangeMap<GameMapSkillEditor>();
            });
        }

        /// <summary>
        /// Gives an actor of the editor's map what the fight's spawning gives it: its row, stats,
        /// the map data (a plain formation, made for the first actor), a state to cast from and,
        /// for a hero, the AI controller that skill frames pick targets with (no tree runs it); an
        /// enemy's model is its prefab child "model".
        /// </summary>
        public void InitActor(GameMap map, GameActor actor, table_game_actor tab)
        {
            if (map.mapDatas.Count == 0)
            {
                MapData mapData = ObjectMgr.Create<MapData>();
                mapData.SetFormationData(ScriptableObject.CreateInstance<Formation>());
                mapData.Init();
                map.mapDatas.Add(mapData);
            }
            BattleHero hero = actor as BattleHero;
            if (hero != null)
            {
                config_card_unit unit = Data.GetCardUnit(GetComponent<table_game_map_skill_editor>().hero_id);
                hero.InitData(tab, unit, unit.queue[0], unit.level, map.mapDatas[0], false, true);
                hero.ChangeState(EState.Idle);
                hero.SetAIController(new AIController());
                return;
            }
            GameEnemy enemy = (GameEnemy)actor;
            enemy._data = Data.Enemys[enemy_id];
            Data.Attributes.TryGetValue(enemy._data.attr_id, out enemy.att_template);
            enemy.SetArmyType(enemy._data.type);
            enemy.SetMapData(map.mapDatas[0]);
            enemy.stage = new GameStage(0, map.players, map.mapDatas[0]);
            enemy.Init(tab);
            enemy.model = tab.transform.Find("model").gameObject;
            enemy.ChangeState(EState.Idle);
            enemy.onChangeHP += (battler) => Debug.Log("SkillEditor: " + battler.gameObject.name + " hp " + battler.hp + "/" + battler.maxHp);
            enemy.onDead += (battler) => Debug.Log("SkillEditor: " + battler.gameObject.name + " dies");
        }

        /// <summary>
        /// The game's GameManager, when it runs (the tests open the editor inside the game), ticks
        /// the timers and the map itself.
        /// </summary>
        private void Update()
        {
            if (GameManager.Instance != null)
            {
                return;
            }
            TimeManager.Instance.Update(Time.deltaTime, Time.realtimeSinceStartup);
            if (GameMap.Instance != null)
            {
                GameMap.Instance.UpdateLogic(Time.deltaTime);
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
