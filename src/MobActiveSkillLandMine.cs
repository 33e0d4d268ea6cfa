/*
 * Scatters mines onto a fixed 9 by 9 grid. Each exDataList entry, drawn by RenewExDataList,
 * indexes one grid point, and OnExecute launches one LandMine from the owner's center toward that
 * point with a staggered delay. Activated is held by the coroutine's own wait, not by UpdateTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobActiveSkillLandMine : MobActiveSkill
{
	public static Vector3[] pointDataList = null;

	static MobActiveSkillLandMine()
	{
		pointDataList = new Vector3[81];

		for (int crtRow = 0; crtRow < 9; crtRow++)
		{
			for (int crtColumn = 0; crtColumn < 9; crtColumn++)
			{
				// Rows set x and columns set y, ten user meters apart and centered on zero. Before
				// conversion, index 0 is (-40, -40) and index 40 is (0, 0).
				pointDataList[crtRow * 9 + crtColumn] = new Vector3(GameMeterData.UserMeterToGameMeter((crtRow - 4) * 10), GameMeterData.UserMeterToGameMeter((crtColumn - 4) * 10));
			}
		}
	}

	public override IEnumerator OnExecute()
	{
		Activated = true;

		for (int crtPoint = 0; crtPoint < exDataList.Count; crtPoint++)
		{
			LandMine landMine = EntityManager.Create<LandMine>().GetComponent<LandMine>();
			landMine.OwnerSkill = this;
			landMine.transform.position = Owner.CenterPosition;
			landMine.Enter(pointDataList[exDataList[crtPoint]], crtPoint * 0.5f);
		}

		// Covers the last mine's delay plus 0.2 seconds; four mines keep Activated true for 2.2
		// seconds.
		yield return new WaitForSeconds(exDataList.Count * 0.5f + 0.2f);

		Activated = false;
		yield break;
	}

	public override void RenewExDataList()
	{
		exDataList.Clear();

		for (int crtIdx = 0; crtIdx < SkillData.SkillInfo.quantity; crtIdx++)
		{
			while (true)
			{
				int idx = Random.Range(0, 9 * 9);
				if (exDataList.Contains(idx) == false)
				{
					exDataList.Add(idx);
					break;
				}
			}
		}
	}
}
