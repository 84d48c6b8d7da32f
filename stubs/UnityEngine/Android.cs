// Stand-in for the Unity engine (AndroidJavaClass, AndroidJavaObject): a device stand-in with no Java side; every call answers the default value of the asked type (a Java object is a device object that answers the same way).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public FieldType GetStatic<FieldType>(string fieldName) => Answer<FieldType>(fieldName);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(methodName);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(methodName);
        static T Answer<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
        public void Call(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
