/*
 * Spawns an SOShield at the owner's transform position and links it to this skill. It derives from
 * ActiveSkill, not MobActiveSkill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobActiveSkillShield : ActiveSkill
{
	public override Unit Owner
	{
		get { return base.Owner; }
		set { base.Owner = value; }
	}

	public override IEnumerator OnExecute()
	{
		SOShield shield = EntityManager.Create<SOShield>().GetComponent<SOShield>();
		shield.OwnerSkill = this;
		shield.transform.position = Owner.transform.position;

		yield break;
	}
}
