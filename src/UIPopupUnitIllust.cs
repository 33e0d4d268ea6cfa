/*
 * Shows one user character's illustration with its name, description and grade badge. Setting
 * userCharacter redraws the widgets at once through ApplyData, so it works only after OnAwake has
 * found them. The close button, and from OnStart onward a background click, both play the touch
 * sound and finish with OnPopupOk.
 */
using ValraLix.Net.API;
using UnityEngine;



public class UIPopupUnitIllust : UIPopupBase
{
	private UIPanel ui_panel_image;
	private UITexture ui_image;
	private UILabel ui_desc;
	private UILabel ui_name;
	private UISprite ui_grade;
	private UserCharacter userCharacterData;
 
 
	/// <summary>
	/// 유저 케릭터
	/// </summary>
	public UserCharacter userCharacter
	{
		get
		{
			return userCharacterData;
		}
		set
		{
			userCharacterData = value;
			ApplyData();
		}
	}
	
	protected override void OnAwake()
    {
		var tr = transform;
		ui_panel_image = tr.FindChild("panel_image").GetComponent<UIPanel>();
        ui_image = tr.FindChild("panel_image/ui_image/ui_texture").GetComponent<UITexture>();
		ui_desc = tr.FindChild("panel_image/ui_desc").GetComponent<UILabel>();
		ui_name = tr.FindChild("panel_image/ui_name").GetComponent<UILabel>();
        ui_grade = tr.FindChild("panel_image/ui_grade").GetComponent<UISprite>();
		var btn_close = tr.FindChild("panel_image/btn_close").GetComponent<UIButton>();
		btn_close.onClick.Add(new EventDelegate(OnClickClose));
    }
	

	
	protected override void OnStart()
	{
		onClickBackground = OnClickClose;
	}
	
	private void ApplyData()
	{
		// A null character only clears the picture; the name, description and grade keep whatever
		// they showed before.
		if(userCharacterData==null)
		{
			ui_image.mainTexture = null;
			return ;
		}
		ui_desc.text = userCharacter.Info;
		ui_image.mainTexture = ResourceHelper.LoadCharacterImage(userCharacter.resImage);
		ui_image.MakePixelPerfect();
        ui_name.text = userCharacter.Name;
        ui_grade.spriteName = SpriteNameHelper.GetGradeNameBigEX(userCharacter.gradeEX);
	}
	
	private void OnClickClose()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		OnPopupOk();
	}

	public enum TouchState
	{
		None = 0,
		Drag = 1,
		Multi = 2,
		Zoom = 3,
	}
}
