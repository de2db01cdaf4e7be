using System;

namespace TinySkill
{
    /// <summary>
    /// Bullet modes are flags: a skill's extern modes combine, e.g. Catapult | Penetrate.
    /// </summary>
    [Flags]
    public enum BulletType
    {
        Penetrate = 1,
        Sputtering = 2,
        Catapult = 4,
    }
}
