using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Loads the game's assets. Prefabs given by path ("prefabs/PopupUI/ui_popup_common_ok",
/// "Game/LandMine") come from Resources; data tables, characters, effects, stage and UI images come
/// from the asset bundles the Intro downloaded (AssetBundleManager), by asset name. Every asset
/// loaded is kept until ClearCache.
/// </summary>
public class ResourceHelper
{
	/// <summary>
	/// The numbered bundles (AssetDirUnit00{0}, AssetDirIllust00{0}) are looked through from 0 to 9.
	/// </summary>
	private const int MaxBundleNumber = 10;

	private const string EmblemImagePath = "Emblem/";
	private const string CutsceneImagePath = "CutScene/";

	// key: Resources path, or bundle name + ":" + asset name
	private static Dictionary<string, UnityEngine.Object> cacheDic = new Dictionary<string, UnityEngine.Object>();

	#region Resources

	public static GameObject LoadPrefab(string path)
	{
		return LoadResource<GameObject>(path);
	}

	/// <summary>
	/// Drops a prefab from the cache; the name is a Resources path or the asset name given to a
	/// bundle loader (LoadPrologue).
	/// </summary>
	public static void UnLoadPrefab(string path)
	{
		List<string> removeKeys = new List<string>();
		foreach (string key in cacheDic.Keys)
		{
			if (key == path || key.EndsWith(":" + path))
			{
				removeKeys.Add(key);
			}
		}

		for (int i = 0; i < removeKeys.Count; ++i)
		{
			cacheDic.Remove(removeKeys[i]);
		}
	}

	public static GameObject Instantiate(string path)
	{
		return UnityEngine.Object.Instantiate(LoadPrefab(path));
	}

	public static Texture LoadEmblemImage(string name)
	{
		return LoadResource<Texture>(EmblemImagePath + name);
	}

	public static Texture LoadCutsceneImage(string name)
	{
		return LoadResource<Texture>(CutsceneImagePath + name);
	}

	#endregion

	#region Asset bundles

	/// <summary>
	/// The text of a data table, e.g. "ExportCharacter" from the AssetDirJson bundle; null when the
	/// bundle does not hold it.
	/// </summary>
	public static string LoadJsonData(string name)
	{
		return LoadBundleText(AssetBundleManager.BundleNameJson, name);
	}

	public static GameObject LoadGame(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameGame, name) as GameObject;
	}

	public static GameObject LoadFX(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameFX, name) as GameObject;
	}

	public static GameObject LoadUIObject(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameUI, name) as GameObject;
	}

	public static GameObject LoadEmojiObject(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameEmoji, name) as GameObject;
	}

	public static GameObject LoadPrologue(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNamePrologue, name) as GameObject;
	}

	/// <summary>
	/// The text of a novel from the AssetDirNovel bundle; null when the bundle does not hold it.
	/// </summary>
	public static string LoadNovelText(string name)
	{
		return LoadBundleText(AssetBundleManager.BundleNameNovel, name);
	}

	public static GameObject LoadCharacterUnit(string name)
	{
		return LoadNumberedBundleAsset(AssetBundleManager.BundleNameUnit, name) as GameObject;
	}

	/// <summary>
	/// Loads a character from its unit bundle without waiting; onLoad gets null when no unit bundle
	/// holds it.
	/// </summary>
	public static void LoadCharacterUnitAsync(string name, Action<GameObject> onLoad)
	{
		string bundleName = FindNumberedBundleName(AssetBundleManager.BundleNameUnit, name);
		if (bundleName == null)
		{
			onLoad(null);
			return;
		}

		AssetBundleManager.Instance.LoadAsync<GameObject>(bundleName, name, asset =>
		{
			onLoad(asset as GameObject);
		});
	}

	public static Texture LoadCharacterImage(string name)
	{
		return LoadNumberedBundleAsset(AssetBundleManager.BundleNameIllust, name) as Texture;
	}

	public static Texture LoadCharacterIcon(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameIcon, name) as Texture;
	}

	public static Texture LoadStageImage(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameStage, name) as Texture;
	}

	public static Texture LoadNovelImage(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameNovel, name) as Texture;
	}

	public static Texture LoadUIImage(string name)
	{
		return LoadBundleAsset(AssetBundleManager.BundleNameUI, name) as Texture;
	}

	#endregion

	public static void ClearCache()
	{
		cacheDic.Clear();
	}

	/// <summary>
	/// The asset cached under key, or else the one load gives, cached when there is one.
	/// </summary>
	private static UnityEngine.Object LoadCached(string key, Func<UnityEngine.Object> load)
	{
		UnityEngine.Object asset;
		if (cacheDic.TryGetValue(key, out asset) && asset != null)
		{
			return asset;
		}

		asset = load();
		if (asset != null)
		{
			cacheDic[key] = asset;
		}
		return asset;
	}

	private static T LoadResource<T>(string path) where T : UnityEngine.Object
	{
		return LoadCached(path, () => Resources.Load<T>(path)) as T;
	}

	private static UnityEngine.Object LoadBundleAsset(string bundleName, string assetName)
	{
		return LoadCached(bundleName + ":" + assetName, () => AssetBundleManager.Instance.Load(bundleName, assetName));
	}

	/// <summary>
	/// The text of a TextAsset in the bundle; null when the bundle does not hold it.
	/// </summary>
	private static string LoadBundleText(string bundleName, string assetName)
	{
		TextAsset textAsset = LoadBundleAsset(bundleName, assetName) as TextAsset;
		if (textAsset == null)
		{
			return null;
		}
		return textAsset.text;
	}

	private static UnityEngine.Object LoadNumberedBundleAsset(string bundleNameFormat, string assetName)
	{
		string bundleName = FindNumberedBundleName(bundleNameFormat, assetName);
		if (bundleName == null)
		{
			return null;
		}
		return LoadBundleAsset(bundleName, assetName);
	}

	/// <summary>
	/// The first registered bundle of the numbered family that holds the asset.
	/// </summary>
	private static string FindNumberedBundleName(string bundleNameFormat, string assetName)
	{
		AssetBundleManager assetManager = AssetBundleManager.Instance;
		for (int i = 0; i < MaxBundleNumber; ++i)
		{
			string bundleName = string.Format(bundleNameFormat, i);
			AssetBundle bundle = assetManager.GetAssetBundle(bundleName);
			if (bundle != null && bundle.Contains(assetName))
			{
				return bundleName;
			}
		}
		return null;
	}
}
