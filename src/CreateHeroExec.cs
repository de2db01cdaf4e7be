/*
 * Creates one given hero at a map holder through MapFight when the trigger fires, using the
 * stage's map data.
 */
using UnityEngine;

/// <summary>
/// 创建一个特定英雄，放在指定地点
/// </summary>
public class CreateHeroExec : IExec
{
    private GameStage stage;
    private int heroId;
    private int heroStep;
    private int troopsIndex;
    private int level;
    private int holderIndex;
    private int area_id;
    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        // Parameters are positional: heroId, heroStep, troopsIndex, level, holderIndex; any absent
        // or non-numeric entry leaves its field at 0.
        if (param.Length > 0)
        {
            int.TryParse(param[0], out heroId);
        }
        if (param.Length > 1)
        {
            int.TryParse(param[1], out heroStep);
        }
        if (param.Length > 2)
        {
            int.TryParse(param[2], out troopsIndex);
        }
        if (param.Length > 3)
        {
            int.TryParse(param[3], out level);
        }
        if (param.Length > 4)
        {
            int.TryParse(param[4], out holderIndex);
        }
    }

    public void exec()
    {
        if (stage == null)
        {
            return;
        }
        // The hero is created on this stage's map data.
        MapFight.Instance.CreateInitHero(heroId, troopsIndex, level, holderIndex, stage.mapData);
    }
}
