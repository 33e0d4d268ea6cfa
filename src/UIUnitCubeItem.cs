/*
 * Draws one cube cell: a frame chosen by grade, an icon chosen by element, and a "+N" upgrade
 * label. Assigning CubeData or CubeSkillData redraws the cell. NGUI's OnClick message is forwarded
 * to the onClick delegate so that lists can react to the cell.
 */
using UnityEngine;
using GameDataContainer;
using GameDataContainer.Api;
using GameDataEnum;

using static SpriteNameHelper;

public class UIUnitCubeItem : MonoBehaviour
{
	public const int MaxUpgradeValue = 9;

	private UISprite frame;
	private UISprite img;
	private GameObject select_icon;
	private UILabel ui_upgrade;

	public System.Action<UIUnitCubeItem> onClick;

	// skill은 cube skill
	private ApiCubeData cubeData;

	public ApiCubeData CubeData
	{
		get{ return cubeData; }
		set
		{
			cubeData = value;
			// Assigning null stores it but leaves the previous visuals on screen.
			if (cubeData != null)
			{
				SetCubeSkillData (cubeData.CubeSkill);
			}
		}
	}

	public ExCubeSkill CubeSkillData
	{
		// Reading this needs cubeData to be set, because the getter does not check for null.
		get	{ return cubeData.CubeSkill; }
		set
		{
			// When no data exists yet, a fresh ApiCubeData is created, so the upgrade label then
			// shows that object's cube_upgrade.
			if (cubeData == null)
				cubeData = new ApiCubeData ();
			
			cubeData.CubeSkill = value;
			SetCubeSkillData (cubeData.CubeSkill);
		}
	}

	void Awake()
	{
		Transform trans = transform;

		frame = trans.FindChild ("frame").GetComponent<UISprite> ();
		img = trans.FindChild ("img").GetComponent<UISprite> ();
		select_icon = trans.FindChild ("select_icon").gameObject;
        
		ui_upgrade = trans.FindChild ("ui_upgrade").GetComponent<UILabel> ();
	}

	private void SetCubeSkillData(ExCubeSkill skill_data)
	{
		// A null skill draws an empty tiled 126x126 material frame with no icon and no upgrade
		// text.
		if (skill_data == null)
		{
			frame.spriteName = "frame_material";
			frame.type = UIBasicSprite.Type.Tiled;
			frame.SetDimensions (126, 126);
			img.spriteName = null;
			ui_upgrade.text = string.Empty;
		}
		else
		{
			frame.type = UIBasicSprite.Type.Sliced;
			frame.spriteName = SpriteNameHelper.GetSlotFlameName (skill_data.CubeGrade);
			// Resizes the frame to the grade sprite's own size, which replaces the fixed 126x126
			// of the empty state.
			frame.MakePixelPerfect ();
			img.spriteName = SpriteNameHelper.GetCubeIconName (skill_data.CubeElement);
			// This reads cubeData rather than skill_data, so both callers set cubeData first.
			// Example: cube_upgrade 3 shows "+3".
			ui_upgrade.text = string.Format ("+{0}", cubeData.cube_upgrade);
		}
	}

	private void OnClick()
	{
		if (onClick != null)
			onClick (this);
	}

	public bool ShowSelectIcon
	{
		set
		{
			select_icon.SetActive (value);
		}
	}
}
