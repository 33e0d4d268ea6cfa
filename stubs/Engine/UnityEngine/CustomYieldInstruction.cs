// Stand-in for the Unity engine (UnityEngine.CustomYieldInstruction, WaitForSecondsRealtime), written from the project's callers.
using System.Collections;

namespace UnityEngine
{
    // A yielded instruction keeps its coroutine waiting while keepWaiting is true (checked once a
    // frame, after Update).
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

    // Waits in unscaled time, counted from its creation.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            waitUntil = Time.unscaledTimeExact + time;
        }

        public override bool keepWaiting
        {
            get { return Time.unscaledTimeExact < waitUntil - Time.Epsilon; }
        }
    }
}
