/*
 * Picks and plays a random clip for a unit event. One static table holds generic effect clips,
 * which are played through PlayEFT. Each instance also has voice tables, which MakeSoundDic fills
 * from character sound data and from the chicken settings that match the owner's sex. PlaySound
 * always checks the effect table first, then the normal or chicken voice table depending on
 * Owner.IsChicken. Awake must run before either method, because both read Owner.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


/// <summary>
/// 플레이 중 사용할 유닛 효과음.
/// 배치 오브젝트에 붙일 경우 Unit 컴포넌트가 반드시 붙어야 함.
/// </summary>
[RequireComponent(typeof(Unit))]
public class UnitSound : MonoBehaviour
{

	/// <summary>
	/// A type that is in no table plays nothing. That always holds for Attacked and BackAttacked,
	/// and it holds for every voice type until MakeSoundDic has run with data.
	/// </summary>
	public enum UnitSoundEffectType
	{
		Defeat = 1,
		Victory = 2,
		Shoot = 3,
		ActiveSkill = 4,
		UltimateSkill = 5,
		Ready = 6,
		Boss = 7,
		Shot = 8,
		SlingshotClash = 9,
		SkillExplosion = 10,
		SlingshotBound = 11,
		NormalParticipation = 12,
		Attacked = 13,
		BackAttacked = 14,
	}

	/// <summary>
	/// 기본 설정인 SFX 재생
	/// </summary>
	public static readonly Dictionary<UnitSoundEffectType, string[]> effectSoundDic = new Dictionary<UnitSoundEffectType, string[]>
	{
			{UnitSoundEffectType.SlingshotClash, new string[]{ FGSoundDefine.EFFECT_SLINGSHOT_CLASH.ToString() }},
			{UnitSoundEffectType.SkillExplosion, new string[]{ FGSoundDefine.SKILL_EXPLOSION.ToString() }},
			{UnitSoundEffectType.SlingshotBound, new string[]{ FGSoundDefine.EFFECT_SLINGSHOT_BOUND.ToString() }},
			{UnitSoundEffectType.NormalParticipation, new string[]{ FGSoundDefine.EFFECT_NORMALPARTICIPATION.ToString() }},
	};

#region private instance
	/// <summary>
	/// Holds Defeat through Shot, rebuilt on each MakeSoundDic call with null and empty names
	/// removed.
	/// </summary>
	public Dictionary<UnitSoundEffectType, string[]> voiceSoundDic = new Dictionary<UnitSoundEffectType, string[]>();

	/// <summary>
	/// MakeSoundDic never clears this table; it only overwrites Shoot, Ready and Shot, and only
	/// when sound data is given.
	/// </summary>
	public Dictionary<UnitSoundEffectType, string[]> chickenVoiceSoundDic = new Dictionary<UnitSoundEffectType, string[]>();

	/// <summary>
	/// unit
	/// </summary>
	private Unit Owner
	{
		get; set;
	}
	#endregion

#region MonoBehaviour

	private void Awake()
	{
		// MakeSoundDic needs Owner.Sex and PlaySound needs Owner.IsChicken, so Owner must be set
		// here first.
		Owner = GetComponent<Unit>();
	}

	#endregion

#region public instance

	public void MakeSoundDic(ExCharacterSoundData soundData)
	{
		// 재활용
		voiceSoundDic.Clear();

		// With null data the normal voice table stays empty after the Clear, and the chicken table
		// keeps whatever it held before.
		if (soundData != null)
		{
			// Array.FindAll rejects a null array, so every one of these sound arrays must be
			// non-null; the filter keeps blank names out of the random pick.
			voiceSoundDic[UnitSoundEffectType.Defeat] = Array.FindAll(soundData.soundDefeat, s => !string.IsNullOrEmpty(s));
			voiceSoundDic[UnitSoundEffectType.Victory] = Array.FindAll(soundData.soundVictory, s => !string.IsNullOrEmpty(s));
			// The single shoot clip is wrapped in an array so it has the same shape as the others;
			// an empty name leaves a zero-length array, which PlaySound skips.
			voiceSoundDic[UnitSoundEffectType.Shoot] = Array.FindAll(new string[] { soundData.soundShoot }, s => !string.IsNullOrEmpty(s));
			voiceSoundDic[UnitSoundEffectType.ActiveSkill] = Array.FindAll(soundData.soundActive, s => !string.IsNullOrEmpty(s));
			voiceSoundDic[UnitSoundEffectType.UltimateSkill] = Array.FindAll(soundData.soundUltimate, s => !string.IsNullOrEmpty(s));
			voiceSoundDic[UnitSoundEffectType.Ready] = Array.FindAll(soundData.soundReady, s => !string.IsNullOrEmpty(s));
			voiceSoundDic[UnitSoundEffectType.Boss] = Array.FindAll(soundData.soundBoss, s => !string.IsNullOrEmpty(s));
			voiceSoundDic[UnitSoundEffectType.Shot] = Array.FindAll(soundData.soundShot, s => !string.IsNullOrEmpty(s));

			GameDebuffChickenSettings[] chickens = GameSettings.Get().etcSettings.debuffChickenSettings;
			// Uses the first chicken setting whose sex equals the owner's.
			GameDebuffChickenSettings chicken = Array.Find(chickens, x => x.sex == Owner.Sex);

			// Unlike the normal voice entries, these single names are stored without filtering out
			// empty ones.
			chickenVoiceSoundDic[UnitSoundEffectType.Shoot] = new string[] { chicken.soundShoot };
			chickenVoiceSoundDic[UnitSoundEffectType.Ready] = new string[] { chicken.soundReady };
			chickenVoiceSoundDic[UnitSoundEffectType.Shot] = new string[] { chicken.soundShot };
		}
    }

	/// <summary>
	/// 소리를 재생하는 함수
	/// </summary>
	public void PlaySound(UnitSoundEffectType type)
	{
		string[] rstList;
		if (!Owner.IsChicken)
        {
			// Effect types are looked up first, so they play the same effect clip whether or not
			// the unit is a chicken.
			if (effectSoundDic.TryGetValue(type, out rstList))
			{
				if (rstList.Length > 0)
				{
					// The int overload of Random.Range excludes its maximum, so a 3-clip array
					// yields index 0, 1 or 2.
					Singleton<FGSoundManager>.Instance.PlayEFT(rstList[UnityEngine.Random.Range(0, rstList.Length)], 1f);
				}
			}
			else if (voiceSoundDic.TryGetValue(type, out rstList))
			{
				if (rstList.Length > 0)
				{
					Singleton<FGSoundManager>.Instance.PlayVoice(rstList[UnityEngine.Random.Range(0, rstList.Length)], 1f);
				}
			}
		}
        else
        {
			if (effectSoundDic.TryGetValue(type, out rstList))
			{
				if (rstList.Length > 0)
				{
					Singleton<FGSoundManager>.Instance.PlayEFT(rstList[UnityEngine.Random.Range(0, rstList.Length)], 1f);
				}
			}
			else if (chickenVoiceSoundDic.TryGetValue(type, out rstList))
			{
				if (rstList.Length > 0)
				{

					Singleton<FGSoundManager>.Instance.PlayVoice(rstList[UnityEngine.Random.Range(0, rstList.Length)], 1f);
                }
			}
		}
	}

#endregion
}
