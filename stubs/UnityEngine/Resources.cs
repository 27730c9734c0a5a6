// Stand-in for the Unity engine's Resources: Load answers what the host registered under a path, as Unity would
// load it from the project's Resources folders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: the host registers an asset under its Resources path.</summary>
        public static void Register(string path, Object asset) { assets[path] = asset; }
        public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
