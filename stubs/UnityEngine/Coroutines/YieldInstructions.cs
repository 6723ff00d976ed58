// Stands in for the Unity engine: the yield instructions a coroutine can wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    // The handle of a started coroutine; yielding it waits for its end.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool isInvoke, done, endOfFrame;
        internal int resumeFrame;
        internal Func<bool> ready;
        internal Coroutine child, parent;   // a yielded IEnumerator runs as a child that its parent waits on
    }

    public class AsyncOperation : YieldInstruction
    {
        bool completed;
        public bool isDone { get { return completed; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete() { completed = true; progress = 1f; }
    }
}
