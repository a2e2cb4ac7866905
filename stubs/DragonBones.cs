// Stand-in for the DragonBones skeletal animation runtime for Unity (namespace DragonBones): an
// armature component whose named animations each last one second of scaled time and send the
// "start" and "loopComplete" events, advanced by the engine's frame loop.
using System;
using System.Collections.Generic;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public enum AnimationFadeOutMode
    {
        SameLayerAndGroup
    }

    public class EventObject
    {
        public const string START = "start";
        public const string LOOP_COMPLETE = "loopComplete";

        public string type;
        public AnimationState animationState;
    }

    public class AnimationState
    {
        public string name;

        internal int playTimes;
        internal int currentPlayTimes;

        internal float time;
        internal bool started;
        internal bool finished;
    }

    public class Animation
    {
        public float timeScale = 1f;

        private readonly Armature armature;
        private AnimationState current;

        internal Animation(Armature armature)
        {
            this.armature = armature;
        }

        public string lastAnimationName
        {
            get { return current != null ? current.name : null; }
        }

        // Replaces the current animation; a null name replays the last one.
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            string name = animationName ?? lastAnimationName;
            if (name == null)
            {
                return null;
            }
            current = new AnimationState { name = name, playTimes = playTimes };
            ArmatureClock.Register(armature);
            return current;
        }

        public AnimationState FadeIn(string animationName, float fadeInTime = -1f, int playTimes = -1, int layer = 0, string group = null, AnimationFadeOutMode fadeOutMode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            // fadeInTime, layer, group and fadeOutMode are ignored: the new animation replaces the
            // current one at once, with none of DragonBones' crossfading or layering.
            return Play(animationName, playTimes);
        }

        // Advances the current animation; stops when a listener replaces it or ends the component.
        internal void Advance(float deltaTime)
        {
            AnimationState state = current;
            float step = deltaTime * timeScale;
            if (state == null || state.finished || step <= 0f)
            {
                return;
            }
            if (!state.started)
            {
                state.started = true;
                armature.Dispatch(EventObject.START, state);
                if (current != state || !armature.Running)
                {
                    return;
                }
            }
            state.time += step;
            // Every animation lasts one second of scaled time, whatever its length in the armature
            // data; e.g. timeScale 2 with 0.25 s frames completes a loop every two frames.
            while (state.time >= 1f - 1e-4f)
            {
                state.time = Math.Max(0f, state.time - 1f);
                state.currentPlayTimes++;
                bool done = state.playTimes > 0 && state.currentPlayTimes >= state.playTimes;
                if (done)
                {
                    state.finished = true;
                    state.time = 1f;
                }
                // Only loopComplete marks the end of a play; DragonBones also sends a "complete"
                // event after the last play, which no listener here will ever receive.
                armature.Dispatch(EventObject.LOOP_COMPLETE, state);
                if (current != state || !armature.Running)
                {
                    return;
                }
                if (done)
                {
                    return;
                }
            }
        }
    }

    public class Armature
    {
        public readonly Animation animation;

        private readonly UnityArmatureComponent component;

        internal Armature(UnityArmatureComponent component)
        {
            this.component = component;
            animation = new Animation(this);
        }

        internal bool Alive
        {
            get { return component != null; }
        }

        internal bool Running
        {
            get { return component != null && component.enabled && component.gameObject.activeInHierarchy; }
        }

        internal void Dispatch(string type, AnimationState state)
        {
            component.Dispatch(new EventObject { type = type, animationState = state });
        }
    }

    public class UnityArmatureComponent : UnityEngine.MonoBehaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;

        // Runtime state, made on first use, so that each clone gets its own.
        [NonSerialized]
        private Armature _armature;
        [NonSerialized]
        private Dictionary<string, List<ListenerDelegate<EventObject>>> listeners;

        public Armature armature
        {
            get
            {
                if (_armature == null)
                {
                    _armature = new Armature(this);
                    ArmatureClock.Register(_armature);
                }
                return _armature;
            }
        }

        public void AddEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (listeners == null)
            {
                listeners = new Dictionary<string, List<ListenerDelegate<EventObject>>>();
            }
            if (!listeners.TryGetValue(type, out List<ListenerDelegate<EventObject>> list))
            {
                list = new List<ListenerDelegate<EventObject>>();
                listeners[type] = list;
            }
            list.Add(listener);
        }

        public bool HasEventListener(string type)
        {
            return listeners != null && listeners.TryGetValue(type, out List<ListenerDelegate<EventObject>> list) && list.Count > 0;
        }

        public void RemoveEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (listeners != null && listeners.TryGetValue(type, out List<ListenerDelegate<EventObject>> list))
            {
                list.Remove(listener);
            }
        }

        internal void Dispatch(EventObject eventObject)
        {
            if (listeners == null || !listeners.TryGetValue(eventObject.type, out List<ListenerDelegate<EventObject>> list))
            {
                return;
            }
            foreach (ListenerDelegate<EventObject> listener in list.ToArray())
            {
                if (list.Contains(listener))
                {
                    listener(eventObject.type, eventObject);
                }
            }
        }
    }

    internal static class ArmatureClock
    {
        private static readonly List<Armature> armatures = new List<Armature>();

        internal static void Register(Armature armature)
        {
            if (!armatures.Contains(armature))
            {
                armatures.Add(armature);
            }
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Armature armature in armatures.ToArray())
            {
                if (!armature.Alive)
                {
                    armatures.Remove(armature);
                }
                else if (armature.Running)
                {
                    armature.animation.Advance(deltaTime);
                }
            }
        }

        internal static void Clear()
        {
            armatures.Clear();
        }
    }
}
