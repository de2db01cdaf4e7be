// Stand-in for FairyGUI.Transition (FairyGUI): a component animation of a given length in seconds with labelled
// times; playing it runs over frames, calls the hooks set on its labels as their times pass and the completion
// callback at the end. There is no art, so it changes nothing else.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FairyGUI
{
    /// <summary>
    /// Play resets the playhead and hands Tick to the stage ticker; Tick waits out the delay,
    /// advances time, fires due label hooks in time order once per pass, loops while times remain,
    /// then stops and calls the completion callback.
    /// </summary>
    public delegate void PlayCompleteCallback();

    public delegate void TransitionHook(string label);

    public class Transition
    {
        readonly GComponent m_Owner;
        readonly float m_Length;
        readonly Dictionary<string, float> m_Labels = new Dictionary<string, float>();
        readonly Dictionary<string, TransitionHook> m_Hooks = new Dictionary<string, TransitionHook>();
        readonly HashSet<string> m_Fired = new HashSet<string>();
        PlayCompleteCallback m_OnComplete;
        float m_Time, m_Start, m_End, m_Delay;
        int m_Times;

        internal Transition(GComponent owner, JObject j)
        {
            m_Owner = owner;
            name = (string)j["name"];
            m_Length = (float?)j["length"] ?? 0f;
            if (j["labels"] is JObject labels)
            {
                foreach (var pair in labels)
                    m_Labels[pair.Key] = (float)pair.Value;
            }
        }

        public string name { get; private set; }
        internal bool playing { get; private set; }

        public void Play()
        {
            Play(1, 0f, 0f, -1f, null);
        }

        public void Play(PlayCompleteCallback onComplete)
        {
            Play(1, 0f, 0f, -1f, onComplete);
        }

        // times -1 loops until stopped; endTime -1 is the end of the transition.
        public void Play(int times, float delay, float startTime, float endTime, PlayCompleteCallback onComplete)
        {
            Stop(true, true);
            if (m_Owner.isDisposed)
                return;
            m_Start = startTime;
            m_End = endTime < 0f ? m_Length : endTime;
            m_Time = m_Start;
            m_Delay = delay;
            m_Times = times == 0 ? 1 : times;
            m_OnComplete = onComplete;
            m_Fired.Clear();
            playing = true;
            if (m_Delay > 0f || m_End > m_Start || Tick(0f))
                Stage.inst.AddTicker(Tick);
        }

        public void Stop()
        {
            Stop(true, false);
        }

        /// <summary>
        /// setToComplete is ignored in this stub; in FairyGUI it moves the animated properties to
        /// their end values when the transition stops.
        /// </summary>
        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!playing)
                return;
            playing = false;
            PlayCompleteCallback callback = m_OnComplete;
            m_OnComplete = null;
            if (processCallback)
                callback?.Invoke();
        }

        public void SetHook(string label, TransitionHook callback)
        {
            if (!m_Labels.ContainsKey(label))
                UnityEngine.Debug.LogWarning("[FairyGUI] transition \"" + name + "\" has no label \"" + label + "\"");
            m_Hooks[label] = callback;
        }

        internal bool Tick(float dt)
        {
            if (!playing || m_Owner.isDisposed)
            {
                playing = false;
                return false;
            }
            if (m_Delay > 0f)
            {
                m_Delay -= dt;
                if (m_Delay > 0f)
                    return true;
                dt = -m_Delay;
            }
            m_Time += dt;
            FireHooks();
            if (m_Time < m_End)
                return true;
            if (m_Times < 0 || --m_Times > 0)
            {
                m_Time = m_Start;
                m_Fired.Clear();
                return true;
            }
            Stop(true, true);
            return playing;
        }

        void FireHooks()
        {
            var due = new List<KeyValuePair<string, float>>();
            foreach (var pair in m_Labels)
            {
                if (pair.Value >= m_Start && pair.Value <= m_Time && !m_Fired.Contains(pair.Key))
                    due.Add(pair);
            }
            due.Sort((a, b) => a.Value.CompareTo(b.Value));
            foreach (var pair in due)
            {
                m_Fired.Add(pair.Key);
                if (m_Hooks.TryGetValue(pair.Key, out TransitionHook hook) && hook != null)
                    hook(pair.Key);
            }
        }
    }
}
