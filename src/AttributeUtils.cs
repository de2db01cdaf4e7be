public class AttributeUtils
{
    /// <summary>
    /// A unit's stat at a level, as GameBattler computes it: base + lv * grow; crit ratio and HP
    /// recovery do not grow. 0 when the unit's attribute row is missing.
    /// </summary>
    public static int GetAttributeValue(config_card_unit unit, int lv, AttributeType type)
    {
        config_attribute a;
        if (!Data.Attributes.TryGetValue(unit.attribute, out a))
        {
            return 0;
        }
        switch (type)
        {
            case AttributeType.Hp:
                return a.hp + lv * a.hp_grow;
            case AttributeType.Attack:
                return a.att + lv * a.att_grow;
            case AttributeType.Defense:
                return a.def + lv * a.def_grow;
            case AttributeType.AttackSpeed:
                return a.att_speed + lv * a.att_speed_grow;
            case AttributeType.Tenacity:
                return a.tenacity + lv * a.tenacity_grow;
            case AttributeType.CriRatio:
                return a.crit_radio;
            case AttributeType.CriDamage:
                return a.crit_damage + lv * a.crit_damage_grow;
            case AttributeType.HpRecover:
                return a.hp_recover;
            case AttributeType.Penetrate:
                return a.pierce + lv * a.pierce_grow;
        }
        return 0;
    }
}
