/*
 * Replaces a SpriteRenderer's sprite with a texture loaded from a per-language Resources folder.
 * The language code is shared by all instances and set through SetLanguageCode, and nothing
 * happens while it is None.
 */
using UnityEngine;

public class UILocaleSpriteRenderer : MonoBehaviour {
	private static LanguageCode languageCode = LanguageCode.None;

	public static void SetLanguageCode(LanguageCode lang_code){
		languageCode = lang_code;
	}

	private Texture2D loadTexture;
	public SpriteRenderer targetRenderer;
	public string textureName;

	void Awake()
	{
		SetLocaleRenderer();
	}

	public void OnDestroy()
	{
        if (loadTexture != null)
        {
            Resources.UnloadAsset(loadTexture);
            loadTexture = null;
        }
	}

	public void SetLocaleRenderer()
	{
		if(languageCode == LanguageCode.None){
			return;
		}

        // Unloads any texture this component loaded earlier, before a new one is loaded.
        OnDestroy();

        if (targetRenderer == null) {
			targetRenderer = GetComponent<SpriteRenderer>();
			if(targetRenderer == null)
            {
				return;
			}
		}

		if(string.IsNullOrEmpty(textureName))
        {
			if(targetRenderer.sprite == null)
            {
				return;
			}
			// Without textureName, the current sprite's name picks the file, for example
			// locale_en/ followed by that name.
			textureName = targetRenderer.sprite.name;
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

		loadTexture = Resources.Load(path) as Texture2D;
		if(loadTexture != null){
			// The new sprite covers the whole texture, with its pivot at the center.
			targetRenderer.sprite = UnityEngine.Sprite.Create(loadTexture, new Rect(0,0,loadTexture.width, loadTexture.height), new Vector2(0.5f, 0.5f));
		}
	}
}
