// Part of the Unity engine stand-in: the objects of the running player and the frame loop (EngineHost.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        // Scene roots in order, prefab asset roots, every script in the scene in the order added.
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> assetRoots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        private static readonly List<Object> destroyQueue = new List<Object>();
        // Components added while a scene builder runs; Awake/OnEnable wait until it returns.
        private static readonly List<Component> pendingActivation = new List<Component>();
        private static int buildingScene;
        private static int nextInstanceId = 1;
        internal static bool inFrame;

        internal static bool IsBuildingScene
        {
            get { return buildingScene > 0; }
        }

        internal static int NextInstanceId()
        {
            return nextInstanceId++;
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (!roots.Remove(go))
            {
                assetRoots.Remove(go);
            }
        }

        // ---- the frame

        internal static void Frame()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineHost.Frame was called inside a frame");
            }
            inFrame = true;
            try
            {
                Input.BeginFrame();
                Time.BeginFrame();
                RunStarts();
                while (Time.NextFixedStep())
                {
                    Time.inFixedStep = true;
                    try
                    {
                        // No physics step and no collision or trigger messages follow these
                        // FixedUpdate calls, unlike Unity, which simulates physics after
                        // FixedUpdate in each fixed step.
                        CallAll(Phase.FixedUpdate);
                        CoroutineRunner.RunFixedWaits();
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                }
                CallAll(Phase.Update);
                EngineHost.RaiseFrameUpdate();
                CoroutineRunner.RunFrameWaits();
                Animator.PlayClips();
                CallAll(Phase.LateUpdate);
                CoroutineRunner.RunEndOfFrameWaits();
                // Destroy requests made this frame are carried out only here, after the
                // end-of-frame waits just above have resumed, so those coroutines still see the
                // objects undestroyed; Unity destroys them after the Update loop and before
                // rendering, which comes before WaitForEndOfFrame resumes.
                RunDestroyQueue();
                SceneManagement.SceneManager.RunPendingLoad();
                behaviours.RemoveAll(b => b.m_destroyed);
            }
            finally
            {
                inFrame = false;
            }
        }

        private enum Phase
        {
            FixedUpdate,
            Update,
            LateUpdate,
        }

        // Start runs once, before the first Update, for an enabled script on an active object;
        // scripts added by a Start get theirs in the same pass.
        private static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (behaviour.started || !behaviour.awakened || behaviour.m_destroyed || !behaviour.m_enabled
                    || !behaviour.m_gameObject.activeInHierarchy)
                {
                    continue;
                }
                behaviour.started = true;
                MethodInfo start = ScriptMethods.Get(behaviour.GetType()).Start;
                if (start == null)
                {
                    continue;
                }
                object result = ScriptMethods.Call(start, behaviour, null);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && !behaviour.m_destroyed && behaviour.m_gameObject.activeInHierarchy)
                {
                    behaviour.StartCoroutine(routine, null);
                }
            }
        }

        // Scripts added during the pass wait for the next frame.
        private static void CallAll(Phase phase)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (!behaviour.started || behaviour.m_destroyed || !behaviour.m_enabled || !behaviour.m_gameObject.activeInHierarchy)
                {
                    continue;
                }
                ScriptMethods methods = ScriptMethods.Get(behaviour.GetType());
                MethodInfo method = phase == Phase.Update ? methods.Update : phase == Phase.LateUpdate ? methods.LateUpdate : methods.FixedUpdate;
                if (method != null)
                {
                    ScriptMethods.Call(method, behaviour, null);
                }
            }
        }

        // ---- activation

        internal static void AwakeAndEnable(Component component)
        {
            if (buildingScene > 0)
            {
                pendingActivation.Add(component);
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour == null)
            {
                component.awakened = true;
                Behaviour plain = component as Behaviour;
                if ((object)plain != null)
                {
                    plain.onEnableCalled = plain.m_enabled;
                }
                return;
            }
            ScriptMethods methods = ScriptMethods.Get(behaviour.GetType());
            if (!behaviour.awakened)
            {
                behaviour.awakened = true;
                if (methods.Awake != null)
                {
                    ScriptMethods.Call(methods.Awake, behaviour, null);
                }
            }
            if (behaviour.m_destroyed || !behaviour.m_enabled || behaviour.onEnableCalled || !behaviour.m_gameObject.activeInHierarchy)
            {
                return;
            }
            behaviour.onEnableCalled = true;
            if (methods.OnEnable != null)
            {
                ScriptMethods.Call(methods.OnEnable, behaviour, null);
            }
        }

        // The GameObject has become active in the hierarchy: Awake (first time) and OnEnable for it
        // and its active children.
        internal static void ActivateTree(GameObject go)
        {
            if (go.m_destroyed || !go.m_activeSelf || go.isAsset)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component.m_destroyed || (object)component.m_gameObject != go || !go.activeInHierarchy)
                {
                    continue;
                }
                AwakeAndEnable(component);
            }
            foreach (Transform child in go.m_transform.children.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                ActivateTree(child.m_gameObject);
            }
        }

        // The GameObject has left the active hierarchy: OnDisable for its enabled scripts and its
        // active children's, and their coroutines stop.
        internal static void DeactivateTree(GameObject go, bool origin)
        {
            if (go.m_destroyed || (!origin && !go.m_activeSelf))
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                Disable(component);
            }
            foreach (Transform child in go.m_transform.children.ToArray())
            {
                DeactivateTree(child.m_gameObject, false);
            }
        }

        private static void Disable(Component component)
        {
            if (component.m_destroyed)
            {
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                CoroutineRunner.StopAll(behaviour);
            }
            Behaviour plain = component as Behaviour;
            if ((object)plain == null || !plain.onEnableCalled)
            {
                return;
            }
            plain.onEnableCalled = false;
            if ((object)behaviour != null)
            {
                MethodInfo onDisable = ScriptMethods.Get(behaviour.GetType()).OnDisable;
                if (onDisable != null)
                {
                    ScriptMethods.Call(onDisable, behaviour, null);
                }
            }
        }

        // Behaviour.enabled has changed: OnEnable or OnDisable when the object is active in the scene.
        internal static void EnabledChanged(Behaviour behaviour)
        {
            GameObject go = behaviour.m_gameObject;
            if ((object)go == null || go.isAsset || go.m_destroyed || behaviour.m_destroyed || !behaviour.awakened || !go.activeInHierarchy)
            {
                return;
            }
            if (behaviour.m_enabled)
            {
                AwakeAndEnable(behaviour);
                return;
            }
            if (!behaviour.onEnableCalled)
            {
                return;
            }
            behaviour.onEnableCalled = false;
            MonoBehaviour script = behaviour as MonoBehaviour;
            if ((object)script != null)
            {
                MethodInfo onDisable = ScriptMethods.Get(script.GetType()).OnDisable;
                if (onDisable != null)
                {
                    ScriptMethods.Call(onDisable, script, null);
                }
            }
        }

        // ---- scene building

        // Objects made while build runs are content; their Awake/OnEnable run after it returns.
        internal static void BuildScene(Action build)
        {
            buildingScene++;
            try
            {
                if (build != null)
                {
                    build();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                buildingScene--;
            }
            if (buildingScene > 0)
            {
                return;
            }
            Component[] pending = pendingActivation.ToArray();
            pendingActivation.Clear();
            foreach (Component component in pending)
            {
                GameObject go = component.m_gameObject;
                if (!component.m_destroyed && !go.m_destroyed && !go.isAsset && go.activeInHierarchy)
                {
                    AwakeAndEnable(component);
                }
            }
        }

        // ---- destruction

        internal static void QueueDestroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if ((object)go != null && go.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.", obj);
                return;
            }
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void RunDestroyQueue()
        {
            // A destroy called from OnDestroy is done in the same pass.
            for (int pass = 0; pass < 100 && destroyQueue.Count > 0; pass++)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in list)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.", obj);
                return;
            }
            Component component = obj as Component;
            if ((object)component != null)
            {
                DestroyComponent(component);
                return;
            }
            obj.m_destroyed = true;
        }

        // OnDisable and OnDestroy for the object and its children, then it leaves the hierarchy.
        private static void DestroyGameObject(GameObject go)
        {
            if (!go.isAsset && go.activeInHierarchy)
            {
                DeactivateTree(go, true);
            }
            CallOnDestroy(go);
            if (go.m_destroyed)
            {
                return;
            }
            Transform transform = go.m_transform;
            if ((object)transform.m_parent != null)
            {
                transform.m_parent.children.Remove(transform);
            }
            else
            {
                RemoveRoot(go);
            }
            MarkDestroyed(go);
        }

        private static void CallOnDestroy(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour == null || behaviour.m_destroyed)
                {
                    continue;
                }
                CoroutineRunner.StopAll(behaviour);
                if (!behaviour.awakened)
                {
                    continue;
                }
                MethodInfo onDestroy = ScriptMethods.Get(behaviour.GetType()).OnDestroy;
                if (onDestroy != null)
                {
                    ScriptMethods.Call(onDestroy, behaviour, null);
                }
            }
            foreach (Transform child in go.m_transform.children.ToArray())
            {
                CallOnDestroy(child.m_gameObject);
            }
        }

        // Marks the object, its components and its children destroyed; no callbacks.
        internal static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component component in go.components)
            {
                component.m_destroyed = true;
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    CoroutineRunner.StopAll(behaviour);
                }
            }
            foreach (Transform child in go.m_transform.children)
            {
                MarkDestroyed(child.m_gameObject);
            }
        }

        private static void DestroyComponent(Component component)
        {
            Disable(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null && behaviour.awakened)
            {
                MethodInfo onDestroy = ScriptMethods.Get(behaviour.GetType()).OnDestroy;
                if (onDestroy != null)
                {
                    ScriptMethods.Call(onDestroy, behaviour, null);
                }
            }
            if ((object)component.m_gameObject != null)
            {
                component.m_gameObject.components.Remove(component);
            }
            component.m_destroyed = true;
        }

        // ---- search

        // Components (or GameObjects) of the type on active scene objects, in hierarchy order.
        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            if (type == null)
            {
                return found;
            }
            foreach (GameObject root in roots.ToArray())
            {
                Collect(root.m_transform, type, firstOnly, found);
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        private static void Collect(Transform transform, Type type, bool firstOnly, List<Object> found)
        {
            GameObject go = transform.m_gameObject;
            if (go.m_destroyed || !go.m_activeSelf)
            {
                return;
            }
            if (type.IsInstanceOfType(go))
            {
                found.Add(go);
            }
            else
            {
                foreach (Component component in go.components)
                {
                    if (!component.m_destroyed && type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                        if (firstOnly)
                        {
                            return;
                        }
                    }
                }
            }
            if (firstOnly && found.Count > 0)
            {
                return;
            }
            foreach (Transform child in transform.children)
            {
                Collect(child, type, firstOnly, found);
                if (firstOnly && found.Count > 0)
                {
                    return;
                }
            }
        }

        // ---- reset

        // The player quits: every object is destroyed with its OnDisable and OnDestroy (so the code's
        // static listener lists are left as a fresh start finds them); whatever those make counts as
        // destroyed with no callbacks, and the loop starts afresh.
        internal static void Reset()
        {
            // Only OnDisable and OnDestroy are sent here; Unity, when the player quits, first
            // calls OnApplicationQuit on every script, which this method does not call.
            foreach (GameObject root in roots.ToArray())
            {
                try
                {
                    DestroyGameObject(root);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (GameObject root in roots)
            {
                MarkDestroyed(root);
            }
            foreach (GameObject root in assetRoots)
            {
                MarkDestroyed(root);
            }
            roots.Clear();
            assetRoots.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            pendingActivation.Clear();
            buildingScene = 0;
            nextInstanceId = 1;
            inFrame = false;
        }
    }
}
