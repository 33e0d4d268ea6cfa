/*
 * Drives the in-battle HUD and its overlay effects: it holds serialized references to HUD widgets,
 * preloads effect prefabs as hidden children, and offers coroutines that show one effect, wait for
 * its Animator clip length and hide it again. Awake wires the broadcast receiver and caches
 * GameManager, DataManager and GameDataBase. InitializeUIData then sets up widgets for single,
 * multiplayer or multi-battle play. PreLoadUIPrefab must run before the Show and Play coroutines,
 * because they read the arrays and the animation dictionary it fills. Many top-panel effects
 * enable IsTouchUITop while they play and clear it afterwards, and the pause, exit and revive
 * popups chain into one another, reporting through IGameEventHandler broadcasts and GameManager
 * state changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using BroadcastSystem = FrigLib.BroadcastSystem;

public class UIGame : MonoBehaviour, IUserStatusEventHandler
{
	/// <summary>
	/// Keys into uiAnimationGameObjectDic. PreLoadUIPrefab fills every key except StageName and
	/// TextWaitingOtherPlayer, and it adds the two TimingShot keys only when their prefabs load.
	/// ShowUIAniStageName adds TextWaitingOtherPlayer in multiplayer mode.
	/// </summary>
	public enum UIAnimationType {
		CritialPintExceed,
		CutinBoss,
		WarningBoss,
		StageClear,
		StageFail,
		StageGiveUp,
		SystemMessage,
		Text,
		TextWaitingOtherPlayer,
		NextTurnUser,
		NextTurnEnemy,
		Round,
		StageName,
		BattlGameSet,
		BattlBomb,
		BattleStatusGood,
		BattleStatusCheerUp,
		TimingShot, //지정 공격 거리 기존 90퍼센트
		TimingShot80, //지정 공격 거리 80퍼센트로 감소
	}
	
	public Camera mainCamera;
	public Camera uiCamera;
	
	private GameDataBase db;
	
	[SerializeField]
	private UIButton uiMenuButton;
	public UIButton GetUIMenuButton() {
		return uiMenuButton;
	}
	
	public UIElementsButton uiElementsButton;

	[SerializeField]
	private UIUserUnit uiUserUnit;
	public UIUserUnit GetUIUserUnit() {
		return uiUserUnit;
	}
	
	[SerializeField]
	private UIBossHp uiBossHp;
	public UIBossHp GetUIBossHP() {
		return uiBossHp;
	}

	[SerializeField]
	private UIRound uiRound;
	public UIRound GetUIRound() {
		return uiRound;
	}
	
	[SerializeField]
	private UIMobCount uiMobCount;
	public UIMobCount GetUIMobCount() {
		return uiMobCount;
	}
	
	[SerializeField]
	private UIItemCount uiItemCount;
	public UIItemCount GetUIItemCount() {
		return uiItemCount;
	}
	
	[SerializeField]
	private UIRankCount uiRankCount;
	public UIRankCount GetUIRankCount() {
		return uiRankCount;
	}
	
	[SerializeField]
	private UISprite uiSpriteRankBattle; // 멀티 배틀
	
	[SerializeField]
	private UIHitCombo uiHitCombo;
	public UIHitCombo GetUIHitCombo() {
		return uiHitCombo;
	}
	
	[SerializeField]
	private UITotalAttack uiTotalAttack;
	public UITotalAttack GetUITotalAttack() {
		return uiTotalAttack;
	}
	
	[SerializeField]
	private UIUltimateSkillWindow uiUltimateSkillWindow;
	public UIUltimateSkillWindow GetUIUltimateSkillWindow() {
		return uiUltimateSkillWindow;
	}
	
	[SerializeField]
	private UIPopupUnitDetail uiPopupUnitDetail;
	
	[SerializeField]
	private UIEmojiControl uiEmojiControl;
	public UIEmojiControl GetEmojiControl() {
		return uiEmojiControl;
	}
	
	[SerializeField]
    private UIBattleIndicator uiBattleIndicator;
    public UIBattleIndicator GetBattleIndicator()
    {
        return uiBattleIndicator;
    }

    [SerializeField]
    private UIBattleText uiBattleText;
    public UIBattleText GetBattleText()
    {
        return uiBattleText;
    }
	
	[SerializeField]
	private UIGameTimer uiGameTimer;
	
	[SerializeField]
	private UITimingShot uiTimingShot;
	
	/// <summary>
	/// Static backing field for IsTouchUI, so it is shared by every UIGame instance.
	/// CheckUserStatus refuses an ultimate skill while it is false.
	/// </summary>
	[SerializeField] static bool isTouchUI = false;
	
	/// <summary>
	/// Reads and writes the enabled flag of the BoxCollider2D on the "UI Top Panel" object. Each
	/// top-panel effect below sets it true before playing and false after, so the collider is on
	/// only while an effect runs.
	/// </summary>
	public bool IsTouchUITop 
	{
		get {
			return CachedUITopPanel.GetComponent<BoxCollider2D>().enabled;
		}
		set {
			CachedUITopPanel.GetComponent<BoxCollider2D>().enabled = value;
		}
	}

	/// <summary>
	/// Five ultimate cut-ins, filled by PreLoadUIPrefab in element order fire, water, tree, light,
	/// dark. ShowCutInUltimate indexes it by the unit's element value minus one.
	/// </summary>
	private GameObject[] uiUltimate;
	/// <summary>
	/// Six multi-kill banners. Indices 1 to 4 are picked by kill counts 2 to 5, and index 5 is the
	/// extra banner ShowFeedbackMultiKill plays for a full clear on the first turn of a round.
	/// </summary>
	private GameObject[] uiFeedbackMultiKill;
	
	/// <summary>
	/// Maps each animation type to one reusable, normally inactive instance, so showing an effect
	/// only toggles it instead of instantiating it again.
	/// </summary>
	private Dictionary<UIAnimationType, GameObject> uiAnimationGameObjectDic = new Dictionary<UIAnimationType, GameObject>();
	/// <summary>
	/// Created fresh by ShowUIAniStageName and destroyed and reset to null by HideUIAniStageName,
	/// so Hide must follow Show.
	/// </summary>
	private GameObject uiStageName;
	public GameObject uiInk;
    
	private DataManager dm;
	private GameManager gm;
	
	private UIRoot _cachedUIRoot;
	/// <summary>
	/// Lazily takes the first registered NGUI root. Awake already fills it, so this getter only
	/// searches again after that root has been destroyed.
	/// </summary>
	private UIRoot CachedUIRoot
	{
		get
		{
			if(_cachedUIRoot == null)
			{
				_cachedUIRoot = UIRoot.list[0];
			}
			return _cachedUIRoot;
		}
	}

	private GameObject _cachedUIDefault;
	/// <summary>
	/// Looked up once by child name under the root and then reused. Unity's overloaded null check
	/// makes a destroyed child trigger a fresh search on the next access.
	/// </summary>
	private GameObject CachedUIDefault
	{
		get
		{
			if(_cachedUIDefault == null)
			{
				_cachedUIDefault = CachedUIRoot.gameObject.FindChildGameObject("UI Default");
			}
			return _cachedUIDefault;
		}
	}
	
	private GameObject _cachedUITopPanel;
	private GameObject CachedUITopPanel
	{
		get
		{
			if(_cachedUITopPanel == null)
			{
				_cachedUITopPanel = CachedUIRoot.gameObject.FindChildGameObject("UI Top Panel");
			}
			return _cachedUITopPanel;
		}
	}
	
	
	private GameObject _cachedUIBottomPanel;
	private GameObject CachedUIBottomPanel
	{
		get
		{
			if(_cachedUIBottomPanel == null)
			{
				_cachedUIBottomPanel = CachedUIRoot.gameObject.FindChildGameObject("UI Bottom Panel");
			}
			return _cachedUIBottomPanel;
		}
	}
	
	/// <summary>
	/// Registers this GameObject for IUserStatusEventHandler broadcasts; OnDestroy undoes this.
	/// GameManager must sit on the same GameObject, because gm is taken with GetComponent and most
	/// methods dereference it.
	/// </summary>
	private void Awake()
	{
        BroadcastSystem.RegisterBroadcastReceiver<IUserStatusEventHandler>(this.gameObject);

		//옵저버를 구해옴.
		gm = GetComponent<GameManager>();
		
		dm = Singleton<DataManager>.Instance;
		
		db = Singleton<GameDataBase>.Instance;
		
		_cachedUIRoot = UIRoot.list[0];
	}

    private void OnDestroy()
    {
        BroadcastSystem.UnregisterBroadcastReceiver<IUserStatusEventHandler>(this.gameObject);
    }

	//초기 UI 데이터를 구성한다.
	public IEnumerator InitializeUIData()
	{
		// The menu button starts disabled, and nothing in this method re-enables it.
		uiMenuButton.isEnabled = false;
		
		uiMenuButton.onClick.Add(new EventDelegate(OnClickMenu));
		uiElementsButton.gameObject.SetActive(Singleton<AppManager>.Instance.GameOption);
		
		// The detail popup is turned on, given no buttons, and turned off again, so it starts
		// hidden and already configured for ShowUnitDetail.
		uiPopupUnitDetail.gameObject.SetActive(true);
		uiPopupUnitDetail.SetButtonType(UIPopupButtonType.None);
		uiPopupUnitDetail.gameObject.SetActive(false);
		
		uiUserUnit.onClickItem = OnClickUIUserStatus;
		uiUserUnit.onPressItem = OnPressUIUserStatus;
		uiUltimateSkillWindow.onClickCancel = OnClickCancelUIUltimateSkillWindow;
		
		// Rank progress is shown only outside multi battle, where the branch below hides
		// uiRankCount instead.
		if(!db.IsMultiBattlePlay)
		{
			uiRankCount.SetStageInfo(gm.GetCurrentStageRank(), gm.GetCurrnetStageCount());
			uiRankCount.UpdateUI();
		}
		
		// EntityManager에 저장하면 해결될 여지가 있음.
		uiRound.SetCurrentRound((int)Singleton<GameDataBase>.Instance.Record.currentRound);
		uiRound.SetFinalRound((int)Singleton<GameDataBase>.Instance.Record.finalRound);
		uiRound.UpdateUI();
		

		// The SP update coroutine runs on this component, so it stops if this GameObject is
		// disabled or destroyed.
		StartCoroutine(GetUIUserUnit().UIUpdateSP());
		
		//멀티플레이를 위한 닉네임 설정으로 인하여 추가됨.
		if(db.IsMultiPlay)
		{
			// pos follows the order of EntityManager.UserUnitList and still advances when no
			// network user is found, so each name lands in the slot matching its unit.
			var pos = 0;
			foreach(var unit in EntityManager.UserUnitList)
			{
				var networkUser = gm.GetNetworkUser(unit.OwnerUserOid);
				
				if(networkUser != null)
				{
					GetUIUserUnit().SetUserName(pos, networkUser.Nickname);
				}
				
				++pos;
			}
			
			GetEmojiControl().IsEnable = true;
		}
		
		if(db.IsMultiBattlePlay) // 멀티 배틀
		{
			GetUIMenuButton().isEnabled = false;
			GetUIMenuButton().gameObject.SetActive(false);
			uiElementsButton.gameObject.SetActive(false);
			uiBattleIndicator.gameObject.SetActive(true);
			uiBattleText.gameObject.SetActive(true);
			
			// 멀티 배틀일 경우 rank 바꾸기
			uiSpriteRankBattle.gameObject.SetActive(true);
			uiRankCount.gameObject.SetActive(false);
			uiItemCount.gameObject.SetActive(false);
			
			// Both lookups are one-based. For example, finalRound 3 reads gameDataList[2], and a
			// bossNo of 2 takes mobIdList[1]. The boss's character element then tints the battle
			// indicator.
			ExMobEntry mobEntry = db.Setting.gameDataList[(int)db.Record.finalRound - 1].mobEntryData; 
			int bossMobId = mobEntry.mobIdList[mobEntry.bossNo - 1];
			
			ExMobStatData statData = Singleton<DataManager>.Instance.GetMobStatDataById(bossMobId);
			
			ExCharacterData characterData = Singleton<DataManager>.Instance.GetExportCharacter(statData.characterId);
			
			uiBattleIndicator.SetElement(characterData.element);
		}
		
		uiTimingShot.Init();
		// No yield comes earlier, so all setup runs inside the StartCoroutine call and the
		// coroutine ends on its first step.
		yield break;
	}
	
	public static bool IsTouchUI {
		get 
		{
			return isTouchUI;
		}
		set {
			isTouchUI = value;
		}
	}
	
	/// <summary>
	/// Instantiates every reusable effect as an inactive child. It must run before any Show or Play
	/// coroutine, since those index uiUltimate, uiFeedbackMultiKill and the dictionary directly.
	/// Calling it twice adds duplicate children and overwrites the stored references.
	/// </summary>
	public void PreLoadUIPrefab()
	{
		//궁극기 연출 
		uiUltimate = new GameObject[5];
		
		uiUltimate[0] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_fire")); //화
		uiUltimate[1] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_water")); //수
		uiUltimate[2] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_tree")); //목
		uiUltimate[3] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_glow")); //광
		uiUltimate[4] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_dark")); //암흑
		
		for (int i = 0; i < 5 ; i++)
			uiUltimate[i].SetActive(false);
		
		///멀티킬 피드백
		uiFeedbackMultiKill = new GameObject[6];
		// The multi-kill banners and the critical-point effect share this existing child as
		// parent, so the object must be present under "UI Default".
		GameObject feedFb = CachedUIDefault.FindChildGameObject("ui_feedback_multi_kill");
		
		uiFeedbackMultiKill[0] = NGUITools.AddChild(feedFb, ResourceHelper.LoadGame("ef_hit_open_the_grave"));
		uiFeedbackMultiKill[1] = NGUITools.AddChild(feedFb, ResourceHelper.LoadGame("ef_hit_amazing_blow"));
		uiFeedbackMultiKill[2] = NGUITools.AddChild(feedFb, ResourceHelper.LoadGame("ef_hit_you_destroyer"));
		uiFeedbackMultiKill[3] = NGUITools.AddChild(feedFb, ResourceHelper.LoadGame("ef_hit_apocalypse"));
		uiFeedbackMultiKill[4] = NGUITools.AddChild(feedFb, ResourceHelper.LoadGame("ef_hit_ragnaroker"));
		uiFeedbackMultiKill[5] = NGUITools.AddChild(feedFb, ResourceHelper.LoadGame("ef_hit_fate_extinctional"));
		
		for (int i = 0; i < 6 ; i++)
			uiFeedbackMultiKill[i].SetActive(false);
		
		// UIAnimationType에 해당되는 프리팹을 넣는다.
		// 로컬라이징된 견본이 필요하다.
		
		// parameter : animation type, parent, prefab name, Load from Game Prefab?
		System.Action<UIAnimationType, GameObject, string, bool> AddPrefab = (UIAnimationType type, GameObject parent, string name,  bool loadFromGamePrefab) => {
			// The bool chooses LoadGame for a bare effect name, or LoadPrefab for a resources path
			// such as "prefabs/GameUI/...". Assigning by key replaces any earlier entry for that
			// type.
			uiAnimationGameObjectDic[type] = NGUITools.AddChild(parent, loadFromGamePrefab ? ResourceHelper.LoadGame(name) : ResourceHelper.LoadPrefab(name)) as GameObject;
			
			uiAnimationGameObjectDic[type].SetActive(false);
		};
		
		///크리티컬 수치 추가 애니메이션 //피격 수치
		AddPrefab(UIAnimationType.CritialPintExceed, feedFb, "ef_critical_point_exceed", true);
		
		//보스 컷인은 하단에, 나머지는 상단에
		AddPrefab(UIAnimationType.CutinBoss, CachedUIBottomPanel, "ef_cut_in_scene_boss", true); //보스 무빙 컷인
		AddPrefab(UIAnimationType.WarningBoss, CachedUITopPanel, "ui_ingame_ani_boss_alert", true); //보스 알림
		AddPrefab(UIAnimationType.StageClear, CachedUITopPanel, "ui_ingame_ani_stage_clear", true); //스테이지 클리어
		AddPrefab(UIAnimationType.StageFail, CachedUITopPanel, "ui_ingame_ani_stage_fail", true); // 스테이지 실패
		AddPrefab(UIAnimationType.StageGiveUp, CachedUITopPanel, "ui_ingame_ani_stage_giveup", true); // 스테이지 포기
		AddPrefab(UIAnimationType.SystemMessage, CachedUITopPanel, "prefabs/GameUI/ui_ingame_ani_sub", false); // 서브 UI (시스템 메시지)
		AddPrefab(UIAnimationType.Text, CachedUITopPanel, "prefabs/Common/ui_label_dynamic_normal", false); // 텍스트(유저가 아이템을 얻었다는 등등) 최상단 UI
		
		AddPrefab(UIAnimationType.NextTurnUser, CachedUITopPanel, "ui_ingame_ani_next_turn", true); //다음은 유저턴 구하기.
		AddPrefab(UIAnimationType.NextTurnEnemy, CachedUITopPanel, "ui_ingame_ani_enermy_turn", true); //다음은 적턴 구하기.
		
		AddPrefab(UIAnimationType.Round, CachedUITopPanel, "prefabs/GameUI/ui_ingame_ani_block", false); //라운드 알림
		
		//배틀 이펙트.
		AddPrefab(UIAnimationType.BattlGameSet, CachedUITopPanel, "ef_round_gameset", true);
		AddPrefab(UIAnimationType.BattlBomb, CachedUITopPanel, "ef_round_debuff_boom", true); // 디버프 획득 연출
		AddPrefab(UIAnimationType.BattleStatusGood, CachedUITopPanel, "ef_round_good", true);
		AddPrefab(UIAnimationType.BattleStatusCheerUp, CachedUITopPanel, "ef_round_cheerup", true);
		
		// The timing-shot effects are optional. When a load returns null, no key is added, and
		// PlayUIAnimation then skips that type.
		GameObject timingShotParticle = ResourceHelper.LoadGame("ef_round_timing shot");
		if(timingShotParticle != null)
		{
			uiAnimationGameObjectDic[UIAnimationType.TimingShot] = NGUITools.AddChild(CachedUITopPanel, timingShotParticle) as GameObject; // 타이밍 발동 이펙트 연출 - 공격 거리 90퍼센트
			uiAnimationGameObjectDic[UIAnimationType.TimingShot].SetActive(false);
		}
		
		GameObject timingShot80Particle = ResourceHelper.LoadGame("ef_round_timing shot_80");
		if(timingShot80Particle != null)
		{
			uiAnimationGameObjectDic[UIAnimationType.TimingShot80] = NGUITools.AddChild(CachedUITopPanel, timingShot80Particle) as GameObject; // 타이밍 발동 이펙트 연출 - 공격 거리 80퍼센트
			uiAnimationGameObjectDic[UIAnimationType.TimingShot80].SetActive(false);
		}
	}

	/// <summary>
	/// Grants an ultimate only when the unit is the active unit, IsTouchUI is true, SP is at least
	/// 100, the game is in the user-turn state, and the unit is free of the Slience and Chicken
	/// conditions. For example, a unit at SP 99 always gets false.
	/// </summary>
	IEnumerator CheckUserStatus(Unit unit, System.Action<bool> callback)
	{
		if(unit != gm.ActiveUnit || 
		   !IsTouchUI ||
		   unit.User.SP < 100 || 
		   (GameManager.GameState)gm.CurrentState != GameManager.GameState.UserTurnState || 
		   unit.state3.GetCondition(UnitState.Condition.Slience) || 
		   unit.state3.GetCondition(UnitState.Condition.Chicken))
			callback(false);
		else
			callback(true);

		// The callback has already run when StartCoroutine returns, because the check happens
		// before this first yield.
		yield return null;
	}
	
	// UI Ani animation target을 재생시키고 끝날 때까지 대기한다.
	IEnumerator WaitForAnimationEnd(GameObject go)
	{
		// Rebind resets the Animator to its entry state, so the clip replays from the start each
		// time. The wait is the length of the layer 0 state read right after the reset. With no
		// Animator, the coroutine ends at once. Callers activate the object before calling.
		Animator animator = go.GetComponent<Animator>();
		if(animator != null)
		{
			animator.Rebind();
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(stateInfo.length);
		}
	}
	
	/// <summary>
	/// On a passing check, it turns the ultimate on only if it is not already on. On a failing
	/// check, it turns the ultimate off in single play, but in multiplayer only for units this user
	/// owns, so tapping a teammate's portrait never cancels their skill.
	/// </summary>
	IEnumerator OnClickUIUserStatus(UIUserStatus item)
	{
		Unit target = item.Owner;
		StartCoroutine(CheckUserStatus(target, (result) => 
		{
			if(result)
			{
				if(!target.IsUltimateSkillOn)
				{
					target.IsUltimateSkillOn = true;
					gm.UltimateSkillOn(target, showUI: true, callMessage: true);
				}
			}
			else
			{
				if(db.IsSinglePlay)
				{
					target.IsUltimateSkillOn = false;
					gm.UltimateSkillOff(target, callMessage: true);
				}
				else if(target.OwnerUserOid == db.MyUserOid)
				{
					target.IsUltimateSkillOn = false;
					gm.UltimateSkillOff(target, callMessage: true);
				}
			}
		}));
		
		yield return null;
	}
	
	/// <summary>
	/// Pressing closes the emoji box and shows the unit detail, and releasing hides it.
	/// </summary>
	IEnumerator OnPressUIUserStatus(UIUserStatus item, bool isPressed)
	{
		if(isPressed)
		{
			uiEmojiControl.IsOpenEmojiBox = false;
			ShowUnitDetail(item.Owner);
		}
		else
		{
			HideUnitDetail();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Cancelling from the ultimate window always targets gm.ActiveUnit, not the unit whose
	/// portrait was tapped.
	/// </summary>
	IEnumerator OnClickCancelUIUltimateSkillWindow()
	{
		gm.ActiveUnit.IsUltimateSkillOn = false;
		gm.UltimateSkillOff(gm.ActiveUnit, callMessage: true);
		yield return null;
	}
	
	public void OnUltimateSkillHide()
	{
		uiUltimateSkillWindow.Hide();
	}
	
	/// <summary>
	/// Counts outside 2 to 5 show nothing. A count of 3 plays uiFeedbackMultiKill[2] for its clip
	/// length and hides it.
	/// </summary>
	public IEnumerator ShowFeedbackMultiKill(int killCount, int currentTurnInRound, int currentMobUnitCount)
	{
		if(killCount < 2 || killCount > 5)
			yield break;
		
		GameObject feed = uiFeedbackMultiKill[killCount - 1];
		feed.SetActive(true);
		
		Animator animator = feed.GetComponent<Animator>();
		animator.Rebind();
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(stateInfo.length);
		feed.SetActive(false);
		
		// When the kill happens on turn 0 of the round and equals the number of mobs present, the
		// final banner also plays. For example, killing all 4 of 4 mobs on the first turn plays
		// index 3 and then index 5.
		if(currentTurnInRound == 0 && currentMobUnitCount == killCount)
		{
			feed = uiFeedbackMultiKill[5];
			feed.SetActive(true);
			animator = feed.GetComponent<Animator>();
			animator.Rebind();
			stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(stateInfo.length);
		}
	}
	
	/// <summary>
	/// Unlike WaitForAnimationEnd, this assumes an Animator is present on the effect.
	/// </summary>
	public IEnumerator ShowCritialPointExceed()
	{
		GameObject feed = uiAnimationGameObjectDic[UIAnimationType.CritialPintExceed];
		feed.SetActive(true);
		
		Animator animator = feed.GetComponent<Animator>();
		animator.Rebind();
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(stateInfo.length);
		
		feed.SetActive(false);
	}
	
	/// <summary>
	/// The name label is filled only for units with a userCharacter. The 0.1 second wait after
	/// hiding leaves a short gap before the caller's next step.
	/// </summary>
	public IEnumerator ShowCutInBoss(Unit unit)
	{
		GameObject go = uiAnimationGameObjectDic[UIAnimationType.CutinBoss];
		go.SetActive(true); 
		
		if(unit.userCharacter != null) 
		{ 
			UILabel unit_name = go.FindComponentInChildren<UILabel>("Cut_in_NameTag/Label"); 
			unit_name.text = "[b]" + unit.UnitName + "[-]"; 
		}
		
		Animator animator = go.GetComponent<Animator>();
		animator.Rebind();
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(stateInfo.length);
		go.SetActive(false);
		yield return new WaitForSeconds(0.1f);
	}
	
	public IEnumerator ShowCutInUltimate(Unit unit)
	{
		if(!unit.IsUser)
		{
			yield return new WaitForSeconds(1);
			yield break;
		}
		
		// For example, an element value of 1 selects index 0, the fire cut-in. The image and skill
		// name are only set when userCharacter exists, so otherwise the cut-in keeps its previous
		// contents.
		GameObject ultmateSkillCutIn = uiUltimate[(int)unit.Element-1];
		ultmateSkillCutIn.SetActive(true);
		
		if(unit.userCharacter != null)
		{
			UITexture unit_image = ultmateSkillCutIn.FindComponentInChildren<UITexture>("Cut_in_Character");
			UILabel skill_name = ultmateSkillCutIn.FindComponentInChildren<UILabel>("Cut_in_NameTag/Label");
			
			unit_image.mainTexture = ResourceHelper.LoadCharacterImage(unit.resourceData.resImage);
			skill_name.text = unit.User.MySkillData.UltimateSkillData.SkillName;
		}
		
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_LARGECUTIN, 1.0f);
		
		yield return StartCoroutine(WaitForAnimationEnd(ultmateSkillCutIn));
		
		ultmateSkillCutIn.SetActive(false);
		yield return new WaitForSeconds(0.1f);
	}
	
	/// <summary>
	/// Broadcasts pause to every IGameEventHandler before the popup opens. Resuming happens only
	/// through the popup callbacks or HidePopupPause.
	/// </summary>
	public void OnClickMenu()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		
		BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGamePause());
		
		ShowPopupPause();
	}
	
	public void ShowUnitDetail(Unit unit)
	{
		if(!uiPopupUnitDetail.gameObject.activeSelf)
		{
			uiPopupUnitDetail.gameObject.SetActive(true);
			uiPopupUnitDetail.userCharacter = unit.userCharacter;
		}
	}
	
	public void HideUnitDetail()
	{
		uiPopupUnitDetail.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The tag checks keep a second pause popup from stacking, whether a pause or an exit confirm
	/// is already open.
	/// </summary>
	public void ShowPopupPause()
	{
		if(UIPopupBase.GetPopupTagName("popup_pause") != null)
			return;
		// 구조가 문제가 있어서 임시 해결
		if(UIPopupBase.GetPopupTagName("popup_exitgame") != null)
			return;
		
		var popup = UIPopupPause.Push() as UIPopupPause;
		popup.PopupTag = "popup_pause";
		
		popup.SetClearData(db.Setting.stageData.sRankClearTurn, 
						   gm.GetCurrentStageRank());
		
		// Ok resumes play; Cancel goes on to the exit confirm without resuming, so the game
		// stays paused through that popup.
		popup.onPopupMessage = (popupBase1) => {
			UIPopupBase.Pop(popup);	
		
			if((UIPopupMsg)popupBase1.popupParam.msg == UIPopupMsg.Ok) {
				BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGameResume());
			}
			if(popupBase1.popupParam.msg == UIPopupMsg.Cancel) {
				ShowPopupExit();
			}
		};
	}
	
	/// <summary>
	/// A no-op when no pause popup is tagged, so it never broadcasts a resume that has no matching
	/// popup.
	/// </summary>
	public void HidePopupPause()
	{
		var popup = UIPopupBase.GetPopupTagName("popup_pause");
		if(popup != null) {
			UIPopupBase.Pop(popup);
			BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGameResume());
		}
	}
	
	/// <summary>
	/// Ok resumes first, then records a surrender and moves to ExitState. Cancel reopens the pause
	/// popup, so the pause and exit popups alternate while the game stays paused.
	/// </summary>
	public void ShowPopupExit()
	{
		var popup = UIPopupExitGameConfirm.Push() as UIPopupExitGameConfirm;
		popup.PopupTag = "popup_exitgame";
		popup.SetNormalCardCount((int)db.Record.normalCardCount);
		popup.SetSpecialCardCount((int)db.Record.specialCardCount);

		popup.onPopupMessage = (popupBase) => {
			UIPopupBase.Pop(popup);
			if((UIPopupMsg)popupBase.popupParam.msg == UIPopupMsg.Ok) {
				BroadcastSystem.Execute<IGameEventHandler>(null, (x, y) => x.OnGameResume());
				gm.exitType = GameManager.GameExitType.Surrender;
				gm.ChangeState(GameManager.GameState.ExitState);
			}
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel) {
				ShowPopupPause();
			}
		};
	}
	
	public void ShowPopupRevive()
	{
		// In tutorial mode the player cannot revive; the failure exit is set by assigning
		// CurrentState directly rather than calling ChangeState.
		if(Singleton<DataManager>.Instance.IsTutorialMode)
		{
			gm.exitType = GameManager.GameExitType.Fail;
			gm.CurrentState = GameManager.GameState.ExitState;
			return ;
		}
		// 클래식에서 쓰이는 부활 팝업 창
		var popup2 = UIPopupBase.Push("ui_popup_game_revive") as UIPopupExitGameConfirm;
		popup2.SetNormalCardCount((int)db.Record.normalCardCount);
		popup2.SetSpecialCardCount((int)db.Record.specialCardCount);
		
		popup2.onPopupMessage = (popupBase) => {
			UIPopupBase.Pop(popup2);
			
			// request to the server
			if((UIPopupMsg)popupBase.popupParam.msg == UIPopupMsg.Ok) {
				
				AppManager app = Singleton<AppManager>.Instance;
				// When crystals fall short, the shop opens instead, and closing it reopens this
				// revive popup, so the player returns here either way.
				if(app.userInfo.cash < app.appConfig.game_revive_crystal) {
					
					var popup = UIShopCrystal.PushPopup(); 
					popup.onPopupMessage = (popupBase1) => {
					UIPopupBase.Pop(popupBase1);
					
						ShowPopupRevive();
					};
				}
				else {
					// On success, multiplayer also notifies the game socket before entering
					// ReviveState. On an HTTP error the popup reopens directly, and on an API
					// error it reopens after the error popup closes.
					StartCoroutine(Singleton<ApiManager>.Instance.ApiGameResurrection(db.IsSinglePlay, result =>
					{
						if(result.isSuccess)
						{
							// 다시 부활 했으므로 결과 정보 다시 받는 통신 호출
							if(db.IsMultiPlay)
								StartCoroutine(gm.CachedGameSocketManager.CallGameRevive());
							
							gm.ChangeState(GameManager.GameState.ReviveState);
						}
						
						if(result.isHttpStatusError)
						{
							ShowPopupRevive();
						}
						else if(result.isApiError)
						{	//에러 팝업 표시
							Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupError) => 
							{
								ShowPopupRevive();
							});
						}
					}));
				}
				
				
			}
			// Declining ends the game as a failure, and in multiplayer it first tells the socket
			// that the game has ended.
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel) {
				if(db.IsMultiPlay)
				{
					StartCoroutine(gm.CachedGameSocketManager.CallGameEnd(gameEndType: 1));				
				}
				gm.exitType = GameManager.GameExitType.Fail;
				gm.ChangeState(GameManager.GameState.ExitState);
			}
			
		};
		
	}
	
	/// <summary>
	/// The popup waits for time with a random tip, and any message it sends pops it and runs
	/// callback.
	/// </summary>
	public void ShowPopupBattleRevive(int time, System.Action callback)
	{
		UIPopupGameBattleRevive popup = UIPopupBase.Push("ui_popup_game_battle_revive") as UIPopupGameBattleRevive;
		// tip comment 
		popup.StartWaiting(time, Singleton<DataManager>.Instance.GetRandomGameBattleTipData().Text);

		popup.onPopupMessage = (popupBase) => {
			UIPopupBase.Pop(popup);

			callback();
		};
	}
	
	public IEnumerator ShowUIPopupCutSceneDialog(ExportCutSceneTitle cutSceneTitle, System.Action onComplete = null)
	{
		bool exitCutScene = false;
		UIPopupCutScene cutScenePopup = UIPopupCutScene.PushPopup(cutSceneTitle);
		cutScenePopup.BGAlpha = 1f;
		cutScenePopup.onPopupMessage = (popupBase) => {	
			// 클리어 보상(아이템)
			if(onComplete != null) {
				onComplete();
			}
			exitCutScene = true;
		};
		
		// Polls once per frame until the popup reports, so onComplete runs before the popup is
		// popped.
		while(!exitCutScene)
			yield return null;
		
		// One more frame passes before popping.
		yield return null;
		
		UIPopupBase.Pop(cutScenePopup);
	}
	
	// 텍스트를 출력시킨다.
	// 텍스트가 위로 서서히 올라오는 특성을 지녔다.
	public IEnumerator ShowText(string message, float duration)
	{
		// The label is reused, so a new call overwrites any text still fading from an earlier
		// call.
		GameObject go = uiAnimationGameObjectDic[UIAnimationType.Text];
		go.SetActive(true);
		
		
		UILabel label = go.GetComponentInChildren<UILabel>();
		label.text = message;
		
		// Each call resets the label to 160 units below the centre of the top panel before the
		// fade starts.
		go.transform.SetLocalPosition(0.0f, -160.0f, 0.0f);
		
		label.MakePixelPerfect();
		
		// The total visible time is duration plus 1 second. For example, a duration of 2 gives 0.5
		// s fade in, 2 s hold and 0.5 s fade out.
		Sequence sequence = new Sequence();
		// 0.5초 동안 불투명화 한다.
		sequence.Append(HOTween.To(label, 0.5f, new TweenParms().Prop("alpha", 1.0f)));
		// duration만큼 기다린다.
		sequence.AppendInterval(duration);
		// 0.5초 동안 투명화 한다
		sequence.Append(HOTween.To(label, 0.5f, new TweenParms().Prop("alpha", 0.0f)));
		// 꺼버린다.
		sequence.AppendCallback(() => {
			go.SetActive(false);
		});
		
		sequence.Play();
		
		// Ends at once; the HOTween sequence runs by itself, so callers yielding on this do not
		// wait for the text.
		yield break;
	}
	
	// ui subbar 알림창을 보여준다.
	public IEnumerator ShowUIAniSystemMessage(string message)
	{
		// Also started without waiting by ShowUIAniNextTurnUser, so it can overlap the turn
		// banner.
		GameObject go = uiAnimationGameObjectDic[UIAnimationType.SystemMessage];
		go.SetActive(true);
		
		UILabel label = go.GetComponentInChildren<UILabel>();
		label.text = message;
		
		yield return StartCoroutine(WaitForAnimationEnd(go));
		
		go.SetActive(false);
		
		yield return null;
	}
	
	/// <summary>
	/// Raises IsTouchUITop and leaves it raised; HideUIAniStageName clears it.
	/// </summary>
	public void ShowUIAniStageName(string chapter, string stage, bool isMultiPlayMode)
	{
		IsTouchUITop = true;
		
		GameObject stageNamePrefab = ResourceHelper.LoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
		uiStageName = NGUITools.AddChild (CachedUITopPanel, stageNamePrefab);
		uiStageName.SetActive(true);
		
		uiStageName.GetComponent<Animator>().SetBool("end", false);
		
		UILabel lb_stageName = ((Transform)uiStageName.transform.FindChild ("bar/stage_name")).GetComponent<UILabel> ();
		UILabel lb_stageName2 = ((Transform)uiStageName.transform.FindChild ("bar/stage_name_01")).GetComponent<UILabel> ();
		lb_stageName.text = stage;
		lb_stageName2.text = chapter;
		
		// A chapter label wider than 570 is clamped to 570 by 35 and shrinks its content. For
		// example, a width of 640 is clamped to 570.
		if(lb_stageName2.width > 570)
		{
			lb_stageName2.overflowMethod = UILabel.Overflow.ShrinkContent;
			lb_stageName2.width = 570;
			lb_stageName2.height = 35;
		}
		
		if(isMultiPlayMode)
		{
			// The child is named so HideUIAniStageName can find and destroy it by name.
			uiAnimationGameObjectDic[UIAnimationType.TextWaitingOtherPlayer] = NGUITools.AddChild(uiStageName, (GameObject)ResourceHelper.LoadPrefab("Game/TextWaitingOtherPlayer"));
			uiAnimationGameObjectDic[UIAnimationType.TextWaitingOtherPlayer].transform.localPosition = new Vector3( 300, -470 );
			uiAnimationGameObjectDic[UIAnimationType.TextWaitingOtherPlayer].name = "TextWaitingOtherPlayer";
			
			ResourceHelper.UnLoadPrefab("Game/TextWaitingOtherPlayer");
		}
		
		// The prefab is released only after the instance has been created from it.
		ResourceHelper.UnLoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
	}
	
	/// <summary>
	/// Holds the title for 1 second, then sets the Animator's "end" flag and waits the length of
	/// the state current in that frame before destroying the instance.
	/// </summary>
	public IEnumerator HideUIAniStageName()
	{
		yield return new WaitForSeconds(1.0f);
		
		// This check uses the game database, not the flag given to ShowUIAniStageName.
		if(db.IsMultiPlay || db.IsMultiBattlePlay)
		{
			GameObject goTextWaitingOtherPlayer = uiStageName.FindChildGameObject("TextWaitingOtherPlayer");
			NGUITools.Destroy((UnityEngine.Object)goTextWaitingOtherPlayer);
		}
		
		uiStageName.GetComponent<Animator>().SetBool("end", true);
		
		Animator animator = uiStageName.GetComponent<Animator>();
		if(animator != null)
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(stateInfo.length);
		}
		
		uiStageName.SetActive(false);
		NGUITools.Destroy((UnityEngine.Object)uiStageName);
		uiStageName = null;
		
		IsTouchUITop = false;
	}

	// 스테이지 시작 시, 라운드 숫자로 변경
	// ui_ingame_ani_block 사용.
	public IEnumerator ShowUIAniRoundNumber()
	{
		// Skipped on the final round, where no round number is shown.
		if(!db.IsFinalRound)
		{
			IsTouchUITop = true;
		
			GameObject go = uiAnimationGameObjectDic[UIAnimationType.Round];
			go.SetActive(true);
			
			UILabel roundNumberLabel = go.transform.FindChild("num/num_01").GetComponent<UILabel>();
			roundNumberLabel.text = string.Format("{0}", db.Record.currentRound).ToString();
			
			yield return StartCoroutine(WaitForAnimationEnd(go));
			
			go.SetActive(false);
			
			IsTouchUITop = false;
		}
		
		yield return null;
	}
	
	public IEnumerator ShowUIRoundCubeEffect(List<Unit> list)
	{
		yield return null;
	}
	
	/// <summary>
	/// Keeps IsTouchUITop raised until the turn banner's clip ends. A null or empty message shows
	/// no system message.
	/// </summary>
	private IEnumerator ShowUIAniNextTurnUser(string message)
	{
		IsTouchUITop = true; 
		
		GameObject go = uiAnimationGameObjectDic[UIAnimationType.NextTurnUser];
		go.SetActive(true);
		
		if(!string.IsNullOrEmpty(message))
		{
			StartCoroutine(ShowUIAniSystemMessage(message));
		}
		
		yield return StartCoroutine(WaitForAnimationEnd(go));
		
		go.SetActive(false);
		
		IsTouchUITop = false;
		
		yield return null;
	}

	public IEnumerator ShowUIAniNextTurnUserAndMyTurn()
	{
		// The "my turn" text is added only in multiplayer; single play passes null, so only the
		// banner plays.
		string textMyturn = db.IsMultiPlay == true ? Singleton<DataManager>.Instance.GetGameText("game_msg_notify_my_turn") : null;
		yield return StartCoroutine(ShowUIAniNextTurnUser(textMyturn));
	}

	public IEnumerator ShowUIAniNextTurnUserAndRemainingTurn()
	{
		// Counts turns until this user's next unit by walking NextUnit links from gm.NextUnit,
		// capped at 3. For example, if the next unit is mine the count is 1, and if the next two
		// belong to others and the third is mine it is 3.
		int remaingTurn = 1;
		Unit targetUnit = gm.NextUnit;
		while(true)
		{
			if(targetUnit.OwnerUserOid == db.MyUserOid || remaingTurn >= 3 )
				break;
			
			targetUnit = targetUnit.NextUnit;
			remaingTurn ++;
		}
		
		string textMyturn  = db.IsMultiPlay == true ? string.Format(Singleton<DataManager>.Instance.GetGameText("game_msg_notify_remaining_turn"), remaingTurn) : null;
		yield return StartCoroutine(ShowUIAniNextTurnUser(textMyturn));
	}

	//엠블럼 정보 애니
	public IEnumerator ShowUIAniEmblemInfo()
	{
		// The emblem comes from the first unit's team and grade. With no emblem data, nothing is
		// shown and IsTouchUITop is untouched.
		ExEmblemData exEmblemdata = dm.GetEmblemDataByTeamId(EntityManager.FisrtUnit.TeamId, EntityManager.FisrtUnit.Grade);
		
		if(exEmblemdata == null)
			yield break;
		
		IsTouchUITop = true;
		
		GameObject obj = NGUITools.AddChild (CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_emblem")) as GameObject;
		
		UILabel label = obj.FindComponentInChildren<UILabel>("emblem_text/text");
		if(label != null)
		{
			label.text = "[b]"+exEmblemdata.SkillDescription+"[-]";
		}
		
		UITexture texture = obj.FindComponentInChildren<UITexture>("emblem_img/emblem_blacklambs");
		if(texture != null)
		{
			texture.mainTexture = ResourceHelper.LoadEmblemImage(exEmblemdata.resource);
		}
		
		GameObject bg = obj.FindChildGameObject("emblem_bg");
		GameObject grade = obj.FindChildGameObject("emblem_grade");
		if(bg != null && grade != null)
		{			
			// The background and grade groups are expected to hold four children each. All are
			// hidden, then Level minus one picks the visible one, so Level 1 shows child 0 and
			// Level 4 shows child 3.
			for(int i = 0; i < 4; i++)
			{
				bg.transform.GetChild(i).gameObject.SetActive(false);
				grade.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			bg.transform.GetChild(exEmblemdata.Level-1).gameObject.SetActive(true);
			grade.transform.GetChild(exEmblemdata.Level-1).gameObject.SetActive(true);
		}
		
		yield return StartCoroutine(WaitForAnimationEnd(obj));
		
		// Unlike the cached effects, this instance is built and destroyed on each call.
		NGUITools.Destroy(obj);
		
		IsTouchUITop = false;
	}
	
	public IEnumerator ShowUIBattleGameSet(string text)
	{
		IsTouchUITop = true;
	
		GameObject go = uiAnimationGameObjectDic[UIAnimationType.BattlGameSet];
		go.SetActive(true);
		
		GameObject textBar = go.FindChildGameObject("text_bar");
		// The text bar is shown only for non-empty text, and an empty string hides it from any
		// earlier call.
		if(string.IsNullOrEmpty(text) == false)
		{
			textBar.SetActive(true);
			
			UILabel label = textBar.GetComponentInChildren<UILabel>();
			label.text = text;
		}
		else
		{
			textBar.SetActive(false);
		}
		
		
		
		yield return StartCoroutine(WaitForAnimationEnd(go));
		go.SetActive(false);
		
		// A 0.2 second pause after hiding, during which the top collider stays enabled.
		yield return new WaitForSeconds(0.2f);
		
		IsTouchUITop = false;
	}
	
	public IEnumerator ShowUIBattleBombEffect(string name, string description, int iconIndex)
	{
		IsTouchUITop = true;
		
		GameObject go = uiAnimationGameObjectDic[UIAnimationType.BattlBomb];
		
		Animator animator = go.GetComponent<Animator>();

		// The icon, name and description are filled before activation, so the first frame of the
		// clip already shows them.
		UIEffectBattleBombInfo battleBombInfo = go.GetComponent<UIEffectBattleBombInfo>();
		battleBombInfo.SetIconIndex(iconIndex);
		battleBombInfo.SetName(name);
		battleBombInfo.SetDescription(description);
		
		go.SetActive(true);
		
		yield return StartCoroutine(WaitForAnimationEnd(go));
		
		go.SetActive(false);
		
		
		IsTouchUITop = false;
	}
	
	public void ShowUIInk()
	{
		uiInk.SetActive(true);
	}
	
	public void HideUIInk()
	{
		uiInk.SetActive(false);
	}
	
	public IEnumerator ShowBattleStatus(bool winning)
	{
			IsTouchUITop = true;
			
			// true picks the "good" effect, and false picks the cheer-up effect.
			UIAnimationType animationType = winning ? UIAnimationType.BattleStatusGood : UIAnimationType.BattleStatusCheerUp;
			
			GameObject go = uiAnimationGameObjectDic[animationType];
			go.SetActive(true);
			
			yield return StartCoroutine(WaitForAnimationEnd(go));
			
			go.SetActive(false);
			
			IsTouchUITop = false;
		
		yield return null;
	}
	
	public IEnumerator PlayUIAnimation(UIAnimationType type, bool touchTop = true)
	{
		// Equal to touchTop, so passing false keeps the top collider disabled for this animation.
		IsTouchUITop = true && touchTop;
			
		// A type with no preloaded instance, such as a timing shot whose prefab failed to load,
		// ends here without playing.
		if(!uiAnimationGameObjectDic.ContainsKey(type))
			yield break;
		
		GameObject go = uiAnimationGameObjectDic[type];
		
		// Timing-shot effects are moved onto the timing-shot gauge each time before playing.
		if(type == UIAnimationType.TimingShot || type == UIAnimationType.TimingShot80)
			go.transform.position = uiTimingShot.transform.position;
		
		go.SetActive(true);
		
		yield return StartCoroutine(WaitForAnimationEnd(go));
		
		go.SetActive(false);
		
		IsTouchUITop = false;
		
		yield return null;
	}
	
	public IEnumerator AddEventListener()
	{
		yield break;
	}
	
	public void OnChangeHP(int hp)
	{
		GetUIUserUnit().GetUIUserHP().SetHp(hp);
	}
	
	public void OnChangeSP(Unit target, int sp)
	{
		GetUIUserUnit().SetUserSP(target, sp);
	}
	
	public void OnChangePlayTime(float time)
	{
		uiGameTimer.SetTime(time);
	}
	
	/// <summary>
	/// The owner is forwarded only when the active state actually changes.
	/// </summary>
	public void ActiveTimingShotUI(bool isActive, Unit owner)
	{
		// 중복으로 플레이 되지 않도록 체크.
		if(uiTimingShot.gameObject.activeSelf == isActive)
			return;
		
		uiTimingShot.SetActive(isActive, owner);
	}
	
	public void StopTimingShotUIAnimation()
	{
		uiTimingShot.stop();
	}
	
	/// <summary>
	/// Returns the gauge amount straight from uiTimingShot.
	/// </summary>
	public float GetTiming()
	{
		return uiTimingShot.GetGaugeAmount();
	}
}
