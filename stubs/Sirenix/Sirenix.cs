// Stand-in for Odin Inspector and Serializer (Sirenix.OdinInspector, Sirenix.Serialization): the base class and
// the attribute the scripts use; attributes only, no serialization of their own.
using System;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }
}
