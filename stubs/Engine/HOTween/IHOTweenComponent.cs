// Stand-in for HOTween (Holoville.HOTween.IHOTweenComponent), written from the project's callers.

namespace Holoville.HOTween
{
    // A Tweener or a Sequence.
    public interface IHOTweenComponent
    {
        void Complete();
    }
}
