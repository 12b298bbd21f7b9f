// Stand-in for Unity 4's audio (not the engine's code): AudioSource, AudioClip, AudioListener.
// Nothing is heard; a source keeps its settings and "plays" for its clip's length in real time
// (as sound does, it goes on when Time.timeScale is 0).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank clip lasts 1 s unless the scene sets its length.
        public float length { get; set; } = 1f;
    }

    //---------------------------------------------------------------------------------------------

    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] bool m_Playing;   // play state: a copy made by Instantiate is silent
        [System.NonSerialized] float m_Time;
        [System.NonSerialized] float m_LastRealtime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        public bool isPlaying { get { return m_Playing; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy)
            {
                return;   // as in Unity, a disabled source does not play
            }
            m_Playing = true;
            m_Time = 0f;
            m_LastRealtime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        // Once a frame: the play time goes on by the real time passed; a clip that does not loop ends at its length.
        internal override void Internal_Frame()
        {
            float now = Time.realtimeSinceStartup;
            if (m_Playing && clip != null)
            {
                m_Time += now - m_LastRealtime;
                if (m_Time >= clip.length)
                {
                    if (loop && clip.length > 0f)
                    {
                        m_Time %= clip.length;
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
            m_LastRealtime = now;
        }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
