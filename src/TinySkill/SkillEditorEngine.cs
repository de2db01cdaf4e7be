using UnityEngine;

namespace TinySkill
{
    /// <summary>
    /// Runs the skill editor scene: brings up ResMgr and SoundMgr, loads the config tables, opens
    /// GameMapSkillEditor on the scene's "GameMap" and ticks timers and the map every frame. Its
    /// heroes cast debug_skill_id over and over.
    /// </summary>
    public class SkillEditorEngine : MonoBehaviour
    {
        public static SkillEditorEngine Instance;

        public int debug_skill_id;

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

        private void Update()
        {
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
