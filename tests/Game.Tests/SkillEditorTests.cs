using System.Linq;
using TinySkill;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkillEditorTests
    {
        // The skill editor's scene, opened as the host's --scene SkillEditor does, inside the running game (whose
        // GameManager then ticks the editor's map); the map is torn down at the end.
        [Fact]
        public void TheSkillEditorsHeroCastsTheDebugSkillAndItsDamageLandsOnTheEnemy()
        {
            GameHost.Start();
            GameObject scene = Object.Instantiate(Resources.Load<GameObject>("SkillEditor"));
            scene.name = "GameMap";
            try
            {
                GameEnemy enemy = null;
                Assert.True(GameHost.RunUntil(() =>
                {
                    enemy = GameMap.Instance is GameMapSkillEditor ? GameMap.Instance.FindOne<GameEnemy>() : null;
                    return enemy != null && enemy.hp < enemy.maxHp;
                }, 5), "the debug skill hit nothing");
                // One hit of the skill's attack frame: the hero's attack times its ratio.
                config_action_attack hit = SkillData.GetSkill(SkillEditorEngine.Instance.debug_skill_id).frames
                    .Select(f => f.data).OfType<config_action_attack>().First();
                Assert.Equal((int)(GameMap.Instance.FindOne<BattleHero>().attack() * hit.dmg_radio), enemy.maxHp - enemy.hp);
            }
            finally
            {
                if (GameMap.Instance is GameMapSkillEditor)
                    GameMap.Instance.DestroyMap();
                Object.Destroy(scene);
                GameHost.RunUntil(() => false, 0.1f);
            }
        }
    }
}
