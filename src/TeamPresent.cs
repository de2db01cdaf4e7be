/*
 * Fills a card component for the team screen and computes a deck's average battle cost. InitCard
 * draws quality art, name, level and step, and picks the battle cost. For non-skill cards it also
 * lights the formation frames that match the card's troop queue. CalAverageCost reads each deck
 * card from the card group model, applies the same cost rule, and averages over the deck size.
 * Both methods rely on Data lookups for cards, card units and troop queues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using protobuf;
using FairyGUI;

public class TeamPresent : Presenter
{
	public override bool Open()
	{
		return true;
	}

	/// <summary>
	/// obj must be a component, and _change becomes the selected index of its change controller.
	/// Nothing is drawn when the card id has no config entry.
	/// </summary>
	public void InitCard(pbCard card,GObject obj,int _change)
    {
        var org=obj.asCom;
        int id = (int)card.id;
        config_card config = null;
        if (!Data.Cards.TryGetValue(id, out config))
        {
            return;
        }

        DXSubType subtype = GameUtil.GetSubType(config.id);

        org.GetChild("hero").asLoader.url = config.avatar;
        var status = org.GetController("status");
        status.selectedIndex = subtype == DXSubType.Skill ? 0 : 1;
        org.GetChild("btm_name").asLoader.url = "ui://Common/Ui_Common_icon_cardinfo_00" + config.quality;
        org.GetChild("btm_card").asLoader.url = "ui://Common/Ui_Common_icon_cardbtm_00" + config.quality;
        org.GetChild("skillbtm").asLoader.url = "ui://Common/Ui_Common_icon_cardskillbtm_00" + config.quality;


        org.GetChild("name").asTextField.text = config.name;

        org.GetChild("level").asTextField.text = card.lv.ToString() + "级";
        if (card.step != null && card.step > 0)
        {
            org.GetChild("class").asTextField.text = "+" + card.step;
        }
        else
        {
            org.GetChild("class").asTextField.text = "";
        }

        // Skill cards cost battle_cost[0]; other cards cost the entry for their troop count.
        int cost = 0;
        //技能卡
        if (subtype == DXSubType.Skill)
        {
            cost = config.battle_cost[0];
        }
        else
        {
            config_card_unit unit = Data.GetCardUnit(id, (int)card.lv);
            // A missing or zero queue_id falls back to the unit's first queue, and the next line
            // also falls back when the chosen queue has no troop entry.
            int qid = card.queue_id.GetValueOrDefault() == 0 ? unit.queue[0] : (int)card.queue_id;
            int troopNum = (Data.GetTroopByQueue(unit.id, (int)card.lv, qid) ?? Data.GetTroopByQueue(unit.id, (int)card.lv, unit.queue[0])).GetTroopsPeoNum();
            // The troop count is capped at the array length; for example, 5 troops with a
            // three-entry battle_cost uses index 2, the last entry.
            if (troopNum > config.battle_cost.Length)
            {
                troopNum = config.battle_cost.Length;
            }

            cost = config.battle_cost[troopNum - 1];

            org.GetChild("formationbtmquality").asLoader.url = "ui://Common/Ui_Common_icon_cardformationgbtm_00" + config.quality;
            status.selectedIndex = 1;
            var formation = org.GetChild("formation").asGroup;
            var queue = Data.GetTroopByQueue(unit.id, unit.level, qid);
            if (queue==null)
            {
                queue = Data.GetTroopByQueue(unit.id, unit.level, unit.queue[0]);
            }
            var pos = queue.GetTroopsInfoByUI();
            // The origin cell is appended so the centre frame is always lit.
            pos.Add(Vector2Int.zero);
            List<GObject> frames = new List<GObject>();
            for (var i = 0; i < 9; i++)
            {
                frames.Add(org.GetChildInGroup(formation, "formation0" + (i + 1)));
            }
            
            for (var i = 0; i < GameConst.FormationPos.Count; i++)
            {
                frames[i].visible = false;
                var pp = GameConst.FormationPos[i];
                for (var j = 0; j < pos.Count; j++)
                {
                    if (pos[j] == pp)
                    {
                        frames[i].visible = true;
                    }
                }
            }
        }

        org.GetChild("costnum").asTextField.text = "" + cost;
        org.GetChild("icon_cost").asLoader.url = "ui://Common/Ui_Common_icon_resource_003";
        // Stops the swing transition, jumping to its end state without running its completion
        // callback.
        org.GetTransition("swing").Stop(true,false);
        obj.asCom.GetController("change").SetSelectedIndex(_change);
    }

    /// <summary>
    /// Returns the truncated mean of the per-card costs, or 0 for a null deck or an empty card
    /// list; for example, costs 3, 4 and 4 give 11/3, stored as 3. Cards with no config add nothing
    /// but still count toward the divisor.
    /// </summary>
    public int CalAverageCost(pbCardDeck cd)
    {
        var allCost = 0;
        if (cd!=null)
        {
	        var model = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
	        for (var i = 0; i < cd.card_list.Count; i++)
	        {
		        pbCard card = model.GetCard(cd.card_list[i]);
		        config_card config = null;
		        DXSubType subtype = GameUtil.GetSubType((int) card.id);
		        if (Data.Cards.TryGetValue(cd.card_list[i], out config))
		        {
			        if (subtype == DXSubType.Skill)
			        {
				        allCost += config.battle_cost[0];
			        }
			        else
			        {
				        config_card_unit unit = Data.GetCardUnit(config.id, (int) card.lv);
				        // Uses the same queue fallback and troop-count capping as InitCard.
				        int qid = card.queue_id.GetValueOrDefault() == 0 ? unit.queue[0] : (int) card.queue_id;
				        int troopNum = (Data.GetTroopByQueue(unit.id, (int) card.lv, qid) ?? Data.GetTroopByQueue(unit.id, (int) card.lv, unit.queue[0])).GetTroopsPeoNum();
				        if (troopNum > config.battle_cost.Length)
				        {
					        troopNum = config.battle_cost.Length;
				        }
				        allCost += config.battle_cost[troopNum - 1];
			        }
		        }
	        }

	        if (cd.card_list.Count > 0)
	        {
		        allCost = (int)((allCost*1f) / (cd.card_list.Count));
	        }
        }

        return allCost;
    }

}
