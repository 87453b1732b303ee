// Stands in for UnityEngine's animation types: Animation (clips by name, each with a state whose time
// the frame loop advances while it plays, so a clip ends after its length), AnimationClip, AnimationState,
// AnimationCurve (real Hermite evaluation of its keys), AnimationEvent, Animator and ParticleSystem
// (values held). Nothing is posed or drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// A writable field here, where Unity's AnimationClip.length is a read-only property taken
        /// from the clip's data.
        /// </summary>
        public float length;
    }

    public sealed class AnimationState
    {
        internal bool playing;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get { return playing; } set { playing = value; } }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] animations = new AnimationClip[0];
        List<AnimationState> states;
        readonly List<string> queued = new List<string>();

        List<AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new List<AnimationState>();
                    foreach (AnimationClip c in animations)
                        if (c != null) states.Add(new AnimationState { clip = c, name = c.name });
                    if (clip != null && this[clip.name] == null) states.Add(new AnimationState { clip = clip, name = clip.name });
                }
                return states;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States) if (s.name == name) return s;
                return null;
            }
        }

        public bool isPlaying { get { return States.Exists(s => s.playing); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.playing;
        }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = this[newName];
            if (s == null) States.Add(new AnimationState { clip = clip, name = newName });
            else s.clip = clip;
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        /// <summary>
        /// The mode is ignored and every other state stops, while in Unity StopSameLayer stops only
        /// the animations on the same layer.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState other in States) if (other != s) other.playing = false;
            queued.Clear();
            if (!s.playing) s.time = 0f;
            s.playing = true;
            return true;
        }

        /// <summary>
        /// Starts the clip at once with no blending, while Unity's CrossFade fades it in and the
        /// others out over 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public void CrossFadeQueued(string animation)
        {
            if (this[animation] == null) return;
            if (isPlaying) queued.Add(animation);
            else Play(animation);
        }

        public void Stop()
        {
            queued.Clear();
            foreach (AnimationState s in States)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        /// <summary>
        /// Does nothing here, while Unity's Sample poses the object from the current state of its
        /// animations.
        /// </summary>
        public void Sample() { }

        internal override void Tick(float deltaTime)
        {
            if (!enabled) return;
            foreach (AnimationState s in States.ToArray())
            {
                if (!s.playing) continue;
                s.time += deltaTime * s.speed;
                if (s.time < s.length) continue;
                s.time = s.length;
                s.playing = false;
                if (queued.Count > 0)
                {
                    string next = queued[0];
                    queued.RemoveAt(0);
                    AnimationState n = this[next];
                    n.time = 0f;
                    n.playing = true;
                }
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return last.value;
        }
    }

    public sealed class AnimationEvent
    {
        public int intParameter;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5f;
        public float startSize = 1f;
        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
