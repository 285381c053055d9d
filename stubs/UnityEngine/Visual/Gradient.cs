// Stand-in for UnityEngine's Gradient, GradientColorKey and GradientAlphaKey: Evaluate blends the keys
// as Unity does (colour and alpha separately, clamped at the ends).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Unity's Gradient can also be set to Fixed mode, which steps from key to key. This stub
        /// always blends linearly between keys.
        /// </summary>
        public Color Evaluate(float time)
        {
            var c = Blend(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => m_ColorKeys[i].color, time);
            var a = Blend(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Color(0f, 0f, 0f, m_AlphaKeys[i].alpha), time);
            return new Color(c.r, c.g, c.b, a.a);
        }

        Color Blend(int n, Func<int, float> timeAt, Func<int, Color> valueAt, float t)
        {
            if (n == 0) return Color.white;
            if (t <= timeAt(0)) return valueAt(0);
            for (int i = 1; i < n; i++)
                if (t <= timeAt(i))
                {
                    float span = timeAt(i) - timeAt(i - 1);
                    return Color.LerpUnclamped(valueAt(i - 1), valueAt(i), span > 0f ? (t - timeAt(i - 1)) / span : 1f);
                }
            return valueAt(n - 1);
        }
    }
}
