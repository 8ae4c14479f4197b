// Stand-in for Unity's Coroutine and yield instructions (UnityEngine): a started IEnumerator that Engine resumes each frame.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Nothing in this stub gives this its own wait: Yielded's default case resumes it next frame
    /// like yield null, while Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait
        {
            Frame,
            Seconds,
            EndOfFrame,
            Custom,
            Nested,
        }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal bool stopped;
        private bool running;
        // Started by yielding a bare IEnumerator: it stops with the coroutine that waits on it.
        private bool implicitChild;
        private Wait wait;
        private int readyFrame;
        private double readyTime;
        private CustomYieldInstruction custom;
        private Coroutine waitingFor;
        private Coroutine waiter;

        private Coroutine()
        {
        }

        // Runs the routine at once up to its first yield, as StartCoroutine does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            Engine.coroutines.Add(co);
            co.Run();
            return co;
        }

        internal void Stop()
        {
            if (done)
            {
                return;
            }
            done = true;
            stopped = true;
            if (waitingFor != null && waitingFor.implicitChild)
            {
                waitingFor.Stop();
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait == Wait.Nested)
            {
                return !endOfFrame && waitingFor.done && !waitingFor.stopped;
            }
            if (Time.frameCount < readyFrame || endOfFrame != (wait == Wait.EndOfFrame))
            {
                return false;
            }
            return wait != Wait.Seconds || Time.timeExact >= readyTime - 1e-5;
        }

        internal void Run()
        {
            if (done || running)
            {
                return;
            }
            running = true;
            try
            {
                if (wait == Wait.Custom && KeepWaiting())
                {
                    return;
                }
                while (MoveNext() && !Yielded(routine.Current))
                {
                }
            }
            finally
            {
                running = false;
            }
        }

        private bool MoveNext()
        {
            if (done)
            {
                return false;
            }
            bool moved;
            try
            {
                moved = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, owner);
                Finish();
                return false;
            }
            if (done)
            {
                return false;
            }
            if (!moved)
            {
                Finish();
            }
            return moved;
        }

        // Sets what the coroutine waits for; false when it may go on at once.
        private bool Yielded(object instruction)
        {
            wait = Wait.Frame;
            readyFrame = Time.frameCount + 1;
            custom = null;
            waitingFor = null;
            switch (instruction)
            {
                case WaitForSeconds seconds:
                    wait = Wait.Seconds;
                    readyTime = Time.timeExact + seconds.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    wait = Wait.EndOfFrame;
                    readyFrame = Engine.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                    return true;
                case CustomYieldInstruction customInstruction:
                    wait = Wait.Custom;
                    custom = customInstruction;
                    return KeepWaiting() || done;
                case Coroutine nested:
                    return Await(nested);
                case IEnumerator enumerator:
                    var child = new Coroutine { owner = owner, routine = enumerator, implicitChild = true };
                    Engine.coroutines.Add(child);
                    child.Run();
                    return Await(child);
                default:
                    return true;
            }
        }

        private bool Await(Coroutine nested)
        {
            if (nested.done && !nested.stopped)
            {
                return false;
            }
            wait = Wait.Nested;
            waitingFor = nested;
            nested.waiter = this;
            return true;
        }

        private bool KeepWaiting()
        {
            try
            {
                return custom.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e, owner);
                Finish();
                return true;
            }
        }

        // Ends the coroutine; one waiting on it goes on in the same frame.
        private void Finish()
        {
            done = true;
            Coroutine w = waiter;
            if (w != null && !w.done && w.waitingFor == this)
            {
                w.waitingFor = null;
                w.wait = Wait.Frame;
                w.Run();
            }
        }
    }
}
