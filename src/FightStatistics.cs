/*
 * Collects statistics for one fight in a single shared instance. SetLevel must run at the start of
 * a fight to reset the counters and record the deck. AddMove and Upgrade count actions during
 * play. FightEnd stores the outcome and passes everything to TGInterface in one call.
 */
using System.Collections.Generic;
using UnityEngine;
using protobuf;

public class FightStatistics : Singleton<FightStatistics>
{
    public int fighttype = 0;//1:关卡  
    public int levelid = 0;
    public int duration = 0;//秒
    public int rank = 0;//0胜 1负
    public int moves = 0;
    public int star = 0;
    public int upgradeTimes = 0;

    public List<string> cards = new List<string>();

    /// <summary>
    /// 设置初始数据
    /// </summary>
    public void SetLevel(int type,int id,int teamid)
    {
        fighttype = type;
        levelid = id;
        duration = 0;
        rank = 0;
        cards.Clear();
        moves = 0;
        star = 0;
        upgradeTimes = 0;

        // Each card in the team's deck is looked up in the card collection and stored as id_level,
        // so id 1001 at level 3 becomes "1001_3"; cards the collection doesn't return are skipped.
        pbCardDeck pd = PresenterMgr.Instance.GetPresenter<TeamPresent>("team").GetModel<TeamModel>().GetDeck(teamid);
        if (pd != null)
        {
            CardGroupModel cm = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
            for (int i = 0; i < pd.card_list.Count; i++)
            {
                pbCard pc = cm.GetCard(pd.card_list[i]);
                if (pc != null)
                {
                    string card = pc.id.Value + "_" + pc.lv.Value;
                    cards.Add(card);
                }
            }
        }

    }

    public void AddMove()
    {
        moves++;
    }

    public void Upgrade()
    {
        upgradeTimes++;
    }

    
    /// <param name="_rank">胜负</param>
    /// <param name="_time">时间</param>
    public void FightEnd(int _rank,int _time,int _star)
    {
        rank = _rank;
        duration = _time;
        star = _star;

        TGInterface.Instance.FightEnd(fighttype, levelid, duration, rank, cards, moves, star, upgradeTimes);
    }
}
