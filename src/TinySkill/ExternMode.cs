namespace TinySkill
{
    /// <summary>
    /// An extra bullet mode on a skill and its parameters (Sputtering: radius; Catapult: bounce
    /// count).
    /// </summary>
    public class ExternMode
    {
        public BulletType type;
        public object[] extParams;

        public ExternMode(BulletType type, object[] extParams)
        {
            this.type = type;
            this.extParams = extParams ?? new object[0];
        }
    }
}
