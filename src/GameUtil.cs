/*
 * Static battle helpers. They keep the UI root and the world and UI cameras, map world points onto
 * the UI, convert user coordinates into game space, and compute damage. Both damage coroutines
 * follow the same order: base attack, summed attacker percent bonuses, defender percent
 * reductions, element matchup, shields and barriers, then a floor of 1. The result goes to a
 * callback before a single yield. The slingshot path also tracks a separate luck damage for user
 * attackers and can deal counter damage back to the attacker. The setters must be called before
 * the getter and the camera mapping are used.
 */
using UnityEngine;
using System.Collections;
using BraviTra.Defines;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.ActClass;
using CodeStage.AntiCheat.ActStruct;
using CodeStage.AntiCheat.TimeCore;

using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Text;

public static class GameUtil
{
	/// <summary>
	/// Percent added on an element win. The loss case uses a literal -50 instead.
	/// </summary>
	const float elementPercentValue = 50f;

	static UIRoot uiRoot;

	static Camera worldCamera;
	static Camera uiCamera;

	public static UIRoot GetUIRoot ()
	{
		return uiRoot;
	}

	public static void SetUIRoot (UIRoot root)
	{
		uiRoot = root;
	}

	public static void SetWorldCamera (Camera cam)
	{
		worldCamera = cam;
	}

	public static void SetUICamera (Camera cam)
	{
		uiCamera = cam;
	}

	/// <summary>
	/// Scales by 0.062 and lifts Y by 0.5, so (100, 200, 0) becomes (6.2, 12.9, 0).
	/// </summary>
	public static Vector3 UserPositionToGamePosition (Vector3 userPosition)
	{
		return userPosition * 0.062f + new Vector3 (0, 0.5f, 0);
	}

	/// <summary>
	/// Both cameras share viewport coordinates, so passing the point from the world camera's
	/// viewport to the UI camera places UI over the world point. Both cameras must be set first.
	/// </summary>
	public static Vector3 worldToUIPoint (Vector3 worldPoint)
	{
		//world 카메라로 현재 worldPoint의 viewportpoint 값을 얻는다.
		Vector3 localViewPortPoint = worldCamera.WorldToViewportPoint (worldPoint);
		//ui 카메라로 screen到world 의 변환을 한다.
		Vector3 uiPoint = uiCamera.ViewportToWorldPoint (localViewPortPoint);
		//z 값이0으로 reset
		uiPoint.SetZ (0);

		return uiPoint;
	}
	//[core]快速属性计算
	public static CharacterElementRelation GetElementRelation (CharacterElement attackElement, CharacterElement defenceElement)
	{
		//attacker
		//fire > tree []
		if (attackElement == CharacterElement.FIRE && defenceElement == CharacterElement.TREE)
			return CharacterElementRelation.PropertyRelationWin;

		//Water > fire
		if (attackElement == CharacterElement.WATER && defenceElement == CharacterElement.FIRE)
			return CharacterElementRelation.PropertyRelationWin;

		//Tree > Water
		if (attackElement == CharacterElement.TREE && defenceElement == CharacterElement.WATER)
			return CharacterElementRelation.PropertyRelationWin;

		//light > dark
		if (attackElement == CharacterElement.LIGHT && defenceElement == CharacterElement.DARK)
			return CharacterElementRelation.PropertyRelationWin;

		//dark > light
		if (attackElement == CharacterElement.DARK && defenceElement == CharacterElement.LIGHT)
			return CharacterElementRelation.PropertyRelationWin;


		//defender
		if (attackElement == CharacterElement.FIRE && defenceElement == CharacterElement.WATER)
			return CharacterElementRelation.PropertyRelationLose;

		//water<tree
		if (attackElement == CharacterElement.WATER && defenceElement == CharacterElement.TREE)
			return CharacterElementRelation.PropertyRelationLose;

		//tree < fire
		if (attackElement == CharacterElement.TREE && defenceElement == CharacterElement.FIRE)
			return CharacterElementRelation.PropertyRelationLose;

		//else
		return CharacterElementRelation.PropertyRelationDraw;
	}

