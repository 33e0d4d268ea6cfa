/*
 * Keeps Unity asset bundles loaded under a bundle name and counts the holders of each one. It
 * fetches bundles through WWW, either from Unity's versioned cache or the network, or reads them
 * from a file, then loads single assets out of them and keeps those assets. It also wraps bundle
 * bytes in a header plus AES encryption. Download is the hub: LoadStreamingAssetBundleList and
 * DownloadGameResources pass it names one at a time, and it records each fetched bundle in
 * assetReferenceDic. The coroutines share four dictionaries, two of which track work in flight so
 * that a second caller waits for that work instead of repeating it. Load needs its bundle recorded
 * first, and FreeAsset or FreeAllAssets give back what Download or LoadAssetBundleFile took.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class AssetBundleManager : Singleton<AssetBundleManager>
{
	#region AssetBundle Name List

	public const string BundleNameEmoji				= "AssetDirEmoji";
	public const string BundleNameIcon				= "AssetDirIcon";
	/// <summary>
	/// Names holding {0} are format strings: string.Format(BundleNameIllust, 3) gives
	/// "AssetDirIllust003", while 12 gives "AssetDirIllust0012", because the two zeros are fixed
	/// text.
	/// </summary>
	public const string BundleNameIllust			= "AssetDirIllust00{0}";
	public const string BundleNameJson				= "AssetDirJson";
	public const string BundleNameNovel				= "AssetDirNovel";
	public const string BundleNameSndBGM			= "AssetDirSndBGM";
	public const string BundleNameSndEFT			= "AssetDirSndEFT";
	public const string BundleNameSndSkill			= "AssetDirSndSkill";
	public const string BundleNameSndStart			= "AssetDirSndStart";
	public const string BundleNameSndUI				= "AssetDirSndUI";
	public const string BundleNameSndV				= "AssetDirSndV{0}";
	public const string BundleNameStage				= "AssetDirStage";
	public const string BundleNameUnit				= "AssetDirUnit00{0}";

	public const string BundleNameFX				= "AssetDirFX";
	public const string BundleNameGame				= "AssetDirGame";
	public const string BundleNamePrologue			= "AssetDirPrologue";
	public const string BundleNameUI				= "AssetDirUI";

	#endregion

	public delegate void OnDownloadProgress(float progress);
	public delegate void OnDownloadProgressCount(int index, float progress);
	public delegate void OnFinishDownload(bool success, string error_msg);
	public delegate void OnFinshLoadDelegate(UnityEngine.Object asset);

	public static bool UseCachedAssetBundle = true;

	[Serializable]
	public class AssetBundleReference : IDisposable
	{
		public AssetBundle bundle;
		[SerializeField]
		private int count;

		public AssetBundleReference(AssetBundle bundle)
		{
			this.bundle = bundle;
			count = 0;
		}
		
		/// <summary>
		/// Returns the count after adding one. A new reference starts at 0, so its first Increase
		/// returns 1.
		/// </summary>
		public int Increase()
		{
			return ++count;
		}

		/// <summary>
		/// When the count reaches zero or below, Dispose runs and bundle becomes null, which other
		/// methods check to spot an unloaded entry. For example, a count of 1 drops to 0, the
		/// bundle is unloaded and 0 is returned.
		/// </summary>
		public int Decrease()
		{
			--count;
			if (count <= 0)
			{
				Dispose();
			}
			return count;
		}

		/// <summary>
		/// Unload(false) frees the bundle's data but leaves objects already loaded from it alive. A
		/// second call does nothing because bundle is already null.
		/// </summary>
		public void Dispose()
		{
			if (bundle != null)
			{
				bundle.Unload(false);
				bundle = null;
			}
		}
	}

	// dic -> key: bundleName
	private Dictionary<string, AssetBundleReference> assetReferenceDic = new Dictionary<string, AssetBundleReference>();

	// prgress check dic -> key: bundleName
	private Dictionary<string, WWW> loadingAssetBunldeDic = new Dictionary<string, WWW>();

	// loading check dic -> key: bundleName:assetName
	private Dictionary<string, UnityEngine.Object> loadedAssetDic = new Dictionary<string, UnityEngine.Object>();

	// request check dic -> key: bundleName:assetName = bundleName:assetName
	private Dictionary<string, AssetBundleRequest> loadingRequestDic = new Dictionary<string, AssetBundleRequest>();

	/// <summary>
	/// Any ".unity3d" after the first character counts, not only at the end: "a.unity3d.bak" gives
	/// true, while a URL that begins with ".unity3d" gives false.
	/// </summary>
	public static bool IsAssetBundle(string url)
	{
		if (url.LastIndexOf(".unity3d") > 0)
		{
			return true;
		}

		return false;
	}

	public static string GetBundleName(string url)
	{
		if (IsAssetBundle(url))
		{
			string file_name = Path.GetFileName(url);
			return file_name.Replace("_Android.unity3d", string.Empty);
		}

		return Path.GetFileNameWithoutExtension(url);
	}

	public override void Init()
	{
	}


	public void LoadEditorAssetBundleList()
	{
	}



	/// <summary>
	/// Builds each path as streamingAssetsPath + "/" + name + "_Android.unity3d" and downloads the
	/// bundles one after another. Blank names are skipped and a null list does nothing. No
	/// callbacks are passed, so failures go unreported.
	/// </summary>
	public IEnumerator LoadStreamingAssetBundleList(string[] bundleNameList, int asset_version = 1)
	{
		string bundleName = null;
		string bundleFullPath = null;
		string preFixName = "Android.unity3d";
		string streaming_path = Application.streamingAssetsPath;

		if(bundleNameList != null)
		{
			for(int i=0; i<bundleNameList.Length; ++i)
			{
				bundleName = bundleNameList[i].Trim();
				
				if(string.IsNullOrEmpty(bundleName))
					continue;

				bundleFullPath = string.Format("{0}/{1}_{2}", streaming_path, bundleName, preFixName);
				yield return StartCoroutine(Download(bundleName, bundleFullPath, asset_version, null, null));
			}
		}
	}

	/// <summary>
	/// Reads the whole file at once and records the bundle with one reference. A name that is
	/// already recorded returns true without adding a reference, or false if its bundle was
	/// unloaded.
	/// </summary>
	public bool LoadAssetBundleFile(string bundleName, string bundlePath)
	{
		if(assetReferenceDic.ContainsKey(bundleName))
		{
			// check for unloaded bundle
			if( assetReferenceDic[bundleName].bundle == null)
				return false;
		}
		else
		{
			AssetBundle bundle = AssetBundle.LoadFromMemory(File.ReadAllBytes(bundlePath));

			if(bundle == null)
				return false;

			if(assetReferenceDic.ContainsKey(bundleName))
			{
				assetReferenceDic[bundleName].Increase();
			}
			else
			{
				AssetBundleReference assetReference = new AssetBundleReference(bundle);
				
				assetReferenceDic.Add(bundleName, assetReference);
				
				assetReference.Increase();
			}
		}
		
		return true;
	}

	/// <summary>
	/// Downloads the entries in list order and stops at the first failure, passing its error to
	/// onFinishDownload(false). Success is reported only after every entry succeeds, or at once for
	/// a null list. The progress callback gets the entry index and that bundle's progress.
	/// </summary>
	public IEnumerator DownloadGameResources(List<ApiResourceVersion> urlList, OnFinishDownload onFinishDownload, OnDownloadProgressCount onDownloadProgressCount = null)
	{
		if(urlList != null)
		{
			int resListCount = urlList.Count;
			string bundleName = null;
			ApiResourceVersion res_version;

			for (int i = 0; i < resListCount; ++i )
			{
				bool isSuccess = false;
				string error_message = null;

				res_version = urlList[i];
				bundleName = GetBundleName(res_version.url);

				yield return StartCoroutine(Download(bundleName, res_version.url, res_version.VersionInt,
				(bool success, string error_msg) =>
				{
					isSuccess = success;
					error_message = error_msg;
				},
				(float progress) =>
				{
					if(onDownloadProgressCount != null)
						onDownloadProgressCount(i, progress);
				}));

				// isSuccess is set by the finish callback, which Download calls before it ends on
				// every path except a registered bundle that is null with no callback given.
				if (!isSuccess)
				{
					if (onFinishDownload != null)
						onFinishDownload(false, error_message);

					yield break;
				}
			}
		}

		if (onFinishDownload != null)
			onFinishDownload(true, null);
	}

	/// <summary>
	/// Three cases: already registered, reported at once without waiting; another coroutine is
	/// downloading the same name, so wait for it and report its result; otherwise start the
	/// download here. Each success takes one reference, which the caller drops with FreeAsset.
	/// </summary>
	public IEnumerator Download(string bundleName, string url, int cachedVersion, OnFinishDownload onFinishDownload, OnDownloadProgress onDownloadProgress)
	{
		if (assetReferenceDic.ContainsKey(bundleName))
		{
			// A recorded bundle still in memory counts as an instant success and takes a new
			// reference.
			if( assetReferenceDic[bundleName].bundle != null)
			{
				assetReferenceDic[bundleName].Increase();
				if (onFinishDownload != null)
					onFinishDownload(true, null);
			}
			else
			{
				string error_msg = "Downloaded data but the actual data is null.";
				if (onFinishDownload != null)
					onFinishDownload(false, error_msg);
			}
		}
		else if (loadingAssetBunldeDic.ContainsKey(bundleName))
		{
			// WWW LoadAndCache 사용 중 -> 자원 다운로드 및 캐시 데이타 사용
			// wait..
			while (loadingAssetBunldeDic.ContainsKey(bundleName))
			{
				// Each frame this reports the other coroutine's progress, until that coroutine
				// removes its entry from loadingAssetBunldeDic.
				if(onDownloadProgress != null)
					onDownloadProgress(GetDownloadProgress(bundleName));

				yield return 0;
			}

			// The other download may have failed and recorded nothing, so the result is checked
			// again here.
			if (assetReferenceDic.ContainsKey(bundleName) && assetReferenceDic[bundleName].bundle != null)
			{
				assetReferenceDic[bundleName].Increase();
				if (onFinishDownload != null)
					onFinishDownload(true, null);
			}
			else
			{
				string error_msg = "Downloaded data but the actual data is null.";
				if (onFinishDownload != null)
					onFinishDownload(false, error_msg);
			}
		}
		else
		{
			// download real
			WWW downloadingWWW = null;

			if(UseCachedAssetBundle)
			{
				// wait until cache become ready
				while (!Caching.ready)
				{
					// The Caching API can only be used once Caching.ready is true.
					yield return 0;
				}

				if (Caching.IsVersionCached(url, cachedVersion))
				{
					// Marks the cached copy as recently used, so cache cleanup by age is less
					// likely to remove it.
					Caching.MarkAsUsed(url, cachedVersion);
				}

				// With a version number not yet cached for this URL, the bundle is downloaded
				// again and then stored under that version.
				downloadingWWW = WWW.LoadFromCacheOrDownload(url, cachedVersion);
			}
			else
			{
				downloadingWWW = new WWW(url);
			}

			// The entry is added before waiting, so concurrent calls for the same name take the
			// waiting branch above. Those branches also rule out a duplicate key here.
			loadingAssetBunldeDic.Add(bundleName, downloadingWWW);

			string www_error = null;

			// wait for finish
			if (onDownloadProgress == null)
			{
				// With no progress callback, the WWW is yielded to directly and no timeout is
				// applied.
				yield return downloadingWWW;
			}
			else
			{
				// Each frame the current progress and the limit 15f go to FGTimeOut. If it reports
				// a timeout, the loop ends with "Request Timeout" as the error.
				FGTimeOut timeOut = new FGTimeOut();

				// 요청 시작 후 진행 체크. 일정 수준 변화가 없다면 타임 아웃 처리.
				while(!downloadingWWW.isDone)
				{
					float www_progress = downloadingWWW.progress;

					// 타임 아웃 체크
					if (timeOut.isTimeout(www_progress, 15f))
					{
						www_error = "Request Timeout";
						break;
					}

					onDownloadProgress(www_progress);
					yield return null;
				}
			}

			// Removed before the result is checked, so waiting coroutines wake on the next frame
			// whether the download worked or failed.
			loadingAssetBunldeDic.Remove(bundleName);

			// A timeout message takes the place of the WWW's own error.
			if (www_error == null)
				www_error = downloadingWWW.error;

			// On failure nothing is recorded, so a later call for this name starts a new download.
			if (!string.IsNullOrEmpty(www_error) || downloadingWWW.assetBundle == null)
			{
				if (onFinishDownload != null)
					onFinishDownload(false, www_error);
			}
			else
			{
				// asset bundle reference 
				AssetBundle assetBundle = downloadingWWW.assetBundle;

				if(assetReferenceDic.ContainsKey(bundleName))
				{
					assetReferenceDic[bundleName].Increase();
				}
				else
				{
					AssetBundleReference assetReference = new AssetBundleReference( assetBundle);

					assetReferenceDic.Add(bundleName, assetReference);

					assetReference.Increase();
				}

				if (onFinishDownload != null)
					onFinishDownload(true, null);
			}

			downloadingWWW = null;
		}
	}

	// for web
	public IEnumerator Load<T>(string bundleName, string assetName, OnFinshLoadDelegate onFinishLoad)
	{
		// The key joins the bundle and asset names with a colon, e.g. "AssetDirUI:Title".
		string assetKey = bundleName + ":" + assetName;
		
		// cache check
		if (loadedAssetDic.ContainsKey(assetKey))
		{
			// Only assets that are not null are ever stored, so a stored key always yields its
			// asset to the callback.
			if (loadedAssetDic[assetKey] != null && onFinishLoad != null)
			{
				onFinishLoad(loadedAssetDic[assetKey]);
			}
		}
		else if (loadingRequestDic.ContainsKey(assetKey))
		{
			// Another coroutine is already loading this asset, so this one polls each frame and
			// then reads that coroutine's stored result.
			while (loadingRequestDic.ContainsKey(assetKey))
			{
				yield return 0;
			}

			if (loadedAssetDic.ContainsKey(assetKey) && loadedAssetDic[assetKey] != null)
			{
				if (onFinishLoad != null)
					onFinishLoad(loadedAssetDic[assetKey]);
			}
		}
		else
		{
			// download asset bunlde must be completed
			// asset bundle get
			if (!assetReferenceDic.ContainsKey(bundleName))
				yield break;

			// The bundle must already be recorded by Download or LoadAssetBundleFile; otherwise
			// the coroutine ended above without calling back.
			AssetBundle bundle = assetReferenceDic[bundleName].bundle;

			AssetBundleRequest assetRequest = bundle.LoadAssetAsync(assetName, typeof (T));
			
			// Recorded so that concurrent Load calls for the same key wait instead of issuing a
			// second request.
			loadingRequestDic.Add(assetKey, assetRequest);

			while (!assetRequest.isDone)
			{
				yield return 0;
			}
			
			loadingRequestDic.Remove(assetKey);

			// A failed load stores nothing and skips the callback, so a later call tries again.
			if (assetRequest.asset != null)
			{
				if (!loadedAssetDic.ContainsKey(assetKey))
				{
					loadedAssetDic.Add(assetKey, assetRequest.asset);
				}

				if (onFinishLoad != null)
					onFinishLoad(loadedAssetDic[assetKey]);
			}
		}
	}
	
	// for web
	public IEnumerator Load<T>(string bundleName, string[] assetNames, OnFinshLoadDelegate onFinishLoad)
	{
		// Each asset is loaded as a nested coroutine, one after another in array order, with one
		// callback per asset found.
		foreach (string assetName in assetNames)
		{
			yield return Load<T>(bundleName, assetName, onFinishLoad);
		}
	}
	
	// for web
	public IEnumerator Load<T>(string bundleName, List<string> assetNames, OnFinshLoadDelegate onFinishLoad)
	{
		foreach (string assetName in assetNames)
		{
			yield return Load<T>(bundleName, assetName, onFinishLoad);
		}
	}

	// for web
	public void LoadAsync<T>(string bundleName, string assetName, OnFinshLoadDelegate onFinishLoad)
	{
		// Starts the load and returns at once; the asset arrives only through the callback.
		StartCoroutine(Load<T>(bundleName, assetName, onFinishLoad));
	}
	
	// for web
	public UnityEngine.Object Load(string bundleName, string assetName)
	{
		// Loads synchronously and neither reads nor fills loadedAssetDic. It returns null when the
		// bundle is not recorded or lacks the asset.
		if (assetReferenceDic.ContainsKey(bundleName))
		{
			if (assetReferenceDic[bundleName].bundle.Contains(assetName))
				return assetReferenceDic[bundleName].bundle.LoadAsset(assetName);
			else
				return null;
		}
		else
			return null;
	}
	
	/// <summary>
	/// Returns 0 when no download of this name is running, and is capped at 1.
	/// </summary>
	public float GetDownloadProgress(string bundleName)
	{
		float progress = 0.0f;
		
		if (loadingAssetBunldeDic.ContainsKey(bundleName))
		{
			WWW bundle = loadingAssetBunldeDic[bundleName];
			
			if (bundle != null)
			{
				progress = bundle.progress;
				
				if (progress >= 1.0f)
				{
					progress = 1.0f;
				}
			}
		}
		
		return progress;
	}
	
	/// <summary>
	/// Returns 0 when no request for this asset is running, and is capped at 1.
	/// </summary>
	public float GetLoadProgress(string bundleName, string assetName)
	{
		float progress = 0.0f;
		string assetKey = bundleName + ":" + assetName;
		
		if (loadingRequestDic.ContainsKey(assetKey))
		{
			AssetBundleRequest request = loadingRequestDic[assetKey];
			
			if (request != null)
			{
				progress = request.progress;
				
				if (progress >= 1.0f)
				{
					progress = 1.0f;
				}
			}
		}
		
		return progress;
	}

	/// <summary>
	/// Can return null for a name whose entry remains after its bundle was unloaded.
	/// </summary>
	public AssetBundle GetAssetBundle(string bundleName)
	{
		AssetBundleReference assetRef;
		
		if (assetReferenceDic.TryGetValue(bundleName, out assetRef))
			return assetRef.bundle;
		return null;
	}

	/// <summary>
	/// Drops every reference of each bundle. Keys are copied first because FreeAsset removes
	/// entries from the dictionary being iterated.
	/// </summary>
	public void FreeAllAssets()
	{
		// Keys are copied first because FreeAsset removes entries from the dictionary being
		// walked.
		List<string> removeKeys = new List<string> ();
		foreach (KeyValuePair<string, AssetBundleReference> item in assetReferenceDic) {
			removeKeys.Add(item.Key);
		}

		foreach (string item in removeKeys) {
			while (assetReferenceDic.ContainsKey(item))
				FreeAsset(item);
		}
	}
	
	/// <summary>
	/// Drops one reference. When the count falls to zero or below, the entry is removed, so the
	/// next Download or LoadAssetBundleFile for that name loads the bundle again.
	/// </summary>
	public void FreeAsset(string item)
	{
		if (assetReferenceDic.ContainsKey(item))
		{
			AssetBundleReference assetRef = assetReferenceDic[item];
			
			if (assetRef.Decrease() <= 0)
			{
				// delte memory data - asset data
				if (assetReferenceDic[item].bundle)
				{
					assetReferenceDic[item].bundle.Unload(true);
				}
				// delete reference
				assetReferenceDic.Remove(item);
			}
		}
	}

	private void OnDestroy()
	{
		// Releases every bundle when the singleton's component is destroyed.
		FreeAllAssets();
	}

	#region encrpt file

	/// <summary>
	/// Marker bytes that AssetEncrypt writes in front of the encrypted data and AssetDecrypt looks
	/// for.
	/// </summary>
	private const string FileCryptHeader = "LannoviaData";

	/// <summary>
	/// 파일이 asset bundle인지 확인
	/// </summary>
	public static bool IsHeaderAssetBundle(byte[] dataBytes)
	{
		if(dataBytes == null)
		{
			return false;
		}

		// Compares the first five bytes with "Unity". Data must be longer than five bytes, so
		// input that is exactly "Unity" gives false.
		byte[] encHeader = System.Text.Encoding.Default.GetBytes("Unity");
		if (dataBytes.Length <= encHeader.Length)
		{
			return false;
		}

		// header check
		for (int i = 0; i < encHeader.Length; ++i)
		{
			if (dataBytes[i] != encHeader[i])
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// The output is the header bytes followed by FGCrypt's AES output, made with CryptDataKey and
	/// a size argument of 256.
	/// </summary>
	public static byte[] AssetEncrypt(byte[] dataBytes)
	{
		// 파일 헤더 추가
		byte[] encHeader = System.Text.Encoding.Default.GetBytes(FileCryptHeader);
		// 데이터 암호화
		byte[] cryptData = FGCrypt.AesEncrypt(dataBytes, FGCrypt.CryptDataKey, 256);
		// 헤더 + 암호화 데이터
		MemoryStream stream = new MemoryStream();

		stream.Write(encHeader, 0, encHeader.Length);
		stream.Write(cryptData, 0, cryptData.Length);
		stream.Flush();

		byte[] newBytes = stream.ToArray();
		stream.Close();
		stream = null;
		
		return newBytes;
	}

	/// <summary>
	/// Data that is no longer than the header, or does not start with it, comes back unchanged, so
	/// plain bundles pass through. Only marked data is stripped and decrypted.
	/// </summary>
	public static byte[] AssetDecrypt(byte[] dataBytes)
	{
		if(dataBytes == null)
		{
			return null;
		}

		// header check
		byte[] encHeader = System.Text.Encoding.UTF8.GetBytes(FileCryptHeader);
		
		int totalLen = dataBytes.Length;

		if (totalLen <= encHeader.Length)
		{
			return dataBytes;
		}

        for (int i = 0; i < encHeader.Length; ++i)
		{
			if (dataBytes[i] != encHeader[i])
			{
				return dataBytes;
			}
		}
		
		// header remove
		MemoryStream hStream = new MemoryStream(dataBytes, encHeader.Length, totalLen - encHeader.Length);
		
		// The stream was built over just the bytes after the header, so ToArray copies only the
		// encrypted part.
		byte[] encryptBytes = hStream.ToArray();	
		hStream.Close();
		hStream = null;
		
		// decrypt
		byte[] data = FGCrypt.AesDecrypt(encryptBytes, FGCrypt.CryptDataKey, 256);
		
		return data;
	}

	/// <summary>
	/// FileMode.Create overwrites any existing file at the path.
	/// </summary>
	public static void FileWriteAssetEncrypt(string path, byte[] bundleData)
	{
		byte[] newBytes = AssetEncrypt(bundleData);
		
		// file write
		FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write);
		stream.Write(newBytes, 0, newBytes.Length);
		stream.Flush();
		stream.Close();
		stream = null;
		newBytes = null;
	}

	/// <summary>
	/// Reads the whole file and passes it to AssetDecrypt, so an unmarked file comes back as its
	/// raw bytes.
	/// </summary>
	public static byte[] FileReadAssetDecrypt(string path)
	{
		FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);

		if(stream != null)
		{
			byte[] encryptBytes = new byte[stream.Length];
			stream.Read(encryptBytes, 0, encryptBytes.Length);
			stream.Close();
			stream = null;

			return AssetDecrypt(encryptBytes);
		}
		else
		{
			return null;
		}
	}
	#endregion
}
