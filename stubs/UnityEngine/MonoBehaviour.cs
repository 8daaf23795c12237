// Stand-in for Unity's MonoBehaviour, Coroutine and yield instructions: coroutines and Invoke run by the frame loop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartByName(methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartByName(methodName, value, true);
        }

        Coroutine StartByName(string methodName, object value, bool hasValue)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, hasValue ? value : null, hasValue);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            // An inactive object just gets null here with nothing logged; Unity logs an error
            // saying the game object is inactive.
            if (!gameObject.activeInHierarchy)
            {
                return null;
            }
            IEnumerator routine = (IEnumerator)Messages.Invoke(this, m, value);
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutines.Stop(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invokes.Add(this, methodName, time, repeatRate);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;
    }

    /// <summary>
    /// Unlike Unity's, this WaitForSeconds derives from no YieldInstruction type.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
