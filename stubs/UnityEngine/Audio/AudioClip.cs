// Stand-in for UnityEngine.AudioClip (headless engine stand-in): a named sound of a given length in seconds,
// with no samples. The host makes one with AudioClip.Create, as Unity's own factory does.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length => m_Length;

        /// <summary>A clip of lengthSamples / frequency seconds; nothing is stored but its length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }
}
