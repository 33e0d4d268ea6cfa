/*
 * Base MonoBehaviour for skills: holds owner, name, power and ids, ties Unity's Awake and
 * OnDestroy to the Initialize and OnFinalize hooks, and runs a cast as OnBeforeExecute, the
 * OnExecute coroutine, then OnAfterExecute. Subclasses supply range data through GetScopeType and
 * GetSize, which IsCollision turns into a hit test around the skill's transform for each scope
 * shape. IsTarget compares two units against target flags, and GetKnockbackDirection picks a push
 * direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Skill : MonoBehaviour
{
    #region 멤버 변수.

    [SerializeField]
    private Unit owner;				// 주인.
    [SerializeField]
    private string skillName;		// 스킬 이름.
    private string skillDescription;// 스킬 설명.
    [SerializeField]
    private float skillValue;       // 스킬 위력.

    [SerializeField]
    private int uid = -1;           // Uid, 여러스킬을 가지는 유닛들중 하나를 구분하기 위한 Primary key - index
    [SerializeField]
    private int id = -1;            // Id, 외형, 사운드, 스킬모션, 이펙트 받아야 하니까 Original key - TemplateId

	#endregion

    #region 프로퍼티
	
	/// <summary>
	/// Uid.
	/// </summary>
	public int Uid { get { return uid; } set { uid = value; } }
	
	/// <summary>
	/// Id.
	/// </summary>
	public int Id { get { return id;  } set { id = value; } }

	/// <summary>
	/// 주인.
	/// </summary>
	public virtual Unit Owner {
		get { return owner; }
		// Reparents the skill under the owner and zeroes its local position, so it follows the
		// owner around; value must not be null, since its transform is read.
		set { 
			owner = value; 
			transform.parent = owner.transform;
			transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// 스킬 이름.
	/// </summary>
	public string SkillName {
		get { return skillName; }
		set { skillName = value; }
	}
	
	/// <summary>
	/// 스킬 설명.
	/// </summary>
	public string SkillDescription {
		get { return skillDescription; }
		set { skillDescription = value; }
	}
	
	/// <summary>
	/// 스킬 위력.
	/// </summary>
	public float SkillValue {
		get { return skillValue; }
		set { skillValue = value;}
	}

	#endregion

    #region Mono/Public 멤버 함수.
	/// <summary>
	/// 초기화.
	/// </summary>
	private void Awake() 
	{
		// Unity calls Awake when the component is added, which for SkillFactory's new GameObject
		// is before Owner and SkillData are set, so Initialize cannot rely on either.
		Initialize();
	}
	
	/// <summary>
	/// 마무리.
	/// </summary>
	private void OnDestroy() 
	{
		OnFinalize();
	}
	
	/// <summary>
	/// 스킬 시작.
	/// </summary>
	public void Execute() 
	{
        OnBeforeExecute();
        // StartCoroutine runs OnExecute up to its first yield before returning, so code before
        // that yield finishes before OnAfterExecute; anything after a yield runs in a later frame.
        StartCoroutine(OnExecute());
        OnAfterExecute();
	}

	#endregion

	#region 오버라이드 함수.
	
	/// <summary>
	/// 초기화.
	/// </summary>
	protected virtual void Initialize() 
	{
	}
	
	/// <summary>
	/// 마무리.
	/// </summary>
	protected virtual void OnFinalize() 
	{
	}

    /// <summary>
    /// 스킬 시작 전
    /// </summary>
    public virtual void OnBeforeExecute()
    {
    }

	/// <summary>
	/// 스킬 시작.
	/// </summary>
	public virtual IEnumerator OnExecute() 
	{
		yield break;
	}

	public virtual void OnAfterExecute() 
    {
	}

	/// <summary>
	/// Fx를 로드한다.
	/// </summary>
	public virtual void LoadFX()
	{
	}
	
	/// <summary>
	/// 충돌 여부를 검사한다.
	/// </summary>
	public bool IsCollision(Unit targetUnit) 
	{
		// 원.
        if (GetScopeType() == SkillScopeType.CIRCLE)
        {
            // A hit when the target's circle touches the skill circle: distance at most size plus
            // target radius. Example: size 2 and radius 0.5 hit up to 2.5.
            float distance = Vector3.Distance(transform.position, targetUnit.CenterPosition);
            if (distance <= GetSize() + targetUnit.Radius)
            {
                return true;
            }
        }
        // 도넛
        else if (GetScopeType() == SkillScopeType.DONUT)
        {
            float distance = Vector3.Distance(transform.position, targetUnit.CenterPosition);
            // The inner radius is half the size. Example: size 4 and target radius 0.5 hit at
            // distances from 1.5 to 4.5.
            if (distance <= GetSize() + targetUnit.Radius && distance >= GetSize() * 0.5f - targetUnit.Radius)
            {
                return true;
            }
        }
        // 반지
        else if (GetScopeType() == SkillScopeType.RING)
        {
            float distance = Vector3.Distance(transform.position, targetUnit.CenterPosition);
            // Size packs two radii in user meters: the hundreds are the outer radius and the
            // remainder the inner. Example: 1205 gives outer 12 and inner 5, each converted back
            // to game meters.
            float tempSize = GameMeterData.GameMeterToUserMeter(GetSize());

            float maxSize = GameMeterData.UserMeterToGameMeter((int)(tempSize / 100));
            float minSize = GameMeterData.UserMeterToGameMeter((int)tempSize % 100);

            if (distance <= maxSize + targetUnit.Radius && distance >= minSize - targetUnit.Radius)
            {
                return true;
            }
        }
        // 부채꼴
        else if (GetScopeType() == SkillScopeType.CIRCULAR_SECTOR)
        {
            float distance = Vector3.Distance(transform.position, targetUnit.CenterPosition);
            // Size packs the sector's full angle in degrees (hundreds) and its reach in user
            // meters (remainder). Example: 9030 means 90 degrees and reach 30, so a target within
            // 45 degrees of the owner's LookAtDirection, and no farther than 30 plus its radius
            // from the skill, is hit.
            float degree = GameMeterData.GameMeterToUserMeter(GetSize());
            float width = (int)(degree / 100);
            float tempDistance = GameMeterData.UserMeterToGameMeter((int)degree % 100);
            Vector3 dir = (targetUnit.CenterPosition - transform.position);
            dir = dir.normalized;

            float angle = Vector3.Angle(owner.LookAtDirection.normalized, dir);

            angle = angle > 180 ? 360 - angle : angle;

            if (angle <= width * 0.5f && distance <= tempDistance + targetUnit.Radius)
            {
                return true;
            }
        }
        // 수평방향 직사각형.
		else if (GetScopeType() == SkillScopeType.RECT_HORIZONTAL)
        {
			// Horizontal band: only y is tested, within size plus radius of the skill's y, and x
			// is unbounded.
			if (targetUnit.CenterPosition.y >= transform.position.y - GetSize() - targetUnit.Radius) 
            {
				if (targetUnit.CenterPosition.y <= transform.position.y + GetSize() + targetUnit.Radius) 
                {
					return true;
				}
			}
		}
        // 수직 방향 직사각형.
		else if (GetScopeType() == SkillScopeType.RECT_VERTICAL)
        {
			// Vertical band: only x is tested, so y is unbounded.
			if (targetUnit.CenterPosition.x >= transform.position.x - GetSize() - targetUnit.Radius)
            {
				if (targetUnit.CenterPosition.x <= transform.position.x + GetSize() + targetUnit.Radius)
                {
					return true;
				}
			}
		}
        // 전체.
		else if (GetScopeType() == SkillScopeType.WHOLE)
        {
			return true;
		}
        // 십자형.
        else if (GetScopeType() == SkillScopeType.CROSS)
        {
            // Union of the vertical and horizontal bands; && binds tighter than ||, so each band
            // is one pair of bounds.
            if (targetUnit.CenterPosition.x >= transform.position.x - GetSize() - targetUnit.Radius && targetUnit.CenterPosition.x <= transform.position.x + GetSize() + targetUnit.Radius ||
                targetUnit.CenterPosition.y >= transform.position.y - GetSize() - targetUnit.Radius && targetUnit.CenterPosition.y <= transform.position.y + GetSize() + targetUnit.Radius)
            {
                return true;
            }
        }
        // 사선십자형.
        else if (GetScopeType() == SkillScopeType.SALTIRE)
        {
            // Rotates the offset by 45 degrees about z so the diagonal bands line up with the
            // axes, then applies the cross test around the origin.
            Vector3 position = new Vector3(targetUnit.CenterPosition.x - transform.position.x, targetUnit.CenterPosition.y - transform.position.y, 0);
            Quaternion rotation = Quaternion.AngleAxis(45, Vector3.forward);
            position = rotation * position;

            if (position.x >= -GetSize() - targetUnit.Radius && position.x <= GetSize() + targetUnit.Radius ||
                position.y >= -GetSize() - targetUnit.Radius && position.y <= GetSize() + targetUnit.Radius)
            {
                return true;
            }
        }
        // 사각형.
        else if (GetScopeType() == SkillScopeType.SQUARE)
        {
            // Axis-aligned square with half side equal to size, grown by the target radius on each
            // side.
            if (targetUnit.CenterPosition.x >= transform.position.x - GetSize() - targetUnit.Radius)
            {
                if (targetUnit.CenterPosition.x <= transform.position.x + GetSize() + targetUnit.Radius)
                {
                    if (targetUnit.CenterPosition.y >= transform.position.y - GetSize() - targetUnit.Radius)
                    {
                        if (targetUnit.CenterPosition.y <= transform.position.y + GetSize() + targetUnit.Radius)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        // 마름모.
        else if (GetScopeType() == SkillScopeType.DIAMOND)
        {
            // 오일러 회전
            float rotatedPosX = Mathf.Cos(45 * Mathf.Deg2Rad) * (targetUnit.CenterPosition.x - transform.position.x) - Mathf.Sin(45 * Mathf.Deg2Rad) * (targetUnit.CenterPosition.y - transform.position.y) + transform.position.x;
            float rotatedPosY = Mathf.Sin(45 * Mathf.Deg2Rad) * (targetUnit.CenterPosition.x - transform.position.x) + Mathf.Cos(45 * Mathf.Deg2Rad) * (targetUnit.CenterPosition.y - transform.position.y) + transform.position.y;

            // Same 45 degree rotation as SALTIRE, but the rotated point is shifted back by the
            // transform position and tested against square bounds, giving a square turned 45
            // degrees.
            if (rotatedPosX >= transform.position.x - GetSize() - targetUnit.Radius)
            {
                if (rotatedPosX <= transform.position.x + GetSize() + targetUnit.Radius)
                {
                    if (rotatedPosY >= transform.position.y - GetSize() - targetUnit.Radius)
                    {
                        if (rotatedPosY <= transform.position.y + GetSize() + targetUnit.Radius)
                        {
                            return true;
                        }
                    }
                }
            }
        }
		
		// NONE, any unmatched scope type and every failed shape test end here.
		return false;
	}
	
	/// <summary>
	/// 크기를 얻는다.
	/// </summary>
	public virtual float GetSize() 
	{
		// With these defaults a subclass that overrides nothing has size 0 and scope NONE, so
		// IsCollision never hits.
		return 0.0f;
	}
	
	/// <summary>
	/// 적용 타입을 얻는다.
	/// </summary>
	public virtual SkillScopeType GetScopeType() 
	{
		return SkillScopeType.NONE;
	}
	
	/// <summary>
	/// 공격력 비율을 얻는다.
	/// </summary>
	public virtual float GetAttackRatio()
	{
		// Default ratio 100, one hit and no interval between hits, for subclasses that do not
		// override them.
		return 100.0f;
	}
	
	/// <summary>
	/// 멀티히트 횟수를 얻는다.
	/// </summary>
	public virtual int GetMultiHitCount()
	{
		return 1;
	}
	
	/// <summary>
	/// 멀티히트 시간을 얻는다.
	/// </summary>
	public virtual float GetMultiHitTime()
	{
		return 0.0f;
	}

    public bool IsTarget(Unit unitA, Unit unitB, SkillTargetType targetType)
    {
        // targetType is a flag set; any set flag whose test passes makes unitB a target. Enemy
        // means a different UnitType, team means the same UnitType but another unit, and me means
        // the same unit. Example: TARGET_ENEMY with TARGET_ME accepts foes and unitA itself but
        // not teammates.
        if ((targetType & SkillTargetType.TARGET_ENEMY) != 0 && unitA.UnitType != unitB.UnitType)
        {
            return true;
        }
        if ((targetType & SkillTargetType.TARGET_TEAM) != 0 && unitA.UnitType == unitB.UnitType && unitA != unitB)
        {
            return true;
        }
        if ((targetType & SkillTargetType.TARGET_ME) != 0 && unitA == unitB)
        {
            return true;
        }

        return false;
    }

    public static Vector3 GetKnockbackDirection(Unit actionUnit, Unit targetUnit, SkillKnockbackDirectionType knockbackDirectionType)
    {
        // Types that match no branch return this zero vector.
        Vector3 direction = Vector3.zero;

        if (knockbackDirectionType == SkillKnockbackDirectionType.FROM_ME)
        {
            // Not normalized: its length is the distance between the two centres.
            direction = targetUnit.CenterPosition - actionUnit.CenterPosition;
        }
        else if (knockbackDirectionType == SkillKnockbackDirectionType.TO_ME)
        {
            direction = actionUnit.CenterPosition - targetUnit.CenterPosition;
        }
        else if (knockbackDirectionType == SkillKnockbackDirectionType.MY_DIRECTION)
        {
            direction = actionUnit.Direction;
        }
        else
        {
            // The ANGLE types are compared one by one, but a single value matches at most one of
            // them, so the result is a single unit axis vector.
            if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_TOP)
            {
                direction += Vector3.up;
            }

            if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_BOTTOM)
            {
                direction += Vector3.down;
            }

            if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_LEFT)
            {
                direction += Vector3.left;
            }

            if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_RIGHT)
            {
                direction += Vector3.right;
            }

        }


        return direction;
    }

    #endregion
}
