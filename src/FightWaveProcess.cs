/*
 * Spawns one group of a single enemy type over time. InitAllData picks a random spawn area and
 * gives each enemy an x offset and a spawn time. These come partly from fixed config values and
 * partly from a grid of allowed pairs, drawn without repeats. It then creates the enemy objects
 * with those parameters and sorts them by time. UpdateLogic initialises each enemy whose time has
 * passed, and CheckFinish waits both for the group lifetime and for every enemy to report _Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FightWaveProcess : WaveProcess
{
    private int enemyId;
    private config_enemy_group config;
    private config_enemy monsterCfg;
    private List<GameEnemy> allEnemy;
    private int index;
    private int temp;
    public FightWaveProcess(GameStage _stage, config_enemy_group cfg, int enemy_id) : base(_stage)
    {
        config = cfg;
        enemyId = enemy_id;
        // monsterCfg stays null if enemy_id is not in Data.Enemys.
        Data.Enemys.TryGetValue(enemy_id, out monsterCfg);
    }
    public override void Init()
    {
        InitAllData();
    }
    private void InitAllData()
    {
        if (config == null)
        {
            return;
        }
        // The lifetime is the group time, which FightWave may have replaced with the gap to the
        // next group.
        lifeTime = config.time;
        //区域位置
        Vector2Int pos = Vector2Int.zero;
        //获取一个区域位置
        if (config.spawn_pos != null)
        {
            // One spawn area is chosen at random from spawn_pos, and its entry is read as an (x,
            // y) pair.
            var index = RandomManager.Range(0, config.spawn_pos.Length);
            var temp = config.spawn_pos[index];
            pos = new Vector2Int(temp[0], temp[1]);
        }
        allEnemy = new List<GameEnemy>(config.enemy_count);

        bool is_random_x = false, is_random_y = false;

        // An axis counts as random only when its fixed list is empty and its random range has at
        // least two values.
        if (config.spawn_offset == null || config.spawn_offset.Length == 0)
        {
            if (config.random_spawn_offset != null && config.random_spawn_offset.Length > 1)
            {
                is_random_x = true;
            }
        }

        if (config.spawn_time == null || config.spawn_time.Length == 0)
        {
            if (config.random_spawn_time != null && config.random_spawn_time.Length > 1)
            {
                is_random_y = true;
            }
        }

        int[] rangeX = new int[] { };
        int[] rangeY = new int[] { };

        List<Vector2Int> temp_list = new List<Vector2Int>();

        int iTemp = 0;
        //随机x轴
        if (config.random_spawn_offset != null && config.random_spawn_offset.Length > 1)
        {
            // The random range is inclusive, e.g. random_spawn_offset {-2, 1} gives offsets -2,
            // -1, 0 and 1.
            rangeX = new int[config.random_spawn_offset[1] - config.random_spawn_offset[0] + 1];
            iTemp = config.random_spawn_offset[0];

            for (int i = 0; i < rangeX.Length; i++)
            {
                rangeX[i] = iTemp;
                iTemp++;
            }
        }

        if (config.random_spawn_time != null && config.random_spawn_time.Length > 1)
        {
            rangeY = new int[config.random_spawn_time[1] - config.random_spawn_time[0] + 1];
            iTemp = config.random_spawn_time[0];

            for (int i = 0; i < rangeY.Length; i++)
            {
                rangeY[i] = iTemp;
                iTemp++;
            }
        }

        // When only one axis has a random range, the other axis is filled from its fixed values
        // with -1 and duplicates dropped, e.g. spawn_offset {2, -1, 2, 3} gives {2, 3}.
        if (rangeX.Length == 0 && rangeY.Length != 0)
        {
            List<int> offsets = new List<int>();
            for (int i = 0; i < config.spawn_offset.Length; i++)
            {
                if (config.spawn_offset[i] == -1)
                {
                    continue;
                }

                if (offsets.Contains(config.spawn_offset[i]))
                {
                    continue;
                }
                offsets.Add(config.spawn_offset[i]);
            }
            rangeX = offsets.ToArray();
        }
        else if (rangeX.Length != 0 && rangeY.Length == 0)
        {
            List<int> offsets = new List<int>();
            for (int i = 0; i < config.spawn_time.Length; i++)
            {
                if (config.spawn_time[i] == -1)
                {
                    continue;
                }

                if (offsets.Contains(config.spawn_time[i]))
                {
                    continue;
                }
                offsets.Add(config.spawn_time[i]);
            }
            rangeY = offsets.ToArray();
        }

        // temp_list holds every (offset, time) pair of the two ranges, and each pick removes one,
        // so no two enemies drawn from it share a pair. If either range is empty, the list stays
        // empty.
        for (int x = 0; x < rangeX.Length; x++)
        {
            for (int y = 0; y < rangeY.Length; y++)
            {
                temp_list.Add(new Vector2Int(rangeX[x], rangeY[y]));
            }
        }
        //初始化怪物
        GameEnemy ge = null;
        int _x = 0, _y = 0;
        Vector2Int xy = Vector2Int.zero;

        // spawn_offset and spawn_time are indexed by enemy, so each needs at least enemy_count
        // entries unless it is empty and its axis random.
        for (int i = 0; i < config.enemy_count; i++)
        {
            //获取一个敌人
            ge = ObjectMgr.Create<GameEnemy>();
            ge.stage = stage;
            GameEnemySpawnParam param = new GameEnemySpawnParam();
            //读取配置
            {
                // A random axis has no configured values (its list is empty) and counts as -1.
                _x = is_random_x ? -1 : config.spawn_offset[i];
                _y = is_random_y ? -1 : config.spawn_time[i];
                // A -1 in a fixed list also means that value is drawn. With both axes open any
                // pair is taken; with one axis fixed, the draw is limited to pairs matching it.
                // When no pair is left, the enemy is skipped and not added to allEnemy.
                if (is_random_x || _x < 0)
                {
                    if (temp_list.Count == 0)
                        continue;

                    if (is_random_y || _y < 0)
                    {
                        xy = GetValueAndRemoveInList(ref temp_list);
                    }
                    else
                    {
                        xy = GetValueAndRemoveInList(ref temp_list, -1, _y);
                    }

                }
                else
                {
                    if (is_random_y || _y < 0)
                    {
                        if (temp_list.Count == 0)
                            continue;

                        xy = GetValueAndRemoveInList(ref temp_list, _x);
                    }
                }

                // Only the axes that were open take their value from the drawn pair.
                if (_x == -1)
                    _x = xy.x;

                if (_y == -1)
                    _y = xy.y;
            }

            //设置敌人前置条件
            param.pos = new Vector2Int(pos.x + _x, pos.y);
            // The final time is the configured time plus the time offset, in tenths of a second,
            // matching the exitTime * 10 check in UpdateLogic; a random time axis has no configured
            // time.
            param.time = (is_random_y ? 0 : config.spawn_time[i]) + _y;
            ge.SpawnParam = param;
            allEnemy.Add(ge);
        }

        // Sorting by time lets UpdateLogic stop at the first enemy that is not yet due.
        allEnemy.Sort((x, y) =>
        {
            if (x.SpawnParam.time > y.SpawnParam.time)
            {
                return 1;
            }
            else if (x.SpawnParam.time < y.SpawnParam.time)
            {
                return -1;
            }
            return 0;
        });
    }

    /// <summary>
    /// Collects the indexes of entries matching x and y, where -1 matches any value, then removes
    /// and returns one of them at random. With no match it returns Vector2Int.zero and leaves the
    /// list unchanged.
    /// </summary>
    private Vector2Int GetValueAndRemoveInList(ref List<Vector2Int> list, int x = -1, int y = -1)
    {
        List<int> temp_index_list = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            if (x != -1)
            {
                if (list[i].x != x)
                {
                    continue;
                }
            }

            if (y != -1)
            {
                if (list[i].y != y)
                {
                    continue;
                }
            }

            temp_index_list.Add(i);
        }

        if (temp_index_list.Count > 0)
        {
            var temp_index = UnityEngine.Random.Range(0, temp_index_list.Count);
            var realIndex = temp_index_list[temp_index];
            var value = list[realIndex];
            list.RemoveAt(realIndex);
            return value;
        }

        return Vector2Int.zero;
    }

    public override void UpdateLogic(float elapseSeconds)
    {
        base.UpdateLogic(elapseSeconds);
        if (_end)
        {
            return;
        }
        exitTime += elapseSeconds;
        if (index < allEnemy.Count)
        {
            temp = index;
            while (temp < allEnemy.Count)
            {
                // index marks the first enemy not yet initialised, so each enemy is initialised
                // once; e.g. time 15 is reached on the first tick where exitTime exceeds 1.5.
                if (allEnemy[temp].SpawnParam.time < (exitTime * 10))
                {
                    allEnemy[temp].InitData(monsterCfg,stage);
                    index++;
                }
                else
                {
                    break;
                }
                temp++;
            }
        }
    }

    public override bool CheckFinish()
    {
        if (base.CheckFinish() == false)
        {
            return false;
        }
        for (int i = 0; i < allEnemy.Count; i++)
        {
            if (allEnemy[i]._Init == false)
            {
                return false;
            }
        }
        return true;
    }
}
