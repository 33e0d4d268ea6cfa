// Stand-in for HOTween (Holoville.HOTween: EaseType, LoopType, UpdateType, PathType, CallbackType), written from the project's callers.

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuint,
        EaseInBack,
        EaseOutBack,
        EaseInOutBack,
        EaseInCirc,
        EaseOutCirc,
        EaseOutBounce,
        EaseInOutExpo,
    }

    // Restart: each loop plays from the start. YoyoInverse: every other loop plays back towards
    // the start with the ease mirrored.
    public enum LoopType
    {
        Restart,
        YoyoInverse,
    }

    // Update: game time (Time.deltaTime). TimeScaleIndependentUpdate: real time
    // (Time.unscaledDeltaTime).
    public enum UpdateType
    {
        Update,
        TimeScaleIndependentUpdate,
    }

    public enum PathType
    {
        Curved,
    }

    public enum CallbackType
    {
        OnComplete,
    }
}
