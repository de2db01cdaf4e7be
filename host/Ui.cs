// The host's view of the game's screens: the shown FairyGUI tree, UGUI texts, IMGUI buttons and the audio playing as
// text; clicks (FairyGUI objects and UGUI buttons), long presses and drags by path, taps on the fight's tiles, and
// messages sent to objects as Android's UnitySendMessage does. An exception that a dispatched click or message throws is
// logged and the command goes on, as Unity does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Ui
    {
        // Runs the game for some seconds between the steps of a press, drag or tap: the host's paced frames (or a test's).
        public static Action<float> Run = Program.Wait;

        // The shown FairyGUI objects (names, kinds, texts, progress values, controller pages), the active UGUI texts and buttons, and the
        // audio sources playing at a volume above 0 (clip, volume, loop).
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GObject view in GRoot.inst._children.Where(c => c.visible))
                Write(sb, view, 0);
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                Text text = go.GetComponent<Text>();
                string said = text != null && !string.IsNullOrEmpty(text.text) ? ": \"" + text.text + "\"" : "";
                bool button = go.GetComponent<Button>() != null;
                if ((button || said.Length > 0) && go.activeInHierarchy)
                    sb.Append("ugui ").Append(PathOf(go.transform)).Append(button ? " [Button]" : "").Append(said).Append('\n');
                AudioSource audio = go.GetComponent<AudioSource>();
                if (audio != null && audio.isActiveAndEnabled && audio.isPlaying && audio.volume > 0)
                    sb.Append("audio ").Append(PathOf(go.transform)).Append(": \"").Append(audio.clip.name).Append("\" volume ")
                        .Append(audio.volume.ToString("0.##", CultureInfo.InvariantCulture)).Append(audio.loop ? " loop\n" : "\n");
            }
            foreach (string label in GUI.buttonLabels)
                sb.Append("gui \"").Append(label).Append("\"\n");
            return sb.ToString();
        }

        static void Write(StringBuilder sb, GObject obj, int depth)
        {
            sb.Append(' ', depth * 2).Append(obj.name).Append(" [").Append(obj.GetType().Name).Append(']');
            string text = obj is GTextField field ? field.shownText : obj.text;
            if (!string.IsNullOrEmpty(text))
                sb.Append(" \"").Append(text).Append('"');
            if (obj is GProgressBar bar)
                sb.Append(" value=").Append(bar.value.ToString("0.#", CultureInfo.InvariantCulture));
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

        // A FairyGUI object at PATH, else the active UGUI button at that object path (as Screen prints it): its onClick runs.
        public static bool Click(string path)
        {
            GObject obj = Find(path);
            Button button = obj != null ? null : EngineLoop.AllObjects().Where(o => PathOf(o.transform) == path)
                .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.isActiveAndEnabled);
            if (button != null)
            {
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                return true;
            }
            if (obj == null)
            {
                Debug.LogWarning("click: nothing at " + path);
                return false;
            }
            return obj.SimulateClick();
        }
    
        // A long press: the finger stays down on the object for that many seconds.
        public static bool Press(string path, float seconds)
        {
            GObject obj = Find(path);
            if (obj == null || !Stage.inst.SimulateTouchBegin(obj))
            {
                Debug.LogWarning("press: nothing to touch at " + path);
                return false;
            }
            Run(seconds);
            return Stage.inst.SimulateTouchEnd();
        }

        // The fight reads Unity's mouse in its logic frames, 30 a second (Unity's frame rate on a phone): a press or a
        // release on the world lasts one frame of that length, so that a logic frame sees it.
        public static Action PhoneFrame = () => Program.RunFrame(1f / 30f);

        // "PATH tile N" or "PATH X Y" (screen pixels, origin bottom left as Unity's Input): the finger goes down on the
        // object, moves to the tile's screen position or to X Y over a few frames (FairyGUI's touch and Unity's mouse
        // together), and goes up there. PATH "tile M" starts on tile M's screen point (the world, e.g. a placed hero).
        public static bool Drag(string arg)
        {
            string[] w = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length < 3)
                return false;
            string path = string.Join(" ", w, 0, w.Length - 2);
            Vector2? to = w[w.Length - 2] == "tile"
                ? TilePoint(int.Parse(w[w.Length - 1]))
                : new Vector2(float.Parse(w[w.Length - 2], CultureInfo.InvariantCulture), float.Parse(w[w.Length - 1], CultureInfo.InvariantCulture));
            bool world = w.Length == 4 && w[0] == "tile";
            Vector2? start = world ? TilePoint(int.Parse(w[1])) : null;
            GObject obj = world ? null : Find(path);
            if (to == null || (world ? start == null : obj == null || !Stage.inst.SimulateTouchBegin(obj)))
            {
                Debug.LogWarning("drag: nothing to drag at " + path + " or no place " + arg);
                return false;
            }
            if (world)
                Stage.inst.SimulateTouchBegin(new Vector2(start.Value.x, UnityEngine.Screen.height - start.Value.y));
            Vector2 touch = Stage.inst.GetTouchPosition(0);
            Vector2 from = new Vector2(touch.x, UnityEngine.Screen.height - touch.y);
            Input.SetMouse(from, true);
            // Input takes one queued mouse state a frame: the press lands first, so each step's move is Unity's mouse
            // position in the frame its touch move is dispatched.
            if (world)
                PhoneFrame();
            else
                Run(1f / 60f);
            const int Steps = 10;
            for (int i = 1; i <= Steps; i++)
            {
                float f = i / (float)Steps;
                Vector2 p = new Vector2(from.x + (to.Value.x - from.x) * f, from.y + (to.Value.y - from.y) * f);
                Input.SetMouse(p, true);
                Run(1f / 60f);
                Stage.inst.SimulateTouchMove(new Vector2(p.x, UnityEngine.Screen.height - p.y));
            }
            Stage.inst.SimulateTouchEnd();
            Input.SetMouse(to.Value, false);
            if (world)
                PhoneFrame();
            else
                Run(1f / 60f);
            return true;
        }

        // A tap on the world at the tile's screen position: the mouse goes down and up on separate (phone) frames.
        public static bool TapTile(int index)
        {
            Vector2? at = TilePoint(index);
            if (at == null)
            {
                Debug.LogWarning("tap: no tile " + index);
                return false;
            }
            Input.SetMouse(at.Value, true);
            Input.SetMouse(at.Value, false);
            PhoneFrame();
            PhoneFrame();
            return true;
        }

        // The screen point (pixels, origin bottom left) of the current map's tile N: the local player's tiles in a fight,
        // else the first map's; tiles are numbered x * DimensionY + y as MapData does.
        public static Vector2? TilePoint(int index)
        {
            GameMap map = GameMap.Instance;
            if (map == null || Camera.main == null)
                return null;
            MapFight fight = map as MapFight;
            MapData data = fight != null && fight.localPlayer != null ? map.mapDatas.ElementAtOrDefault(fight.localPlayer.teamId) : map.mapDatas.FirstOrDefault(d => d != null);
            MapTileHolder tile = data != null && index >= 0 && index < data.holders.Count ? data.GetHolder(index) : null;
            if (tile == null)
                return null;
            Vector3 p = Camera.main.WorldToScreenPoint(tile.transform.position);
            return new Vector2(p.x, p.y);
        }

        // What Android's UnitySendMessage does: the active GameObject of that name gets the call of its components' method
        // of that name taking one string.
        public static bool Send(string objectName, string method, string arg)
        {
            GameObject go = EngineLoop.AllObjects().FirstOrDefault(o => o.name == objectName && o.activeInHierarchy);
            bool sent = false;
            if (go != null)
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    var m = mb.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(mb, new object[] { arg });
                        }
                        catch (System.Reflection.TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                        }
                        sent = true;
                    }
                }
            }
            if (!sent)
                Debug.LogWarning("send: no " + objectName + "." + method + "(string)");
            return sent;
        }
    }
}
