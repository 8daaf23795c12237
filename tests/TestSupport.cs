using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test starts from: a new empty world with its own data folder; and the small helpers
/// the test classes share (`using static TestSupport;`).
/// </summary>
public static class TestSupport
{
    public static string NewWorld()
    {
        string dir = Path.Combine(Path.GetTempPath(), "td-tests", Guid.NewGuid().ToString("N"));
        Host.Reset(dir);
        return dir;
    }

    /// <summary>A text file the game ships in its Resources folder, as the TextAsset a scene would assign.</summary>
    public static TextAsset ResourceText(string path)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(Host.ResourcesFolder, path + ".txt")));
    }

    // ---- scene building ----

    /// <summary>A component added while its object is inactive, set up (inspector fields), then woken (Awake).</summary>
    public static T Wake<T>(string name, Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        setup(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// The persistent PlayerData after its Start (first run copies the shipped save template; a
    /// second one reads what the first saved); kept across scene loads when asked.
    /// </summary>
    public static PlayerData LoadSave(bool keep = false)
    {
        PlayerData pd = Wake<PlayerData>("PlayerData", p =>
        {
            p.tasset = ResourceText("PlayerData");
            p.fpath = "save.dat";
            p.commondata = "data-key";
        });
        if (keep)
            UnityEngine.Object.DontDestroyOnLoad(pd.gameObject);
        Host.RunFrames(1);
        return pd;
    }

    /// <summary>The object at path under parent (or the root), made when missing.</summary>
    public static GameObject Go(string path, GameObject parent = null)
    {
        GameObject at = parent;
        foreach (string name in path.Split('/'))
        {
            Transform t = at == null ? null : at.transform.Find(name);
            if (t == null)
            {
                GameObject g = new GameObject(name);
                if (at != null)
                {
                    g.transform.parent = at.transform;
                }
                at = g;
            }
            else
            {
                at = t.gameObject;
            }
        }
        return at;
    }

    public static T Add<T>(GameObject parent, string path) where T : Component
    {
        return Go(path, parent).AddComponent<T>();
    }

    public static GameObject Hidden(string path, GameObject parent = null)
    {
        GameObject g = Go(path, parent);
        g.SetActive(false);
        return g;
    }

    // ---- time and input ----

    public static void Seconds(float s)
    {
        Host.RunFrames((int)Math.Round(s * 30));
    }

    /// <summary>A mouse tap on a world point, through the main camera.</summary>
    public static void Tap(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Host.SetMouse(screen, true);
        Host.RunFrames(1);
        Host.SetMouse(screen, false);
        Host.RunFrames(1);
    }

    /// <summary>The distance on the ground (y left out).</summary>
    public static float Flat(Vector3 a, Vector3 b)
    {
        a.y = 0;
        b.y = 0;
        return Vector3.Distance(a, b);
    }
}

/// <summary>
/// A battle test: a new world, and Console.Error captured so that NoErrors() can check nothing
/// threw inside a frame (the host logs it there).
/// </summary>
public abstract class WorldTest : IDisposable
{
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter oldError = Console.Error;
    protected string dataDir;

    protected WorldTest()
    {
        dataDir = TestSupport.NewWorld();
        Console.SetError(errors);
    }

    public virtual void Dispose()
    {
        Console.SetError(oldError);
    }

    protected void NoErrors()
    {
        Assert.Equal("", errors.ToString());
    }

    protected static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    protected static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>The game's circle menu on the radial menu, with one category.</summary>
    protected static GameCircleMenu CircleMenu()
    {
        GameObject cm = Obj("CircleMenu", null, false);
        CircularMenu menu = cm.AddComponent<CircularMenu>();
        menu.menuCategories.Add(new CircularMenuCategory(menu));
        GameCircleMenu circle = cm.AddComponent<GameCircleMenu>();
        circle.menu = menu;
        cm.SetActive(true);
        return circle;
    }

    /// <summary>An NGUI button's message (UIButtonMessage) to its target, with the button when it passes it.</summary>
    protected static void Click(Component target, string handler, object arg = null)
    {
        Click(target.gameObject, handler, arg);
    }

    protected static void Click(GameObject target, string handler, object arg = null)
    {
        target.SendMessage(handler, arg);
    }
}
