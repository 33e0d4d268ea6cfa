// Stand-in for the Unity engine: a prefab read from a plain JSON .prefab file (the views a job needs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine
{
    // The file is a JSON object, every key optional:
    //   { "layer": 8, "active": true,
    //     "components": [ { "type": "UIButton", "fields": { "onClick": [ { "target": "@", "method": "OnOk" } ] } } ],
    //     "children": [ { "name": "btn_ok", "layer": 8, "active": true, "components": [...], "children": [...] } ] }
    // The root is named after the prefab. Building goes in three steps: the objects and their
    // components (the host's root component first unless a listed one is of its type); then the
    // fields; then the placeholder rules fill what is still null, so they never replace what the
    // file set. "fields" names serialized fields, other public fields or settable properties; the
    // last two are not copied by Instantiate, so they are set again on each clone. Values: numbers,
    // strings, bools, enums (name or number), UnityEngine structs ({ "x": 1, ... }), [Serializable]
    // classes (their fields read the same way), arrays and lists; null (a serialized field set to
    // null stays null, as an empty reference in a prefab does); "@a/b" for a GameObject, Transform or
    // component (the component of that type at the path below the root, added when missing; "@" is
    // the root); { "target": "@path", "method": "Name" } for an EventDelegate (the first
    // MonoBehaviour at path with an instance method Name()), with "parameters": [ { "obj": "@path",
    // "field": "name" } ] for a method Name(x) of as many arguments (each the first component at
    // path with a public field or property of that name; no "field": the object at path). Mistakes
    // throw, naming file and key.
    internal static class PrefabFile
    {
        private static readonly ConditionalWeakTable<Component, List<KeyValuePair<MemberInfo, object>>> unserialized
            = new ConditionalWeakTable<Component, List<KeyValuePair<MemberInfo, object>>>();

        private static readonly string[] NodeKeys = { "name", "layer", "active", "components", "children" };

        internal static bool IsBlank(string text)
        {
            return text == null || text.Trim().TrimStart('\uFEFF').Trim().Length == 0;
        }

        internal static GameObject Build(string name, Type hostRoot, string text, string file)
        {
            Builder builder = new Builder();
            builder.file = file;
            builder.root = GameObject.Create(name, true, true, null);
            bool held = ContentRules.fillHeld;
            try
            {
                JsonDocument document;
                try
                {
                    document = JsonDocument.Parse(text.Trim().TrimStart('\uFEFF'), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                }
                catch (JsonException e)
                {
                    throw builder.Error("", "not valid JSON: " + e.Message);
                }
                using (document)
                {
                    ContentRules.fillHeld = true;
                    builder.BuildNode(builder.root, document.RootElement, hostRoot, "");
                    foreach (Pending pending in builder.pending)
                    {
                        builder.SetFields(pending.component, pending.fields, pending.where);
                    }
                }
                ContentRules.fillHeld = held;
                List<Component> components = new List<Component>();
                Collect(builder.root.m_transform, components);
                foreach (Component component in components)
                {
                    if (!component.m_destroyed && !(component is Transform))
                    {
                        HashSet<FieldInfo> keep;
                        builder.setFields.TryGetValue(component, out keep);
                        ContentRules.FillFields(component, keep);
                    }
                }
                return builder.root;
            }
            catch
            {
                ContentRules.fillHeld = held;
                Object.DestroyImmediate(builder.root);
                throw;
            }
        }

        private static void Collect(Transform transform, List<Component> components)
        {
            components.AddRange(transform.m_gameObject.components);
            foreach (Transform child in transform.children)
            {
                Collect(child, components);
            }
        }

        // Instantiate: what the file set outside the serialized fields is set again on the clone.
        internal static void CopyUnserialized(Component source, Component copy, Dictionary<Object, Object> map)
        {
            // Unity has no counterpart to this step, since a Unity prefab holds only serialized
            // fields and Instantiate copies only those; here the public fields and properties the
            // file set are set again on the clone, each value passed through the same CopyValue as
            // serialized fields with the clone's map, and recorded for the clone so that cloning
            // it passes them on too.
            List<KeyValuePair<MemberInfo, object>> values;
            if (!unserialized.TryGetValue(source, out values))
            {
                return;
            }
            List<KeyValuePair<MemberInfo, object>> copied = new List<KeyValuePair<MemberInfo, object>>();
            foreach (KeyValuePair<MemberInfo, object> pair in values)
            {
                object value = SerializedFields.CopyValue(pair.Value, map, 0);
                SetMember(copy, pair.Key, value);
                copied.Add(new KeyValuePair<MemberInfo, object>(pair.Key, value));
            }
            unserialized.AddOrUpdate(copy, copied);
        }

        private static void SetMember(Component component, MemberInfo member, object value)
        {
            try
            {
                FieldInfo field = member as FieldInfo;
                if (field != null)
                {
                    field.SetValue(component, value);
                }
                else
                {
                    ((PropertyInfo)member).SetValue(component, value);
                }
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        private struct Pending
        {
            internal Component component;
            internal JsonElement fields;
            internal string where;
        }

        private sealed class Builder
        {
            internal string file;
            internal GameObject root;
            internal readonly List<Pending> pending = new List<Pending>();
            // The serialized fields the file set (null included), which the placeholder rules leave as set.
            internal readonly Dictionary<Component, HashSet<FieldInfo>> setFields = new Dictionary<Component, HashSet<FieldInfo>>();

            internal Exception Error(string where, string message)
            {
                return new InvalidOperationException("Prefab file " + file + (where.Length > 0 ? ": " + where : "") + ": " + message);
            }

            internal void BuildNode(GameObject go, JsonElement node, Type hostRoot, string where)
            {
                string at = where.Length == 0 ? "root" : "'" + where + "'";
                if (node.ValueKind != JsonValueKind.Object)
                {
                    throw Error(at, "expected a JSON object");
                }
                foreach (JsonProperty property in node.EnumerateObject())
                {
                    if (Array.IndexOf(NodeKeys, property.Name) < 0 || property.Name == "name" && (object)go == root)
                    {
                        throw Error(at, "unknown key \"" + property.Name + "\" (expected layer, active, components, children"
                            + ((object)go == root ? "; the root is named after the file)" : ", name)"));
                    }
                }
                JsonElement value;
                if (node.TryGetProperty("layer", out value))
                {
                    int layer;
                    if (value.ValueKind != JsonValueKind.Number || !value.TryGetInt32(out layer))
                    {
                        throw Error(at + " key \"layer\"", "expected a whole number");
                    }
                    go.m_layer = layer;
                }
                if (node.TryGetProperty("active", out value))
                {
                    if (value.ValueKind != JsonValueKind.True && value.ValueKind != JsonValueKind.False)
                    {
                        throw Error(at + " key \"active\"", "expected true or false");
                    }
                    go.m_activeSelf = value.GetBoolean();
                }
                if (node.TryGetProperty("components", out value))
                {
                    AddComponents(go, value, hostRoot, at);
                }
                else if (hostRoot != null)
                {
                    go.AddComponent(hostRoot);
                }
                if (node.TryGetProperty("children", out value))
                {
                    if (value.ValueKind != JsonValueKind.Array)
                    {
                        throw Error(at + " key \"children\"", "expected an array");
                    }
                    int index = 0;
                    foreach (JsonElement child in value.EnumerateArray())
                    {
                        string name = "GameObject";
                        JsonElement nameElement;
                        if (child.ValueKind == JsonValueKind.Object && child.TryGetProperty("name", out nameElement))
                        {
                            if (nameElement.ValueKind != JsonValueKind.String || nameElement.GetString().Length == 0 || nameElement.GetString().Contains("/"))
                            {
                                throw Error(at + " children[" + index + "] key \"name\"", "expected a name without '/'");
                            }
                            name = nameElement.GetString();
                        }
                        GameObject childObject = GameObject.Create(name, true, true, go.m_transform);
                        BuildNode(childObject, child, null, where.Length == 0 ? name : where + "/" + name);
                        index++;
                    }
                }
            }

            private void AddComponents(GameObject go, JsonElement list, Type hostRoot, string at)
            {
                if (list.ValueKind != JsonValueKind.Array)
                {
                    throw Error(at + " key \"components\"", "expected an array");
                }
                List<Type> types = new List<Type>();
                int index = 0;
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    string key = at + " components[" + index++ + "]";
                    if (entry.ValueKind != JsonValueKind.Object)
                    {
                        throw Error(key, "expected a JSON object");
                    }
                    foreach (JsonProperty property in entry.EnumerateObject())
                    {
                        if (property.Name != "type" && property.Name != "fields")
                        {
                            throw Error(key, "unknown key \"" + property.Name + "\" (expected type, fields)");
                        }
                    }
                    JsonElement typeName;
                    if (!entry.TryGetProperty("type", out typeName) || typeName.ValueKind != JsonValueKind.String)
                    {
                        throw Error(key + " key \"type\"", "expected a component class name");
                    }
                    Type type = ContentRules.ComponentType(typeName.GetString());
                    if (type == null)
                    {
                        throw Error(key + " key \"type\"", "unknown component type \"" + typeName.GetString() + "\" (a concrete component class of a loaded assembly)");
                    }
                    types.Add(type);
                }
                List<Component> claimed = new List<Component>();
                if (hostRoot != null && !types.Exists(hostRoot.IsAssignableFrom))
                {
                    go.AddComponent(hostRoot);
                }
                index = 0;
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    Type type = types[index];
                    string where = at + " component " + type.Name;
                    index++;
                    // One already there for RequireComponent or as the host's root component is used.
                    Component component = null;
                    foreach (Component existing in go.components)
                    {
                        if (existing.GetType() == type && !claimed.Contains(existing))
                        {
                            component = existing;
                            break;
                        }
                    }
                    if ((object)component == null)
                    {
                        component = go.AddComponent(type);
                    }
                    if ((object)component == null)
                    {
                        throw Error(where, "the component can't be added");
                    }
                    claimed.Add(component);
                    JsonElement fields;
                    if (entry.TryGetProperty("fields", out fields))
                    {
                        pending.Add(new Pending { component = component, fields = fields, where = where });
                    }
                }
            }

            internal void SetFields(Component component, JsonElement fields, string where)
            {
                if (fields.ValueKind != JsonValueKind.Object)
                {
                    throw Error(where + " key \"fields\"", "expected a JSON object");
                }
                foreach (JsonProperty property in fields.EnumerateObject())
                {
                    string key = where + " field \"" + property.Name + "\"";
                    MemberInfo member = FindMember(component.GetType(), property.Name);
                    if (member == null)
                    {
                        throw Error(key, component.GetType().Name + " has no serialized field, public field or settable property of that name");
                    }
                    FieldInfo field = member as FieldInfo;
                    object value = Read(property.Value, field != null ? field.FieldType : ((PropertyInfo)member).PropertyType, key);
                    try
                    {
                        SetMember(component, member, value);
                    }
                    catch (Exception e)
                    {
                        throw Error(key, "setting it failed: " + e.Message);
                    }
                    if (field == null || Array.IndexOf(SerializedFields.Get(component.GetType()), field) < 0)
                    {
                        unserialized.GetOrCreateValue(component).Add(new KeyValuePair<MemberInfo, object>(member, value));
                    }
                    else
                    {
                        HashSet<FieldInfo> set;
                        if (!setFields.TryGetValue(component, out set))
                        {
                            setFields[component] = set = new HashSet<FieldInfo>();
                        }
                        set.Add(field);
                    }
                }
            }

            // A serialized field, else a public field, else a property with a setter; the exact name
            // first, then ignoring case.
            private static MemberInfo FindMember(Type type, string name)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                // The fallback to a case-insensitive match, and accepting public properties at
                // all, have no counterpart in a Unity prefab, whose saved keys are serialized
                // field names matched exactly; here a key "Speed" reaches a field named speed when
                // no member is named exactly Speed.
                foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    foreach (FieldInfo field in SerializedFields.Get(type))
                    {
                        if (string.Equals(field.Name, name, comparison))
                        {
                            return field;
                        }
                    }
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(flags))
                        {
                            if (!field.IsInitOnly && !field.IsLiteral && string.Equals(field.Name, name, comparison))
                            {
                                return field;
                            }
                        }
                        foreach (PropertyInfo property in t.GetProperties(flags))
                        {
                            if (property.GetIndexParameters().Length == 0 && property.GetSetMethod(true) != null && string.Equals(property.Name, name, comparison))
                            {
                                return property;
                            }
                        }
                    }
                }
                return null;
            }

            private object Read(JsonElement element, Type type, string key)
            {
                if (type == typeof(EventDelegate))
                {
                    return ReadDelegate(element, key);
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return ReadReference(element, type, key);
                }
                bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                if (type.IsArray || isList)
                {
                    if (element.ValueKind == JsonValueKind.Null)
                    {
                        // A null array or list stays null; Unity's serializer never leaves a
                        // serialized array or List field null but gives it an empty one.
                        return null;
                    }
                    if (element.ValueKind != JsonValueKind.Array)
                    {
                        throw Error(key, "expected an array");
                    }
                    Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    List<object> items = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(Read(item, itemType, key + "[" + items.Count + "]"));
                    }
                    IList result = type.IsArray ? Array.CreateInstance(itemType, items.Count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (type.IsArray)
                        {
                            result[i] = items[i];
                        }
                        else
                        {
                            result.Add(items[i]);
                        }
                    }
                    return result;
                }
                if (!type.IsValueType && SerializedFields.IsSerializableClass(type) && element.ValueKind == JsonValueKind.Object)
                {
                    return ReadSerializable(element, type, key);
                }
                object converted;
                bool done;
                try
                {
                    done = JsonAssets.TryConvert(element, type, null, 0, out converted);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidOperationException || e is InvalidCastException)
                {
                    throw Error(key, "can't read " + element.GetRawText() + " as " + type.Name + ": " + e.Message);
                }
                if (!done)
                {
                    throw Error(key, "can't read " + element.GetRawText() + " as " + type.Name);
                }
                return converted;
            }

            // A [Serializable] class: its serialized fields by name, read as a component's are
            // (references "@path" included).
            private object ReadSerializable(JsonElement element, Type type, string key)
            {
                object instance = SerializedFields.NewInstance(type);
                FieldInfo[] fields = SerializedFields.Get(type);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    FieldInfo field = Array.Find(fields, f => f.Name == property.Name)
                        ?? Array.Find(fields, f => string.Equals(f.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                    if (field == null)
                    {
                        throw Error(key, type.Name + " has no serialized field \"" + property.Name + "\"");
                    }
                    field.SetValue(instance, Read(property.Value, field.FieldType, key + "." + property.Name));
                }
                return instance;
            }

            private object ReadReference(JsonElement element, Type type, string key)
            {
                if (element.ValueKind == JsonValueKind.Null)
                {
                    return null;
                }
                if (element.ValueKind != JsonValueKind.String)
                {
                    throw Error(key, "expected \"@path\" (a path below the prefab root; \"@\" is the root) or null");
                }
                string path = element.GetString();
                GameObject go = Find(path, key);
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    return go;
                }
                // Fields pointing at assets, such as a material, a ScriptableObject or another
                // prefab, can't be set from the file and throw here, unlike a Unity prefab, whose
                // serialized fields may refer to assets as well as to objects inside it.
                if (!typeof(Component).IsAssignableFrom(type))
                {
                    throw Error(key, "a " + type.Name + " can't be set in a prefab file (only GameObject, Transform and components)");
                }
                Component component = go.GetComponent(type);
                if ((object)component == null)
                {
                    throw Error(key, "no " + type.Name + " at \"" + path + "\"");
                }
                return component;
            }

            private EventDelegate ReadDelegate(JsonElement element, string key)
            {
                if (element.ValueKind == JsonValueKind.Null)
                {
                    return null;
                }
                JsonElement target, method;
                if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty("target", out target) || target.ValueKind != JsonValueKind.String
                    || !element.TryGetProperty("method", out method) || method.ValueKind != JsonValueKind.String)
                {
                    throw Error(key, "expected { \"target\": \"@path\", \"method\": \"Name\" }");
                }
                List<EventDelegate.Parameter> parameters = new List<EventDelegate.Parameter>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (property.Name == "parameters" && property.Value.ValueKind == JsonValueKind.Array)
                    {
                        foreach (JsonElement parameter in property.Value.EnumerateArray())
                        {
                            parameters.Add(ReadParameter(parameter, key + " parameters[" + parameters.Count + "]"));
                        }
                    }
                    else if (property.Name != "target" && property.Name != "method")
                    {
                        throw Error(key, "unknown key \"" + property.Name + "\" (expected target, method, parameters: an array)");
                    }
                }
                string name = method.GetString();
                GameObject go = Find(target.GetString(), key);
                foreach (Component component in go.components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null && ScriptMethods.FindMethod(behaviour.GetType(), name, parameters.Count) != null)
                    {
                        return new EventDelegate(behaviour, name, parameters.ToArray());
                    }
                }
                throw Error(key, "no MonoBehaviour at \"" + target.GetString() + "\" has an instance method " + name + " of " + parameters.Count + " parameters");
            }

            private EventDelegate.Parameter ReadParameter(JsonElement element, string key)
            {
                JsonElement obj, field;
                if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty("obj", out obj) || obj.ValueKind != JsonValueKind.String)
                {
                    throw Error(key, "expected { \"obj\": \"@path\", \"field\": \"name\" }");
                }
                GameObject go = Find(obj.GetString(), key);
                if (!element.TryGetProperty("field", out field))
                {
                    return new EventDelegate.Parameter(go, null);
                }
                string name = field.GetString();
                foreach (Component component in go.components)
                {
                    if (component.GetType().GetProperty(name) != null || component.GetType().GetField(name) != null)
                    {
                        return new EventDelegate.Parameter(component, name);
                    }
                }
                throw Error(key, "no component at \"" + obj.GetString() + "\" has a public field or property " + name);
            }

            // "@a/b": the object at that path below the root, by the names in "children".
            private GameObject Find(string path, string key)
            {
                if (!path.StartsWith("@", StringComparison.Ordinal))
                {
                    throw Error(key, "expected \"@path\" (a path below the prefab root; \"@\" is the root), not \"" + path + "\"");
                }
                Transform transform = root.m_transform;
                foreach (string part in path.Substring(1).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Transform found = null;
                    foreach (Transform child in transform.children)
                    {
                        if (!child.m_destroyed && child.m_gameObject.m_name == part)
                        {
                            found = child;
                            break;
                        }
                    }
                    if ((object)found == null)
                    {
                        throw Error(key, "no object at \"" + path + "\" (\"" + part + "\" is not a child there)");
                    }
                    transform = found;
                }
                return transform.m_gameObject;
            }
        }
    }
}
