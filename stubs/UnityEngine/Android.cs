// Stand-in for the Unity engine (AndroidJavaClass, AndroidJavaObject): a device stand-in with no Java side; every call answers the default value of the asked type.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public FieldType GetStatic<FieldType>(string fieldName) => default(FieldType);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default(ReturnType);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default(ReturnType);
        public void Call(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
