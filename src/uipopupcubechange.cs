/*
 * Reveals a cube obtained for a unit: SetPickUpCube shows the unit image, the cube art and the
 * skill name and description, and enables the effect for the cube's grade. Tapping touch_screen
 * plays the click sound and closes with OK.
 */
using UnityEngine;

public class UIPopupCubeChange : UIPopupBase 
{
	private Transform trans;
	private UILabel ui_name;
	private UILabel explain;
	private UITexture sphere;
	private UITexture cube;

	private void Awake()
	{
		trans = base.transform;

		ui_name = trans.FindChild("name").GetComponent<UILabel>();
		explain = trans.FindChild("explain").GetComponent<UILabel>();
		sphere = trans.FindChild("nomalsphere").GetComponent<UITexture>();
		cube = trans.FindChild("cube").GetComponent<UITexture>();

		UIEventListener.Get(trans.FindChild("touch_screen").gameObject).onClick = OnClickPopup;
	}
	
	public void SetPickUpCube(UserCharacter baseSphere, ApiCubeData cubeData)
	{
		sphere.mainTexture = ResourceHelper.LoadCharacterImage(baseSphere.resourceData.resImage);
		sphere.MakePixelPerfect();

		// The cube art is copied from the child texture named by GetCubeIllustName for this grade,
		// so the prefab must contain that child.
		UITexture img = trans.FindChild(SpriteNameHelper.GetCubeIllustName(cubeData.CubeSkill.CubeGrade)).GetComponent<UITexture>();
		cube.mainTexture = img.mainTexture;
		cube.MakePixelPerfect();


		ui_name.text = cubeData.CubeSkill.SkillName;
		explain.text = cubeData.CubeSkill.SkillDescription;

		// Enables the child named fx_ plus the lowercased grade name.
		trans.FindChild(string.Format("fx_{0}", cubeData.CubeSkill.CubeGrade.ToString().ToLower())).gameObject.SetActive(true);
	}
	
	private void OnClickPopup(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		OnPopupOk();
	}

	public override bool  OnKeyBack()
	{
		return true;
	}
}
