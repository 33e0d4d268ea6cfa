/*
 * Shows a unit's image before and after a luck sphere change, both at native pixel size, with the
 * new unit's name as the popup text. A tap on the touch screen object plays the button sound and
 * confirms the popup.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIPopupLuckSphereChange : UIPopupBase
{
	
	UITexture nomalsphere;
	UITexture lucksphere;
	Transform trans;
	
	void Awake()
	{
		trans = transform;
		
		nomalsphere = trans.FindChild ("nomalsphere").GetComponent<UITexture>();
		lucksphere = trans.FindChild ("lucksphere").GetComponent<UITexture>();
		
		UIEventListener.Get (trans.FindChild ("touch_screen").gameObject).onClick = NextStep;
	}
	
	public void SetSphereUnit(UserCharacter baseUnit, UserCharacter afterUnit)
	{
		nomalsphere.mainTexture = ResourceHelper.LoadCharacterImage(baseUnit.resourceData.resImage);
		lucksphere.mainTexture = ResourceHelper.LoadCharacterImage(afterUnit.resourceData.resImage); 
		
		nomalsphere.MakePixelPerfect();
		lucksphere.MakePixelPerfect();
		
		popupText.text = afterUnit.Name;
	}
	
	void NextStep(GameObject obj)
	{	
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
		
		OnPopupOk ();
	}
	public override bool OnKeyBack()
	{
		return true;
	}
}