	/// <summary>
	/// Attacker bonuses are percents summed into one multiplier, 1 + bonus/100. For example, base
	/// 200 with bonus 30 gives secendDamage 260. For users, luckPointDamage starts from Satk and
	/// goes through the same multipliers. The callback gets the total of final and luck damage,
	/// plus the luck damage alone.
	/// </summary>
	public static IEnumerator CalculateSlingShotAttackDamage (Unit attackUnit, Unit defenceUnit, bool backAttack, Action<int, int> result)
	{
		float firstDamage = 0f;
		float luckPointDamage = 0f;

		//우선 기본 기공을 얻는다
		firstDamage = attackUnit.GetData ("IB_ATTACK_DAMAGE");
		if (attackUnit.IsUser)
			luckPointDamage = attackUnit.User.Satk;

		float bonus = 0f;
		bonus += attackUnit.GetElementAttackBonus (defenceUnit.Element);
		bonus += attackUnit.GetJobAttackBonus (defenceUnit.Job);
		bonus += attackUnit.GetTeamAttackBonus (defenceUnit.TeamId);

		//성별 보너스
		for (int i = 0, count = Enum.GetNames(typeof(CharacterSex)).Length; i < count; i++) {
			CharacterSex sex = (CharacterSex)i;
			float sexBonus = attackUnit.GetAttackBonusWithSex (sex);
			if (sexBonus > 0f) {
				int countSex = EntityManager.CountUserSex (sex);
				if (attackUnit.Sex == sex) {
					countSex -= 1;
					countSex = countSex < 0 ? 0 : countSex;
				}

				bonus += (countSex * sexBonus);
			}
		}

		//연속 적중 보너수 계산
		float hitcountBonus = attackUnit.feedbackData.AccumulatedHitCount * attackUnit.GetHitCountBonus ();
		// The consecutive-hit bonus is capped at 100 percent before it joins the sum.
		hitcountBonus = hitcountBonus > 100f ? 100f : hitcountBonus;
		bonus += hitcountBonus;

		//체력 100% 보너스
		if (attackUnit.IsFullHP)
			bonus += attackUnit.GetFullHPAttackBonus ();


		//등뒤 공격
		if (backAttack)
			bonus += attackUnit.GetBackAttackBonus ();

		float secendDamage = firstDamage * (1f + (bonus * 0.01f));
		if (attackUnit.IsUser)
			luckPointDamage *= (1f + bonus * 0.01f);

		//자세파괴
		float hitCountBonusDamage = 0f;
		float luckCountBonus = 0f;
		// Unless the attacker is Breaking, damage compounds per accumulated slingshot hit. A
		// positive hitCountBonus adds secend·(1+h/100)^n − secend; a negative one subtracts the
		// matching loss. For example, 100 with h=10 and n=2 adds 21.
		if (!attackUnit.Breaking) {
			//명중 상황의 보너수
			if (attackUnit.hitCountBonus >= 0) {
				float hitBonus = 1 + Mathf.Abs (attackUnit.hitCountBonus) * 0.01f;
				hitCountBonusDamage = (secendDamage * Mathf.Pow (hitBonus, attackUnit.feedbackData.AccumulatedSlingShotHitCount)) - secendDamage;
				if (attackUnit.IsUser)
					luckCountBonus = (luckPointDamage * Mathf.Pow (hitBonus, attackUnit.feedbackData.AccumulatedSlingShotHitCount)) - luckPointDamage;
			} else {
				float hitBonus = 1 - Mathf.Abs (attackUnit.hitCountBonus) * 0.01f;
				hitCountBonusDamage = -(secendDamage - (secendDamage * Mathf.Pow (hitBonus, attackUnit.feedbackData.AccumulatedSlingShotHitCount)));
				if (attackUnit.IsUser)
					luckCountBonus = -(luckPointDamage - (luckPointDamage * Mathf.Pow (hitBonus, attackUnit.feedbackData.AccumulatedSlingShotHitCount)));
			}
		}


		//방어자 이후
		float bonus2 = 0f;
		bonus2 += defenceUnit.GetElementDefenceBonus (attackUnit.Element);
		bonus2 += defenceUnit.GetJobDefenceBonus (attackUnit.Job);
		bonus2 += defenceUnit.GetTeamDefenceBonus (attackUnit.TeamId);

		// Defender bonuses reduce the sum of the bonused damage and the hit bonus by that percent.
		// A bonus2 of 20 leaves 80 percent.
		float thirdDamage = (secendDamage + hitCountBonusDamage) * (1 - (bonus2 * 0.01f));
		if (attackUnit.IsUser)
			luckPointDamage = (luckPointDamage + luckCountBonus) * (1f - (bonus2 * 0.01f));

		CharacterElementRelation elementRelation = GetElementRelation (attackUnit.Element, defenceUnit.Element);
		float elementPercent = 0f;
		if (elementRelation == CharacterElementRelation.PropertyRelationWin)
			elementPercent = elementPercentValue;

		if (elementRelation == CharacterElementRelation.PropertyRelationLose)
			elementPercent = -50;

		// A win multiplies by 1.5, a loss by 0.5, and a draw leaves the value unchanged. The luck
		// stream gets the same factor.
		thirdDamage = thirdDamage * (1 + (elementPercent * 0.01f));
		if (attackUnit.IsUser)
			luckPointDamage = luckPointDamage * (1 + (elementPercent * 0.01f));

		float finalDamage = thirdDamage;

		//슈퍼 갑옷
		bool superArmour = false;
		// Super armour sets final damage to 1 and luck to 0. If the attacker has anti-skill 8023,
		// it only shows the anti effect and leaves damage as it was.
		if (defenceUnit.state3.GetCondition (UnitState.Condition.SuperArmour)) {
			if (attackUnit.state3.HasAntiSkill (8023)) {
				attackUnit.FXControl.ShowFX (UnitFXControl.UnitFXType.FX_ANTI);
			} else {
				superArmour = true;
				finalDamage = 1f;
				luckPointDamage = 0f;
			}
		
		}

		//반격
		if (defenceUnit.IsMob && defenceUnit.state3.GetCondition (UnitState.Condition.Counter)) {
			if (attackUnit.state3.HasAntiSkill (8025)) {
				attackUnit.FXControl.ShowFX (UnitFXControl.UnitFXType.FX_ANTI);
			} else {
				// Counter damage uses only the defender's own base attack and its attack bonuses
				// against the attacker. It hits the attacker at once and does not change the
				// shot's damage.
				float counterDamage = defenceUnit.GetData ("IB_ATTACK_DAMAGE");
				float counterBonus = 0f;
				counterBonus += defenceUnit.GetElementAttackBonus (attackUnit.Element);
				counterBonus += defenceUnit.GetJobAttackBonus (attackUnit.Job);
				counterBonus += defenceUnit.GetTeamAttackBonus (attackUnit.TeamId);
		
				attackUnit.DamageHP (null, (int)(counterDamage * (1f + (counterBonus * 0.01f))), 0);
			}
		}



		//barrier (percent)
		float barrierPercent = (float)(defenceUnit.state3.barrierPercent > 0 ? defenceUnit.state3.barrierPercent : 0);
		// A barrier below zero counts as 0. The shot-specific barrier after it is also capped at
		// 100 percent.
		finalDamage *= (1f - barrierPercent * 0.01f);
		if (attackUnit.IsUser)
			luckPointDamage *= (1f - barrierPercent * 0.01f);

		//defence condition->shot
		//반감
		float barrierShotPercent = (float)(defenceUnit.state3.barrierShotPercent > 0 ? defenceUnit.state3.barrierShotPercent : 0);
		barrierShotPercent = barrierShotPercent > 100 ? 100 : barrierShotPercent;
		finalDamage *= (1f - barrierShotPercent * 0.01f);
		if (attackUnit.IsUser)
			luckPointDamage *= (1f - barrierShotPercent * 0.01f);



		//defence condition->corner count
		if (defenceUnit.beShotCountCorner > 0) {
			// Damage halves once per corner count, so a count of 3 divides damage by 8.
			finalDamage /= (Mathf.Pow (2.0f, defenceUnit.beShotCountCorner));
			if (attackUnit.IsUser)
				luckPointDamage /= (Mathf.Pow (2.0f, defenceUnit.beShotCountCorner));
		}

		//1은 보다 낮지 않다
		if (finalDamage < 1f) {
			// Final damage never drops below 1, and falling under the floor also removes the luck
			// bonus.
			finalDamage = 1f;
			luckPointDamage = 0f;
		}


		//log
		if (Application.isEditor) {
			StringBuilder localStringBuilder = new StringBuilder ();
			localStringBuilder.Append ("SlingShot -> 1: ").Append (firstDamage);
			localStringBuilder.Append (", 2: ").Append (secendDamage);
			localStringBuilder.Append (", 3: ").Append (thirdDamage).Append ("(hit bonus :").Append (hitCountBonusDamage).Append (")");
			localStringBuilder.Append (", final :").Append (finalDamage);
			localStringBuilder.Append (", barrier: ").Append (barrierPercent).Append ("%");
			localStringBuilder.Append (", super armor: ").Append (superArmour.ToString ());
			localStringBuilder.Append (", shot count: ").Append (defenceUnit.beShotCountCorner);
		}

		// Both values are truncated toward zero. Final 120.7 and luck 30.4 report 151 and 30.
		result.Invoke ((int)(finalDamage + luckPointDamage), (int)luckPointDamage);
		yield return null;
	}

