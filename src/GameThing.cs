/*
 * Unity components that hold scene references for game actors and for a battle map. Each actor
 * component carries a GameActor and reports a fixed class name through className. table_game_map
 * gathers the hero, enemy, machine, projectile, block and flag components together with a model
 * camera and layout tuning values. The enemy component passes Unity trigger callbacks on to
 * optional delegates, so code outside MonoBehaviour can react to collisions.
 */
using System;
using UnityEngine;

public abstract class table_game_actor : MonoBehaviour
{
    public GameActor actor;

    /// <summary>
    /// Each subclass returns a constant string that differs from its component name, e.g.
    /// table_game_hero returns "BattleHero".
    /// </summary>
    public abstract string className { get; }
}

public abstract class table_game_battler : table_game_actor
{
}

public class table_game_enemy : table_game_battler
{
    public Enemy_Type _Type;

    /// <summary>
    /// Either delegate may stay null; the matching trigger handler then does nothing.
    /// </summary>
    public Action<Collider> actionOnTriggerEnter;
    public Action<Collider> actionOnTriggerExit;
    public override string className
    {
        get
        {
            return "GameEnemy";
        }
    }

    public void InitConfig(config_enemy cfg)
    {
        // The config value is shifted down by one before the cast, so cfg.type 1 becomes enum
        // value 0 and cfg.type 3 becomes 2.
        _Type = (Enemy_Type)(cfg.type - 1);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (actionOnTriggerEnter != null)
        {
            actionOnTriggerEnter(other);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (actionOnTriggerExit != null)
        {
            actionOnTriggerExit(other);
        }
    }
}

public class table_game_flag : table_game_actor
{
    public override string className
    {
        get
        {
            return "GameFlag";
        }
    }
}

public class table_game_hero : table_game_battler
{
    public override string className
    {
        get
        {
            return "BattleHero";
        }
    }
}

public class table_game_machine : table_game_actor
{
    public override string className
    {
        get
        {
            return "BattleMachine";
        }
    }
}

public class table_game_map : MonoBehaviour
{
    public table_game_hero hero;
    public table_game_enemy[] enemys;
    public table_game_machine machine;
    public table_game_projectile projectile;
    public table_game_region_block block;
    public Camera modelCamera;
    public table_game_flag gameFlag;
    //地块卡牌数量上限
    public int cardMaxNum = 4;

    public float cardBagSpeed = 0.5f;
    /// <summary>
    /// Three preset rows of three points each; flagPos2 and flagPos3 spread the outer points to x
    /// ±3 instead of ±1.8, and flagPos3 sits further back at z -8.5.
    /// </summary>
    public Vector3[] flagPos1 = { new Vector3(-1.8f, 1.56f, -8.3f), new Vector3(0, 1.56f, -8.3f), new Vector3(1.8f, 1.56f, -8.3f) };
    public Vector3[] flagPos2 = { new Vector3(-3, 1.56f, -8.3f), new Vector3(0, 1.56f, -8.3f), new Vector3(3, 1.56f, -8.3f) };
    public Vector3[] flagPos3 = { new Vector3(-3, 1.56f, -8.5f), new Vector3(0, 1.56f, -8.5f), new Vector3(3, 1.56f, -8.5f) };
}

public class table_game_projectile : table_game_actor
{
    public override string className
    {
        get
        {
            return "BattleProjectile";
        }
    }
}

public class table_game_region_block : table_game_actor
{
    public override string className
    {
        get
        {
            return "RegionBlock";
        }
    }

    /// <summary>
    /// RegionBlock reads slots 0 to 4 by position, so the array needs at least five entries for all
    /// of its methods.
    /// </summary>
    public MeshRenderer[] render;
}
