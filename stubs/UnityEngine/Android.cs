// Stand-in for Unity's bridge to Android: AndroidJavaObject makes the stand-in plugin (stubs/Android) whose .NET
// full name is the Java class name and calls its methods by name; UnityPlayer.UnitySendMessage is the native
// side's way back, delivered to the named GameObject on the main thread at the next frame.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            Type t = typeof(AndroidJavaObject).Assembly.GetType(className);
            if (t == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
            instance = Activator.CreateInstance(t, args);
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            MethodInfo m = instance.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            ParameterInfo[] ps = m.GetParameters();
            object[] conv = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                conv[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], ps[i].ParameterType);
            return m.Invoke(instance, conv);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args)
        {
            object r = Invoke(methodName, args);
            if (r == null || r is T) return (T)r;
            return (T)Convert.ChangeType(r, typeof(T));
        }
        public void Dispose() { }
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            UnityEngine.Engine.messages.Enqueue(new string[] { gameObjectName, methodName, message });
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Stand-in: the namespace that SnsObject imports; nothing of it is called on this platform.</summary>
    public class GameCenterPlatform { }
}
