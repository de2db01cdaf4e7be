/*
 * Spawns configured enemies at map holder positions when the trigger fires. Each trigger parameter
 * is one enemy written as "enemyId,level,holderIndex". init parses these into para records. exec
 * looks up each id in Data.Enemys, creates a GameEnemy, places it on the holder's tile,
 * initialises it from the config and sets its level.
 */
using System;
using UnityEngine;

/// <summary>
/// 创建敌人
/// </summary>
public class CreateEnemyExec : IExec
{
    private GameStage stage;
    private para[] allParam;

    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        if (param.Length > 0)
        {
            allParam = new para[param.Length];
            for (int i = 0; i < param.Length; i++)
            {
                allParam[i] = new para();
                // For example "1001,3,2" gives enemyId 1001, level 3 and holderIndex 2; a missing
                // or non-numeric field stays 0 because TryParse writes 0 on failure.
                string[] oneParam = param[i].Split(',');
                if (oneParam.Length > 0)
                {
                    int.TryParse(oneParam[0], out allParam[i].enemyId);
                }
                if (oneParam.Length > 1)
                {
                    int.TryParse(oneParam[1], out allParam[i].level);
                }
                if (oneParam.Length > 2)
                {
                    int.TryParse(oneParam[2], out allParam[i].holderIndex);
                }
            }
        }
    }

    public void exec()
    {
        if (stage == null)
        {
            return;
        }
        config_enemy enemyConf = null;
        //加载指定的敌人到指定的位置，并设置他的状态
        for (int i = 0; i < allParam.Length; i++)
        {
            // Ids not found in Data.Enemys are skipped without creating anything.
            if (Data.Enemys.TryGetValue(allParam[i].enemyId, out enemyConf))
            {
                GameEnemy enemy = ObjectMgr.Create<GameEnemy>();
                enemy.stage = MapFight.Instance.LocalGameStage;
                enemy.SpawnParam = new GameEnemySpawnParam();
                MapTileHolder holder = stage.mapData.GetHolder(allParam[i].holderIndex);
                // The spawn position is the tile coordinates of the holder that the stage's map
                // data returns for holderIndex.
                enemy.SpawnParam.pos = new Vector2Int(holder.TileX, holder.TileY);
                enemy.InitData(enemyConf, stage);
                enemy.level = allParam[i].level;
            }
        }
    }

    struct para
    {
        public int enemyId;
        public int level;
        public int holderIndex;
    }
}
