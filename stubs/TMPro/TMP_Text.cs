// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshPro and TextMeshProUGUI hold their text and look;
// SetText(format, numbers) writes the numbers as TextMesh Pro does ({0} rounds to a whole number, {0:2}
// gives two decimals, {0:00.0} also pads the whole part to two digits), rich-text tags stay in the text.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected Material m_sharedMaterial;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        /// <summary>
        /// This stub gets and sets the shared material itself; TextMesh Pro's fontMaterial makes an
        /// instance for this text, so that changes to it do not reach other texts sharing the
        /// material.
        /// </summary>
        public virtual Material fontMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public virtual Material fontSharedMaterial => m_sharedMaterial;

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0, 0f, 0f);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1, 0f);

        /// <summary>
        /// This does nothing here; TextMesh Pro rebuilds the text mesh and its text info at once.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        static string Format(string source, float arg0, float arg1, float arg2)
        {
            if (source == null) return "";
            var sb = new StringBuilder();
            for (int i = 0; i < source.Length; i++)
            {
                int close = source[i] == '{' ? source.IndexOf('}', i + 1) : -1;
                string spec = close > i ? source.Substring(i + 1, close - i - 1) : null;
                string[] parts = spec?.Split(new[] { ':' }, 2);
                if (parts == null || parts[0].Length != 1 || parts[0][0] < '0' || parts[0][0] > '2')
                {
                    sb.Append(source[i]);
                    continue;
                }
                float value = parts[0][0] == '0' ? arg0 : parts[0][0] == '1' ? arg1 : arg2;
                string fmt = parts.Length > 1 ? parts[1] : "";
                int precision = 0, padding = 0, dot = fmt.IndexOf('.');
                if (dot >= 0) { padding = dot; precision = fmt.Length - dot - 1; }
                else if (fmt.Length > 0 && !int.TryParse(fmt, NumberStyles.None, CultureInfo.InvariantCulture, out precision)) precision = 0;
                AppendNumber(sb, value, Mathf.Min(precision, 9), padding);
                i = close;
            }
            return sb.ToString();
        }

        // Rounds half away from zero at the given number of decimals (6.345 with two gives 6.35).
        static void AppendNumber(StringBuilder sb, float value, int precision, int padding)
        {
            if (float.IsNaN(value) || Math.Abs(value) > 1e15f) { sb.Append(value.ToString(CultureInfo.InvariantCulture)); return; }
            decimal rounded = Math.Round((decimal)value, precision, MidpointRounding.AwayFromZero);
            if (rounded < 0) sb.Append('-');
            string digits = Math.Abs(rounded).ToString("F" + precision, CultureInfo.InvariantCulture);
            int whole = digits.IndexOf('.') < 0 ? digits.Length : digits.IndexOf('.');
            sb.Append(new string('0', Math.Max(0, padding - whole))).Append(digits);
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
