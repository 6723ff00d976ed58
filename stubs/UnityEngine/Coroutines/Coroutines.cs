// Stands in for the Unity engine: the coroutine scheduler of the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName, bool isInvoke = false)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName, isInvoke = isInvoke };
            running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the routine to its next yield and decides when it resumes.
        static void Advance(Coroutine c)
        {
            if (c.done) return;
            c.ready = null;
            c.endOfFrame = false;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Player.Report(e);
                Finish(c, false);
                return;
            }
            if (!more) { Finish(c, true); return; }
            if (c.done) return;   // stopped itself
            c.resumeFrame = Time.frameCount + 1;
            // Any yielded value not matched here, null included, resumes on the next frame's
            // Update. Unity instead holds a WaitForFixedUpdate until the next physics step.
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    var until = Time.time + w.seconds;
                    c.ready = () => Time.time >= until;
                    break;
                case WaitForEndOfFrame _:
                    c.endOfFrame = true;
                    break;
                case Coroutine other:
                    c.ready = () => other.done;
                    break;
                case AsyncOperation op:
                    c.ready = () => op.isDone;
                    break;
                case IEnumerator nested:
                    var child = new Coroutine { owner = c.owner, routine = nested, parent = c };
                    c.child = child;
                    c.ready = () => child.done;
                    running.Add(child);
                    Advance(child);
                    break;
            }
        }

        static void Finish(Coroutine c, bool ok)
        {
            c.done = true;
            running.Remove(c);
            var parent = c.parent;
            if (parent == null || parent.done || parent.child != c) return;
            parent.child = null;
            if (!ok) Finish(parent, false);
            else if (parent.resumeFrame <= Time.frameCount) Advance(parent);   // resumes at once unless it yielded this very frame
        }

        // Resumes the coroutines whose wait is over: after Update (endOfFrame false) or at the frame's end (true).
        internal static void Resume(bool endOfFrame)
        {
            foreach (var c in running.ToList())
            {
                if (c.done || c.endOfFrame != endOfFrame || c.child != null) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { Stop(c); continue; }
                if (!endOfFrame && c.resumeFrame > Time.frameCount) continue;
                bool ready;
                try { ready = c.ready == null || c.ready(); }
                catch (Exception e) { Player.Report(e); Finish(c, false); continue; }
                if (ready) Advance(c);
            }
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            if (c.child != null) Stop(c.child);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in running.Where(c => c.owner == (object)owner && c.parent == null && which(c)).ToList())
                Stop(c);
        }

        internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }
        internal static void Clear() { foreach (var c in running.ToList()) Stop(c); }
    }
}
