// Stand-in for UnityEngine.AudioSource (headless engine stand-in): holds what is set on it and sounds
// nothing. A played clip counts as playing for its length of simulated time (Time.time, sped up by pitch)
// from the playback position it started at, unless it loops, or until Stop.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;

        bool started;           // Play was called and Stop not since
        float startTime;        // Time.time at Play (or at the last seek while playing)
        float startPosition;    // playback position at startTime
        float heldPosition;     // position while not playing, set by time and Stop

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        float Position => startPosition + (Time.time - startTime) * Mathf.Abs(m_Pitch);

        public bool isPlaying => started && m_Clip != null && (m_Loop || Position < m_Clip.length);

        /// <summary>Playback position in seconds; setting it seeks, also before Play.</summary>
        public float time
        {
            get
            {
                if (!isPlaying) return heldPosition;
                return m_Loop && m_Clip.length > 0f ? Position % m_Clip.length : Position;
            }
            set
            {
                heldPosition = value;
                if (isPlaying) { startPosition = value; startTime = Time.time; }
            }
        }

        /// <summary>Plays from the held position (0 unless time was set or the source paused); a source
        /// that is already playing starts over.</summary>
        public void Play()
        {
            startPosition = isPlaying ? 0f : heldPosition;
            startTime = Time.time;
            heldPosition = 0f;
            started = true;
        }

        public void Stop() { started = false; heldPosition = 0f; }
    }
}
