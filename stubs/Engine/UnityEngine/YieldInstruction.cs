// Stand-in for the Unity engine (UnityEngine.YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate), written from the project's callers.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits in scaled game time (Time.time).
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

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
