// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): no sound is made; a source keeps
// its settings and counts as playing for its clip's length in real time, or until stopped when it loops.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool m_Playing;
        float m_StartedAt;

        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || Time.realtimeSinceStartup - m_StartedAt < clip.length); }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    // length in seconds, from the asset.
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour
    {
    }
}
