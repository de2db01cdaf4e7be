using System;

namespace BT2
{
    /// <summary>
    /// Place of a node type in the editor's add menu, set on its editor_name constant.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MenuOrderAttribute : Attribute
    {
        public readonly float order;

        public MenuOrderAttribute(float order)
        {
            this.order = order;
        }
    }
}
