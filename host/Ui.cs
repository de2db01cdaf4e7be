// The host's view of the game's screens: the shown FairyGUI tree and UGUI texts as text, and clicks by path.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Ui
    {
        // The shown FairyGUI objects (names, kinds, texts, controller pages) and the active UGUI texts.
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GObject view in GRoot.inst._children.Where(c => c.visible))
                Write(sb, view, 0);
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                Text text = go.GetComponent<Text>();
                if (text != null && go.activeInHierarchy && !string.IsNullOrEmpty(text.text))
                    sb.Append("ugui ").Append(PathOf(go.transform)).Append(": \"").Append(text.text).Append("\"\n");
            }
            return sb.ToString();
        }

        static void Write(StringBuilder sb, GObject obj, int depth)
        {
            sb.Append(' ', depth * 2).Append(obj.name).Append(" [").Append(obj.GetType().Name).Append(']');
            string text = obj is GTextField field ? field.shownText : obj.text;
            if (!string.IsNullOrEmpty(text))
                sb.Append(" \"").Append(text).Append('"');
            if (obj is GComponent com)
            {
                foreach (Controller c in com.Controllers)
                    sb.Append(' ').Append(c.name).Append('=').Append(c.selectedPage);
                sb.Append('\n');
                foreach (GObject child in com._children.Where(c => c.visible))
                    Write(sb, child, depth + 1);
            }
            else
            {
                sb.Append('\n');
            }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        // The object at PATH: child names from the top view (or from a view named first), list items by index.
        public static GObject Find(string path)
        {
            string[] parts = path.Split('/');
            List<GObject> views = GRoot.inst._children.Where(c => c.visible).ToList();
            GObject obj = views.LastOrDefault(v => v.name == parts[0]);
            int start = 1;
            if (obj == null)
            {
                obj = views.LastOrDefault();
                start = 0;
            }
            for (int i = start; i < parts.Length && obj != null; i++)
            {
                GComponent com = obj.asCom;
                if (com == null)
                    return null;
                obj = int.TryParse(parts[i], out int index) && com is GList
                    ? (index < com.numChildren ? com.GetChildAt(index) : null)
                    : com.GetChild(parts[i]);
            }
            return obj;
        }

        public static bool Click(string path)
        {
            GObject obj = Find(path);
            if (obj == null)
            {
                Debug.LogWarning("click: nothing at " + path);
                return false;
            }
            return obj.SimulateClick();
        }
    }
}
