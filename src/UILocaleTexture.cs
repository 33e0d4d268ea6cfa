/*
 * Loads a per-language texture from Resources into a UITexture, keyed by a language code shared by
 * all instances. Nothing happens while that code is None.
 */
using UnityEngine;

public class UILocaleTexture : MonoBehaviour {
	#region local language code
	private static LanguageCode languageCode = LanguageCode.None;
    public static void SetLanguageCode(LanguageCode lang_code)
    {
		languageCode = lang_code;
	}
	#endregion

	private Texture loadTexture;
	public UITexture targetTexture;
	public string textureName;
	public bool isAdjustSize;

	void Awake()
	{
		SetLocaleTexture();
	}
	
	public void OnDestroy()
	{
		if(null != loadTexture){
			Resources.UnloadAsset(loadTexture);
			loadTexture = null;
		}
	}

	public void SetLocaleTexture()
	{
		if(languageCode == LanguageCode.None){
			return;
		}

		// Releases a texture loaded by an earlier call before it is replaced.
		OnDestroy();
		if(targetTexture == null) {
			targetTexture = GetComponent<UITexture>();
			if(targetTexture == null){
				return;
			}
		}
		if(string.IsNullOrEmpty(textureName)){
			if(targetTexture.mainTexture == null){
				return;
			}
			// Without textureName, the current texture's name picks the file under the language
			// folder.
			textureName = targetTexture.mainTexture.name;
		}

		string path = null;
		switch(languageCode){
		case LanguageCode.English:
            path = string.Format("locale_en/{0}", textureName);
			break;
		case LanguageCode.Korea:
            path = string.Format("locale_kr/{0}", textureName);
			break;
		case LanguageCode.China:
            path = string.Format("locale_cn/{0}", textureName);
			break;
		case LanguageCode.Taiwan:
            path = string.Format("locale_tw/{0}", textureName);
			break;
        default:
			break;
		}

		// A failed load leaves the current texture in place.
		loadTexture = (Texture)Resources.Load(path);
		if(loadTexture != null){
			targetTexture.mainTexture = loadTexture;
			if(isAdjustSize == true){
				targetTexture.MakePixelPerfect();
			}
		}
	}
}
