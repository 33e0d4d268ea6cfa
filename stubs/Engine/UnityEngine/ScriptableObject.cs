// Stand-in for the Unity engine (UnityEngine.ScriptableObject), written from the project's callers.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // Awake and OnEnable run when the instance is made.
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("CreateInstance: '" + type + "' is not a ScriptableObject type");
                return null;
            }
            ScriptableObject instance = (ScriptableObject)SerializedFields.NewInstance(type);
            if (instance.m_instanceId == 0)
            {
                instance.m_instanceId = PlayerLoop.NextInstanceId();
            }
            instance.m_name = "";
            ScriptMethods methods = ScriptMethods.Get(type);
            if (methods.Awake != null)
            {
                ScriptMethods.Call(methods.Awake, instance, null);
            }
            if (methods.OnEnable != null)
            {
                ScriptMethods.Call(methods.OnEnable, instance, null);
            }
            return instance;
        }
    }
}
