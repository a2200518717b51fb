// Stand-in for Unity's coroutines and yield instructions, written from the game's callers: they run on game time,
// frame by frame, as the host runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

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

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action work;

        public bool isDone { get; private set; }

        internal AsyncOperation(Action work)
        {
            this.work = work;
            Engine.Pending(this);
        }

        internal void Complete()
        {
            isDone = true;
            work?.Invoke();
            work = null;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeAt;

        internal IEnumerator Root { get; }
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            owner.coroutines.Remove(this);
        }

        private bool Ready()
        {
            switch (waitingFor)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time + 1e-4f >= resumeAt;
                case WaitUntil w:
                    return w.predicate();
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine c:
                    return c.Done;
                // Any other yielded object, such as a WaitForEndOfFrame, resumes on the next
                // frame's tick here, whereas Unity resumes WaitForEndOfFrame at the end of the
                // frame it was yielded in.
                default:
                    return true;
            }
        }

        internal void Tick()
        {
            if (Done)
                return;
            bool ready;
            try
            {
                ready = Ready();
            }
            catch (Exception e)
            {
                Engine.Exception(e);
                Stop();
                return;
            }
            if (ready)
                Step();
        }

        internal void Step()
        {
            while (!Done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Exception(e);
                    Stop();
                    return;
                }
                if (Done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds ws)
                    resumeAt = Time.time + ws.seconds;
                return;
            }
        }
    }
}
