/*
 * Spawns visual effects around a Unit through the shared FXManager and tracks those that must be
 * hidden or replaced later. ShowFX looks each effect type up in a static table giving the prefab
 * name, the anchor on the unit and whether the effect is parented under the unit's TempTransform.
 * A few types bypass the table and use fixed prefab names instead. RemoveFX finds a table effect
 * again by its name among TempTransform's children. Long-lived effects such as the booster, boss
 * area, barrier and back-attack icon are stored in fxDic under a string key, created through
 * ActivateFXAndAddDic and ended through KillFXAndRemoveDic.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Unit))]
public class UnitFXControl : MonoBehaviour
{
	#region FX data
	private static readonly Dictionary<UnitFXType, UnitFXData> fxDataDic;
	/// <summary>
	/// Builds the table once for the type. FX_IGNORE_KNOCKBACK, FX_SEIGE, FX_SUPER_ARMOUR,
	/// FX_SKILL_SHIELD and FX_BARRIER have no entry. FX_WOUND and FX_POISON share the prefab
	/// "ef_buff_wound".
	/// </summary>
	static UnitFXControl ()
	{
		UnitFXControl.fxDataDic = new Dictionary<UnitFXType, UnitFXData>()
		{
			{
				UnitFXType.FX_DEATH_NORMAL,
				new UnitFXData()
				{
					name = "ef_death_normal",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = false
				}
			},
			{
				UnitFXType.FX_DEATH_BOSS,
				new UnitFXData()
				{
					name = "ef_death_boss",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = false
				}
			},
			{
				UnitFXType.FX_HP_RECOVERY,
				new UnitFXData()
				{
					name = "ef_buff_hp_up",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_SP_RECOVERY,
				new UnitFXData()
				{
					name = "ef_buff_sp_up",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_HP_DOWN,
				new UnitFXData()
				{
					name = "ef_buff_hp_down",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_SP_DOWN,
				new UnitFXData()
				{
					name = "ef_buff_sp_down",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_WOUND,
				new UnitFXData()
				{
					name = "ef_buff_wound",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_POISON,
				new UnitFXData()
				{
					name = "ef_buff_wound",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_FAINTING,
				new UnitFXData()
				{
					name = "ef_buff_stun",
					positionType = SpawnPositionType.Top,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_SILENCE,
				new UnitFXData()
				{
					name = "ef_buff_silence",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_ATTACK_UP,
				new UnitFXData()
				{
					name = "ef_buff_attack_up",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_ATTACK_DOWN,
				new UnitFXData()
				{
					name = "ef_buff_attack_down",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_MOVE_UP,
				new UnitFXData()
				{
					name = "ef_buff_move_up",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_MOVE_DOWN,
				new UnitFXData()
				{
					name = "ef_buff_move_down",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_KILLER,
				new UnitFXData()
				{
					name = "ef_buff_killer_hit",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = false
				}
			},
			{
				UnitFXType.FX_DEFENCE,
				new UnitFXData()
				{
					name = "ef_buff_defense_hit",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_GRAVITY,
				new UnitFXData()
				{
					name = "ef_buff_gravity_hit",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_ANTI,
				new UnitFXData()
				{
					name = "ef_buff_anti",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_REVERS_1,
				new UnitFXData()
				{
					name = "ef_buff_reverse_01",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_REVERS_2,
				new UnitFXData()
				{
					name = "ef_buff_reverse_02",
					positionType = SpawnPositionType.Top,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_CHANGE,
				new UnitFXData()
				{
					name = "ef_buff_c_change",
					positionType = SpawnPositionType.Bottom,
					overlap = true,
					attach = true
				}
			},
			{
				UnitFXType.FX_TARGET_BOSS,
				new UnitFXData()
				{
					name = "ef_target_boss_01",
					positionType = SpawnPositionType.Center,
					overlap = true,
					attach = true
				}
			}
		};
	}

	/// <summary>
	/// Picks the anchor in ShowFX: Top uses HeadPosition, Bottom uses BottomPosition, and Center
	/// uses CenterPosition.
	/// </summary>
	public enum SpawnPositionType
	{
		Top,
		Center,
		Bottom
	}

	/// <summary>
	/// When attach is false, ShowFX leaves the spawned effect unparented in the world; this is the
	/// case for the two death effects and FX_KILLER.
	/// </summary>
	public class UnitFXData
	{
		public string name;
		public SpawnPositionType positionType;
		public bool overlap;
		public bool attach;
	}

	public enum UnitFXType
	{
		FX_DEATH_NORMAL,
		FX_DEATH_BOSS,
		FX_IGNORE_KNOCKBACK,
		FX_SEIGE,
		FX_HP_RECOVERY,
		FX_SP_RECOVERY,
		FX_HP_DOWN,
		FX_SP_DOWN,
		FX_WOUND,
		FX_FAINTING,
		FX_SILENCE,
		FX_ATTACK_UP,
		FX_ATTACK_DOWN,
		FX_MOVE_UP,
		FX_MOVE_DOWN,
		FX_KILLER,
		FX_DEFENCE,
		FX_GRAVITY,
		FX_ANTI,
		FX_POISON,
		FX_SUPER_ARMOUR,
		FX_SKILL_SHIELD,
		FX_BARRIER,
		FX_REVERS_1,
		FX_REVERS_2,
		FX_CHANGE,
		FX_TARGET_BOSS,
	}
	#endregion

	private Unit Owner { get; set; }

	/// <summary>
	/// Holds at most one effect per key; Dictionary.Add throws if a key is reused, so each creator
	/// removes its key first.
	/// </summary>
	private Dictionary<string, FXData> fxDic = new Dictionary<string, FXData>();

	private void Awake()
	{
		Owner = GetComponent<Unit>();
	}

	public void ShowFX(UnitFXType type)
	{
		FXData fx = null;

		UnitFXData unitFXData;
		// TryGetValue leaves unitFXData null for types without an entry, which the parenting step
		// below relies on.
		if (fxDataDic.TryGetValue(type, out unitFXData))
		{
			Vector3 position;
            if (unitFXData.positionType == SpawnPositionType.Top)
            {
                position = Owner.HeadPosition;
            }
            else if (unitFXData.positionType == SpawnPositionType.Bottom)
            {
                position = Owner.BottomPosition;
            }
            else
            {
                position = Owner.CenterPosition;
            }

			fx = Singleton<FXManager>.Instance.ActivateFX(unitFXData.name, position, true);
        }
        else if (type == UnitFXType.FX_IGNORE_KNOCKBACK)
		{
			// This effect is scaled under BodyTransform, but since it has no table entry it is
			// reparented to TempTransform at the end like the other special types.
			fx = Singleton<FXManager>.Instance.ActivateFX("ef_bounce_hit", Owner.CenterPosition, true);
			fx.transform.parent = Owner.BodyTransform;
			fx.transform.localScale = Vector3.one;
		}
		else if (type == UnitFXType.FX_SUPER_ARMOUR)
		{
			// Skipped while TempTransform already has a child with this name, so repeated calls
			// don't stack the effect.
			if (!Owner.TempTransform.HasChild("ef_gimmick_superarmour"))
			{
				fx = Singleton<FXManager>.Instance.ActivateFX("ef_gimmick_superarmour", Owner.CenterPosition, true);
			}
		}
		else if (type == UnitFXType.FX_SKILL_SHIELD)
		{
			if (!Owner.TempTransform.HasChild("ef_gimmick_spelshield"))
			{
				fx = Singleton<FXManager>.Instance.ActivateFX("ef_gimmick_spelshield", Owner.CenterPosition, true);
			}
		}
		else if (type == UnitFXType.FX_BARRIER)
		{
			fx = Singleton<FXManager>.Instance.ActivateFX("ef_buff_shield", Owner.BottomPosition, true);
		}

		// Effects without a table entry always end up under TempTransform. FX_SEIGE matches no
		// branch, so nothing is spawned for it.
		if (fx != null)
        {
            if (unitFXData != null && unitFXData.attach == false) {
                return;
            }
            fx.transform.parent = Owner.TempTransform;
        }
	}

	/// <summary>
	/// Only table types can be removed, and only if they were attached: the effect is found by a
	/// direct child of TempTransform named after the prefab. A call ends one instance, and for
	/// FX_WOUND or FX_POISON it may end whichever of the two is found first.
	/// </summary>
	public void RemoveFX(UnitFXType type)
	{
		UnitFXData unitFXData;
		if (fxDataDic.TryGetValue(type, out unitFXData))
		{
			string name = unitFXData.name;
			Transform transform = Owner.TempTransform.FindChild(name);
			if (transform != null)
			{
				FXData fx = transform.GetComponent<FXData>();
				if (fx != null)
				{
					fx.Kill();
				}
			}
		}
	}

	/// <summary>
	/// The prefab name doubles as the dictionary key.
	/// </summary>
	private FXData ActivateFXAndAddDic(string key, Vector3 position)
	{
		FXData fx = Singleton<FXManager>.Instance.ActivateFX(key, position, true);
		if (fx != null)
		{
			fxDic.Add(key, fx);
		}
		return fx;
	}

	private FXData ActivateFXAndAddDic(string key, string fxName, Vector3 position)
	{
		FXData fx = Singleton<FXManager>.Instance.ActivateFX(fxName, position, true);
		if (fx != null)
		{
			fxDic.Add(key, fx);
		}
		return fx;
	}

	/// <summary>
	/// Removes the entry before killing the effect; an absent key is a no-op.
	/// </summary>
	private void KillFXAndRemoveDic(string key)
	{
		FXData fx;
		if (fxDic.TryGetValue(key, out fx))
		{
			fxDic.Remove(key);
			fx.Kill();
		}
	}

	public void ShowBoosterFX()
	{
		// Clears the previous booster and speed tail first so the dictionary adds below don't hit
		// existing keys.
		HideBoosterFX();
		FXData boosterFX = ActivateFXAndAddDic("ef_booster", Owner.CenterPosition);
		FollowUnit followUnit = boosterFX.GetComponent<FollowUnit>();
		if (followUnit == null)
		{
			// The booster effect follows the owner and its direction rather than being parented to
			// it.
			followUnit = boosterFX.gameObject.AddComponent<FollowUnit>();
		}
		followUnit.TargetUnit = Owner;
        followUnit.FollowDirection = true;

        // The dust effect is not tracked in fxDic, so HideBoosterFX does not remove it.
        FXData boosterDustFX = Singleton<FXManager>.Instance.ActivateFX("ef_booster_dust", Owner.CenterPosition, true);
        boosterDustFX.transform.rotation = Quaternion.Euler(Owner.Direction);
        
        FXData speedTailFX = ActivateFXAndAddDic("ef_speed_tail", Owner.CenterPosition);
		speedTailFX.transform.parent = Owner.BodyTransform;
		// The position is set again after parenting so the tail starts at the unit's center.
		speedTailFX.transform.position = Owner.CenterPosition;
	}

	public void HideBoosterFX()
	{
		KillFXAndRemoveDic("ef_booster");
		KillFXAndRemoveDic("ef_speed_tail");
	}

	/// <summary>
	/// Doesn't clear its key first: a second call without HideFXBossArea in between reuses
	/// "ef_boss_area" in Dictionary.Add, which throws.
	/// </summary>
	public void ShowFXBossArea()
	{
		FXData bossAreaFX = ActivateFXAndAddDic("ef_boss_area", Owner.BottomPosition);
		bossAreaFX.transform.parent = Owner.BodyTransform;
	}

	public void HideFXBossArea()
	{
		KillFXAndRemoveDic("ef_boss_area");
	}

	public void CreateFXBarrier()
	{
		KillFXAndRemoveDic("barrier");

		// The barrier prefab depends on the owner's element and is kept under the fixed key
		// "barrier".
		string barrierName = SpriteNameHelper.GetUnitBarrierName(Owner.Element);
		FXData barrierFX = ActivateFXAndAddDic("barrier", barrierName, Owner.CenterPosition);
		barrierFX.transform.parent = Owner.BodyTransform;
		barrierFX.transform.localScale = new Vector3(0.9f, 0.9f, 1);
		// Created hidden; SetActiveFXBarrier shows it, and does nothing if no barrier has been
		// created.
		barrierFX.gameObject.SetActive(false);
	}

	public void SetActiveFXBarrier(bool value)
	{
		FXData barrierFX;
		if (fxDic.TryGetValue("barrier", out barrierFX))
		{
			barrierFX.gameObject.SetActive(value);
		}
	}

	public void CreateBackattackIcon()
	{
		KillFXAndRemoveDic("backattack_icon");
		// For units that aren't boss mobs, any old icon is still removed but none is created, so
		// the SetActive and reset methods below then do nothing.
		if (Owner.IsMob && Owner.Mob.IsBoss)
		{
			// Placed 0.5 units behind the unit's center, opposite its facing. Example:
			// AnimationDirection (0.577, -0.577, 0.577) gives an offset of about (-0.29, 0.29,
			// -0.29), z included.
			Vector3 basePosition = Owner.CenterPosition + -Owner.AnimationControl.AnimationDirection.normalized * 0.5f;
			FXData backattackIconFX = ActivateFXAndAddDic("backattack_icon", "ef_backattack_icon_01", basePosition);
			backattackIconFX.transform.parent = Owner.BodyTransform;
			backattackIconFX.gameObject.SetActive(false);
		}
	}

	public void SetActiveBackattackIcon(bool isActive)
	{
		FXData backattackIconFX;
		if (fxDic.TryGetValue("backattack_icon", out backattackIconFX))
		{
			backattackIconFX.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Recomputes the behind-the-unit offset from the current AnimationDirection, for use after the
	/// facing changes.
	/// </summary>
	public void ResetBackattackIconPosition()
	{
		FXData backattackIconFX;
		if (fxDic.TryGetValue("backattack_icon", out backattackIconFX))
		{
			Vector3 basePosition = Owner.CenterPosition + -Owner.AnimationControl.AnimationDirection.normalized * 0.5f;
			backattackIconFX.transform.position = basePosition;
		}
	}
}
