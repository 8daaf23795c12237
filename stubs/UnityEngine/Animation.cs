// Stand-in for Unity's legacy Animation: named clips with a length, states with time, speed, layer and wrap mode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public WrapMode wrapMode = WrapMode.Default;
        public int layer;
        public float time;
        public bool enabled;

        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        internal List<AnimationState> states = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = Find(newName);
            if (s == null)
            {
                s = new AnimationState();
                s.name = newName;
                states.Add(s);
            }
            s.clip = clip;
        }

        AnimationState Find(string name)
        {
            if (clip != null && states.Find(s => s.name == clip.name) == null)
            {
                AnimationState d = new AnimationState();
                d.name = clip.name;
                d.clip = clip;
                states.Add(d);
            }
            return states.Find(s => s.name == name);
        }

        public AnimationState this[string name] { get { return Find(name); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        public bool Play(string name)
        {
            // Play always rewinds the state to time 0. Unity does not rewind a clip that is
            // already playing, though it still stops the other clips on its layer.
            return Start(name, PlayMode.StopSameLayer, true);
        }

        /// <summary>
        /// None of the CrossFade overloads blend, and each ignores fadeLength. The other states on
        /// the same layer, or all states with StopAll, are stopped and rewound at once, where Unity
        /// fades them out over fadeLength.
        /// </summary>
        public void CrossFade(string name)
        {
            Start(name, PlayMode.StopSameLayer, false);
        }

        public void CrossFade(string name, float fadeLength)
        {
            Start(name, PlayMode.StopSameLayer, false);
        }

        public void CrossFade(string name, float fadeLength, PlayMode mode)
        {
            Start(name, mode, false);
        }

        bool Start(string name, PlayMode mode, bool rewind)
        {
            AnimationState s = Find(name);
            if (s == null)
            {
                return false;
            }
            foreach (AnimationState o in states)
            {
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer))
                {
                    o.enabled = false;
                    o.time = 0f;
                }
            }
            if (rewind || !s.enabled)
            {
                s.time = 0f;
            }
            s.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        internal override void AfterClone(Component src)
        {
            states = new List<AnimationState>();
            foreach (AnimationState s in ((Animation)src).states)
            {
                states.Add((AnimationState)Cloner.CloneMemberwise(s));
            }
        }

        internal static void StepAll()
        {
            foreach (GameObject go in World.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Animation a in go.GetComponents<Animation>())
                {
                    if (a.enabled)
                    {
                        a.Step(Time.deltaTime);
                    }
                }
            }
        }

        void Step(float dt)
        {
            foreach (AnimationState s in states)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += dt * s.speed;
                // WrapMode.Default plays once here and then stops and rewinds, because the clip
                // has no wrap mode of its own to fall back on as it does in Unity. Only Loop keeps
                // running.
                if (s.wrapMode != WrapMode.Loop && s.time >= s.length)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }
    }
}
