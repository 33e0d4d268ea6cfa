// Stand-in for HOTween (Holoville.HOTween.SequenceParms), written from the project's callers.

namespace Holoville.HOTween
{
    public class SequenceParms
    {
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;

        // loopCount < 0 loops forever.
        public SequenceParms Loops(int loopCount, LoopType type)
        {
            loops = loopCount;
            loopType = type;
            return this;
        }
    }
}
