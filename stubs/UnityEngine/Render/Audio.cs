// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): a source keeps its clip and settings and "plays" a clip for the clip's length in unscaled game time (checked after each frame's Update); nothing is sounded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float seconds;

        // A silent placeholder clip of length 0 (missing art).
        internal AudioClip()
        {
        }

        // Host side: a clip that lasts the given seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            seconds = length;
        }

        public float length { get { return seconds; } }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        static AudioSource()
        {
            Engine.AfterUpdate += UpdateAll;
            Engine.Resetting += playing.Clear;
        }

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;

        [System.NonSerialized] bool main;
        [System.NonSerialized] bool paused;
        [System.NonSerialized] float delay;
        [System.NonSerialized] int startFrame = -1;
        [System.NonSerialized] float position;

        public bool isPlaying { get { return main && !paused; } }

        bool Usable { get { return isActiveAndEnabled; } }

        void Begin(float wait)
        {
            if (!Usable || clip == null)
            {
                return;
            }
            main = true;
            paused = false;
            delay = wait;
            position = 0f;
            startFrame = Time.frameCount;
            Track();
        }

        void Track()
        {
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        public void Play() { Begin(0f); }
        public void PlayDelayed(float delay) { Begin(delay); }

        public void Stop()
        {
            main = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            if (main) paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        static void UpdateAll()
        {
            foreach (AudioSource s in playing.ToArray())
            {
                if (s == null || !s.isPlaying)
                {
                    if (s == null || !s.paused) playing.Remove(s);
                    continue;
                }
                if (!s.Usable)
                {
                    s.Stop();
                    playing.Remove(s);
                    continue;
                }
                s.Advance(s.startFrame == Time.frameCount ? 0f : Time.unscaledDeltaTime);
            }
        }

        // A non-looping clip ends once its length has played (a length-0 clip at the end of the frame
        // it started); a looping one plays until stopped.
        void Advance(float dt)
        {
            if (!main || paused)
            {
                return;
            }
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            position += dt * pitch;
            float length = clip != null ? clip.length : 0f;
            if (position >= length)
            {
                if (!loop || clip == null)
                {
                    main = false;
                    position = 0f;
                }
                else
                {
                    position = length > 0f ? position % length : 0f;
                }
            }
        }
    }
}
