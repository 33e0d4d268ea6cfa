/*
 * Shows two cube skills side by side: Awake attaches a UIUnitCubeItem to each slot node, and
 * SetCubeSlot gives them the previous and the new skill.
 */
using UnityEngine;

public class UIPopupCubeCompare : UIPopupBase 
{
	private UIUnitCubeItem exCubeInfo;
	private UIUnitCubeItem newCubeInfo;

	private void Awake()
	{
		Transform trans = transform;

		exCubeInfo = trans.FindChild("ex_cube_slot").gameObject.AddComponent<UIUnitCubeItem>();
		newCubeInfo = trans.FindChild("cube_slot").gameObject.AddComponent<UIUnitCubeItem>();
	}

	public void SetCubeSlot(ExCubeSkill excube, ExCubeSkill newcube)
	{
		exCubeInfo.CubeSkillData = excube;
		newCubeInfo.CubeSkillData = newcube;
	}
}
