// Stand-in for HOTween (Holoville.HOTween.HOTween), written from the project's callers.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    // Keeps the running tweens and sequences (not those inside a sequence) and moves them on once a
    // frame (EngineHost.OnFrameUpdate) by the frame's game time, or real time for
    // TimeScaleIndependentUpdate. A tween made by a callback during that pass first moves in the
    // next frame. EngineHost.OnReset drops them all.
    public static class HOTween
    {
        private static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

        static HOTween()
        {
            EngineHost.OnFrameUpdate += Update;
            EngineHost.OnReset += Reset;
        }

        // A tween of target's fields or properties over duration seconds, playing at once.
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms ?? new TweenParms());
            Add(tweener);
            return tweener;
        }

        public static Tweener To(object target, float duration, string propName, object endVal)
        {
            return To(target, duration, new TweenParms().Prop(propName, endVal));
        }

        // Completes every running tween (see ABSTweenComponent.Complete).
        public static void Complete()
        {
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                tween.Complete();
            }
        }

        public static void Kill()
        {
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                tween.Kill();
            }
        }

        // Kills the given tween or sequence, or else every running tween of that target.
        public static void Kill(object target)
        {
            ABSTweenComponent component = target as ABSTweenComponent;
            if (component != null)
            {
                component.Kill();
                return;
            }
            foreach (Tweener tweener in RunningOf(target))
            {
                tweener.Kill();
            }
        }

        // Plays the given tween or sequence, or else every running tween of that target.
        public static void Play(object target)
        {
            ABSTweenComponent component = target as ABSTweenComponent;
            if (component != null)
            {
                component.Play();
                return;
            }
            foreach (Tweener tweener in RunningOf(target))
            {
                tweener.Play();
            }
        }

        public static List<IHOTweenComponent> GetTweensById(string id, bool includeNestedTweens)
        {
            List<IHOTweenComponent> result = new List<IHOTweenComponent>();
            foreach (ABSTweenComponent tween in All(includeNestedTweens))
            {
                if (tween.id == id)
                {
                    result.Add(tween);
                }
            }
            return result;
        }

        public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedTweens)
        {
            List<Tweener> result = new List<Tweener>();
            foreach (ABSTweenComponent tween in All(includeNestedTweens))
            {
                Tweener tweener = tween as Tweener;
                if (tweener != null && ReferenceEquals(tweener.Target, target))
                {
                    result.Add(tweener);
                }
            }
            return result;
        }

        // ---- the running list

        internal static void Add(ABSTweenComponent tween)
        {
            tweens.Add(tween);
        }

        internal static void Remove(ABSTweenComponent tween)
        {
            tweens.Remove(tween);
        }

        private static List<Tweener> RunningOf(object target)
        {
            List<Tweener> result = new List<Tweener>();
            foreach (ABSTweenComponent tween in tweens)
            {
                Tweener tweener = tween as Tweener;
                if (tweener != null && ReferenceEquals(tweener.Target, target))
                {
                    result.Add(tweener);
                }
            }
            return result;
        }

        private static List<ABSTweenComponent> All(bool nested)
        {
            List<ABSTweenComponent> list = new List<ABSTweenComponent>();
            foreach (ABSTweenComponent tween in tweens)
            {
                if (tween.killed)
                {
                    continue;
                }
                list.Add(tween);
                Sequence sequence = tween as Sequence;
                if (nested && sequence != null)
                {
                    sequence.Collect(list, true);
                }
            }
            return list;
        }

        // A tween that throws while being moved is logged and killed.
        private static void Update()
        {
            float delta = Time.deltaTime;
            float realDelta = Time.unscaledDeltaTime;
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                if (tween.killed || tween.owner != null)
                {
                    continue;
                }
                try
                {
                    tween.Update(tween.updateType == UpdateType.TimeScaleIndependentUpdate ? realDelta : delta);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.Kill();
                }
            }
        }

        private static void Reset()
        {
            foreach (ABSTweenComponent tween in tweens)
            {
                tween.killed = true;
            }
            tweens.Clear();
        }
    }
}
