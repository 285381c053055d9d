// Stand-in for Lunar Mobile Console (LunarConsolePlugin): console variables, the debug settings a tester
// changes in the console. Each holds a value of the type given by its default and converts to bool, int
// and float as the real CVar does. Each is listed in the console (LunarConsole.FindVariable) as it is made;
// the host sets them through BoolValue/IntValue/FloatValue.
using System;
using System.Globalization;

namespace LunarConsolePlugin
{
    public enum CVarType { Boolean, Integer, Float }

    public class CVar
    {
        readonly string name;
        readonly CVarType type;
        readonly string defaultValue;
        string value;

        public CVar(string name, bool defaultValue) : this(name, CVarType.Boolean, defaultValue ? "1" : "0") { }
        public CVar(string name, int defaultValue) : this(name, CVarType.Integer, defaultValue.ToString(CultureInfo.InvariantCulture)) { }
        public CVar(string name, float defaultValue) : this(name, CVarType.Float, defaultValue.ToString(CultureInfo.InvariantCulture)) { }

        CVar(string name, CVarType type, string defaultValue)
        {
            this.name = name;
            this.type = type;
            this.defaultValue = value = defaultValue;
            LunarConsole.AddVariable(this);
        }

        public string Name => name;
        public CVarType Type => type;

        public string Value
        {
            get => value;
            set => this.value = value ?? "";
        }

        public float FloatValue
        {
            get => float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
            set => this.value = type == CVarType.Float ? value.ToString(CultureInfo.InvariantCulture) : ToText((int)value);
        }

        public int IntValue
        {
            get => (int)FloatValue;
            set => this.value = ToText(value);
        }

        public bool BoolValue
        {
            get => IntValue != 0;
            set => this.value = value ? "1" : "0";
        }

        public void SetDefault() => value = defaultValue;

        string ToText(int v) => (type == CVarType.Boolean ? (v != 0 ? 1 : 0) : v).ToString(CultureInfo.InvariantCulture);

        public override string ToString() => name + " " + value;

        public static implicit operator bool(CVar cvar) => cvar.BoolValue;
        public static implicit operator int(CVar cvar) => cvar.IntValue;
        public static implicit operator float(CVar cvar) => cvar.FloatValue;
    }

    /// <summary>Marks a static class whose CVar fields the console lists.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CVarContainerAttribute : Attribute { }
}
