// Stand-in for HOTween (Holoville.HOTween.Core.ABSTweenComponent, the base of Tweener and Sequence), written from the project's callers.
using System;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    // The timeline of a tween or sequence: delay seconds of waiting, then loops x duration seconds
    // (forever when loops < 0). A top-level one is moved on by HOTween each frame unless paused;
    // one inside a Sequence is moved by the sequence. On reaching the end it is complete and runs
    // OnComplete; a top-level one with autoKillOnComplete is then killed.
    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        public string id = "";
        public bool autoKillOnComplete = true;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal UpdateType updateType = UpdateType.Update;
        internal bool paused;
        internal bool killed;
        internal bool complete;
        internal bool started;
        internal float elapsed;
        internal Sequence owner;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;
        internal TweenDelegate.TweenCallback onUpdate;

        public bool isComplete
        {
            get { return complete; }
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        public void Play()
        {
            paused = false;
        }

        // Stops it where it is, for good; no callback runs.
        public void Kill()
        {
            if (killed)
            {
                return;
            }
            killed = true;
            HOTween.Remove(this);
        }

        // Goes to the end at once (running the callbacks on the way and OnComplete). Nothing
        // happens to a killed, complete or endlessly looping one.
        public void Complete()
        {
            if (killed || complete || loops < 0)
            {
                return;
            }
            GoTo(FullDuration);
            if (complete && autoKillOnComplete && owner == null)
            {
                Kill();
            }
        }

        // Back to the start (its values too) and playing.
        public void Restart()
        {
            if (killed)
            {
                return;
            }
            Rewind();
            paused = false;
        }

        public void ApplyCallback(CallbackType callbackType, TweenDelegate.TweenCallback callback)
        {
            if (callbackType == CallbackType.OnComplete)
            {
                onComplete = callback;
                onCompleteWParms = null;
                onCompleteParms = null;
            }
        }

        void IHOTweenComponent.Complete()
        {
            Complete();
        }

        // ---- the timeline

        // Takes the values the tween starts from (once, when its delay is over).
        internal abstract void Startup();

        // Applies the state at loopTime (0..duration) of loop loopIndex.
        internal abstract void Apply(int loopIndex, float loopTime);

        // Puts the start values back.
        internal abstract void ApplyStart();

        internal void Update(float delta)
        {
            if (killed || paused || complete)
            {
                return;
            }
            GoTo(elapsed + delta);
            if (complete && autoKillOnComplete && owner == null)
            {
                Kill();
            }
        }

        internal void GoTo(float time)
        {
            float full = FullDuration;
            if (time > full)
            {
                time = full;
            }
            if (time < 0f)
            {
                time = 0f;
            }
            elapsed = time;
            if (time < delay && time < full)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                if (killed)
                {
                    return;
                }
            }
            float local = time - delay;
            int loopIndex;
            float loopTime;
            if (duration <= 0f)
            {
                loopIndex = loops > 0 ? loops - 1 : 0;
                loopTime = 0f;
            }
            else
            {
                loopIndex = (int)(local / duration);
                loopTime = local - loopIndex * duration;
                if (loops > 0 && loopIndex >= loops)
                {
                    loopIndex = loops - 1;
                    loopTime = duration;
                }
            }
            Apply(loopIndex, loopTime);
            if (killed)
            {
                return;
            }
            Invoke(onUpdate);
            if (time >= full && !complete)
            {
                complete = true;
                if (onCompleteWParms != null)
                {
                    try
                    {
                        onCompleteWParms(new TweenEvent(onCompleteParms));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                else
                {
                    Invoke(onComplete);
                }
            }
        }

        internal void Rewind()
        {
            if (started)
            {
                ApplyStart();
            }
            elapsed = 0f;
            complete = false;
        }

        // A callback's exception is logged and the tween goes on.
        internal static void Invoke(TweenDelegate.TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
