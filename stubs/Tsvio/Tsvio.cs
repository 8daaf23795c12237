// Stand-in for the Tsvio tree reader/writer: one node per line, tab-indented by depth, name then tab-separated values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class Tsvio
{
    public enum Mode
    {
        Write,
        TSVIO_TSV
    }

    public TsvElement rootElement = new TsvElement();

    /// <summary>
    /// Both modes read and write the same text.
    /// </summary>
    public Tsvio(Mode mode)
    {
    }

    public TsvElement this[string path]
    {
        get { return rootElement[path]; }
    }

    /// <summary>
    /// Replaces the tree with the nodes of the text; a line's leading tabs give its depth.
    /// </summary>
    public void Parse(string text)
    {
        rootElement = new TsvElement();
        List<TsvElement> parents = new List<TsvElement>();
        parents.Add(rootElement);
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            int depth = 0;
            while (depth < line.Length && line[depth] == '\t')
                depth++;
            if (depth == line.Length)
                continue;
            string[] cells = line.Substring(depth).Split('\t');
            TsvElement e = new TsvElement();
            e.attr.array = new string[cells.Length - 1];
            Array.Copy(cells, 1, e.attr.array, 0, cells.Length - 1);
            depth = Math.Min(depth, parents.Count - 1);
            TsvElement parent = parents[depth];
            ElementList list;
            if (!parent.children.TryGetValue(cells[0], out list))
            {
                list = new ElementList();
                parent.children.Add(cells[0], list);
            }
            list.Add(e);
            parents.RemoveRange(depth + 1, parents.Count - depth - 1);
            parents.Add(e);
        }
    }

    public void SaveTo(string filePath)
    {
        File.WriteAllText(filePath, TreeToString(rootElement, 0), new UTF8Encoding(false));
    }

    /// <summary>
    /// The children of root (not root itself), the first ones at the given depth.
    /// </summary>
    public string TreeToString(TsvElement root, int depth)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, ElementList> kv in root.children)
        {
            foreach (TsvElement e in kv.Value)
            {
                sb.Append('\t', depth);
                sb.Append(kv.Key);
                foreach (string v in e.attr.array)
                    sb.Append('\t').Append(v);
                sb.Append('\n');
                sb.Append(TreeToString(e, depth + 1));
            }
        }
        return sb.ToString();
    }

    public T[] GetAttributes<T>(string path)
    {
        string[] values = rootElement[path].attr.array;
        T[] result = new T[values.Length];
        for (int i = 0; i < values.Length; i++)
            result[i] = (T)Convert.ChangeType(values[i], typeof(T));
        return result;
    }
}

public class TsvElement
{
    public Dictionary<string, ElementList> children = new Dictionary<string, ElementList>();
    public TsvAttribute attr = new TsvAttribute();

    /// <summary>
    /// Path of child names joined by '>' (spaces around each name ignored); null when a node is missing.
    /// </summary>
    public TsvElement this[string path]
    {
        get
        {
            TsvElement e = this;
            foreach (string part in path.Split('>'))
            {
                string name = part.Trim();
                if (name.Length == 0)
                    continue;
                ElementList list;
                if (!e.children.TryGetValue(name, out list))
                    return null;
                e = list[0];
            }
            return e;
        }
    }
}

public class ElementList : List<TsvElement>
{
}

public class TsvAttribute
{
    public string[] array = new string[0];
}
