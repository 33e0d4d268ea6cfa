/*
 * Snapshot of a unit for saving. It is built either from a live Unit, which captures position,
 * health, buffs and mob state, or from a UserCharacter, which fills only identity and progression
 * fields. A few fields carry numeric-string JSON keys; the rest serialize under their field names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnitSaveData
{
	public Unit.Type type;
	public long userOid;
	public long unitOid;
	public int id;
	public int level;
	public int totalExp;
	public int levelUpgrade;
	public int luckPoint;
	public int boostAttack;
	public int boostDistance;
	public int boostHP;
	public int enemyId;
	public int orderNo;
	public bool alive;
	public Vector3Serialize position;
	public Vector3Serialize direction;
	public int attack;
	public int hp;
	public int maxHP;
	public int sp;
	[Newtonsoft.Json.JsonProperty("50")]
	public int ultimateSkillUid;
	[Newtonsoft.Json.JsonProperty("51")]
	public int ultimateSkillLevel;
	[Newtonsoft.Json.JsonProperty("52")]
	public int ultimateSkillExp;
	[Newtonsoft.Json.JsonProperty("55")]
	public int cubeSkillUid;

	public bool boss;
	public bool enableMobActiveSkill;
	public bool enableMobUltimateSkill;

	[Newtonsoft.Json.JsonProperty("100")]
	public List<GameBuffSaveData> buffList = new List<GameBuffSaveData>();
	[Newtonsoft.Json.JsonProperty("200")]
	public List<int> currentPatternList = new List<int>();
	public UnitFeedbackData feedback;

	public UnitSaveData()
	{
	}

	public UnitSaveData(Unit unit)
	{
		// The fields are filled only when DoCoroutine iterates SetUnit. SetUnit does all its work
		// before its single yield break, so one step completes it.
		CoroutineHelper.DoCoroutine(SetUnit(unit));
	}

    /// <summary>
    /// This reads only the character record, so alive, position, hp, sp and the mob fields stay at
    /// their defaults.
    /// </summary>
    public UnitSaveData(UserCharacter uc)
	{
		type = Unit.Type.User;
		userOid = uc.UserUnit.user_oid;
		unitOid = uc.UserUnit.unit_oid;
		id = uc.char_id;
		level = uc.level;
		totalExp = uc.exp_now_total;
		levelUpgrade = uc.level_upgrade;
		luckPoint = uc.luck_point;
        boostAttack = uc.boost_attack;
        boostDistance = uc.boost_distance;
        boostHP = uc.boost_hp;
		// The uid is derived by SkillManager from the skill and its level rather than taken
		// directly from the character.
		ultimateSkillUid = SkillManager.GetUltimateSkillUid(uc.skillUltimate, uc.ultimate_level);
		ultimateSkillLevel = uc.ultimate_level;
		ultimateSkillExp = uc.exp_now_total_ultimate;
		cubeSkillUid = uc.skillCube;
	}

	IEnumerator SetUnit(Unit unit)
	{

		type = unit.UnitType;
		userOid = unit.UserOid;
		unitOid = unit.Uid;
		id = unit.Id;
		orderNo = unit.OrderNo;

		alive = unit.IsAlive;
		position = unit.CenterPosition;
		direction = unit.LookAtDirection;

		hp = unit.HP;
		maxHP = unit.HPMax;

		// IsUser and IsMob are tested separately, so a unit that reports both gets both groups of
		// fields.
		if (unit.IsUser)
		{
			sp = unit.User.SP;

            level = unit.userCharacter.level;
            totalExp = unit.userCharacter.exp_now_total;
            levelUpgrade = unit.userCharacter.level_upgrade;
            luckPoint = unit.userCharacter.luck_point;
            boostAttack = unit.userCharacter.boost_attack;
            boostDistance = unit.userCharacter.boost_distance;
            boostHP = unit.userCharacter.boost_hp;
			ultimateSkillUid = SkillManager.GetUltimateSkillUid(unit.userCharacter.skillUltimate, unit.userCharacter.ultimate_level);
			ultimateSkillLevel = unit.userCharacter.ultimate_level;
			ultimateSkillExp = unit.userCharacter.exp_now_total_ultimate;
			cubeSkillUid = unit.userCharacter.skillCube;

		}

		if (unit.IsMob)
		{
			enemyId = unit.Mob.MobId;
			boss = unit.Mob.IsBoss;
			enableMobActiveSkill = unit.Mob.EnableMobActiveSkill;
			enableMobUltimateSkill = unit.Mob.EnableMobUltimateSkill;
            // Copies the pattern ids into this object's own list. SetUnit appends, so running it
            // twice duplicates them.
            currentPatternList.AddRange(unit.Mob.CurrentPaturnList);
		}

		foreach (var buff in unit.buffList)
		{
			// Buffs whose IsSave is false are left out of the save.
			if (!buff.IsSave) continue;

			buffList.Add(new GameBuffSaveData(buff));
		}

		feedback = unit.feedbackData;

		yield break;
	}
}
