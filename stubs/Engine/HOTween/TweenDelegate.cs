// Stand-in for HOTween (Holoville.HOTween.Core.TweenDelegate, TweenEvent), written from the project's callers.

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }

    // What a callback with parameters receives: the parameters it was given.
    public class TweenEvent
    {
        private readonly object[] mParms;

        internal TweenEvent(object[] parms)
        {
            mParms = parms;
        }

        public object[] parms
        {
            get { return mParms; }
        }
    }
}
