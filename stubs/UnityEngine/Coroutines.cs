// Stand-in for the Unity engine's game time and coroutines (not the real engine): Time, Coroutine and
// the yield instructions, resumed by the frame loop in Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow;
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float time => (float)now;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unlike Unity's WaitUntil, which derives from CustomYieldInstruction and so is an
    /// IEnumerator, this one is neither, so Step keeps it as the wait instead of pushing it as a
    /// nested routine.
    /// </summary>
    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly List<IEnumerator> stack = new List<IEnumerator>();
        object wait;
        int frame;
        double until;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Add(routine);
        }

        // Runs to the next yield; a yielded IEnumerator runs nested to its end first.
        internal void Step()
        {
            while (stack.Count > 0 && !done)
            {
                var top = stack[stack.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Add(nested);
                    continue;
                }
                wait = top.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) until = Time.now + w.seconds - 1e-6;
                return;
            }
            done = true;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done || !owner || !owner.gameObject.activeInHierarchy) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.now >= until;
                case WaitUntil u: return u.predicate();
                case Coroutine c: return c.done;
                default: return true;
            }
        }
    }
}
