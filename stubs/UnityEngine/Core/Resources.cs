// Stand-in for UnityEngine's Resources, TextAsset and ScriptableObject: data files from the output's Resources folder, blank placeholders for art.
using System;
using System.IO;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        // What a test put in Engine.Assets, else a data file (<path>.txt/.json/.bytes/.xml) as a TextAsset, else a blank of the asked type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.Assets.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            string key = path + "|" + systemTypeInstance.FullName;
            if (Engine.resources.TryGetValue(key, out asset) && asset != null) return asset;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in new[] { ".txt", ".json", ".bytes", ".xml" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (!File.Exists(file)) continue;
                    asset = new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
                    break;
                }
            }
            if (asset is null) asset = Engine.Blank(systemTypeInstance, name);
            return Engine.resources[key] = asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }
}
