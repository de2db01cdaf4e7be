// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine): there is no Java VM here, so
// each call is logged and answers the default value.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_ClassName;

        /// <summary>
        /// args are ignored here, whereas Unity passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Debug.Log("[AndroidJava] " + className + " (no Java VM)");
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("[AndroidJava] " + m_ClassName + "." + methodName + " (no Java VM)");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("[AndroidJava] static " + m_ClassName + "." + methodName + " (no Java VM)");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("[AndroidJava] static " + m_ClassName + "." + fieldName + " (no Java VM)");
            return default(T);
        }

        /// <summary>
        /// Empty here; Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
