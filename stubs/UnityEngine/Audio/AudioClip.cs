// Stand-in for UnityEngine.AudioClip (headless engine stand-in): a named sound with no samples; every clip here
// is a blank placeholder, of length 0.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length => 0f;
    }
}
