// Stand-in for NGUI (EventDelegate), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// A callback held in a list (onClick, onFinished, onChange, ...). It is either a delegate or a
// script and the name of one of its methods, with a parameter for each of the method's arguments
// (none for a method without). A delegate naming a method of a script also keeps the script and the
// method name, which are what Instantiate copies (a lambda is not copied, as in Unity).
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    [SerializeField] private Parameter[] mParameters;
    [NonSerialized] private Callback mCallback;
    [NonSerialized] private MethodInfo mMethod;

    private EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        if (call != null)
        {
            MonoBehaviour target = call.Target as MonoBehaviour;
            if ((object)target != null && !call.Method.Name.StartsWith("<", StringComparison.Ordinal))
            {
                mTarget = target;
                mMethodName = call.Method.Name;
            }
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    internal EventDelegate(MonoBehaviour target, string methodName, Parameter[] parameters)
        : this(target, methodName)
    {
        mParameters = parameters;
    }

    // An argument of the method: a field or property of an object (the object itself when no field
    // is named), read each time the callback runs.
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        public Parameter()
        {
        }

        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        public object value
        {
            get
            {
                string name = this.field;
                if (string.IsNullOrEmpty(name))
                {
                    return obj;
                }
                PropertyInfo property = obj.GetType().GetProperty(name);
                return property != null ? property.GetValue(obj, null) : obj.GetType().GetField(name).GetValue(obj);
            }
        }
    }

    // Runs the callback. A callback on a destroyed script is skipped.
    internal void Execute()
    {
        if (mCallback != null)
        {
            UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
            if ((object)owner != null && owner == null)
            {
                return;
            }
            mCallback();
            return;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
        {
            return;
        }
        int count = mParameters == null ? 0 : mParameters.Length;
        if (mMethod == null)
        {
            mMethod = ScriptMethods.FindMethod(mTarget.GetType(), mMethodName, count);
            if (mMethod == null)
            {
                Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + " of " + count + " parameters", mTarget);
                return;
            }
        }
        object[] args = null;
        if (count > 0)
        {
            args = new object[count];
            for (int i = 0; i < count; i++)
            {
                args[i] = mParameters[i].value;
            }
        }
        try
        {
            mMethod.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
        }
    }

    private bool Matches(Callback callback)
    {
        if (mCallback != null)
        {
            return mCallback.Equals(callback);
        }
        return (object)mTarget != null && ReferenceEquals(mTarget, callback.Target) && mMethodName == callback.Method.Name;
    }

    // Adds the callback unless the list already holds it.
    public static void Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null || callback == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Matches(callback))
            {
                return;
            }
        }
        list.Add(new EventDelegate(callback));
    }

    // Makes the callback the only one in the list.
    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return;
        }
        list.Clear();
        if (callback != null)
        {
            list.Add(new EventDelegate(callback));
        }
    }

    // Runs each callback in order. A callback may change the list: one that removed or replaced the
    // entry being run does not skip the entry that took its place.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
                if (i >= list.Count)
                {
                    break;
                }
                if (list[i] != del)
                {
                    continue;
                }
            }
            ++i;
        }
    }
}
