// Part of the Unity engine stand-in: the message methods of a script type, found by reflection once per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class ScriptMethods
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, ScriptMethods> cache = new Dictionary<Type, ScriptMethods>();
        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        internal MethodInfo Awake;
        internal MethodInfo OnEnable;
        internal MethodInfo Start;
        internal MethodInfo FixedUpdate;
        internal MethodInfo Update;
        internal MethodInfo LateUpdate;
        internal MethodInfo OnDisable;
        internal MethodInfo OnDestroy;
        // Types named by [RequireComponent] on the type or its bases.
        internal Type[] required;

        internal static ScriptMethods Get(Type type)
        {
            ScriptMethods methods;
            if (cache.TryGetValue(type, out methods))
            {
                return methods;
            }
            methods = new ScriptMethods();
            methods.Awake = FindMethod(type, "Awake", 0);
            methods.OnEnable = FindMethod(type, "OnEnable", 0);
            methods.Start = FindMethod(type, "Start", 0);
            methods.FixedUpdate = FindMethod(type, "FixedUpdate", 0);
            methods.Update = FindMethod(type, "Update", 0);
            methods.LateUpdate = FindMethod(type, "LateUpdate", 0);
            methods.OnDisable = FindMethod(type, "OnDisable", 0);
            methods.OnDestroy = FindMethod(type, "OnDestroy", 0);
            methods.required = FindRequired(type);
            cache[type] = methods;
            return methods;
        }

        private static bool IsEngineBase(Type type)
        {
            return type == null || type == typeof(object) || type == typeof(Object) || type == typeof(Component)
                || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject);
        }

        // The most derived method of that name (any visibility) with the given parameter count.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Declared))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == parameterCount)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        // A SendMessage target: with a value, a one-parameter method first, else one without;
        // without a value the other way round.
        internal static MethodInfo FindMessage(Type type, string name, bool hasValue)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + hasValue;
            MethodInfo method;
            if (messageCache.TryGetValue(key, out method))
            {
                return method;
            }
            method = FindMethod(type, name, hasValue ? 1 : 0) ?? FindMethod(type, name, hasValue ? 0 : 1);
            messageCache[key] = method;
            return method;
        }

        private static Type[] FindRequired(Type type)
        {
            List<Type> list = new List<Type>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (CustomAttributeData data in t.GetCustomAttributesData())
                {
                    if (data.AttributeType != typeof(RequireComponent))
                    {
                        continue;
                    }
                    foreach (CustomAttributeTypedArgument argument in data.ConstructorArguments)
                    {
                        Type required = argument.Value as Type;
                        if (required != null && !list.Contains(required))
                        {
                            list.Add(required);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        // Calls a script method; an exception is logged, as Unity does, and the caller goes on.
        internal static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
            return null;
        }
    }
}
