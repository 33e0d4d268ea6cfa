using UnityEngine;


public class AssetBundleUtil
{
    public static string GetFullPath(RuntimePlatform platform, string assetName, string assetUrl)
    {
        return GetBaseUrl(platform, assetUrl) + assetName + GetPostfix(platform);
    }

    static string GetBaseUrl(RuntimePlatform platform, string assetUrl)
    {
        // A non-empty assetUrl is returned as given on every platform; only the fallback differs.
        // The result is joined to the name directly, so any assetUrl must end with a separator.
        if (RuntimePlatform.IPhonePlayer == platform)
        {
			if(!string.IsNullOrEmpty(assetUrl))
			{
				return assetUrl;
			} 
			else
			{
            	return "file://" + Application.dataPath + "/Raw/";
			}

        }
        else if (RuntimePlatform.Android == platform)
        {       
			if(!string.IsNullOrEmpty(assetUrl))
			{
				return assetUrl;
			} 
			else
			{            
				string productName = Application.dataPath + "!/assets/";             
				// The fallback points inside the app package at dataPath, using a jar URL.
				return "jar:file://" + productName; 
			}
        }

		if(!string.IsNullOrEmpty(assetUrl))
		{
			return assetUrl;
		} 
		else
		{
        	return "file://" + Application.dataPath + "/StreamingAssets/";
		}

    }

    static string GetPostfix(RuntimePlatform platform) 
    {
        // The editors and every platform not listed share "_Default.unity3d".
        if (RuntimePlatform.OSXEditor == platform || RuntimePlatform.WindowsEditor == platform)
        {
            return "_Default.unity3d";
        }
        else if (RuntimePlatform.Android == platform)
        {
            return "_Android.unity3d";
        }
        else if (RuntimePlatform.IPhonePlayer == platform)
        {
            return "_iPhone.unity3d";
        }

        return "_Default.unity3d";
    }
    
    public static string GetOnlyPostfix(RuntimePlatform platform) 
    {
        // Makes the same choice as GetPostfix, without the ".unity3d" extension.
        if (RuntimePlatform.OSXEditor == platform || RuntimePlatform.WindowsEditor == platform)
        {
            return "_Default";
        }
        else if (RuntimePlatform.Android == platform)
        {
            return "_Android";
        }
        else if (RuntimePlatform.IPhonePlayer == platform)
        {
            return "_iPhone";
        }

        return "_Default";
    }
}
