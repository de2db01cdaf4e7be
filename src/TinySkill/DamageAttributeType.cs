namespace TinySkill
{
    /// <summary>
    /// The user's attribute that dmg_radio scales; the values match the dtype codes of
    /// Effect.Damage. None makes dmg_radio a flat damage value.
    /// </summary>
    public enum DamageAttributeType
    {
        None = 0,
        Attack = 1,
        Hp = 2,
        Defense = 4,
        MaxHp = 8,
    }
}
