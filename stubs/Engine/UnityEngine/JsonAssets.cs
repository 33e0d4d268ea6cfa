// Part of the Unity engine stand-in: a ScriptableObject asset read from a JSON file under Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    // The file is a JSON object whose keys are the names of the asset's serialized fields (as
    // JsonUtility writes them). Numbers, strings, booleans, enums (by number or name), arrays,
    // lists, structs and [Serializable] classes are read; references to other Objects are not.
    internal static class JsonAssets
    {
        internal static void Fill(object target, string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                FillObject(target, document.RootElement, 0);
            }
        }

        private static void FillObject(object target, JsonElement element, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            FieldInfo[] fields = target.GetType().IsValueType && target.GetType().Namespace == "UnityEngine"
                ? target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                : SerializedFields.Get(target.GetType());
            foreach (FieldInfo field in fields)
            {
                JsonElement value;
                if (!TryGetProperty(element, field.Name, out value))
                {
                    continue;
                }
                object converted;
                if (TryConvert(value, field.FieldType, field.GetValue(target), depth, out converted))
                {
                    field.SetValue(target, converted);
                }
            }
        }

        /// <summary>
        /// The exact key is tried first; failing that, the first key that matches the field name
        /// ignoring case is used, so a key "Speed" fills a field named speed, which Unity's
        /// JsonUtility, matching names exactly, would leave unset.
        /// </summary>
        private static bool TryGetProperty(JsonElement element, string name, out JsonElement value)
        {
            if (element.TryGetProperty(name, out value))
            {
                return true;
            }
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = property.Value;
                    return true;
                }
            }
            return false;
        }

        internal static bool TryConvert(JsonElement element, Type type, object existing, int depth, out object result)
        {
            result = null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            if (element.ValueKind == JsonValueKind.Null)
            {
                if (type.IsValueType)
                {
                    return false;
                }
                return true;
            }
            if (type == typeof(string))
            {
                result = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                return true;
            }
            if (type == typeof(bool))
            {
                if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False)
                {
                    result = element.GetBoolean();
                    return true;
                }
                if (element.ValueKind == JsonValueKind.Number)
                {
                    result = element.GetDouble() != 0;
                    return true;
                }
                return false;
            }
            if (type.IsEnum)
            {
                if (element.ValueKind == JsonValueKind.String)
                {
                    result = Enum.Parse(type, element.GetString(), true);
                    return true;
                }
                if (element.ValueKind == JsonValueKind.Number)
                {
                    result = Enum.ToObject(type, element.GetInt64());
                    return true;
                }
                return false;
            }
            if (type.IsPrimitive)
            {
                string text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                if (type == typeof(char))
                {
                    result = text.Length > 0 ? text[0] : '\0';
                    return true;
                }
                result = Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                return true;
            }
            if (type.IsArray)
            {
                if (element.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                Type elementType = type.GetElementType();
                List<object> items = ReadItems(element, elementType, depth);
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                result = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (element.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in ReadItems(element, type.GetGenericArguments()[0], depth))
                {
                    list.Add(item);
                }
                result = list;
                return true;
            }
            if (element.ValueKind == JsonValueKind.Object && depth < SerializedFields.MaxDepth
                && (type.IsValueType && type.Namespace == "UnityEngine" || SerializedFields.IsSerializableClass(type)))
            {
                object instance = existing ?? SerializedFields.NewInstance(type);
                FillObject(instance, element, depth + 1);
                result = instance;
                return true;
            }
            return false;
        }

        private static List<object> ReadItems(JsonElement element, Type itemType, int depth)
        {
            List<object> items = new List<object>();
            foreach (JsonElement item in element.EnumerateArray())
            {
                object converted;
                if (!TryConvert(item, itemType, null, depth, out converted))
                {
                    converted = itemType.IsValueType ? Activator.CreateInstance(itemType) : null;
                }
                items.Add(converted);
            }
            return items;
        }
    }
}
