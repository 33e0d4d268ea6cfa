// Part of the Unity engine stand-in: runs coroutines for MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // A coroutine runs to its first yield inside StartCoroutine. What it yields decides when it
    // resumes: null and anything unknown on the next frame after Update; WaitForSeconds when the
    // scaled time has passed; CustomYieldInstruction and AsyncOperation when they stop waiting
    // (checked once a frame after Update); WaitForFixedUpdate after the next fixed step;
    // WaitForEndOfFrame at the end of the frame; a Coroutine or IEnumerator (run as a nested
    // coroutine) when that one ends. A wait set in frame N is first checked in frame N+1.
    internal static class CoroutineRunner
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            Custom,
            Async,
            Child,
            FixedUpdate,
            EndOfFrame,
        }

        private static List<Coroutine> frameWaits = new List<Coroutine>();
        private static List<Coroutine> fixedWaits = new List<Coroutine>();
        private static List<Coroutine> endOfFrameWaits = new List<Coroutine>();

        internal static void Reset()
        {
            frameWaits = new List<Coroutine>();
            fixedWaits = new List<Coroutine>();
            endOfFrameWaits = new List<Coroutine>();
        }

        internal static void Start(Coroutine coroutine)
        {
            MonoBehaviour owner = coroutine.owner;
            if (owner.coroutines == null)
            {
                owner.coroutines = new List<Coroutine>();
            }
            owner.coroutines.Add(coroutine);
            Step(coroutine);
        }

        // Runs the coroutine to its next yield and records what it waits for.
        private static void Step(Coroutine coroutine)
        {
            if (coroutine.done)
            {
                return;
            }
            coroutine.waitKind = WaitKind.None;
            coroutine.waitObject = null;
            object current;
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    Finish(coroutine);
                    return;
                }
                current = coroutine.routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e, coroutine.owner);
                Finish(coroutine);
                return;
            }
            if (coroutine.done)
            {
                // Stopped from inside its own step (its object was destroyed or deactivated).
                return;
            }
            Wait(coroutine, current);
        }

        private static void Wait(Coroutine coroutine, object instruction)
        {
            coroutine.waitStamp = Time.frameCount;
            coroutine.waitObject = instruction;
            if (instruction == null)
            {
                WaitNextFrame(coroutine);
                return;
            }
            WaitForSeconds seconds = instruction as WaitForSeconds;
            if (seconds != null)
            {
                coroutine.waitKind = WaitKind.Seconds;
                coroutine.waitUntil = Time.timeExact + seconds.seconds;
                frameWaits.Add(coroutine);
                return;
            }
            if (instruction is WaitForFixedUpdate)
            {
                coroutine.waitKind = WaitKind.FixedUpdate;
                fixedWaits.Add(coroutine);
                return;
            }
            if (instruction is WaitForEndOfFrame)
            {
                coroutine.waitKind = WaitKind.EndOfFrame;
                endOfFrameWaits.Add(coroutine);
                return;
            }
            Coroutine child = instruction as Coroutine;
            if (child != null)
            {
                WaitForChild(coroutine, child);
                return;
            }
            AsyncOperation operation = instruction as AsyncOperation;
            if (operation != null)
            {
                coroutine.waitKind = WaitKind.Async;
                frameWaits.Add(coroutine);
                return;
            }
            if (instruction is CustomYieldInstruction)
            {
                coroutine.waitKind = WaitKind.Custom;
                frameWaits.Add(coroutine);
                return;
            }
            IEnumerator nested = instruction as IEnumerator;
            if (nested != null)
            {
                Coroutine nestedCoroutine = new Coroutine(coroutine.owner, nested, null, coroutine);
                Start(nestedCoroutine);
                if (coroutine.done)
                {
                    return;
                }
                WaitForChild(coroutine, nestedCoroutine);
                return;
            }
            WaitNextFrame(coroutine);
        }

        private static void WaitNextFrame(Coroutine coroutine)
        {
            coroutine.waitKind = WaitKind.NextFrame;
            frameWaits.Add(coroutine);
        }

        // A child that has already ended lets the parent go on in the next frame.
        private static void WaitForChild(Coroutine coroutine, Coroutine child)
        {
            if (child.done)
            {
                WaitNextFrame(coroutine);
                return;
            }
            coroutine.waitKind = WaitKind.Child;
            if (child.waiters == null)
            {
                child.waiters = new List<Coroutine>();
            }
            child.waiters.Add(coroutine);
        }

        private static void Finish(Coroutine coroutine)
        {
            if (coroutine.done)
            {
                return;
            }
            End(coroutine);
            // Coroutines waiting on this one go on at once.
            List<Coroutine> waiters = coroutine.waiters;
            coroutine.waiters = null;
            if (waiters == null)
            {
                return;
            }
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.done && waiter.waitKind == WaitKind.Child)
                {
                    Step(waiter);
                }
            }
        }

        private static void End(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutine.waitKind = WaitKind.None;
            coroutine.waitObject = null;
            List<Coroutine> list = coroutine.owner.coroutines;
            if (list != null)
            {
                list.Remove(coroutine);
            }
        }

        // Stops the coroutine and the nested coroutines it runs; a coroutine waiting on it goes on
        // in the next frame.
        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine.done)
            {
                return;
            }
            End(coroutine);
            List<Coroutine> list = coroutine.owner.coroutines;
            if (list != null)
            {
                foreach (Coroutine other in list.ToArray())
                {
                    if (other.parent == coroutine)
                    {
                        Stop(other);
                    }
                }
            }
            List<Coroutine> waiters = coroutine.waiters;
            coroutine.waiters = null;
            if (waiters != null)
            {
                foreach (Coroutine waiter in waiters)
                {
                    if (!waiter.done && waiter.waitKind == WaitKind.Child)
                    {
                        waiter.waitStamp = Time.frameCount;
                        WaitNextFrame(waiter);
                    }
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            List<Coroutine> list = owner.coroutines;
            if (list == null || list.Count == 0)
            {
                return;
            }
            foreach (Coroutine coroutine in list.ToArray())
            {
                Stop(coroutine);
            }
        }

        // After Update: null, WaitForSeconds, CustomYieldInstruction and AsyncOperation waits.
        internal static void RunFrameWaits()
        {
            List<Coroutine> list = frameWaits;
            frameWaits = new List<Coroutine>();
            int frame = Time.frameCount;
            foreach (Coroutine coroutine in list)
            {
                if (coroutine.done)
                {
                    continue;
                }
                if (coroutine.waitStamp >= frame || !IsReady(coroutine))
                {
                    frameWaits.Add(coroutine);
                    continue;
                }
                Step(coroutine);
            }
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.waitKind)
            {
                case WaitKind.Seconds:
                    return Time.timeExact >= coroutine.waitUntil - Time.Epsilon;
                case WaitKind.Async:
                    return ((AsyncOperation)coroutine.waitObject).isDone;
                case WaitKind.Custom:
                    try
                    {
                        return !((CustomYieldInstruction)coroutine.waitObject).keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, coroutine.owner);
                        return true;
                    }
                default:
                    return true;
            }
        }

        // After each fixed step's FixedUpdate calls.
        internal static void RunFixedWaits()
        {
            StepAll(ref fixedWaits);
        }

        internal static void RunEndOfFrameWaits()
        {
            StepAll(ref endOfFrameWaits);
        }

        // Steps every coroutine in the wait list; those that wait again go into a new list.
        private static void StepAll(ref List<Coroutine> waits)
        {
            List<Coroutine> list = waits;
            waits = new List<Coroutine>();
            foreach (Coroutine coroutine in list)
            {
                if (!coroutine.done)
                {
                    Step(coroutine);
                }
            }
        }
    }
}
