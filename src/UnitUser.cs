/*
 * Holds a unit's user-side skills and its SP. CreateSkill reads skill ids from a UserCharacter,
 * looks up export data through DataManager, builds runtime skills with SkillFactory, and stores
 * the data in SkillData and the skills in the My* properties. Ability and cube skills execute as
 * soon as they are created; active and ultimate skills preload their effects instead. The Use*
 * methods fire skills during play, and SP changes are announced to IUserStatusEventHandler
 * listeners through BroadcastSystem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using FrigLib;

[RequireComponent(typeof(Unit))]
public class UnitUser : MonoBehaviour
{
    /// <summary>
    /// Fixed slot count. CreateSkill fills slots 0 to 2, and the two timing arrays use the same
    /// size.
    /// </summary>
    private const int USER_ABILITY_SKILL_COUNT = 3;

    private ObscuredInt sp;
    /// <summary>
    /// The setter clamps to 0..100, so setting 130 stores 100 and setting -5 stores 0. Satk is
    /// stored unclamped.
    /// </summary>
    public int SP { get { return (int)sp; } set { sp = Mathf.Clamp(value, 0, 100); } }
    private ObscuredInt satk;
    public int Satk { get { return (int)satk; } set { satk = value; } }

	/// <summary>
	/// Keeps the export definitions behind the runtime skills, one field per skill kind plus three
	/// ability slots.
	/// </summary>
	[System.Serializable]
	public class SkillData
	{
        [SerializeField]
        private ExEmblemData emblemSkillData;
        public ExEmblemData EmblemSkillData
        {
            get
            {
                return emblemSkillData;
            }
            set
            {
                emblemSkillData = value;
            }
        }

        [SerializeField]
        private ExActiveSkill activeSkillData;
        public ExActiveSkill ActiveSkillData
		{
			get
			{
                return activeSkillData;
			}
            set
            {
                activeSkillData = value;
            }
		}

        [SerializeField]
        private ExActiveSkill dualActiveSkillData;
        public ExActiveSkill DualActiveSkillData
        {
            get
            {
                return dualActiveSkillData;
            }
            set
            {
                dualActiveSkillData = value;
            }
        }

        [SerializeField]
        private ExUltimateSkill ultimateSkillData;
        public ExUltimateSkill UltimateSkillData
        {
            get
            {
                return ultimateSkillData;
            }
            set
            {
                ultimateSkillData = value;
            }
        }

        [SerializeField]
        private ExCubeSkill cubeSkillData;
        public ExCubeSkill CubeSkillData
        {
            get
            {
                return cubeSkillData;
            }
            set
            {
                cubeSkillData = value;
            }
        }

        [SerializeField]
        private ExAbilitySkill[] abilitySkillDataList = new ExAbilitySkill[USER_ABILITY_SKILL_COUNT];
        public ExAbilitySkill[] AbilitySkillDataList
        {
            get
            {
                return abilitySkillDataList;
            }
        }
	}

    public SkillData MySkillData { get { return mySkillData; } }
    private SkillData mySkillData = new SkillData();
    public EmblemSkill MyElblemSkill { get; set; }
    public ActiveSkill MyActiveSkill { get; set; }
    public ActiveSkill MyDualActiveSkill { get; set; }
    public UltimateSkill MyUltimateSkill { get; set; }
    public CubeSkill MyCubeSkill { get; set; }

    private AbilitySkill[] myAbilitySkillList = new AbilitySkill[USER_ABILITY_SKILL_COUNT];
    public AbilitySkill[] MyAbilitySkillList
    {
        get
        {
            return myAbilitySkillList;
        }
    }
    /// <summary>
    /// Filled by CreateSkill from userCharacter.timing_good and timing_perfect. An entry is null
    /// where the id had no export data.
    /// </summary>
    public AbilitySkill[] timingGoodSkill = new AbilitySkill[USER_ABILITY_SKILL_COUNT];
    public AbilitySkill[] timingPerfectSkill = new AbilitySkill[USER_ABILITY_SKILL_COUNT];
    private ObscuredBool autoActiveSkill;
    public bool AutoActiveSkill { get { return autoActiveSkill; } set { autoActiveSkill = value; } }

	[SerializeField]
	private UIUserStatus uiUserStatus;
    [SerializeField]
    private UIGameUserStatus uiGameUserStatus;

	private Unit Owner { get; set; }

	void Awake()
	{
        Owner = gameObject.GetComponent<Unit>();
        autoActiveSkill = false;
       
        // Builds the in-game status UI only when none was assigned in the inspector.
        CreateUIGameUserSatus();
	}

	public void CreateSkill(UserCharacter userCharacter)
	{
        DataManager dataMgr = Singleton<DataManager>.Instance;

        // 액티브 스킬
        ExActiveSkill exActiveSkill = dataMgr.GetExportActiveSkill(userCharacter.skillActive);
        CreateActiveSkill(exActiveSkill);

        // 어빌리티 스킬
        ExAbilitySkill exAbilitySkill1 = dataMgr.GetExportAbilitySkill(userCharacter.skillAbility1);
        // A null lookup result clears the slot in both the runtime and the data arrays.
        CreateAbilitySkill(0, exAbilitySkill1);
		
		ExAbilitySkill exAbilitySkill2 = dataMgr.GetExportAbilitySkill(userCharacter.skillAbility2);
        CreateAbilitySkill(1, exAbilitySkill2);
		
		ExAbilitySkill exAbilitySkill3 = dataMgr.GetExportAbilitySkill(userCharacter.skillAbility3);
        CreateAbilitySkill(2, exAbilitySkill3);
		
        // 얼티밋 스킬
        ExUltimateSkill exUltimateSkill = dataMgr.GetExportUltimateSkillData(userCharacter.skillUltimate, userCharacter.ultimate_level);
        CreateUltimateSkill(exUltimateSkill);

        // 큐브 스킬
        ExCubeSkill exCubeSkill = dataMgr.GetExportCubeSkillByUid(userCharacter.skillCube);
        CreateCubeSkill(exCubeSkill);

        // 듀얼 액티브는 럭키가 100일때만 적용된다.
        if (userCharacter.luck_point >= 100)
        {
            // 듀얼액티브 스킬
            ExActiveSkill exDualSkill = dataMgr.GetExportActiveSkill(userCharacter.dualActive);
            CreateDualActiveSkill(exDualSkill);
        }
        else
        {
            MyDualActiveSkill = null;
        }

        // satk
        int satkGroupId = userCharacter.satkGroupId;
        // Looked up by group and luck. When nothing is found, satk keeps its previous value and
        // only the editor logs a warning.
        ExportSatkStat exSatkStat = dataMgr.GetSatkStat(satkGroupId, userCharacter.luck_point);
        if (exSatkStat != null)
            this.satk = (ObscuredInt)exSatkStat.satk;
        else if (Application.isEditor)
            Debug.LogWarning(string.Format("SATK Stat을 찾을 수 없습니다 : GroupId = {0}", satkGroupId));

        // Timing skills are flagged with isTimingSkill and, unlike regular ability skills, are not
        // executed here.
        for (int i = 0; i < userCharacter.timing_good.Length; i++)
        {
            var exAbilitySkill = dataMgr.GetExportAbilitySkill(userCharacter.timing_good[i]);
            AbilitySkill abilitySkill = null;
            if (exAbilitySkill != null)
            {
                abilitySkill = SkillFactory.Create(Owner, exAbilitySkill);
                abilitySkill.isTimingSkill = true;
            }

            timingGoodSkill[i] = abilitySkill;
        }

        for (int i = 0; i < userCharacter.timing_perfect.Length; i++)
        {
            var exAbilitySkill = dataMgr.GetExportAbilitySkill(userCharacter.timing_perfect[i]);
            AbilitySkill abilitySkill = null;
            if (exAbilitySkill != null)
            {
                abilitySkill = SkillFactory.Create(Owner, exAbilitySkill);
                abilitySkill.isTimingSkill = true;
            }

            timingPerfectSkill[i] = abilitySkill;
        }
		
    }

    public void CreateEmblemSkill(ExEmblemData exportEmblemSkill)
    {
        if (exportEmblemSkill != null)
        {
            MySkillData.EmblemSkillData = exportEmblemSkill;
            // Emblem skills are not part of CreateSkill. This method runs the skill as soon as it
            // is built.
            MyElblemSkill = SkillFactory.Create(Owner, exportEmblemSkill);

            MyElblemSkill.Execute();
        }
    }
    public void CreateActiveSkill(ExActiveSkill exActiveSkill)
    {
        if (exActiveSkill != null)
        {
            MySkillData.ActiveSkillData = exActiveSkill;
            MyActiveSkill = SkillFactory.Create(Owner, MySkillData.ActiveSkillData);

            // Only preloads the skill's effects. Execution waits for UseActiveSkill or
            // UseFriendshipCombo.
            MyActiveSkill.LoadFX();
        }
    }
    public void CreateDualActiveSkill(ExActiveSkill exDualSkill)
    {
        if (exDualSkill != null)
        {
            MySkillData.DualActiveSkillData = exDualSkill;

            MyDualActiveSkill = SkillFactory.Create(Owner, MySkillData.DualActiveSkillData);

            MyDualActiveSkill.LoadFX();
        }
    }
    public void CreateUltimateSkill(ExUltimateSkill exUltimateSkill)
    {
        if(exUltimateSkill != null)
        {
            MySkillData.UltimateSkillData = exUltimateSkill;
            MyUltimateSkill = SkillFactory.Create(Owner, MySkillData.UltimateSkillData);

            // LoadFX by name tops the ultimate's effect up to eight instances synchronously.
            Singleton<FXManager>.Instance.LoadFX(MySkillData.UltimateSkillData.SkillInfo.fx);
        }
    }
    public void CreateAbilitySkill(int index, ExAbilitySkill exportAbilitySkill)
    {
        AbilitySkill abilitySkill = null;
        if (exportAbilitySkill != null)
        {
            abilitySkill = SkillFactory.Create(Owner, exportAbilitySkill);
            // Ability skills take effect as soon as they are created.
            abilitySkill.Execute();
        }

        MyAbilitySkillList[index] = abilitySkill;
        MySkillData.AbilitySkillDataList[index] = exportAbilitySkill;
    }

    public void CreateCubeSkill(ExCubeSkill exCubeSkill)
    {
        if (exCubeSkill != null)
        {
            MySkillData.CubeSkillData = exCubeSkill;
            MyCubeSkill = SkillFactory.Create(Owner, exCubeSkill);
            // Parented under the unit before executing.
            if (MyCubeSkill != null)
            {
                MyCubeSkill.transform.parent = transform;
			    MyCubeSkill.Execute();
            }
        }
    }

    public void UseActiveSkill()
    {
        // Blocks another active skill and sets Breaking before any skill fires.
        Owner.EnableActiveSkill = false;
        Owner.Breaking = true;

        // 특정 말풍선 장착시 유저가 Active스킬을 사용하여도 말풍선이 발동안하는 문제 수정
        Owner.AnimationControl.PlayIdle();

        if (MyActiveSkill != null)
        {
            MyActiveSkill.Execute();
            Owner.Sound.PlaySound(UnitSound.UnitSoundEffectType.ActiveSkill);
        }

        if (MyDualActiveSkill != null)
        {
            MyDualActiveSkill.Execute();
        }

        // Dust at the unit's feet. The first use creates a batch of effect instances.
        Singleton<FXManager>.Instance.ActivateFX("ef_dust", Owner.BottomPosition);
    }

    public void UseFriendshipCombo()
    {
        // Fires the same skills as UseActiveSkill, but with no idle animation, no sound and no
        // dust. It then runs the active-skill animation coroutine.
        Owner.EnableActiveSkill = false;
        Owner.Breaking = true;

        if (MyActiveSkill != null)
        {
            MyActiveSkill.Execute();
        }

        if (MyDualActiveSkill != null)
        {
            MyDualActiveSkill.Execute();
        }

        StartCoroutine(Owner.AnimationControl.PlayActiveSkillAnimation());
    }

    //우정공격 발동시점에 시전자의 버프스킬에 의한 버프를 타겟에 부여합니다.
    public IEnumerator AttachFriendBuff(Unit target)
    {
        for (var i = 0; i < Owner.buffSkills.Count(); ++i)
        {
            var buff = Owner.buffSkills[i];
            
            if (buff == null)
                continue;

            // Null entries are skipped. SP buffs add their value straight to the target's SP,
            // clamped by the setter, and every other buff is passed to AddBuff. The loop runs
            // fully on the first step of the coroutine.
            if (buff.Type == GameStatusEffectType.BuffSp)
                target.User.SP += buff.statusValue;
            else
                target.AddBuff(buff, false, false, false);
        }

        yield break;
    }

    public IEnumerator UseUltimateSkill()
    {
        // Counts the use, stops movement and clears both skill flags before executing.
        Owner.feedbackData.UltimateCount += 1;

        Owner.CurrentMoveSpeed = 0;
        Owner.currentMoveDistance = 0;
        Owner.EnableActiveSkill = false;
        Owner.IsUltimateSkillOn = false;      

        if (MyUltimateSkill)
        {
            MyUltimateSkill.Execute();
            
            // Listeners are told the SP value after the ultimate has run.
            BroadcastSystem.Execute<IUserStatusEventHandler>(null, (x, y) =>
            {
                x.OnChangeSP(Owner, SP);
            });
        }
        yield break;
    }

    public void CheckUltimateSecondaryEffect()
    {
        if (MyUltimateSkill)
        {
            StartCoroutine(MyUltimateSkill.CheckSecondaryEffect());
            // The contact list is cleared right after the secondary-effect coroutine is started.
            MyUltimateSkill.ContactList.Clear();
        }
    }

    public UIGameUserStatus GetUIGameUserStatus()
    {
        return uiGameUserStatus;
    }

    private void CreateUIGameUserSatus()
    {
        if(uiGameUserStatus == null)
        {
            // Needs a scene object named "UI Root", and loads the status prefab from resources.
            var uiRootObj = GameObject.Find("UI Root");
            var go = uiRootObj.AddChild(
                    ResourceHelper.LoadPrefab("prefabs/GameUI/ui_game_user_status")
                    );

            uiGameUserStatus = go.GetComponent<UIGameUserStatus>();
            uiGameUserStatus.Owner = Owner;
        }
    }

	public void SetUIUserStatus(UIUserStatus value)
	{
		uiUserStatus = value;
		// The view is also given this unit as its owner.
		value.Owner = Owner;
	}
	
	public UIUserStatus GetUIUserStatus()
	{
		return uiUserStatus;
	}
	
	public void RecoverySP(int value)
	{
		SP += value;
	    // The popup sits 0.1 above the head and is loaded from the "FX/" resource folder. It shows
	    // the amount requested, not the amount applied: at SP 95, recovering 10 shows 10 while SP
	    // becomes 100.
	    var fxData = Singleton<FXManager>.Instance.ActivateFX("FX@UILabel@RecoverySP", Owner.HeadPosition + Vector3.up * 0.1f, false);
	    var recovery = fxData.GetComponent<UIRecovery>();
		recovery.SetText(value.ToString());
		recovery.Play();
        Owner.FXControl.ShowFX(UnitFXControl.UnitFXType.FX_SP_RECOVERY);

        // Listeners receive the clamped SP.
        BroadcastSystem.Execute<IUserStatusEventHandler>(null, (x, y) =>
        {
            x.OnChangeSP(Owner, SP);
        });
	}

	public void Revive()
	{
		// Reviving plays the animation and removes debuffs, leaving SP unchanged.
		Owner.AnimationControl.PlayRevive();
		Owner.RemoveDebuffs();
	}
}
