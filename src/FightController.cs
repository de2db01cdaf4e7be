/*
 * Base class for controllers bound to a BattlePlayer: it holds the player reference and an active
 * flag. Per-frame updates and network actions are left to subclasses through empty virtual hooks.
 */
using UnityEngine;

public class FightController
{
    public BattlePlayer player;
    public bool isActive = true;
    public virtual void OnAttach(BattlePlayer target)
    {
        player = target;
    }

    public virtual void OnDettach(BattlePlayer target)
    {
        if (player != null && target != null && player == target)
        {
            player = null;
        }
    }

    public virtual void Update(float delta)
    {

    }

    public virtual void SetActive(bool value)
    {
        isActive = value;
    }

    public virtual void OnReceiveAction(NetAction action)
    {
    }

    public virtual void Destroy()
    {
        if (player != null)
        {
            player = null;
        }
    }

}