	/// <summary>
	/// attackRatio is a percent of the bonused base. Base 200 with bonus 50 and ratio 80 gives 240.
	/// Unlike the slingshot path, this one has no luck stream, no hit compounding and no counter,
	/// and a mob's Berserk buff adds its targetValue.
	/// </summary>
	public static IEnumerator CalculateSkillAttackDamage (Unit attackUnit, Unit defenceUnit, float attackRatio, Action<int> callback)
	{
		float firstDamage = 0f;


		//보호막 안에 있으면 1
		if (defenceUnit.IsInsideShield) {
			// A defender inside a shield takes exactly 1 and skips the rest of the pipeline.
			callback.Invoke (1);
			yield break;
		}

		firstDamage = attackUnit.GetData ("IB_ATTACK_DAMAGE");

		float bonus = 0f;
		bonus += attackUnit.GetElementAttackBonus (defenceUnit.Element);
		bonus += attackUnit.GetJobAttackBonus (defenceUnit.Job);
		bonus += attackUnit.GetTeamAttackBonus (defenceUnit.TeamId);

		//성별 보너스
		for (int i = 0, count = Enum.GetNames(typeof(CharacterSex)).Length; i < count; i++) {
			CharacterSex sex = (CharacterSex)i;
			float sexBonus = attackUnit.GetAttackBonusWithSex (sex);
			if (sexBonus > 0f) {
				int countSex = EntityManager.CountUserSex (sex);
				if (attackUnit.Sex == sex) {
					countSex -= 1;
					countSex = countSex < 0 ? 0 : countSex;
				}

				bonus += (countSex * sexBonus);
			}
		}

		//연속 적중 보너수 계산
		float hitcountBonus = attackUnit.feedbackData.AccumulatedHitCount * attackUnit.GetHitCountBonus ();
		hitcountBonus = hitcountBonus > 100f ? 100f : hitcountBonus;
		bonus += hitcountBonus;

		//체력 100% 보너스
		if (attackUnit.IsFullHP)
			bonus += attackUnit.GetFullHPAttackBonus ();

		//berserk
		if (attackUnit.IsMob && attackUnit.Mob.BerserkStatus == 1) {
			// Only the first Berserk buff found in the list counts.
			GameBuff buff = attackUnit.buffList.Find (b => b.Type == GameStatusEffectType.Berserk);
			if (buff != null) {
				bonus += buff.targetValue;
			}
		}

		float secendDamage = firstDamage * (1f + (bonus * 0.01f)) * (attackRatio * 0.01f);

		//4. 방어자 이후
		float bonus2 = 0f;
		bonus2 += defenceUnit.GetElementDefenceBonus (attackUnit.Element);
		bonus2 += defenceUnit.GetJobDefenceBonus (attackUnit.Job);
		bonus2 += defenceUnit.GetTeamDefenceBonus (attackUnit.TeamId);

		float thirdDamage = secendDamage * (1f - (bonus2 * 0.01f));

		//5.속성 보정
		CharacterElementRelation elementRelation = GetElementRelation (attackUnit.Element, defenceUnit.Element);
		float elementPercent = 0;
		if (elementRelation == CharacterElementRelation.PropertyRelationWin)
			elementPercent = elementPercentValue; //50f

		if (elementRelation == CharacterElementRelation.PropertyRelationLose)
			elementPercent = -50;

		thirdDamage = thirdDamage * (1 + (elementPercent * 0.01f));

		float finalDamage = thirdDamage;

		//기법 방패
		bool skillShield = false;
		// Works the same way as super armour: final damage becomes 1 unless the attacker has
		// anti-skill 8024.
		if (defenceUnit.state3.GetCondition (UnitState.Condition.SkillShield)) {
			if (attackUnit.state3.HasAntiSkill (8024)) {
				attackUnit.FXControl.ShowFX (UnitFXControl.UnitFXType.FX_ANTI);
			} else {
				skillShield = true;
				finalDamage = 1;
			}
		}

		//barrier (percent)
		float barrierPercent = (float)(defenceUnit.state3.barrierPercent > 0 ? defenceUnit.state3.barrierPercent : 0);
		finalDamage *= (1f - barrierPercent * 0.01f);

		//defence condition->skill
		float barrierSkillPercent = (float)(defenceUnit.state3.barrierSkillPercent > 0 ? defenceUnit.state3.barrierSkillPercent : 0);
		// The skill-specific barrier applies on top of the general barrier, and below zero it
		// counts as 0.
		finalDamage *= (1f - barrierSkillPercent * 0.01f);

		//1은 보다 낮지 않다
		if (finalDamage < 1f)
			finalDamage = 1f;

		//log
		if (Application.isEditor) {
			StringBuilder localStringBuilder = new StringBuilder ();
			localStringBuilder.Append ("SkillShot -> 1: ").Append (firstDamage);
			localStringBuilder.Append (", 2: ").Append (secendDamage);
			localStringBuilder.Append (", 3: ").Append (thirdDamage);
			localStringBuilder.Append (", final :").Append (finalDamage);
			localStringBuilder.Append (", barrier: ").Append (barrierPercent).Append ("%");
			localStringBuilder.Append (", skill shield: ").Append (skillShield.ToString ());
		}

		callback.Invoke ((int)finalDamage);
		yield return null;
	}

	/// <summary>
	/// Both grade checks depend on the enum's numeric order.
	/// </summary>
	public static bool IsNormalGrade (CharacterGrade grade)
	{
		if (grade <= CharacterGrade.GRADE_NORMAL_GREAT)
			return true;

		return false;
	}

	public static bool IsSpecialGrade (CharacterGrade grade)
	{
		if (grade >= CharacterGrade.GRADE_SPECIAL)
			return true;

		return false;
	}

	/// <summary>
	/// Maps round gap to an id: 0, 1, 2 and 3 or more give 1 to 4. Then −1, −2 and −3 or less give
	/// 5 to 7.
	/// </summary>
	public static int GetSuperiorityId (int roundGap)
	{
		if (roundGap == 0) {
			return 1;
		} else if (roundGap == 1) {
			return 2;
		} else if (roundGap == 2) {
			return 3;
		} else if (roundGap >= 3) {
			return 4;
		} else if (roundGap == -1) {
			return 5;
		} else if (roundGap == -2) {
			return 6;
		} else if (roundGap <= -3) {
			return 7;
		}
		return 1;
	}
}
