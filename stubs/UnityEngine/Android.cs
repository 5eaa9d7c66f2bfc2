// Stand-in for the Unity engine (UnityEngine): the Java bridge. There is no Java here: CallStatic
// goes to the static method of the same name on the C# stand-in whose full name is the Java class
// name (in stubs/).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly Type handler;

        public AndroidJavaClass(string className)
        {
            handler = EngineHost.JavaClass(className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args);
        }

        private object Invoke(string methodName, object[] args)
        {
            var method = handler.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new InvalidOperationException("java.lang.NoSuchMethodError: " + methodName);
            }
            return method.Invoke(null, args);
        }
    }
}
