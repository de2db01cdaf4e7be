// Stand-in for Sirenix.OdinInspector.TitleAttribute (Odin Inspector): an inspector heading, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    public sealed class TitleAttribute : Attribute
    {
        public readonly string Title;

        public TitleAttribute(string title)
        {
            Title = title;
        }
    }
}
