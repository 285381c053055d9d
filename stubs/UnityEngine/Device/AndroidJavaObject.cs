// Stand-in for UnityEngine.AndroidJavaObject (headless engine stand-in): there is no Java VM; calls answer the
// type's default value and never throw.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default;

        public void Dispose() { }
    }
}
