// Stand-in for UnityEngine.Audio.AudioMixer (headless engine stand-in): a mixer keeps
// the exposed parameters set on it (for example "Music/Volume" in decibels) and mixes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }

        /// <summary>False for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
