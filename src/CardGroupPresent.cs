using protobuf;

public class CardGroupPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    /// <summary>
    /// Why a card can or cannot be levelled up; CanUpgrade is 0 when it can.
    /// </summary>
    public enum UpgradeState
    {
        CanUpgrade = 0,
        NotOwned = 1,
        MaxLevel = 2,
        LackFragment = 3,
        LackCurrency = 4,
    }

    /// <summary>
    /// The highest level in the card's level rows (skill rows for a skill card, unit rows
    /// otherwise); 1 when the card has none.
    /// </summary>
    public int GetMaxLv(int id)
    {
        int max = 1;
        if (GameUtil.GetSubType(id) == DXSubType.Skill)
        {
            for (int i = 0; i < Data.CardSkills.Count; i++)
            {
                if (Data.CardSkills[i].id == id && Data.CardSkills[i].level > max)
                {
                    max = Data.CardSkills[i].level;
                }
            }
        }
        else
        {
            for (int i = 0; i < Data.CardUnits.Count; i++)
            {
                if (Data.CardUnits[i].id == id && Data.CardUnits[i].level > max)
                {
                    max = Data.CardUnits[i].level;
                }
            }
        }
        return max;
    }

    /// <summary>
    /// The price of the next level is on the next level's row: level_cost_frag fragments and the
    /// level_cost_other [currency id, amount] pairs.
    /// </summary>
    public UpgradeState CanUpgrade(config_card card)
    {
        pbCard owned = GetModel<CardGroupModel>().GetCard(card.id);
        if (owned == null || owned.lv.GetValueOrDefault() <= 0)
        {
            return UpgradeState.NotOwned;
        }
        int lv = owned.lv.Value;
        if (lv >= GetMaxLv(card.id))
        {
            return UpgradeState.MaxLevel;
        }
        int needFrag;
        int[][] needOther;
        if (GameUtil.GetSubType(card.id) == DXSubType.Skill)
        {
            config_card_skill row = Data.GetSkillUnit(card.id, lv + 1);
            if (row == null)
            {
                return UpgradeState.MaxLevel;
            }
            needFrag = row.level_cost_frag;
            needOther = row.level_cost_other;
        }
        else
        {
            config_card_unit row = Data.GetCardUnit(card.id, lv + 1);
            if (row == null)
            {
                return UpgradeState.MaxLevel;
            }
            needFrag = row.level_cost_frag;
            needOther = row.level_cost_other;
        }
        if (owned.frag.GetValueOrDefault() < needFrag)
        {
            return UpgradeState.LackFragment;
        }
        if (needOther != null)
        {
            UserPresent user = PresenterMgr.Instance.GetPresenter<UserPresent>(AllView.UserP);
            for (int i = 0; i < needOther.Length; i++)
            {
                if (needOther[i].Length > 1 && user.GetCurrencyValue(needOther[i][0]) < (ulong)needOther[i][1])
                {
                    return UpgradeState.LackCurrency;
                }
            }
        }
        return UpgradeState.CanUpgrade;
    }
}
