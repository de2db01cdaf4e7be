/*
 * Represents a spawned map enemy. InitData sets it up from config and a stage: it registers with
 * the map and stage, positions it at its spawn tile, sets speed and skills, then loads the prefab
 * and model asynchronously before attaching AI and a path-change listener. Each logic update
 * applies a one-time status once the enemy crosses the show line, and damages player 0 when it
 * reaches its end target. OnDestroy undoes the subscriptions and returns the model to the pool.
 * SpawnParam must be set before InitData, because InitData reads its position.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameEnemy : GameBattler
{
    public GameEnemySpawnParam SpawnParam;

    private bool _init;

    private int _hp;

    private int _maxHp;

    public config_enemy _data;

    public bool _Init
    {
        get { return _init; }
    }

    public override int hp
    {
        get { return _hp; }
        set { _hp = value; }
    }

    public override int maxHp
    {
        get { return _maxHp; }
        set { _maxHp = value; }
    }

    protected override float attack_range
    {
        get { return 1; }
    }

    public float across_speed
    {
        get { return _data.across_speed; }
    }

    public float m_res
    {
        get { return _data.m_res; }
    }


    public config_enemy EnemyCfg
    {
        get { return _data; }
    }

    public override int base_miss_ratio
    {
        get { return _data.miss_bit; }
    }

    private table_game_enemy data;

    public override void Init(table_game_actor actorData)
    {
        _init = true;

        data = actorData as table_game_enemy;

        base.Init(data);

        data.actionOnTriggerEnter += OnTriggerEnter;
        aType = ActorType.Enemy;
    }

    public override int GetAttackID()
    {
        return _data.normal_skill_id;
    }

    /// <summary>
    /// Init and AI setup run only after the prefab has loaded, so the enemy exists in the stage and
    /// map before its actor data, model and AI are present.
    /// </summary>
    public void InitData(config_enemy _monster,GameStage stage )
    {
        _data = _monster;

        mapData = stage.mapData;

        SetArmyType(_data.type);
        AddArmyTarget(0);
        AddArmyTarget(1);
        // A negative block type becomes uint.MaxValue, with every bit set; any other value is used
        // as a bit mask for path walkability.
        if (_data.block_type < 0)
        {
            _pathBlockType = uint.MaxValue;
        }
        else
        {
            _pathBlockType = (uint)_data.block_type;
        }

        Data.Attributes.TryGetValue(_data.attr_id, out att_template);
        MapFight.Instance.AddActor(this, -1);
        stage.AddEnemy(this);
        level = stage.EnemyLevel;
        GameObject go = new GameObject();
        gameObject = go;
        go.name = _data.id + "_" + pid;
        transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));
        transform.position = mapData.GetTileCenter(SpawnParam.pos.x, SpawnParam.pos.y);
        // Configured speed is divided by 10; a move_speed of 25 gives 2.5.
        SetMoveSpeed(_data.move_speed / 10f);
        AddSkill(_data.normal_skill_id);
        if (_data.self_skill_ids.Length > 0)
        {
            for (int i = 0; i < _data.self_skill_ids.Length; i++)
                AddSkill(_data.self_skill_ids[i]);
        }

        if (_data.passive_skill_ids.Length > 0)
        {
            for (int i = 0; i < _data.passive_skill_ids.Length; i++)
                AddPassiveSkill(_data.passive_skill_ids[i]);
        }

        ChangeState(EState.Born, 0.5f);

        ResMgr.Instance.LoadGameObject(_data.prefab, (resgo) =>
        {
            LoadModel(_data.model, transform);

            Init(resgo.GetComponent<table_game_actor>());

            // gameObject is assigned go again after Init, so the empty object created above stays
            // this enemy's gameObject.
            gameObject = go;

            SetAIController(new AIController());
            aiCtrl.SetAI(_monster.ai_node);
            mapData.pathFinding.onPathChange += OnMapChange;
        }, transform);
    }


    /// <summary>
    /// If the tile the enemy is heading to becomes unwalkable for its block type, the current path
    /// is dropped and movement stops. The AI checks for blocking on every map change.
    /// </summary>
    public void OnMapChange(PathCore core)
    {
        if (_pathTargetPoint != _tilePos)
        {
            if (core.GetTileWalkable(_pathTargetPoint.x, _pathTargetPoint.y, _pathBlockType) == false)
            {
                ClearPath();
                StopMove();
            }
        }

        aiCtrl.CheckPathBlocked();
    }

    /// <summary>
    /// A model from the pool is used straight away; otherwise it is loaded, and setup finishes in
    /// the load callback.
    /// </summary>
    protected override void LoadModel(string source, Transform parent = null)
    {
        var gameObj = Singleton<GameObjectPoolManager>.Instance.GetGameObject(_data.id + "", Vector3.zero, parent);

        if (gameObj == null)
        {
            ResMgr.Instance.LoadGameObject(source, (temp) => { LoadModelCallBack(temp); }, parent);
            return;
        }
        else
        {
            LoadModelCallBack(gameObj);
        }
    }


    private void LoadModelCallBack(GameObject go)
    {
        model = go;

        model.transform.localRotation = Quaternion.Euler(Vector3.zero);
        animList = new List<Animator>();
        foreach (var tran in model.GetComponentsInChildren<Transform>())
        {
            Animator anim = tran.GetComponent<Animator>();
            if (anim != null) animList.Add(anim);
        }

        point = model.transform.Find("point");
        PlayAnimation("drop", 0);
    }

    public override void UpdateLogic(float deltaTime)
    {
        base.UpdateLogic(deltaTime);

        // The unusual status is added once, the first time the enemy's tile row reaches the map's
        // show line, and is not added again while it remains.
        if (_data.unusual > 0)
        {
            if (mapData != null)
            {
                if (_tilePos.y >= mapData.ActorShowLine())
                {
                    if (Unusual != null)
                    {
                        if (!Unusual.HasUnusual(_data.unusual))
                        {
                            Unusual.AddUnusual(_data.unusual);
                        }
                    }
                }
            }
        }

        if (!_dead)
        {
            // On reaching the end, the enemy damages player 0 if that player still has HP, then
            // dies as a wall death if the player still has HP after the damage.
            if (ReachEndTarget())
            {
                if (stage != null && stage.CheckPlayerHaveHp(0))
                {
                    stage.ChangePlayerHp(-_data.damage, 0);
                }

                if (stage.CheckPlayerHaveHp(0))
                {
                    isDeadForWall = true;
                    Die();
                }
            }
        }
    }


    public override void Die()
    {
        if (_data.die_sound > 0)
        {
            SoundMgr.Instance.PlaySoundEffect(_data.die_sound);
        }

        base.Die();
    }

    public override void FixedUpdateLogic(float deltaTime)
    {
        base.FixedUpdateLogic(deltaTime);
    }

    private void OnTriggerEnter(Collider col)
    {
    }


    /// <summary>
    /// Unsubscribes from both the trigger event and the path-change event, so callbacks stop
    /// reaching a destroyed enemy.
    /// </summary>
    public override void OnDestroy()
    {
        if (data != null) data.actionOnTriggerEnter -= OnTriggerEnter;
        mapData.pathFinding.onPathChange -= OnMapChange;
        stage.RemoveEnemy(this);
        // The model goes back to the pool named by the id, the one LoadModel takes it from.
        Singleton<GameObjectPoolManager>.Instance.RemoveGameObject(_data.id + "", model);
        base.OnDestroy();
    }
    

    /// <summary>
    /// Moves the enemy to the holder's tile centre and cancels its movement, so the pathing starts
    /// over from that tile.
    /// </summary>
    public void GetBreakOut(MapTileHolder towerHolder)
    {
        transform.position = mapData.GetTileCenter(towerHolder.TileX,towerHolder.TileY);
        headBar.RefreshBarPos();
        ClearPath();
        StopMove();
    }
}
