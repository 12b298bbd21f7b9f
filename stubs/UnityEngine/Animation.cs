// Stand-in for Unity 4's legacy animation (not the engine's code): Animation, AnimationState, AnimationClip,
// AnimationEvent. Nothing is drawn or posed; what is kept is the timing: which states play, their time, weight and
// fades, the end of a clip that does not loop, and the clip's events, sent by name to the object when reached.
// There is no art: a clip the scene gave no length lasts 1 s, and a name the scene gave no clip gets a blank one.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }

        internal AnimationEvent Internal_Copy() { return (AnimationEvent)MemberwiseClone(); }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class AnimationClip : Object
    {
        internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }

        // The clip keeps a copy: the caller may change and add the same event again.
        public void AddEvent(AnimationEvent animationEvent)
        {
            m_Events.Add(animationEvent.Internal_Copy());
        }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class AnimationState
    {
        internal float m_TargetWeight;
        internal float m_FadeSpeed;        // weight per second toward the target; 0 = no fade
        internal bool m_StopWhenFaded;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            wrapMode = clip.wrapMode;
        }

        public string name { get; private set; }
        public AnimationClip clip { get; private set; }
        public float length { get { return clip.length; } }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Internal_Fade(float targetWeight, float fadeLength, bool stopWhenFaded)
        {
            m_TargetWeight = targetWeight;
            m_StopWhenFaded = stopWhenFaded;
            m_FadeSpeed = fadeLength > 0f ? System.Math.Abs(targetWeight - weight) / fadeLength : 0f;
            if (m_FadeSpeed == 0f)
            {
                weight = targetWeight;
                if (stopWhenFaded) Internal_Stop();
            }
        }

        internal void Internal_Stop()
        {
            enabled = false;
            time = 0f;
            weight = 0f;
            m_FadeSpeed = 0f;
        }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class Animation : Behaviour, IEnumerable
    {
        // The clips and their names are the component's data (Instantiate copies them); the states are the play
        // state of this one component, made again from the clips for a copy.
        List<AnimationClip> m_Clips = new List<AnimationClip>();
        List<string> m_ClipNames = new List<string>();
        [System.NonSerialized] List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }     // the default clip, for Play()
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public bool isPlaying { get { return States().Exists(state => state.enabled); } }

        public AnimationState this[string name] { get { return State(name); } }

        // Over a copy of the states, so the loop body may add or remove clips.
        public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
            m_States.Add(new AnimationState(newName, clip));
        }

        public void RemoveClip(string clipName)
        {
            States();
            for (int i = m_ClipNames.Count - 1; i >= 0; i--)
            {
                if (m_ClipNames[i] == clipName)
                {
                    m_Clips.RemoveAt(i);
                    m_ClipNames.RemoveAt(i);
                    m_States.RemoveAt(i);
                }
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = States().Find(s => s.name == name);
            return state != null && state.enabled;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            if (!States().Exists(s => s.name == clip.name))
            {
                AddClip(clip, clip.name);
            }
            return Play(clip.name);
        }

        // Starts at once with full weight; a state already playing is not rewound.
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = State(animation);
            StopOthers(state, mode, 0f);
            Start(state);
            state.Internal_Fade(1f, 0f, false);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = State(animation);
            StopOthers(state, mode, fadeLength);
            Start(state);
            state.Internal_Fade(1f, fadeLength, false);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState state = State(animation);
            Start(state);
            state.Internal_Fade(targetWeight, fadeLength, false);
        }

        public void Stop()
        {
            foreach (AnimationState state in States()) state.Internal_Stop();
        }

        //-----------------------------------------------------------------------------------------

        List<AnimationState> States()
        {
            if (m_States.Count != m_Clips.Count)
            {
                m_States.Clear();
                for (int i = 0; i < m_Clips.Count; i++)
                {
                    m_States.Add(new AnimationState(m_ClipNames[i], m_Clips[i]));
                }
            }
            return m_States;
        }

        AnimationState State(string name)
        {
            AnimationState state = States().Find(s => s.name == name);
            if (state == null)
            {
                AnimationClip blank = new AnimationClip();
                blank.name = name;
                AddClip(blank, name);
                state = m_States[m_States.Count - 1];
            }
            return state;
        }

        static void Start(AnimationState state)
        {
            if (!state.enabled)
            {
                state.enabled = true;
                state.time = 0f;
            }
        }

        void StopOthers(AnimationState keep, PlayMode mode, float fadeLength)
        {
            foreach (AnimationState state in States())
            {
                if (state != keep && state.enabled && (mode == PlayMode.StopAll || state.layer == keep.layer))
                {
                    state.Internal_Fade(0f, fadeLength, true);
                }
            }
        }

        // Once a frame: advance the playing states, send the events they pass, end fades and finished clips.
        internal override void Internal_Frame()
        {
            foreach (AnimationState state in States().ToArray())
            {
                if (!state.enabled)
                {
                    continue;
                }
                float before = state.time;
                state.time += Time.deltaTime * state.speed;
                SendEvents(state, before, state.time);
                if (state.m_FadeSpeed > 0f)
                {
                    float step = state.m_FadeSpeed * Time.deltaTime;
                    state.weight = System.Math.Abs(state.m_TargetWeight - state.weight) <= step ? state.m_TargetWeight
                        : state.weight + (state.m_TargetWeight > state.weight ? step : -step);
                    if (state.weight == state.m_TargetWeight)
                    {
                        state.m_FadeSpeed = 0f;
                        if (state.m_StopWhenFaded) state.Internal_Stop();
                    }
                }
                WrapMode wrap = state.wrapMode;
                if (state.enabled && state.time >= state.length && wrap != WrapMode.Loop && wrap != WrapMode.PingPong && wrap != WrapMode.ClampForever)
                {
                    state.Internal_Stop();
                }
            }
        }

        // Events whose time lies in [before, after) of the clip's play time (every loop of it when it repeats);
        // a clip that does not repeat also sends the events at its very end.
        void SendEvents(AnimationState state, float before, float after)
        {
            float length = state.length;
            if (state.clip.m_Events.Count == 0 || after <= before || length <= 0f)
            {
                return;
            }
            bool repeats = state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong;
            int lastCycle = repeats ? (int)System.Math.Floor(after / length) : 0;
            for (int cycle = repeats ? (int)System.Math.Floor(before / length) : 0; cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent animationEvent in state.clip.m_Events.ToArray())
                {
                    float at = cycle * length + animationEvent.time;
                    bool atEnd = !repeats && after >= length && animationEvent.time >= length;
                    if (at >= before && (at < after || atEnd) && animationEvent.time <= length)
                    {
                        gameObject.SendMessage(animationEvent.functionName, animationEvent.Internal_Copy(), SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
