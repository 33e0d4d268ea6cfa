/*
 * Common popup with an extra icon sprite: OnAwake finds the "icon" child, blanks its sprite and
 * maps each IconType to a sprite name, and SetIcon later swaps in the mapped sprite and resizes it
 * to its native size. Push opens the "ui_popup_common_with_icon" prefab through UIPopupBase.Push.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCommonWithIcon : UIPopupCommon {
	public enum IconType
	{
		Warning,
		Erorr,
		Friend,
		Lock
	}

	private UISprite SpriteIcon { get; set; }

	private Dictionary<IconType, string> iconDic;

	protected override void OnAwake()
	{
		base.OnAwake();
		SpriteIcon = transform.FindChild("icon").GetComponent<UISprite>();
		SpriteIcon.spriteName = string.Empty;

		iconDic = new Dictionary<IconType, string>();
		iconDic[IconType.Warning] = "icon_alert";
		iconDic[IconType.Erorr] = "unit_pop_icon_02";
		iconDic[IconType.Friend] = "icon_pop_friend";
		iconDic[IconType.Lock] = "unit_pop_icon_03";
	}

	protected override void OnStart ()
	{
	}

	public void SetIcon(IconType type)
	{
		if(iconDic.ContainsKey(type)){
			SpriteIcon.spriteName = iconDic[type];
			SpriteIcon.MakePixelPerfect();
		}
	}
	
	public static UIPopupBase Push(){
		return UIPopupBase.Push("ui_popup_common_with_icon");
	}
}
