// Stand-in for Unity's AudioSource (UnityEngine): nothing is heard; isPlaying follows game time from Play until the clip's length has passed (or Stop).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;

        [System.NonSerialized] bool playing;
        [System.NonSerialized] float endTime;   // Time.time when the clip ends (delay + length after Play)

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool isPlaying
        {
            get { return playing && m_Clip != null && (m_Loop || Time.time < endTime); }
        }

        public void Play() { PlayDelayed(0f); }

        /// <summary>Playing at once (a scheduled clip counts as playing, as in Unity), ending delay + length later.</summary>
        public void PlayDelayed(float delay)
        {
            if (m_Clip == null) { playing = false; return; }
            playing = true;
            endTime = Time.time + delay + m_Clip.length;
        }

        public void Stop() { playing = false; }
    }
}
