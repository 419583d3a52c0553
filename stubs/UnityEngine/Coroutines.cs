// Stand-in for UnityEngine's coroutines (Unity's engine): yield instructions and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // As in Unity, an IEnumerator: a coroutine that yields one runs it as a nested step until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        bool endOfFrame;
        int frame;
        double until;
        Coroutine waitFor;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            Player.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopAll(HashSet<MonoBehaviour> owners)
        {
            foreach (Coroutine c in Player.coroutines)
                if (owners.Contains(c.owner)) c.done = true;
        }

        // Ready to go on in the update pass of the current frame (null, seconds, fixed update, another coroutine).
        internal bool Ready => !done && !endOfFrame &&
            (waitFor != null ? waitFor.done : Player.frame >= frame && Player.now >= until - 1e-6);

        internal bool ReadyAtEndOfFrame => !done && endOfFrame && Player.frame >= frame;

        // Runs the body up to its next yield and records what it waits for.
        internal void Step()
        {
            endOfFrame = false;
            waitFor = null;
            until = 0;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                // Anything else that is yielded resumes in the next frame's update pass. This
                // includes null and WaitForFixedUpdate. Unity resumes WaitForFixedUpdate after a
                // physics step instead.
                frame = Player.frame + 1;
                if (current is WaitForSeconds wait) until = Player.now + wait.seconds;
                else if (current is Coroutine other) waitFor = other;
                else if (current is WaitForEndOfFrame)
                {
                    endOfFrame = true;
                    if (Player.inFrame && !Player.atEndOfFrame) frame = Player.frame;
                }
                return;
            }
        }
    }
}
