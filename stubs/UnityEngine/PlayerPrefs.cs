// Stand-in for Unity's PlayerPrefs: int values kept in "PlayerPrefs.txt" (key<TAB>value lines) under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            int v;
            return values.TryGetValue(key, out v) ? v : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, int> pair in values)
            {
                sb.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
            }
            // The file is rewritten on every SetInt, while Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            File.WriteAllText(FilePath, sb.ToString());
        }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.LastIndexOf('\t');
                int v;
                if (tab > 0 && int.TryParse(line.Substring(tab + 1), out v))
                {
                    values[line.Substring(0, tab)] = v;
                }
            }
        }
    }
}
