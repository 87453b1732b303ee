// Stands in for UnityEngine.AndroidJavaClass/AndroidJavaObject off Android: no Java runtime is there,
// so every field read and call answers the type's default (null for objects), as the JNI bridge does.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T GetStatic<T>(string fieldName) { return default(T); }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Events
{
    // the namespace a script names; it takes no member of it
    public delegate void UnityAction();
}

namespace UnityEngine.Advertisements
{
    // the namespace a script names; it takes no member of it
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }
}
