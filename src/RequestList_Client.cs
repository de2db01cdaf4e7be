/*
 * Network actions for dragging cards and heroes, star level-ups and returning a hero. Each
 * constructor registers its type under a fixed cmd_id. ExecAction finds the sending player by pid
 * and passes the fields to the matching BattlePlayer method; if no player matches, the action is
 * ignored.
 */
using UnityEngine;

public class DragCardAction : NetAction
{
    public int cardId;
    public int step;
    public int troopIndex;
    public int level;
    public int holderIndex;
    public int mapId;
    /// <summary>
    /// Each action class uses its own cmd_id, 1 to 5, so registrations do not overlap.
    /// </summary>
    public int cmd_id = 1;

    public DragCardAction()
    {
        // Registration runs on every construction of an action, not once per type.
        RegistType<DragCardAction>(cmd_id);
    }

    public override void ExecAction()
    {
        // pid is set by PlayerController.SendAction before sending and picks which player carries
        // out the action.
        BattlePlayer battlePlayer = MapFight.Instance.FindPlayer(pid);
        if (battlePlayer != null)
            battlePlayer.DragCard(cardId, step, troopIndex, level, holderIndex, mapId);
    }
}

public class DragHeroAction : NetAction
{
    public int heroId;
    public int step;
    public int level;
    public int troopIndex;
    public int holderIndex;
    public int mapId;
    public int cmd_id = 2;

    public DragHeroAction()
    {
        RegistType<DragHeroAction>(cmd_id);
    }

    public override void ExecAction()
    {
        BattlePlayer battlePlayer = MapFight.Instance.FindPlayer(pid);
        if (battlePlayer != null)
            battlePlayer.DragHero(heroId, step, troopIndex, level, holderIndex, mapId);
    }
}

public class DragCardStarLvUpAction : NetAction
{
    /// <summary>
    /// Unlike DragCardAction, the star level-up actions carry no level field.
    /// </summary>
    public int cardId;
    public int step;
    public int troopIndex;
    public int holderIndex;
    public int mapId;
    public int cmd_id = 3;

    public DragCardStarLvUpAction()
    {
        RegistType<DragCardStarLvUpAction>(cmd_id);
    }

    public override void ExecAction()
    {
        BattlePlayer battlePlayer = MapFight.Instance.FindPlayer(pid);
        if (battlePlayer != null)
            battlePlayer.DragCardStarLvUp(cardId, step, troopIndex, holderIndex, mapId);
    }
}

public class DragHeroStarLvUpAction : NetAction
{
    public int heroId;
    public int step;
    public int troopIndex;
    public int areaId;
    public int holderIndex;
    public int mapId;
    public int cmd_id = 4;

    public DragHeroStarLvUpAction()
    {
        RegistType<DragHeroStarLvUpAction>(cmd_id);
    }

    public override void ExecAction()
    {
        BattlePlayer battlePlayer = MapFight.Instance.FindPlayer(pid);
        if (battlePlayer != null)
            battlePlayer.DragHeroStarLvUp(heroId, step, troopIndex, holderIndex, mapId);
    }
}

public class RebackHeroAction : NetAction
{
    public int heroId;
    public int cmd_id = 5;

    public RebackHeroAction()
    {
        RegistType<RebackHeroAction>(cmd_id);
    }

    public override void ExecAction()
    {
        BattlePlayer battlePlayer = MapFight.Instance.FindPlayer(pid);
        if (battlePlayer != null)
            battlePlayer.RebackHero(heroId);
    }
}
