/*
 * Moves a UISprite onto a shared per-language atlas. LoadLocaleAtlas loads an atlas prefab from
 * Resources and stores it statically, and each component applies it in Awake or when
 * SetLocaleSprite is called.
 */
using UnityEngine;
public class UILocaleSprite : MonoBehaviour {
    public static UIAtlas localeAtlas = null;

    public UISprite targetSprite;
	public string spriteName;
	public bool isAdjustSize;
	/// <summary>
	/// A language other than the four listed leaves localeAtlas null, so SetLocaleSprite does
	/// nothing.
	/// </summary>
	public static void LoadLocaleAtlas(LanguageCode lang_code){
		GameObject atlas_prefab = null;
		switch(lang_code){
		case LanguageCode.English:
			atlas_prefab = (GameObject)Resources.Load("atlas_locale_en");
			break;
		case LanguageCode.Korea:
			atlas_prefab = (GameObject)Resources.Load("atlas_locale_kr");
			break;
		case LanguageCode.China:
			atlas_prefab = (GameObject)Resources.Load("atlas_locale_cn");
			break;
		case LanguageCode.Taiwan:
			atlas_prefab = (GameObject)Resources.Load("atlas_locale_tw");
			break;
		default:
			atlas_prefab = null;
			break;
		}

        UIAtlas _atlas = null;
        if (atlas_prefab != null)
        {
            _atlas = atlas_prefab.GetComponent<UIAtlas>();            
        }
		localeAtlas = _atlas;
	}

	void Awake()
	{
		SetLocaleSprite();
	}

	public void SetLocaleSprite()
	{
		// locale atlas not ready
		if(localeAtlas == null)
		{
			return;
		}

		if(targetSprite == null)
		{
			targetSprite = GetComponent<UISprite>();
		}

		if(targetSprite != null)
		{
			// An empty spriteName takes the sprite's current name, so the same name is looked up
			// in the locale atlas. If that atlas lacks the name, the sprite is left unchanged.
			if(string.IsNullOrEmpty(spriteName))
			{
				spriteName = targetSprite.spriteName;
			}

            if (localeAtlas.GetSprite(spriteName) == null)
            {
                return;
            }

			targetSprite.spriteName = spriteName;
			targetSprite.atlas = localeAtlas;
			if(isAdjustSize == true)
			{
				targetSprite.MakePixelPerfect();
			}
		}
	}
}
