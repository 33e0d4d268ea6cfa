/*
 * Shows a cube menu. Awake looks for up to eight buttons named btn_group/btn_00 to btn_07 and
 * binds each one it finds to a method by name. Buttons 00 and 01 open the cube list layer and the
 * base-unit selection layer.
 */
using UnityEngine;

public class UIUnitSphere:UIGNBLayer
{
	Transform trans = null;

	void Awake()
	{
		trans		=	base.transform;

		// Absent buttons are skipped. The key is two digits, so i = 3 gives "03".
		for(int i = 0 ; i < 8 ; ++i)
		{
			var key	=	string.Format("{0:00}", i);
			var de	=	trans.FindChild("btn_group/btn_"+key);

			if(de != null)
			{
				var	comp =	de.gameObject.AddComponent<UIEventTrigger>();
				// The delegate is bound by the method name string, so each handler's name must end
				// in its button's number.
				comp.onClick.Add(new EventDelegate(this, "OnClickButton"+key));
			}
		}
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("Text_Cube", GNBTitleType.SubTitle);
	}
	
	/// <summary>
	/// This handler is reached only through the name string built in Awake, so renaming it breaks
	/// the button.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	private void OnClickButton00()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_CubeList);
	}
	
	[Beebyte.Obfuscator.SkipRename]
	private void OnClickButton01()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_SelectCubeBase);
	}
}
