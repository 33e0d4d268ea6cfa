// Stand-in for the Unity engine (UnityEngine.MonoBehaviour), written from the project's callers.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy are found by
    // reflection (any visibility) and called by the frame loop in PlayerLoop.
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = ScriptMethods.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
                return null;
            }
            IEnumerator routine = ScriptMethods.Call(method, this, null) as IEnumerator;
            if (routine == null)
            {
                return null;
            }
            return StartCoroutine(routine, methodName);
        }

        internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new System.NullReferenceException("routine is null");
            }
            if (m_destroyed || (object)m_gameObject == null || m_gameObject.isAsset || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName, null);
            CoroutineRunner.Start(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || routine.owner != this)
            {
                return;
            }
            CoroutineRunner.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (coroutines == null || routine == null)
            {
                return;
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.routine == routine)
                {
                    CoroutineRunner.Stop(coroutine);
                }
            }
        }

        // Stops only the coroutines started by that method name.
        public void StopCoroutine(string methodName)
        {
            if (coroutines == null)
            {
                return;
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.methodName == methodName)
                {
                    CoroutineRunner.Stop(coroutine);
                }
            }
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }
    }
}
