/*
 * Trigger condition on which hero stands on a tile of the first player's board. init reads the
 * hero id, the tile, a mode and a star threshold from the params, and check looks up the tile
 * again on every call. In mode 1 the condition needs that exact hero on the tile, and in any other
 * mode it needs that hero to be absent from it.
 */
using UnityEngine;

public class ActorAtTileCond : ICondition
{
    GameStage stage;
    int id = 0;//英雄id
    int value;//所在格字
    int _exit;
    int starNum;

    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        if (param != null && param.Length > 0) int.TryParse(param[0], out id);
        if (param != null && param.Length > 1) int.TryParse(param[1], out value);
        if (param != null && param.Length > 2) int.TryParse(param[2], out _exit);
        if (param != null && param.Length > 3) int.TryParse(param[3], out starNum);
    }

    private BattleHero battle;

    public bool check()
    {
        if (stage == null)
        {
            return false;
        }

        // value is the tile passed to GetHero, and the lookup is repeated on each call.
        battle = stage.player[0].GetHero(value);
        if (_exit == 1)
        {
            if (battle == null)
            {
                return false;
            }
            else
            {
                if (battle._data.id != id)
                {
                    battle = null;
                    return false;
                }
                else
                {
                    // The star test is strictly greater: with starNum 2 a hero at StartLv 2 fails
                    // and one at StartLv 3 passes, and a starNum of 0 turns the star check off.
                    if (starNum > 0)
                    {
                        if (battle.StartLv > starNum)
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
            }
        }
        else
        {
            if (battle == null || battle._data.id != id)
                return true;
        }
        return false;
    }
}
