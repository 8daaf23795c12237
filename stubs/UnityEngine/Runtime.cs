// Stand-in for Unity's player loop: the world of live GameObjects, message calls, life cycle, coroutines, Invoke, the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class World
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static bool inFrame;

        internal static IEnumerable<GameObject> HierarchyOrder()
        {
            List<GameObject> order = new List<GameObject>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    AddTree(go, order);
                }
            }
            return order;
        }

        static void AddTree(GameObject go, List<GameObject> order)
        {
            order.Add(go);
            foreach (Transform c in go.transform.children)
            {
                AddTree(c.gameObject, order);
            }
        }

        static List<GameObject> Tree(GameObject go)
        {
            List<GameObject> order = new List<GameObject>();
            AddTree(go, order);
            return order;
        }

        // Awake (once) then OnEnable (if enabled), for one behaviour on an active object.
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.enabledFlag && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Messages.Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && go.activeInHierarchy && !mb.destroyed && mb.go == go)
                    {
                        Wake(mb);
                    }
                }
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                if (go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Disable(mb);
                        Coroutines.Stop(mb, null);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour)
                        {
                            Disable((MonoBehaviour)c);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        RemoveComponent(c);
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParentRaw(null);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // A Transform is silently left in place, while Unity logs an error for this.
                if (comp is Transform)
                {
                    return;
                }
                if (comp is MonoBehaviour)
                {
                    Disable((MonoBehaviour)comp);
                }
                RemoveComponent(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void RemoveComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.Stop(mb, null);
                Invokes.Cancel(mb, null);
                if (mb.awoken && !mb.destroyed)
                {
                    mb.awoken = false;
                    Messages.Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
            if (!(c is Transform) && c.go != null)
            {
                c.go.components.Remove(c);
            }
        }

        internal static void Clear()
        {
            // The old world goes as a scene unload would: OnDisable/OnDestroy detach static event handlers.
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            pendingDestroy.Clear();
            inFrame = false;
            Coroutines.all.Clear();
            Invokes.all.Clear();
            Physics.previousPairs.Clear();
        }

        internal static List<MonoBehaviour> LiveBehaviours(bool mustBeStarted)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabledFlag && (mb.started || !mustBeStarted))
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static void CallAll(List<MonoBehaviour> list, string message)
        {
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.destroyed && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, message);
                }
            }
        }

        internal static void RunFrame()
        {
            inFrame = true;
            // Every frame lasts a fixed 1/30 second scaled by timeScale, and real time also
            // advances by 1/30. Unity measures the real time that has passed in each frame.
            Time.deltaTime = Time.timeScale / 30f;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += 1f / 30f;
            Time.frameCount++;
            Input.BeginFrame();

            List<MonoBehaviour> list = LiveBehaviours(false);
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    object r = Messages.Call(mb, "Start");
                    if (r is IEnumerator)
                    {
                        Coroutines.Start(mb, (IEnumerator)r, null);
                    }
                }
            }
            // This loop sends no FixedUpdate, which Unity calls on its physics steps.
            foreach (MonoBehaviour mb in list)
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, "Update");
                }
            }
            Coroutines.Step();
            Invokes.Step();
            Animation.StepAll();
            CallAll(LiveBehaviours(true), "LateUpdate");
            GUI.BeginPass();
            CallAll(LiveBehaviours(true), "OnGUI");
            // Trigger messages go out here after OnGUI, while in Unity they come from the physics
            // step that runs before Update.
            Physics.CheckTriggers();
            List<Object> dying = new List<Object>(pendingDestroy);
            pendingDestroy.Clear();
            foreach (Object o in dying)
            {
                DestroyNow(o);
            }
            inFrame = false;
            Application.PerformPendingLoad();
        }
    }

    // Finds messages by name on the most-derived type (public and private, base classes too) and calls them.
    static class Messages
    {
        static Dictionary<Type, Dictionary<string, List<MethodInfo>>> cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

        static List<MethodInfo> Methods(Type type, string name)
        {
            Dictionary<string, List<MethodInfo>> byName;
            if (!cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, List<MethodInfo>>();
                cache[type] = byName;
            }
            List<MethodInfo> list;
            if (!byName.TryGetValue(name, out list))
            {
                list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
                        {
                            continue;
                        }
                        bool hidden = false;
                        foreach (MethodInfo k in list)
                        {
                            hidden |= k.GetParameters().Length == m.GetParameters().Length
                                && (m.GetParameters().Length == 0 || k.GetParameters()[0].ParameterType == m.GetParameters()[0].ParameterType);
                        }
                        if (!hidden)
                        {
                            list.Add(m);
                        }
                    }
                }
                byName[name] = list;
            }
            return list;
        }

        // With a value: a one-parameter method that accepts it, else a parameterless one. Without: parameterless first.
        internal static MethodInfo Find(Type type, string name, object value, bool hasValue)
        {
            List<MethodInfo> list = Methods(type, name);
            if (hasValue)
            {
                foreach (MethodInfo m in list)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in list)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            foreach (MethodInfo m in list)
            {
                if (m.GetParameters().Length == 1)
                {
                    return m;
                }
            }
            return null;
        }

        internal static object Invoke(MonoBehaviour target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value == null && pt.IsValueType)
                {
                    value = Activator.CreateInstance(pt);
                }
                args = new object[] { value };
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
                return null;
            }
        }

        internal static object Call(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null, false);
            if (m == null || m.GetParameters().Length != 0)
            {
                return null;
            }
            return Invoke(target, m, null);
        }

        // Calls the method on one behaviour; an IEnumerator result runs as a coroutine. Returns whether it had the method.
        internal static bool Deliver(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            MethodInfo m = Find(mb.GetType(), name, value, hasValue);
            if (m == null)
            {
                return false;
            }
            object r = Invoke(mb, m, value);
            if (r is IEnumerator)
            {
                mb.StartCoroutine((IEnumerator)r);
            }
            return true;
        }

        static bool SendTo(GameObject go, string name, object value, bool hasValue)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    received |= Deliver(mb, name, value, hasValue);
                }
            }
            return received;
        }

        static void Report(bool received, GameObject go, string name, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
            }
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            Report(SendTo(go, name, value, hasValue), go, name, options);
        }

        internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            Report(SendDown(go, name, value, hasValue), go, name, options);
        }

        static bool SendDown(GameObject go, string name, object value, bool hasValue)
        {
            bool received = SendTo(go, name, value, hasValue);
            foreach (Transform t in go.transform)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    received |= SendDown(t.gameObject, name, value, hasValue);
                }
            }
            return received;
        }

        internal static void Upwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                received |= SendTo(t.gameObject, name, value, hasValue);
            }
            Report(received, go, name, options);
        }
    }

    static class Coroutines
    {
        internal static List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // An inactive owner gives null with no message, while Unity logs an error that the
            // coroutine couldn't be started.
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.methodName = methodName;
            all.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in all.ToArray())
            {
                if (co.owner == (object)owner && (methodName == null || co.methodName == methodName))
                {
                    co.done = true;
                    all.Remove(co);
                }
            }
        }

        // Runs one step and records what it waits for.
        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                all.Remove(co);
                foreach (Coroutine waiting in all.ToArray())
                {
                    if (waiting.waitFor == co && !waiting.done)
                    {
                        Advance(waiting);
                    }
                }
                return;
            }
            object w = co.routine.Current;
            co.waitFrame = Time.frameCount + 1;
            if (w is IEnumerator)
            {
                w = Start(co.owner, (IEnumerator)w, null);
            }
            co.waitFor = w;
            if (w is WaitForSeconds)
            {
                co.waitUntil = Time.time + ((WaitForSeconds)w).seconds;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitFor;
            if (Time.frameCount < co.waitFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.waitUntil;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).done;
            }
            if (w is WWW)
            {
                return ((WWW)w).WaitDone();
            }
            // Any other yielded value, null included, resumes at the next frame's step, while
            // Unity resumes WaitForEndOfFrame at the end of the current frame and
            // WaitForFixedUpdate after a physics step.
            return true;
        }

        internal static void Step()
        {
            foreach (Coroutine co in all.ToArray())
            {
                if (!co.done && !co.owner.destroyed && Ready(co))
                {
                    Advance(co);
                }
            }
        }
    }

    static class Invokes
    {
        internal class Entry
        {
            internal MonoBehaviour target;
            internal string name;
            internal float due;
            internal float rate;
        }

        internal static List<Entry> all = new List<Entry>();

        internal static void Add(MonoBehaviour target, string name, float delay, float rate)
        {
            Entry e = new Entry();
            e.target = target;
            e.name = name;
            e.due = Time.time + delay;
            e.rate = rate;
            all.Add(e);
        }

        internal static void Cancel(MonoBehaviour target, string name)
        {
            all.RemoveAll(e => e.target == (object)target && (name == null || e.name == name));
        }

        internal static void Step()
        {
            foreach (Entry e in all.ToArray())
            {
                if (!all.Contains(e) || Time.time < e.due)
                {
                    continue;
                }
                if (e.rate >= 0f)
                {
                    e.due += Math.Max(e.rate, 1e-4f);
                }
                else
                {
                    all.Remove(e);
                }
                if (!e.target.destroyed)
                {
                    // Find falls back to a one-parameter method, which Messages.Invoke then calls
                    // with null or a default value, while Unity's Invoke only calls parameterless
                    // methods.
                    MethodInfo m = Messages.Find(e.target.GetType(), e.name, null, false);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.name + " couldn't be called.");
                    }
                    else
                    {
                        Messages.Invoke(e.target, m, null);
                    }
                }
            }
        }
    }
}
