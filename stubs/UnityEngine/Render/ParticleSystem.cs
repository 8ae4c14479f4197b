// Stand-in for Unity's ParticleSystem (UnityEngine): keeps its playing, paused or stopped state (for it and, by default, its child systems); no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        enum State { Stopped, Playing, Paused }

        [System.NonSerialized] State state = State.Stopped;

        public bool isPlaying { get { return state == State.Playing; } }
        public bool isPaused { get { return state == State.Paused; } }
        public bool isStopped { get { return state == State.Stopped; } }

        void Set(State s, bool withChildren)
        {
            state = s;
            if (!withChildren)
            {
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
            {
                p.state = s;
            }
        }

        public void Play(bool withChildren = true) { Set(State.Playing, withChildren); }
        public void Pause(bool withChildren = true) { Set(State.Paused, withChildren); }
        public void Stop(bool withChildren = true) { Set(State.Stopped, withChildren); }
    }
}
