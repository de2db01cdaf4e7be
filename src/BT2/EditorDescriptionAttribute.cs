/*
 * An attribute for fields that holds a readable description, stored unchanged in description.
 */
using System;

namespace BT2
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EditorDescriptionAttribute : Attribute
    {
        public readonly string description;

        public EditorDescriptionAttribute(string description)
        {
            this.description = description;
        }
    }
}
