// Stand-in for HOTween (Holoville.HOTween.Sequence), written from the project's callers.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    // Tweens, sequences and callbacks placed on one timeline: Append puts one after all that is
    // there, Insert at a time. Played in time order (a tween takes its start values when the
    // sequence reaches it, so tweens of one property in a row follow each other), callbacks once
    // their time is reached. A sequence starts paused, until Play. Each new loop, or going back
    // (Restart), puts the start values back, the later parts first.
    public class Sequence : ABSTweenComponent
    {
        private sealed class Item
        {
            internal float start;
            internal ABSTweenComponent component;
            internal TweenDelegate.TweenCallback callback;
            internal bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private int mLoop = -1;
        private float mTime;

        public Sequence() : this(null)
        {
        }

        public Sequence(SequenceParms parms)
        {
            if (parms != null)
            {
                loops = parms.loops == 0 ? 1 : parms.loops;
                loopType = parms.loopType;
            }
            paused = true;
            HOTween.Add(this);
        }

        public void Append(IHOTweenComponent twMember)
        {
            ABSTweenComponent component = Adopt(twMember);
            AddItem(new Item { start = duration, component = component });
            duration += component.FullDuration;
        }

        public void AppendCallback(TweenDelegate.TweenCallback callback)
        {
            AddItem(new Item { start = duration, callback = callback });
        }

        public void AppendInterval(float interval)
        {
            duration += interval;
        }

        public void Insert(float time, IHOTweenComponent twMember)
        {
            ABSTweenComponent component = Adopt(twMember);
            AddItem(new Item { start = time, component = component });
            if (time + component.FullDuration > duration)
            {
                duration = time + component.FullDuration;
            }
        }

        public void InsertCallback(float time, TweenDelegate.TweenCallback callback)
        {
            AddItem(new Item { start = time, callback = callback });
            if (time > duration)
            {
                duration = time;
            }
        }

        private ABSTweenComponent Adopt(IHOTweenComponent twMember)
        {
            ABSTweenComponent component = (ABSTweenComponent)twMember;
            HOTween.Remove(component);
            component.owner = this;
            component.paused = false;
            return component;
        }

        // Kept in time order; parts at the same time in the order they were added.
        private void AddItem(Item item)
        {
            int index = items.Count;
            while (index > 0 && items[index - 1].start > item.start)
            {
                index--;
            }
            items.Insert(index, item);
        }

        internal override void Startup()
        {
        }

        internal override void Apply(int loopIndex, float loopTime)
        {
            float time = loopType == LoopType.YoyoInverse && (loopIndex & 1) == 1 ? duration - loopTime : loopTime;
            if (loopIndex != mLoop || time < mTime)
            {
                RewindItems();
                mLoop = loopIndex;
            }
            mTime = time;
            foreach (Item item in items.ToArray())
            {
                if (item.start > time)
                {
                    break;
                }
                if (item.component == null)
                {
                    if (!item.fired)
                    {
                        item.fired = true;
                        Invoke(item.callback);
                    }
                }
                else if (!item.component.killed && !item.component.complete)
                {
                    item.component.GoTo(time - item.start);
                }
                if (killed)
                {
                    return;
                }
            }
        }

        internal override void ApplyStart()
        {
            RewindItems();
            mLoop = -1;
            mTime = 0f;
        }

        private void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item item = items[i];
                if (item.component == null)
                {
                    item.fired = false;
                }
                else if (!item.component.killed)
                {
                    item.component.Rewind();
                }
            }
        }

        // The tweens in it (in sequences in it too, when nested).
        internal void Collect(List<ABSTweenComponent> list, bool nested)
        {
            foreach (Item item in items)
            {
                if (item.component == null || item.component.killed)
                {
                    continue;
                }
                list.Add(item.component);
                Sequence inner = item.component as Sequence;
                if (nested && inner != null)
                {
                    inner.Collect(list, true);
                }
            }
        }
    }
}
