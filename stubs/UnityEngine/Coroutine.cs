// Stand-in for the Unity engine (UnityEngine): yield instructions and the coroutine that
// EngineHost advances once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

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

    /// <summary>
    /// Offers only isDone and progress. Unity's AsyncOperation also has the completed event,
    /// priority and allowSceneActivation, which this stub lacks.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        internal volatile float progressValue;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return done ? 1f : progressValue; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            stack.Push(routine);
            MethodName = methodName;
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Root { get; }
        /// <summary>The method name it was started by, or null when started from an IEnumerator.</summary>
        internal string MethodName { get; }
        internal bool Done { get; private set; }

        internal void Stop()
        {
            Done = true;
        }

        /// <summary>Runs the routine up to its next yield that isn't over yet.</summary>
        internal void Step()
        {
            while (!Done)
            {
                if (waitingFor is WaitForSeconds && Time.time < resumeAt)
                {
                    return;
                }
                if (waitingFor is Coroutine inner && !inner.Done)
                {
                    return;
                }
                if (waitingFor is AsyncOperation operation && !operation.isDone)
                {
                    return;
                }
                waitingFor = null;

                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    Done = true;
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Done = true;
                    }
                    continue;
                }

                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    waitingFor = wait;
                    resumeAt = Time.time + wait.seconds;
                    return;
                }
                if (current is Coroutine || current is AsyncOperation)
                {
                    waitingFor = current;
                    continue;
                }
                return;
            }
        }
    }
}
