// Stand-in for UnityEngine.Animator, AnimatorStateInfo and WrapMode (Unity engine): the playing state, its time
// and the parameters; no pose is computed. Every state lasts m_StateLength seconds (from the prefab, default 1).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] float m_StateLength = 1f;
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_State = "";
        float m_NormalizedTime;

        public float speed { get; set; } = 1f;

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            m_NormalizedTime = normalizedTime;
        }

        // Hash 0 keeps the current state and only moves its time, as in Unity.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (stateNameHash != 0)
                m_State = stateNameHash.ToString();
            m_NormalizedTime = normalizedTime;
        }

        public void SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            m_Parameters[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            m_Parameters[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = m_NormalizedTime };
        }

        // Called by EngineLoop each frame between Update and LateUpdate with the scaled delta time.
        internal static void UpdateAll(float deltaTime)
        {
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is Animator a && a.m_Enabled && !a.m_Destroyed && a.m_StateLength > 0f)
                        a.m_NormalizedTime += deltaTime * a.speed / a.m_StateLength;
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public enum WrapMode
    {
        Default = 0,
        Loop = 2,
        ClampForever = 8
    }
}
