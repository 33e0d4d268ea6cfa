// Part of the Unity engine stand-in: which fields Unity would serialize, for Instantiate, the placeholder content and JSON assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // A field is serialized when it is an instance field, not readonly, not [NonSerialized], public
    // or marked [SerializeField], and of a serializable type: a primitive, enum or string, a
    // UnityEngine.Object, a struct of UnityEngine (Vector3, Color, ...), a non-generic
    // [Serializable] class or struct of the project, or an array or List<T> of those.
    internal static class SerializedFields
    {
        internal const int MaxDepth = 7;
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Get(Type type)
        {
            FieldInfo[] fields;
            if (cache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(Declared))
                {
#pragma warning disable SYSLIB0050 // [NonSerialized] is what Unity reads too
                    if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
#pragma warning restore SYSLIB0050
                    {
                        continue;
                    }
                    if (!field.IsPublic && !HasSerializeField(field))
                    {
                        continue;
                    }
                    if (!IsSerializableType(field.FieldType, true))
                    {
                        continue;
                    }
                    list.Add(field);
                }
            }
            fields = list.ToArray();
            cache[type] = fields;
            return fields;
        }

        private static bool IsEngineBase(Type type)
        {
            return type == typeof(object) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject) || type == typeof(ValueType);
        }

        private static bool HasSerializeField(FieldInfo field)
        {
            foreach (CustomAttributeData data in field.GetCustomAttributesData())
            {
                string name = data.AttributeType.Name;
                if (name == "SerializeField" || name == "SerializeFieldAttribute")
                {
                    return true;
                }
            }
            return false;
        }

        internal static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType)
            {
                return allowCollection && type.GetGenericTypeDefinition() == typeof(List<>)
                    && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (type.IsValueType && type.Namespace == "UnityEngine")
            {
                return true;
            }
            return IsSerializableClass(type);
        }

        // A [Serializable] class or struct of the project (not of the .NET library).
        internal static bool IsSerializableClass(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.IsGenericType || type.IsPointer || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Assembly == typeof(object).Assembly || (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        // A new instance through its parameterless constructor (of any visibility), else through the
        // constructor with the fewest parameters given default values, else without a constructor.
        internal static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
            }
            ConstructorInfo best = null;
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                int count = constructor.GetParameters().Length;
                if (best == null || count < best.GetParameters().Length || count == best.GetParameters().Length && constructor.IsPublic && !best.IsPublic)
                {
                    best = constructor;
                }
            }
            if (best != null)
            {
                ParameterInfo[] parameters = best.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type parameterType = parameters[i].ParameterType;
                    args[i] = parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
                }
                try
                {
                    return best.Invoke(args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- copying (Instantiate)

        // Copies the serialized fields; Objects found in map are replaced by their copies.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in Get(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
            }
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null, even for a [Serializable] class field, whereas Unity's serializer
            // would put a new, empty instance there.
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType && type.Namespace == "UnityEngine")
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    listCopy.Add(CopyValue(item, map, depth));
                }
                return listCopy;
            }
            if (depth >= MaxDepth || !IsSerializableClass(type))
            {
                return null;
            }
            // The copy keeps the value's own runtime type, whereas Unity's serializer, for a field
            // without [SerializeReference], rebuilds it as the field's declared type.
            object instance = NewInstance(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
