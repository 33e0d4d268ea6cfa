// Stand-in for HOTween (Holoville.HOTween.TweenParms), written from the project's callers.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    // The settings of a tween, chained: the properties and their end values, ease (EaseOutQuad
    // unless set), delay, loops, update type and callbacks.
    public class TweenParms
    {
        internal sealed class PropSpec
        {
            internal readonly string name;
            internal readonly object endValue;
            internal readonly bool relative;

            internal PropSpec(string name, object endValue, bool relative)
            {
                this.name = name;
                this.endValue = endValue;
                this.relative = relative;
            }
        }

        internal readonly List<PropSpec> props = new List<PropSpec>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal global::Holoville.HOTween.UpdateType updateType = global::Holoville.HOTween.UpdateType.Update;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;
        internal TweenDelegate.TweenCallback onUpdate;

        // A field or property of the target (float, int, Vector2, Vector3, Color or Quaternion) and
        // the value it goes to: a Vector3 for a Quaternion gives Euler angles, a PlugVector3Path for
        // a Vector3 a path.
        public TweenParms Prop(string propName, object endVal)
        {
            return Prop(propName, endVal, false);
        }

        // With isRelative, the end value is added to the value the tween starts from.
        public TweenParms Prop(string propName, object endVal, bool isRelative)
        {
            props.Add(new PropSpec(propName, endVal, isRelative));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Delay(float seconds)
        {
            delay = seconds;
            return this;
        }

        // loopCount < 0 loops forever.
        public TweenParms Loops(int loopCount)
        {
            loops = loopCount;
            return this;
        }

        public TweenParms Loops(int loopCount, LoopType type)
        {
            loops = loopCount;
            loopType = type;
            return this;
        }

        public TweenParms UpdateType(UpdateType type)
        {
            updateType = type;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback function)
        {
            onComplete = function;
            onCompleteWParms = null;
            onCompleteParms = null;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
        {
            onCompleteWParms = function;
            onCompleteParms = funcParms;
            onComplete = null;
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback function)
        {
            onUpdate = function;
            return this;
        }
    }
}
