// Stand-in for the Unity engine (UnityEngine.AssetBundle, UnityEngine.AssetBundleRequest), written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    // A bundle is a zip archive; each file in it is an asset, found by its name with or without the
    // extension, ignoring case and folders. What a file loads as goes by its extension:
    //  - .png .jpg .jpeg .tga .psd .gif .bmp: a blank Texture2D of the image's size (as a Sprite when
    //    a Sprite is asked for);
    //  - .wav .ogg .mp3 .aif .aiff: a silent AudioClip of the sound's length;
    //  - .prefab: a content prefab built from the file (see PrefabFile; blank when the file is
    //    empty), or its component when a component type is asked for;
    //  - .mat: a blank Material;
    //  - anything else (.json, .txt, .bytes, ...): a TextAsset with the file's text.
    // Asking for a type the asset is not gives null. The same file gives the same object until Unload.
    public sealed class AssetBundle : Object
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" };
        private static readonly string[] SoundExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

        private readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        private AssetBundle()
        {
        }

        // null, with an error logged, when the data is no zip archive.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary, false), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        MemoryStream data = new MemoryStream();
                        using (Stream stream = entry.Open())
                        {
                            stream.CopyTo(data);
                        }
                        bundle.entries.Add(new KeyValuePair<string, byte[]>(entry.FullName.Replace('\\', '/'), data.ToArray()));
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The AssetBundle can't be loaded: its data is not an asset bundle.");
                return null;
            }
            bundle.name = "";
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        // Loads at once; the request is already done.
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest(LoadAsset(name, type ?? typeof(Object)));
            request.SetDone();
            return request;
        }

        // The files' paths in the archive, in lower case.
        public string[] GetAllAssetNames()
        {
            string[] names = new string[entries.Count];
            for (int i = 0; i < entries.Count; i++)
            {
                names[i] = entries[i].Key.ToLowerInvariant();
            }
            return names;
        }

        public bool Contains(string name)
        {
            return Find(name) >= 0;
        }

        // Frees the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    DestroyImmediate(asset);
                }
                foreach (Object sprite in sprites.Values)
                {
                    DestroyImmediate(sprite);
                }
            }
            entries.Clear();
            loaded.Clear();
            sprites.Clear();
            DestroyImmediate(this);
        }

        private Object LoadAsset(string name, Type type)
        {
            int index = Find(name);
            if (index < 0)
            {
                return null;
            }
            string path = entries[index].Key;
            Object asset;
            if (!loaded.TryGetValue(path, out asset) || asset == null)
            {
                asset = MakeAsset(path, entries[index].Value);
                loaded[path] = asset;
            }
            if (type == null || type.IsInstanceOfType(asset))
            {
                return asset;
            }
            Texture2D texture = asset as Texture2D;
            if (type == typeof(Sprite) && texture != null)
            {
                Sprite sprite;
                if (!sprites.TryGetValue(path, out sprite) || sprite == null)
                {
                    sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprites[path] = sprite;
                }
                return sprite;
            }
            GameObject prefab = asset as GameObject;
            if (prefab != null && typeof(Component).IsAssignableFrom(type))
            {
                return prefab.GetComponent(type);
            }
            return null;
        }

        // The entry whose file name, with or without its extension, is the last part of name (case ignored).
        private int Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }
            string wanted = ContentRules.LastPart(name);
            for (int i = 0; i < entries.Count; i++)
            {
                string file = ContentRules.LastPart(entries[i].Key);
                if (string.Equals(file, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static Object MakeAsset(string path, byte[] data)
        {
            string file = ContentRules.LastPart(path);
            string name = Path.GetFileNameWithoutExtension(file);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (Array.IndexOf(ImageExtensions, extension) >= 0)
            {
                int width, height;
                asset = ImageCodec.TryReadSize(data, out width, out height) ? new Texture2D(width, height) : new Texture2D();
            }
            else if (Array.IndexOf(SoundExtensions, extension) >= 0)
            {
                asset = AudioClip.FromData(data);
            }
            else if (extension == ".prefab")
            {
                return ContentRules.MakePrefab(name, Encoding.UTF8.GetString(data), "\"" + path + "\" (in an asset bundle)");
            }
            else if (extension == ".mat")
            {
                asset = new Material((Shader)null);
            }
            else
            {
                asset = new TextAsset(data);
            }
            asset.name = name;
            return asset;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object m_Asset;

        internal AssetBundleRequest(Object asset)
        {
            m_Asset = asset;
        }

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
