// Stand-in for the Unity engine (UnityEngine.Animator, UnityEngine.AnimatorStateInfo, UnityEngine.Animation), written from the project's callers.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // There is no controller data: the animator keeps its parameters and the state it was last told to
    // play. Every state lasts DefaultStateLength seconds and its time runs with scaled game time
    // (Time.time) plus whatever Update(deltaTime) adds. Parameters move the state only through the
    // transitions a view gives (the controller's conditions that the code waits on). A view that gives
    // the clip's end event makes the animator play: while it is enabled on an active object, its state
    // runs from the start, and when the state has run its length the event calls that method on the
    // object (as SendMessage does), once a state, as the clip's animation event at its last frame would.
    public class Animator : Behaviour
    {
        internal const float DefaultStateLength = 1f;
        private const string BaseLayer = "Base Layer.";

        // "parameter=true>state": setting that bool parameter to that value makes the state current.
        [SerializeField] private List<string> transitions = new List<string>();
        // The method the clip's animation event at its last frame calls ("OnAnimationEnd"); empty: none.
        [SerializeField] private string endEvent = "";

        private static readonly List<Animator> animators = new List<Animator>();
        private bool playing;
        private bool endSent;

        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        internal string stateName = "";
        private float stateStartTime;
        private float stateStartNormalized;
        private float extraTime;

        public Animator()
        {
            stateStartTime = Time.time;
            animators.Add(this);
        }

        // Once a frame, after the coroutines and before LateUpdate, as Unity updates its animators.
        internal static void PlayClips()
        {
            animators.RemoveAll(a => a.m_destroyed);
            foreach (Animator animator in animators.ToArray())
            {
                if (animator.endEvent.Length == 0 || animator.m_destroyed)
                {
                    continue;
                }
                if (!animator.isActiveAndEnabled || animator.m_gameObject.isAsset)
                {
                    animator.playing = false;
                }
                else if (!animator.playing)
                {
                    animator.playing = true;
                    animator.EnterState(animator.stateName, 0f);
                }
                else if (!animator.endSent && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                {
                    animator.endSent = true;
                    animator.m_gameObject.SendMessage(animator.endEvent);
                }
            }
        }

        // Unity's hash: the CRC-32 of the UTF-8 text, as an int.
        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
            return unchecked((int)Crc32.Compute(bytes, 0, bytes.Length));
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public void SetBool(int id, bool value)
        {
            parameters[id] = value;
            foreach (string transition in transitions)
            {
                int eq = transition.IndexOf('=');
                int to = transition.IndexOf('>');
                if (eq > 0 && to > eq && StringToHash(transition.Substring(0, eq)) == id
                    && transition.Substring(eq + 1, to - eq - 1) == (value ? "true" : "false"))
                {
                    EnterState(transition.Substring(to + 1), 0f);
                }
            }
        }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetTrigger(int id) { parameters[id] = true; }

        public bool GetBool(string name)
        {
            object value;
            return parameters.TryGetValue(StringToHash(name), out value) && value is bool && (bool)value;
        }

        public float GetFloat(string name)
        {
            object value;
            if (parameters.TryGetValue(StringToHash(name), out value) && value is float)
            {
                return (float)value;
            }
            return 0f;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            EnterState(stateName, normalizedTime);
        }

        // No blending: the new state is current at once.
        public void CrossFade(string stateName, float transitionDuration)
        {
            EnterState(stateName, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float elapsed = Time.time - stateStartTime + extraTime;
            float normalized = stateStartNormalized + elapsed / DefaultStateLength;
            return new AnimatorStateInfo(FullPath(stateName), DefaultStateLength, normalized);
        }

        // No transition is ever under way, so the next state is empty (length 0), as in Unity.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(null, 0f, 0f);
        }

        // Back to the default state with default parameters, its time starting now.
        public void Rebind()
        {
            parameters.Clear();
            EnterState("", 0f);
        }

        // Moves the current state's time on by deltaTime.
        public void Update(float deltaTime)
        {
            extraTime += deltaTime;
        }

        private void EnterState(string name, float normalizedTime)
        {
            stateName = name ?? "";
            stateStartTime = Time.time;
            stateStartNormalized = normalizedTime;
            extraTime = 0f;
            endSent = false;
        }

        private static string FullPath(string name)
        {
            if (name.Length == 0 || name.Contains("."))
            {
                return name;
            }
            return BaseLayer + name;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_FullPath;
        private readonly float m_Length;
        private readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string fullPath, float length, float normalizedTime)
        {
            m_FullPath = fullPath;
            m_Length = length;
            m_NormalizedTime = normalizedTime;
        }

        public float length
        {
            get { return m_Length; }
        }

        // Whole loops plus the fraction of the current one.
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        // 0 for the empty state.
        public int fullPathHash
        {
            get { return string.IsNullOrEmpty(m_FullPath) ? 0 : Animator.StringToHash(m_FullPath); }
        }

        // True for the state's own name or its full path ("Base Layer.name").
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(m_FullPath) || string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (name == m_FullPath)
            {
                return true;
            }
            int dot = m_FullPath.LastIndexOf('.');
            return dot >= 0 && name == m_FullPath.Substring(dot + 1);
        }
    }

    // Legacy animation component: clips are blank placeholders, so playing one changes nothing.
    public class Animation : Behaviour
    {
        public bool Play(string animation)
        {
            return true;
        }
    }
}
