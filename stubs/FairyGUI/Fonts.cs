// Stand-in for FairyGUI.UIConfig, FontManager and DynamicFont (FairyGUI): the default font name and the registered
// fonts. Text is not drawn here, so fonts are only kept.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public static class UIConfig
    {
        public static string defaultFont = "";
    }

    public class DynamicFont
    {
        public DynamicFont(string name, Font font)
        {
            this.name = name;
            nativeFont = font;
        }

        internal string name { get; private set; }
        internal Font nativeFont { get; private set; }
    }

    public static class FontManager
    {
        static readonly Dictionary<string, DynamicFont> s_Fonts = new Dictionary<string, DynamicFont>();

        public static void RegisterFont(DynamicFont font, string alias)
        {
            s_Fonts[alias ?? font.name] = font;
        }
    }
}
