// Stand-in for Unity's Component and Behaviour: the owner GameObject, lookups, messages, enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set
            {
                if (go == null)
                {
                    base.name = value;
                }
                else
                {
                    go.name = value;
                }
            }
        }

        /// <summary>
        /// This tag is read-only here, while Unity's Component.tag can also be set.
        /// </summary>
        public string tag { get { return go.tag; } }

        internal virtual void AfterClone(Component src)
        {
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && go != null && go.activeInHierarchy && !destroyed)
                {
                    if (value)
                    {
                        World.Wake(mb);
                    }
                    else
                    {
                        World.Disable(mb);
                    }
                }
            }
        }

        /// <summary>
        /// This is internal here, while Unity exposes isActiveAndEnabled publicly.
        /// </summary>
        internal bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }
}
