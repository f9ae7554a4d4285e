// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass (the Android side), written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // Every call reaching the Android side: (class name, method or field, arguments).
        public static readonly List<(string Class, string Member, object[] Args)> Calls = new List<(string, string, object[])>();
        // The device's answers, keyed "class.member"; a Func<object[], object> is called with the arguments.
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

        public readonly string ClassName;

        public AndroidJavaObject(string className)
        {
            ClassName = className;
        }

        public static void Reset()
        {
            Calls.Clear();
            Answers.Clear();
        }

        // Answers nothing, but a Func in Answers runs, so a test can make the Java side throw.
        public void Call(string methodName, params object[] args)
        {
            Answer<object>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, new object[0]);
        }

        T Answer<T>(string member, object[] args)
        {
            Calls.Add((ClassName, member, args));
            object v;
            if (Answers.TryGetValue(ClassName + "." + member, out v))
            {
                if (v is Func<object[], object> f)
                    v = f(args);
                return v == null || v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T));
            }
            // A Java object answer nobody set: a fresh object named after the call, e.g. "currentActivity".
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
