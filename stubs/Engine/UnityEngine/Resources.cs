// Stand-in for the Unity engine (UnityEngine.Resources), written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Reads EngineHost.ResourcesPath. A path names a file without its extension (any extension,
    // folders and names matched ignoring case):
    //  - TextAsset: the file's text; null without a file;
    //  - a ScriptableObject type: a new instance filled from the file as JSON; null without a file;
    //  - GameObject or a component type: the content prefab built from a .prefab file (see
    //    PrefabFile), a blank one without a file or for an empty file, or its component of that type;
    //  - other asset types (Texture2D, Sprite, AudioClip, Material, ...): a blank placeholder;
    //  - no type: a TextAsset for a text file, a placeholder for an image or a sound, else (a .prefab
    //    file or none) the prefab.
    // The same path and type give the same object until UnloadAsset or EngineHost.Reset.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" };
        private static readonly string[] SoundExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            string normalized = path.Replace('\\', '/').Trim('/');
            string key = normalized.ToLowerInvariant() + "|" + type.FullName;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Object asset = LoadAsset(normalized, type);
            if (asset != null)
            {
                cache[key] = asset;
            }
            return asset;
        }

        private static Object LoadAsset(string path, Type type)
        {
            string name = ContentRules.LastPart(path);
            string file = FindFile(path);
            if (type == typeof(TextAsset))
            {
                return file == null ? null : ReadText(file, name);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null || type.IsAbstract)
                {
                    return null;
                }
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                JsonAssets.Fill(asset, File.ReadAllText(file));
                asset.m_name = name;
                return asset;
            }
            if (type == typeof(GameObject))
            {
                return Prefab(path);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Prefab(path).GetComponent(type);
            }
            if (type == typeof(Object))
            {
                string extension = file == null ? null : Path.GetExtension(file).ToLowerInvariant();
                if (extension == null || extension == ".prefab")
                {
                    return Prefab(path);
                }
                if (Array.IndexOf(ImageExtensions, extension) >= 0)
                {
                    return ContentRules.Placeholder(typeof(Texture2D), name);
                }
                if (Array.IndexOf(SoundExtensions, extension) >= 0)
                {
                    return ContentRules.Placeholder(typeof(AudioClip), name);
                }
                return ReadText(file, name);
            }
            return ContentRules.Placeholder(type, name);
        }

        // One prefab per path, whatever type it is loaded as.
        private static GameObject Prefab(string path)
        {
            string key = path.ToLowerInvariant() + "|prefab";
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null)
            {
                return (GameObject)cached;
            }
            string file = FindFile(path);
            if (file != null && !file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                file = Path.ChangeExtension(file, ".prefab");
                file = File.Exists(file) ? file : null;
            }
            GameObject prefab = ContentRules.MakePrefab(path, file == null ? null : File.ReadAllText(file), file == null ? null : "\"" + file + "\"");
            cache[key] = prefab;
            return prefab;
        }

        private static TextAsset ReadText(string file, string name)
        {
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.m_name = name;
            return asset;
        }

        // The file for the path, any extension; exact case first, then ignoring case.
        private static string FindFile(string path)
        {
            string directory = EngineHost.ResourcesPath;
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory) || path.Length == 0)
            {
                return null;
            }
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                directory = FindEntry(Directory.GetDirectories(directory), parts[i], false);
                if (directory == null)
                {
                    return null;
                }
            }
            return FindEntry(Directory.GetFiles(directory), parts[parts.Length - 1], true);
        }

        private static string FindEntry(string[] entries, string name, bool withoutExtension)
        {
            Array.Sort(entries, StringComparer.Ordinal);
            string match = null;
            foreach (string entry in entries)
            {
                string entryName = withoutExtension ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
                if (withoutExtension && entry.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (entryName == name)
                {
                    return entry;
                }
                if (match == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase))
                {
                    match = entry;
                }
            }
            return match;
        }

        // The asset is dropped from the cache; the next Load makes it again.
        public static void UnloadAsset(Object assetToUnload)
        {
            if ((object)assetToUnload == null)
            {
                return;
            }
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> pair in cache)
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    keys.Add(pair.Key);
                }
            }
            foreach (string key in keys)
            {
                cache.Remove(key);
            }
        }

        internal static void Reset()
        {
            cache.Clear();
        }
    }
}
