// Stand-in for the EasyMotion2D sprite-animation plug-in: SpriteAnimation, which plays named clips in game time
// (one at a time, with a queue), SpriteAnimationState, a named clip with its wrap mode and length, and
// SpriteAnimationClip, the source clip. It keeps track of what plays and poses nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EasyMotion2D
{
    public class SpriteAnimation : MonoBehaviour
    {
        [SerializeField] SpriteAnimationClip m_Clip;
        [SerializeField] bool m_PlayAutomatically = true;
        [SerializeField] bool m_RotateClosestWhenCrossFade;
        readonly List<SpriteAnimationState> states = new List<SpriteAnimationState>();
        readonly Queue<string> queued = new Queue<string>();
        SpriteAnimationState playing;

        /// <summary>The default clip, from which named clips are cut.</summary>
        public SpriteAnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public bool rotateClosestWhenCrossFade { get { return m_RotateClosestWhenCrossFade; } set { m_RotateClosestWhenCrossFade = value; } }

        /// <summary>The state of the named clip, or null when there is none.</summary>
        public SpriteAnimationState this[string name]
        {
            get
            {
                AddDefaultClip();
                return states.FirstOrDefault(s => s.name == name);
            }
        }

        /// <summary>Adds the whole clip under a new name.</summary>
        public void AddClip(SpriteAnimationClip clip, string newName)
        {
            if (clip == null) return;
            Add(newName, clip.length);
        }

        /// <summary>Adds the frames firstFrame..lastFrame of the clip under a new name.</summary>
        public void AddClip(SpriteAnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            if (clip == null) return;
            Add(newName, clip.frameRate > 0f ? Mathf.Max(0, lastFrame - firstFrame) / clip.frameRate : 0f);
        }

        /// <summary>Prepares the clips' frame data for playing; nothing is posed here.</summary>
        public void CalculateData()
        {
        }

        /// <summary>Stops what plays, forgets the queue and plays the named clip from its start.</summary>
        public void Play(string name)
        {
            var state = this[name];
            if (state == null)
            {
                Debug.LogWarning("SpriteAnimation: the clip '" + name + "' of " + gameObject.name + " could not be played because it couldn't be found");
                return;
            }
            queued.Clear();
            Begin(state);
        }

        /// <summary>Plays the named clip once the one playing has ended (at once when nothing plays).</summary>
        public void PlayQueued(string name)
        {
            if (playing == null) Play(name);
            else queued.Enqueue(name);
        }

        public void Stop()
        {
            StopAll();
        }

        public void StopAll()
        {
            queued.Clear();
            playing = null;
        }

        void Start()
        {
            if (m_PlayAutomatically && m_Clip != null && playing == null) Play(m_Clip.name);
        }

        void Update()
        {
            if (playing == null) return;
            playing.time += Time.deltaTime;
            if (playing.time < playing.length) return;
            switch (playing.wrapMode)
            {
                case WrapMode.Loop:
                case WrapMode.PingPong:
                    playing.time = playing.length > 0f ? playing.time % playing.length : 0f;
                    return;
                case WrapMode.ClampForever:
                    playing.time = playing.length;
                    return;
            }
            playing = null;
            while (queued.Count > 0 && playing == null)
            {
                var next = this[queued.Dequeue()];
                if (next != null) Begin(next);
            }
        }

        void Begin(SpriteAnimationState state)
        {
            state.time = 0f;
            playing = state;
        }

        void Add(string name, float length)
        {
            states.RemoveAll(s => s.name == name);
            states.Add(new SpriteAnimationState { name = name, length = length });
        }

        void AddDefaultClip()
        {
            if (m_Clip != null && !string.IsNullOrEmpty(m_Clip.name) && !states.Any(s => s.name == m_Clip.name))
                Add(m_Clip.name, m_Clip.length);
        }
    }

    public class SpriteAnimationState
    {
        internal string name;
        internal float time;

        public WrapMode wrapMode { get; set; }

        /// <summary>Length of the clip in seconds.</summary>
        public float length { get; internal set; }
    }

    [Serializable]
    public class SpriteAnimationClip
    {
        public string name = "";
        public float length;
        public float frameRate = 30f;
    }
}
