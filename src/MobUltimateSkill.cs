/*
 * Runs a monster's ultimate skill as a timed area effect. Execute first clears the contact list
 * and timer. OnExecute then moves the object to the owner's centre, plays the FX and registers
 * with SkillManager, after which UpdateTime and OnSkillCollision carry the cast through.
 * UpdateTime advances skillTimer; past attackTime it shakes the camera and closes the hit window,
 * and past totalTime it unregisters. OnSkillCollision damages and knocks back enemies during the
 * window and records every unit it touches, and CheckSecondaryEffect later applies heals or buffs
 * to those recorded units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//궁극기
public class MobUltimateSkill : Skill 
{
	public string fxName;   //fx 이름

    /// <summary>
    /// Opened by OnExecute and closed by UpdateTime once skillTimer passes attackTime; together
    /// with skillTimer it bounds the window in which collisions count.
    /// </summary>
    public bool onActiveSkill;          //활성화 여부. 처음시작에선 활성화, 나중에 비활성화된다.
    /// <summary>
    /// Seconds since OnBeforeExecute reset it, advanced by Time.fixedDeltaTime on each UpdateTime
    /// call, so it matches elapsed time only when UpdateTime runs once per fixed step.
    /// </summary>
    public float skillTimer;

    [SerializeField]
    protected ExMobUltimateSkill skillData;

    /// <summary>
    /// Every unit that collided during the hit window, enemy or not, each at most once;
    /// OnSkillCollision uses it to block repeat hits and CheckSecondaryEffect reads it to choose
    /// buff and heal targets.
    /// </summary>
    [SerializeField]
    private List<Unit> contactList = new List<Unit>();
	public List<Unit> ContactList { get { return contactList; } }

	/// <summary>
	/// 스킬 데이터.
	/// </summary>
	public ExMobUltimateSkill SkillData 
	{
		get { return skillData; }
		// Copies ids, FX name and attack ratio out of the record, so assigning this is what
		// configures the skill; SkillFactory assigns it right after Owner.
		set
		{
			skillData = value;
			Uid = skillData.Uid;
			Id = skillData.Id;

			// FX 이름.
			fxName = skillData.fx;

			// 스킬 위력 %.
			SkillValue = skillData.attackRatioValue;
		}
	}
	
	/// <summary>
	/// 스킬 마무리.
	/// </summary>
	protected override void OnFinalize() 
	{
        // Runs from Skill.OnDestroy, so destroying the object also removes it from SkillManager.
        SkillManager.RemoveMobUltimateSkill(this);
	}

    public override void OnBeforeExecute()
    {
        // Resets per-cast state so a reused skill object starts with no contacts and a zero timer.
        contactList.Clear();
        skillTimer = 0;
    }
    public override IEnumerator OnExecute()
    {
        onActiveSkill = true;
        // Centres the effect on the owner with z forced to 0; IsCollision measures every scope
        // shape from this transform position.
        transform.position = new Vector3(Owner.CenterPosition.x, Owner.CenterPosition.y, 0);

        // FX.
        Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3(Owner.CenterPosition.x, Owner.CenterPosition.y, 0), true);

		// Registration comes after position and FX are set; the coroutine ends at once, so
		// Skill.Execute's OnAfterExecute runs straight after.
		SkillManager.AddMobUltimateSkill(this);
		yield break;
    }

    /// <summary>
    /// Checks use the timer value from before this call's increment. Example with attackTime 1 and
    /// steps of 0.02: once the timer reaches about 1.00, OnSkillCollision can hit, and the first
    /// call that finds it above 1 turns the window off, so hits land within roughly one or two
    /// steps. totalTime is only tested after the window has closed.
    /// </summary>
    public void UpdateTime()
    {
        // 스킬 이펙트가 실행되고 있는 경우(스킬 mov)
        if (onActiveSkill == true)
        {
            // 피해 발생 타이밍
            if (skillTimer > skillData.attackTime)
            {
                onActiveSkill = false;

                //피해 발생 시 화면 흔들림 기능
                CameraExtension.ShakeBig(2f);
            }
        }
        // 스킬 이펙트 시간이 종료됨
        else
        {
            if (skillTimer > skillData.totalTime)
            {
                // Only reached once onActiveSkill is false, so even with totalTime below
                // attackTime the skill lives until the step after the hit window closes.
                SkillManager.RemoveMobUltimateSkill(this);
            }
        }

        skillTimer += Time.fixedDeltaTime;
    }

	/// <summary>
	/// 크기를 얻는다.
	/// </summary>
	public override float GetSize() 
	{
		return skillData.size;
	}

	/// <summary>
	/// 적용 타입을 얻는다.
	/// </summary>
	public override SkillScopeType GetScopeType() 
	{
		return skillData.scopeType;
	}

	/// <summary>
	/// 공격력 비율을 얻는다.
	/// </summary>
	public override float GetAttackRatio() 
	{
		return skillData.attackRatioValue;
	}

	/// <summary>
	/// 멀티히트 횟수를 얻는다.
	/// </summary>
	public override int GetMultiHitCount() 
	{
		return skillData.multiHitNum;
	}
	
	/// <summary>
	/// 멀티히트 시간을 얻는다.
	/// </summary>
	public override float GetMultiHitTime() 
	{
		return skillData.multiHitTime;
	}

    public void OnSkillCollision(Unit unit)
    {
        // 이미 충돌한 유닛들은 중복 적용되지 않는다. 시간 체크
        if (contactList.Contains(unit) == true)
        {
            return;
        }

        // A unit touching outside the window is not recorded, so it can still be hit if it touches
        // again while the window is open; inside the window every unit is recorded whatever its
        // relation.
        if (onActiveSkill && skillTimer >= SkillData.attackTime)
        {
            // 적인 경우 스킬을 실행한다.
            if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY) == true)
            {
                // Only enemies take damage and knockback; the damage runs as a coroutine started
                // on this skill.
                StartCoroutine(Owner.SkillAttack(unit, this));

                // 넉백
                Vector3 direction = Skill.GetKnockbackDirection(Owner, unit, skillData.knockbackDirectionType);

                // Knockback speed and distance are stored in user meters and converted to game
                // meters before the impulse.
                unit.Impulse(direction,
                             GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed),
                             GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance),
                            Owner);
            }

            // 충돌 리스트에 추가한다.
            contactList.Add(unit);
        }
    }
    //보조 스킬 적용 부분
    public IEnumerator CheckSecondaryEffect()
    {
        int turn = 4;

        // turn is the buff duration passed to GameBuff.Create; a table value of zero or below
        // falls back to 4.
        turn = SkillData.SkillInfo.SecondaryEffectTurn;
        if (turn <= 0)
        {
            turn = 4;
        }


        // The effect type is the same for every unit, so all recorded units go through one branch,
        // each filtered by its relation to the owner.
        for (int i = 0; i < contactList.Count; i++)
        {
            Unit unit = contactList[i];

            if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.NONE)
            {
            }

            // 체력 회복
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.HP_RECOVERY)
            {
                // Healing and the UP buffs go to the owner's side (TEAM_ALL), which is why allies
                // are kept in contactList even though they take no damage.
                if (Unit.IsRelation(Owner, unit, Unit.Relation.TEAM_ALL))
                {
                    if (SkillData.SecondaryEffectValue > 0)
                        unit.RecoveryHPPercent(Owner, SkillData.SecondaryEffectValue, 0);
                }
            }
            // 전투력 회복
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SP_RECOVERY)
            {
            }
            // 이속 회복
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_RECOVERY)
            {
            }
            // 실신
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.FAINTING)
            {
            }
            // 침묵
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SILENCE)
            {
                if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY))
                {
                    // Silence is created even when SecondaryEffectValue is zero, whereas the other
                    // buffs require a positive value.
                    GameBuff.Create(GameStatusEffectType.Silence, SkillData.SecondaryEffectValue, 0, Owner, unit, this, turn, true, true, true);
                }
            }
            // 상처
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.WOUND)
            {
                if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY))
                {
                    if (SkillData.SecondaryEffectValue > 0)
                        GameBuff.Create(GameStatusEffectType.Wound, SkillData.SecondaryEffectValue, 0, Owner, unit, this, turn, false, true, true);
                }
            }
            // 공격력 증가
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_UP)
            {
                if (Unit.IsRelation(Owner, unit, Unit.Relation.TEAM_ALL))
                {
                    if (SkillData.SecondaryEffectValue > 0)
                        GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SecondaryEffectValue, 0, Owner, unit, this, turn, true, true, true);
                }
            }
            // 공격력 감소
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_DOWN)
            {
                if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY))
                {
                    if (SkillData.SecondaryEffectValue > 0)
                        GameBuff.Create(GameStatusEffectType.AttackDown, SkillData.SecondaryEffectValue, 0, Owner, unit, this, turn, true, true, true);
                }
            }
            // 이동력 증가
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_UP)
            {
                if (Unit.IsRelation(Owner, unit, Unit.Relation.TEAM_ALL))
                {
                    if (skillData.SecondaryEffectValue > 0)
                        GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SecondaryEffectValue, 0, Owner, unit, this, turn, true, true, true);
                }
            }
            // 이동력 감소
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_DOWN)
            {
                if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY))
                {
                    if (SkillData.SecondaryEffectValue > 0)
                        GameBuff.Create(GameStatusEffectType.MoveDown, SkillData.SecondaryEffectValue, 0, Owner, unit, this, turn, true, true, true);
                }
            }
            // 배리어
            else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.BARRIER)
            {
            }
        }

        // Every effect is applied synchronously before the coroutine ends.
        yield break;
    }
	
}
