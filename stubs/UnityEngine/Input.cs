// Stand-in for UnityEngine.Input and Touch (Unity engine): the pointer the host feeds. Each queued pointer state
// takes effect on its own frame, so a press and a release always show up as Down and Up on separate frames;
// a held pointer is also touch 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<KeyValuePair<Vector2, bool>> s_Pending = new Queue<KeyValuePair<Vector2, bool>>();
        static bool s_Held, s_Down, s_Up;

        public static Vector3 mousePosition { get; private set; }

        // Stand-in only: queues the pointer's position and whether the button (or finger) is down for the next frame.
        public static void SetMouse(Vector2 position, bool down)
        {
            s_Pending.Enqueue(new KeyValuePair<Vector2, bool>(position, down));
        }

        // Called by EngineLoop at the start of each frame.
        internal static void NextFrame()
        {
            s_Down = s_Up = false;
            if (s_Pending.Count == 0)
                return;
            KeyValuePair<Vector2, bool> state = s_Pending.Dequeue();
            mousePosition = state.Key;
            s_Down = state.Value && !s_Held;
            s_Up = !state.Value && s_Held;
            s_Held = state.Value;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_Up;
        }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !(s_Held || s_Up))
                throw new ArgumentException("Index out of bounds.");
            return new Touch { position = mousePosition };
        }
    }

    public struct Touch
    {
        public Vector2 position;
    }
}
