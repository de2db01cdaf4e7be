// Stand-in for UnityEngine.GUI, GUIStyle and GUIStyleState (Unity engine): immediate-mode controls called from
// OnGUI. Nothing is drawn; a button answers true in the OnGUI pass after the host clicked its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> s_Clicks = new List<string>();
        static readonly List<string> s_Drawn = new List<string>();
        static List<string> s_LastDrawn = new List<string>();

        // Stand-in only: the labels of the buttons drawn in the last OnGUI pass.
        public static IReadOnlyList<string> buttonLabels { get { return s_LastDrawn; } }

        // Stand-in only: clicks the button with this label in the next OnGUI pass.
        public static void Click(string label)
        {
            s_Clicks.Add(label);
        }

        public static bool Button(Rect position, string text)
        {
            s_Drawn.Add(text);
            return s_Clicks.Remove(text);
        }

        public static string TextField(Rect position, string text)
        {
            return text;
        }

        // Called by EngineLoop around the OnGUI pass of each frame.
        internal static void BeginPass()
        {
            s_Drawn.Clear();
        }

        internal static void EndPass()
        {
            foreach (string label in s_Clicks)
                Debug.LogWarning("GUI: no button \"" + label + "\" was drawn to click");
            s_Clicks.Clear();
            s_LastDrawn = new List<string>(s_Drawn);
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }
}
