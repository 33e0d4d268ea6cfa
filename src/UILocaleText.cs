/*
 * Fills a UILabel with text found by findKey, taken from system text or game text. This runs once
 * in Awake, after which the component disables itself.
 */
using UnityEngine;

public class UILocaleText : MonoBehaviour {
	public enum LocalTextType{
		TypeText,
		TypeFormat,
	}
	/** 
	* @brief example 
	* text - label text
	* format - [target.format]+text
	*/
	public LocalTextType type;
    [HideInInspector]
	public string findKey;
    [HideInInspector]
    public string format;
    [HideInInspector]
    public UILabel targetLable;

	public bool SYSTEM_TEXT = false;
	#region MonoBehaviour functions
	void Awake(){
		enabled = false;
		ApplyLableValue();
	}
	#endregion

	public void ApplyLableValue(){
		if(targetLable == null){
			targetLable = GetComponent<UILabel>();
		}
		
		string text_value;
        if (SYSTEM_TEXT)
        {
            text_value = Singleton<AppManager>.Instance.GetSystemText(findKey);
        }
        else
        {
            text_value = Singleton<DataManager>.Instance.GetGameText(findKey);
        }

        if (type == LocalTextType.TypeText)
        {
            LocaleTextCommit(targetLable, text_value, format);
		}
		else{
            // In format mode the found text becomes the format. The empty value makes the commit
            // return early, so the label changes only when SetValue supplies a value.
            format = text_value;
			LocaleTextCommit(targetLable, string.Empty, format);
		}
	}
	
	public static void LocaleTextCommit(UILabel target, string text_value, string fmt){
		if(target == null){
			return;
		}
		
		if(string.IsNullOrEmpty(text_value))
        {
			return;
		}
		
		// Example: fmt "Lv.{0}" with value "5" gives "Lv.5", while a fmt without {0} replaces the
		// text outright.
		if(string.IsNullOrEmpty(fmt))
        {
			target.text = text_value;
		}else if(fmt.IndexOf("{0}") != -1){
			target.text = string.Format(fmt, text_value);	
		}else{
			target.text = fmt;
		}
	}

	public void SetValue(string value)
    {
		if(type == LocalTextType.TypeFormat){
			LocaleTextCommit(targetLable, value, format);
		}
	}

}
