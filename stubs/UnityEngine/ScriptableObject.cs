// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data object; CreateInstance calls Awake and OnEnable.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Message("Awake");
            so.Message("OnEnable");
            return so;
        }

        internal void Message(string name)
        {
            for (Type t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    // An exception thrown in Awake or OnEnable reaches the CreateInstance caller
                    // wrapped in a TargetInvocationException, whereas Unity logs it and still
                    // returns the instance.
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }
}
