// Stand-in for the Unity engine (UnityEngine.Coroutine), written from the project's callers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // A running coroutine: the handle StartCoroutine returns; yielding it waits until it ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        // Set for an IEnumerator yielded by another coroutine: stopping the parent stops it too.
        internal readonly Coroutine parent;
        internal bool done;
        internal List<Coroutine> waiters;

        // What the coroutine waits for (CoroutineRunner).
        internal CoroutineRunner.WaitKind waitKind;
        internal object waitObject;
        internal double waitUntil;
        internal int waitStamp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            this.parent = parent;
        }
    }
}
