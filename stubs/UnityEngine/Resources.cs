// Stand-in for Unity's Resources, TextAsset and ScriptableObject: registered prefabs and text files from the Resources folder.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object prefab;
            if (Host.prefabs.TryGetValue(path, out prefab) && prefab)
            {
                return prefab;
            }
            // Only .txt files load as text here, while Unity also loads .json, .bytes, .csv and
            // other text extensions.
            string file = Path.Combine(Host.ResourcesFolder, path + ".txt");
            if (File.Exists(file))
            {
                TextAsset asset = new TextAsset(File.ReadAllText(file, Encoding.UTF8));
                asset.name = Path.GetFileName(path);
                return asset;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text { get { return content; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
    }

    public class ScriptableObject : Object
    {
    }
}
