/*
 * Spawns a DamageField entity at the owner's center, links it back to this skill, and plays a cast
 * effect at the owner's bottom position. The skill never registers with SkillManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobActiveSkillDamageField : MobActiveSkill
{
	public override IEnumerator OnExecute()
	{
		DamageField damageField = EntityManager.Create<DamageField>().GetComponent<DamageField>();
		damageField.OwnerSkill = this;
		damageField.transform.position = Owner.CenterPosition;
		damageField.ComputeEffectPosition();
		Singleton<FXManager>.Instance.ActivateFX("ef_gimmick_damage_field_cast", Owner.BottomPosition, true);

		yield break;
	}

	public override void RenewExDataList()
	{
		exDataList.Clear();
		// Picks quantity distinct indices from 0 to 80 by redrawing duplicates. Quantity must not
		// exceed 81, or the inner loop never ends.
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
