/*
 * Places a machine actor on the map's tile grid. Init copies the config values, fills HP, loads
 * the model and calls SetPos, which blocks the machine's tiles and registers it as their holder.
 * Init can also build a MachineFunction by reflection from the configured type name. Each logic
 * tick is passed to that function, and ChangeHp keeps HP between zero and the maximum. Reaching
 * zero calls Die, which releases the function before destroying the actor.
 */
using System;
using Fighting.PathFind;
using UnityEngine;
using Point = Fighting.PathFind.Point;
using Sirenix.OdinInspector;
/// <summary>
/// 机甲功能基类
/// </summary>
public class BattleMachine : GameActor
{

    public int MaxHP => _maxHP;
    public int HP => hp;

    public config_machine_gear data;
    public table_game_machine tableData;
    public Animator animator;
    public GameObject model;
    public MapData map;
    public Point TilePos;
    protected MachineFunction function;
    private int _maxHP;
    private int hp;

    public virtual void Init(table_game_machine _td, config_machine_gear _data, MapData _map, Point pos)
    {
        this.TilePos = pos;
        this.aType = ActorType.Machine;
        this.tableData = _td;
        this.data = _data;
        this.map = _map;
        this._maxHP = data.hp;
        this.hp = _maxHP;
        this.gameObject = tableData.gameObject;

        // The callback places the model at this transform's local origin and caches the first
        // Animator found in it; until it runs, animator is null, which PlayAnimation checks for.
        ResMgr.Instance.LoadGameObject(data.model, (obj) =>
        {
            obj.transform.localPosition = Vector3.zero;
            this.model = obj;
            animator = this.model.GetComponentInChildren<Animator>();
        }, this.transform);
        SetPos(pos);
        if (string.IsNullOrEmpty(data.function) == false)
        {
            // Type.GetType resolves the configured name; if no such type exists or it is not a
            // MachineFunction, function stays null and UpdateLogic and Die skip it.
            Type type = Type.GetType(_data.function);
            if (type != null)
            {
                function = Activator.CreateInstance(type) as MachineFunction;
                if (function != null)
                {
                    function.Init(data.id, this, data.fparams);
                }
            }
        }
    }
    public virtual bool CanAttacked()
    {
        if (data.can_attacked == 1)
        {
            return true;
        }
        return false;
    }
    protected virtual void SetPos(Point pos)
    {
        this.TilePos = pos;
        this.transform.position = this.map.GetTileCenter(pos.x, pos.y);
        // The holder record marks tiles walkable only when block_type is 1, and the same
        // block_type is written to every tile the machine covers.
        bool walkable = data.block_type == 1;
        map.AddTileBlock(pos.x, pos.y, (uint)data.block_type);
        map.SetHolderMachine(this.TilePos, data.id, walkable);
        if (this.data.extra_pos != null && this.data.extra_pos.Length != 0)
        {
            for (int i = 0; i < this.data.extra_pos.Length; i++)
            {
                // Each extra_pos entry is an offset from the main tile and is used only when it
                // has exactly two values; e.g. offset {1, 0} at tile (3, 4) also blocks (4, 4).
                if (this.data.extra_pos[i].Length == 2)
                {
                    map.AddTileBlock(this.TilePos.x + this.data.extra_pos[i][0], this.TilePos.y + this.data.extra_pos[i][1], (uint)this.data.block_type);
                    map.SetHolderMachine(new Point(this.TilePos.x + this.data.extra_pos[i][0], this.TilePos.y + this.data.extra_pos[i][1]), this.data.id, walkable);
                }
            }
        }
    }
    public override void UpdateLogic(float delta)
    {
        if (function != null)
        {
            function.UpdateLogic(delta);
        }
    }
    public virtual void ChangeHp(int delta)
    {
        // A zero change or an already dead machine is ignored, so this path calls Die at most
        // once. With max 20: hp 10 and delta -15 gives 0 and calls Die; hp 10 and delta +15 clamps
        // to 20.
        if (delta == 0 || hp <= 0)
        {
            return;
        }
        hp += delta;
        if (hp <= 0)
        {
            hp = 0;
            Die();
        }
        else
        {
            var hpTemp = this._maxHP;
            if (hp > hpTemp)
            {
                hp = hpTemp;
            }
        }
    }
    public virtual void PlayAnimation(string name)
    {
        if (animator != null)
        {
            animator.Play(name);
        }
    }
    public virtual void Die()
    {
        if (function != null)
        {
            function.Release();
        }
        function = null;
        ObjectMgr.Destroy(this);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
