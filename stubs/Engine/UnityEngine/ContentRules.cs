// Part of the Unity engine stand-in: the placeholder content that stands in for the scene and prefab data that is not written.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // On a content object (made by a scene builder, a prefab, Resources.Load, or Find/FindChild on
    // content):
    //  - Find/FindChild makes a missing child as a blank content child of that name;
    //  - GetComponent/GetComponentInChildren of a concrete component type adds one when none is there;
    //  - a component added gets, for each null serialized field of type GameObject, Transform or a
    //    component, a blank content child named after the field (with that component), or for a
    //    GameObject field named as a prefab (prefab_page_on), a blank content prefab; lists and
    //    arrays stay empty, strings are empty, [Serializable] classes are made, and other assets
    //    (textures, sprites, audio clips, materials, ...) are blank placeholders. The components
    //    made for fields fill their own fields in turn, except a type already being filled further
    //    up and below MaxFillDepth levels, so filling always ends. A component the game's code adds
    //    at play time (AddComponent outside a prefab or a scene's build) gets only the non-reference
    //    values, as in Unity: its references stay null for the code to set.
    internal static class ContentRules
    {
        private const int MaxFillDepth = 4;
        private static readonly List<Type> fillChain = new List<Type>();
        // Set while a prefab file is built: its fields are filled once the file's own are set.
        internal static bool fillHeld;

        internal static Component NewComponent(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        // A concrete component type, other than the engine's bases, that GetComponent may add.
        internal static bool IsAddable(Type type)
        {
            return type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                && !type.ContainsGenericParameters && type != typeof(Component) && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour) && !typeof(Transform).IsAssignableFrom(type);
        }

        internal static Transform MakeBlankChild(Transform parent, string name)
        {
            GameObject parentObject = parent.m_gameObject;
            GameObject child = GameObject.Create(name, true, parentObject.isAsset, parent);
            return child.m_transform;
        }

        private static Transform FindOrMakeChild(Transform parent, string name)
        {
            foreach (Transform child in parent.children)
            {
                if (child.m_gameObject.m_name == name)
                {
                    return child;
                }
            }
            return MakeBlankChild(parent, name);
        }

        // keep: fields a prefab file set, to null too, which stay as the file set them. Without
        // references, only the values Unity's serializer gives any new component are filled (strings,
        // arrays, lists, serializable classes); object references stay null.
        internal static void FillFields(Component component, ICollection<FieldInfo> keep = null, bool references = true)
        {
            Type type = component.GetType();
            if (fillHeld || fillChain.Count >= MaxFillDepth || fillChain.Contains(type))
            {
                return;
            }
            fillChain.Add(type);
            try
            {
                foreach (FieldInfo field in SerializedFields.Get(type))
                {
                    if (field.GetValue(component) != null || keep != null && keep.Contains(field)
                        || !references && typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    object value = BlankValue(component, field.FieldType, field.Name, 0);
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                    if (component.m_destroyed || component.m_gameObject.m_destroyed)
                    {
                        return;
                    }
                }
            }
            finally
            {
                fillChain.RemoveAt(fillChain.Count - 1);
            }
        }

        private static object BlankValue(Component owner, Type type, string name, int depth)
        {
            if (type == typeof(GameObject))
            {
                if (owner == null)
                {
                    return null;
                }
                // A prefab field refers to a prefab, not to a child of its owner.
                if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return MakePrefab(name, null, null);
                }
                return FindOrMakeChild(owner.transform, name).m_gameObject;
            }
            if (type == typeof(Transform))
            {
                return owner == null ? null : FindOrMakeChild(owner.transform, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || !IsAddable(type))
                {
                    return null;
                }
                return FindOrMakeChild(owner.transform, name).m_gameObject.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Placeholder(type, name);
            }
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (!type.IsValueType && depth < SerializedFields.MaxDepth && SerializedFields.IsSerializableClass(type))
            {
                object instance = SerializedFields.NewInstance(type);
                foreach (FieldInfo field in SerializedFields.Get(type))
                {
                    if (field.GetValue(instance) != null || typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    object value = BlankValue(null, field.FieldType, field.Name, depth + 1);
                    if (value != null)
                    {
                        field.SetValue(instance, value);
                    }
                }
                return instance;
            }
            return null;
        }

        // ---- assets

        // A blank asset of the type (an abstract type such as Texture gives its concrete kind).
        internal static Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || type == typeof(Texture))
            {
                type = ConcreteAssetType(type);
                if (type == null)
                {
                    return null;
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
            }
            else
            {
                asset = (Object)SerializedFields.NewInstance(type);
                if (asset.m_instanceId == 0)
                {
                    asset.m_instanceId = PlayerLoop.NextInstanceId();
                }
            }
            if (asset != null)
            {
                asset.m_name = name;
            }
            return asset;
        }

        private static Type ConcreteAssetType(Type type)
        {
            if (type == typeof(Texture))
            {
                return typeof(Texture2D);
            }
            foreach (Type candidate in typeof(Object).Assembly.GetTypes())
            {
                if (!candidate.IsAbstract && type.IsAssignableFrom(candidate) && candidate.Namespace == "UnityEngine")
                {
                    return candidate;
                }
            }
            return null;
        }

        // ---- prefabs

        // A content prefab named after the path's last part: built from the .prefab file's text (see
        // PrefabFile; file names it in errors), or blank when there is no text or it is empty. Its root
        // component is the one the host's prefab table names (by path or name, ignoring case), else the
        // component class whose name equals the prefab name without underscores, ignoring case, else none.
        internal static GameObject MakePrefab(string path, string text, string file)
        {
            string name = LastPart(path);
            Type rootType = PrefabRootType(path, name);
            if (!PrefabFile.IsBlank(text))
            {
                return PrefabFile.Build(name, rootType, text, file);
            }
            GameObject prefab = GameObject.Create(name, true, true, null);
            if (rootType != null)
            {
                prefab.AddComponent(rootType);
            }
            return prefab;
        }

        internal static string LastPart(string path)
        {
            string normalized = path.Replace('\\', '/').TrimEnd('/');
            int slash = normalized.LastIndexOf('/');
            return slash < 0 ? normalized : normalized.Substring(slash + 1);
        }

        private static readonly Dictionary<string, Type> prefabTable = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, Type> componentsByName;
        private static int scannedAssemblies;

        internal static void RegisterPrefab(string name, Type rootComponent)
        {
            prefabTable[name.Replace('\\', '/').Trim('/')] = rootComponent;
        }

        private static Type PrefabRootType(string path, string name)
        {
            Type type;
            if (prefabTable.TryGetValue(path.Replace('\\', '/').Trim('/'), out type) || prefabTable.TryGetValue(name, out type))
            {
                return type;
            }
            return ComponentType(name.Replace("_", ""));
        }

        // The concrete component class of that name (ignoring case) in the assemblies that use the engine.
        internal static Type ComponentType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (componentsByName == null || scannedAssemblies != assemblies.Length)
            {
                componentsByName = ScanComponents(assemblies);
                scannedAssemblies = assemblies.Length;
            }
            Type type;
            componentsByName.TryGetValue(name, out type);
            return type;
        }

        // Concrete component classes of the assemblies that use the engine, by name ignoring case.
        private static Dictionary<string, Type> ScanComponents(Assembly[] assemblies)
        {
            Dictionary<string, Type> map = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            Assembly engine = typeof(Object).Assembly;
            foreach (Assembly assembly in assemblies)
            {
                if (assembly != engine && !References(assembly, engine))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && IsAddable(type) && !map.ContainsKey(type.Name))
                    {
                        map[type.Name] = type;
                    }
                }
            }
            return map;
        }

        private static bool References(Assembly assembly, Assembly engine)
        {
            string engineName = engine.GetName().Name;
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                if (reference.Name == engineName)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Reset()
        {
            prefabTable.Clear();
            fillChain.Clear();
        }
    }
}
