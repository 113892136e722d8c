// Stand-in for Unity's AndroidJavaObject (UnityEngine): makes the C# stand-in named like the Java class (stubs/AndroidPlugins) and calls its methods by name.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly object target;

        public AndroidJavaObject(string className, params object[] args)
        {
            Type type = Type.GetType(className + ", AndroidPlugins");
            // A missing class throws a plain Exception here; Unity raises AndroidJavaException.
            if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
            target = Activator.CreateInstance(type, args);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object result = Invoke(methodName, args);
            return result == null ? default : (ReturnType)Convert.ChangeType(result, typeof(ReturnType));
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                if (m.Name != methodName || m.GetParameters().Length != args.Length) continue;
                try
                {
                    return m.Invoke(m.IsStatic ? null : target, args);
                }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            }
            throw new Exception("java.lang.NoSuchMethodError: " + target.GetType().FullName + "." + methodName);
        }

        /// <summary>
        /// Does nothing here; in Unity, Dispose releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }
}
