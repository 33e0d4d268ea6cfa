/*
 * Runs an enemy unit's turn-based action cycle alongside its Unit component. It holds up to four
 * active, two ultimate and three ability skills. It keeps a queue of turn counts and action codes
 * parsed from a pattern string, and shows that queue's state through a status widget and a
 * skill-ready effect. SetPattern builds the queue; UpdateTurn, ResetTurn and AddTurn advance or
 * stretch it, and each ends with CheckCurrentTurn, which sets enableAttack, the skill flags and
 * the icon. Pattern codes address skill slots by index: Active_01 to Active_04 use active slots 0
 * to 3, and UltimateMove and UltimateStand use ultimate slots 0 and 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Candlelight;

/// <summary>
/// Awake reads this Unit into Owner, which every skill and UI binding below uses; the attribute
/// makes Unity add the component when it is missing.
/// </summary>
[RequireComponent(typeof(Unit))]
public class UnitMob : MonoBehaviour
{
	/// <summary>
	/// The data arrays in SkillData and the live skill arrays use the same sizes, so one index
	/// addresses both.
	/// </summary>
	private const int MOB_ACTIVE_SKILL_COUNT = 4;
	private const int MOB_ULTIMATE_SKILL_COUNT = 2;
	private const int MOB_ABILITY_SKILL_COUNT = 3;
	
	/// <summary>
	/// Holds the exported data records alongside the live skill arrays: slot i here describes the
	/// skill in slot i of the matching my...List array. ChangeAttackPatternIcon reads icon names
	/// from these records.
	/// </summary>
	public class SkillData {
		[SerializeField]
		ExMobActiveSkill[]				mobActiveSkillDataList = new ExMobActiveSkill[MOB_ACTIVE_SKILL_COUNT];
		
		[SerializeField]
		ExMobUltimateSkill[]			mobUltimateSkillDataList = new ExMobUltimateSkill[MOB_ULTIMATE_SKILL_COUNT];
		
		[SerializeField]
		ExMobAbilitySkill[]				mobAbilitySkillDataList = new ExMobAbilitySkill[MOB_ABILITY_SKILL_COUNT];
		public ExMobActiveSkill[] MobActiveSkillDataList {
			get { return mobActiveSkillDataList; }
		}
		
		public ExMobUltimateSkill[] MobUltimateSkillDataList {
			get { return mobUltimateSkillDataList; }
		}
		
		public ExMobAbilitySkill[] MobAbilitySkillDataList {
			get { return mobAbilitySkillDataList; }
		}

	}

	/// <summary>
	/// Queue entries below this value are turn counts. A letter in the pattern string is stored as
	/// this offset plus its char code, so counts and letters never overlap.
	/// </summary>
	private const int PatternOffset = 1000;

	/// <summary>
	/// Maps stored letter codes to patterns; for example 'A' (char code 65) is stored as 1065 and
	/// read as Active_01.
	/// </summary>
	private static Dictionary<int, MobPattern> patternDic = new Dictionary<int, MobPattern>() {
		{1065, MobPattern.Active_01},
		{1066, MobPattern.Active_02},
		{1067, MobPattern.Active_03},
		{1068, MobPattern.Active_04},
		{1083, MobPattern.SlingShot},
		{1085, MobPattern.UltimateMove},
		{1086, MobPattern.UltimateStand}
	};

	[SerializeField]
	private int mobId;

	[SerializeField]
	private bool boss;

	[SerializeField]
	private bool standBy;

	[SerializeField]
	private string pattern;
	
	/// <summary>
	/// Loop template: the parsed pattern without its first character, with adjacent counts merged.
	/// UpdateTurn and ResetTurn append it when the live queue is down to one entry.
	/// </summary>
	[SerializeField]
	private List<int> patternList = new List<int>();

	/// <summary>
	/// Live queue: entry 0 is the current step and entry 1 the next. Readers of entries 0 and 1
	/// need it filled, which SetPattern does.
	/// </summary>
	[SerializeField]
	private List<int> currentPatternList = new List<int>();

	[SerializeField]
	private int currentTurnPoint;

	[SerializeField]
	private int berserkStatus;

	public bool	enableAttack;
		
	[SerializeField]
	[PropertyBackingField("EnableMobUltimateSkill")]
	public bool enableMobUltimateSkill;
		
	[PropertyBackingField("EnableMobActiveSkill")]
	[SerializeField]
	public bool enableMobActiveSkill;
	
	SkillData mySkillData = new SkillData();
	
	
	[SerializeField]
	private MobActiveSkill[] myMobActiveSkillList = new MobActiveSkill[MOB_ACTIVE_SKILL_COUNT];

	[SerializeField]
	private MobUltimateSkill[] myMobUltimateSkillList = new MobUltimateSkill[MOB_ULTIMATE_SKILL_COUNT];

	[SerializeField]
	private MobAbilitySkill[] myMobAbilitySkillList = new MobAbilitySkill[MOB_ABILITY_SKILL_COUNT];

	[SerializeField]
	private UIGameMobStatus uiGameMobStatus;
	
	public FXData fxAttackMonster;
	
	public UnitSelector unitSelector;

	[SerializeField]
	private GameObject iconIgnoreKnockback;

	[SerializeField]
	private GameObject iconSeige;

	[SerializeField]
	private ApiLootData lootData;
	
	public Unit Owner {
		get;
		set;
	}

	public SkillData MySkillData {
		get { return mySkillData; }
	}
	
	public MobActiveSkill[] MyMobActiveSkillList {
		get { return myMobActiveSkillList; }
	}

	public MobUltimateSkill[] MyMobUltimateSkillList {
		get { return myMobUltimateSkillList; }
	}

	public MobAbilitySkill[] MyMobAbilitySkillList {
		get { return myMobAbilitySkillList; }
	}

	public int MobId {
		get { return mobId; }
		set { mobId = value; }
	}

	public bool Boss {
		set { boss = value; }
	}

	public bool IsBoss {
		get { return boss; }
	}

	public bool IsStandBy {
		get { return standBy; }
		set { standBy = value; }
	}

	/// <summary>
	/// Replacing the queue recomputes the attack and skill flags and the icon at once.
	/// </summary>
	public List<int> CurrentPaturnList {
		get { return currentPatternList; }
		set {
			currentPatternList = value;
			CheckCurrentTurn();
		}
	}
	
	/// <summary>
	/// Turns left before the next action, or 0 when the head is already an action code.
	/// </summary>
	public int CurrentTurnPoint {
		get {
			int turn = currentPatternList[0];
			return turn < PatternOffset ? turn : 0;
		}
	}

	public int BerserkStatus {
		get { return berserkStatus; }
		set { berserkStatus = value; }
	}

	/// <summary>
	/// Setting this to true shows the ready effect and setting it to false hides it. Both calls do
	/// nothing when the effect is already in that state.
	/// </summary>
	public bool EnableMobUltimateSkill {
		get { 
			return enableMobUltimateSkill; 
		}
		set { 
			enableMobUltimateSkill = value;
			if (enableMobUltimateSkill) {
				ShowMobUltimateSkillEffect();
			}
			else {
				HideMobUltimateSkillEffect();
			}
		}
	}

	public bool EnableMobActiveSkill {
		get { 
			return enableMobActiveSkill; 
		}
		set { 
			if (MySkillData.MobActiveSkillDataList != null) {
				enableMobActiveSkill = value; 
			}
		}
	}
	
	public MobPattern CurrentMobPattern {
		get {
			int turn = currentPatternList[0];
			var mobPattern = MobPattern.StandBy;

			if (patternDic.TryGetValue(turn, out mobPattern))
				mobPattern = patternDic[turn];

			return mobPattern;
		}
	}

	/// <summary>
	/// Same lookup as CurrentMobPattern but on entry 1, so the queue needs at least two entries or
	/// indexing throws.
	/// </summary>
	public MobPattern NextMobPattern {
		get {
			int turn = currentPatternList[1];
			var mobPattern = MobPattern.StandBy;

			if (patternDic.TryGetValue(turn, out mobPattern))
				mobPattern = patternDic[turn];

			return mobPattern;
		}
	}

	/// <summary>
	/// 攻撃パターンかどうか
	/// </summary>
	public bool IsActiveSkillPattern {
		get {
			bool ret = CurrentMobPattern == MobPattern.Active_01 || CurrentMobPattern == MobPattern.Active_02 || CurrentMobPattern == MobPattern.Active_03 || CurrentMobPattern == MobPattern.Active_04;
			return ret;
		}
	}
	
	public bool IsUltimateSkillPattern {
		get {
			bool ret = CurrentMobPattern == MobPattern.UltimateMove || CurrentMobPattern == MobPattern.UltimateStand;
			return ret;
		}
	}
	
	public bool IsUltimateSkillMove {
		get {
			bool ret = CurrentMobPattern == MobPattern.UltimateMove;
			return ret;
		}
	}
	
	public bool IsUltimateSkillStand {
		get {
			bool ret = CurrentMobPattern == MobPattern.UltimateStand;
			return ret;
		}
	}

	
	/// <summary>
	/// Builds the per-unit UI: the status widget, a selector bound to Owner, and two follow icons
	/// under the bottom panel. All of them stay inactive until their show or SetActive methods turn
	/// them on.
	/// </summary>
	void Awake ()
	{
		Owner = gameObject.GetComponent<Unit>();
		CreateUIMobSatus();

		var prefSelector = Resources.Load<GameObject>("Game/Unit@Selector");
		unitSelector = (Instantiate(prefSelector, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<UnitSelector>();
		unitSelector.Owner = Owner;

		iconIgnoreKnockback = NGUITools.AddChild(GameUtil.GetUIRoot().gameObject.FindChildGameObject("UI Bottom Panel"), ResourceHelper.LoadPrefab("Game/FolowUnitNGUI"));
		iconIgnoreKnockback.name = "IconIgnoreKnockback";
		var s_IconIgnoreKnockback = iconIgnoreKnockback.GetComponent<UISprite>();
		s_IconIgnoreKnockback.spriteName = "icon_kg";
		s_IconIgnoreKnockback.MakePixelPerfect();
		var f_IconIgnoreKnockback = iconIgnoreKnockback.GetComponent<FollowUnit>();
		f_IconIgnoreKnockback.TargetUnit = Owner;
		f_IconIgnoreKnockback.offset = new Vector3(0f, 0f, 0f);
		iconIgnoreKnockback.SetActive(false);

        // 攻城戦エネミー
		iconSeige = NGUITools.AddChild(GameUtil.GetUIRoot().gameObject.FindChildGameObject("UI Bottom Panel"), ResourceHelper.LoadPrefab("Game/FolowUnitNGUI"));
        iconSeige.name = "IconSeige";
		var sSeige = iconSeige.GetComponent<UISprite>();
        sSeige.spriteName = "icon_Siege";
        sSeige.MakePixelPerfect();
		var fSeige = iconSeige.GetComponent<FollowUnit>();
		fSeige.TargetUnit = Owner;
		fSeige.offset = Vector3.zero;
        iconSeige.SetActive(false);
	}

	/// <summary>
	/// The widget, the icons and the effect are parented elsewhere, so they are destroyed here
	/// explicitly or they would outlive the unit.
	/// </summary>
	void OnDestroy ()
	{
		if (uiGameMobStatus != null) {
			Destroy(uiGameMobStatus.gameObject);
			uiGameMobStatus = null;
		}
		if (iconIgnoreKnockback != null) {
			Destroy(iconIgnoreKnockback);
		}
		if (iconSeige != null) {
			Destroy(iconSeige);
		}
		HideMobUltimateSkillEffect();
	}

	/// <summary>
	/// Reading CurrentTurnPoint needs a non-empty queue, and the widget exists from Awake, so
	/// SetPattern must run before the first LateUpdate.
	/// </summary>
	void LateUpdate ()
	{
		if (uiGameMobStatus) {
			uiGameMobStatus.SetTrunNumber(CurrentTurnPoint);
		}
	}
	
	
	/// <summary>
	/// Destroys each live skill's GameObject and clears both the live and data arrays slot by slot,
	/// leaving the unit ready for another CreateSkill.
	/// </summary>
	public void Reset ()
	{
		for (int i = 0; i < MOB_ACTIVE_SKILL_COUNT; i++) {
			
			if (MyMobActiveSkillList[i] != null) {
				Destroy (MyMobActiveSkillList [i].gameObject);
			}
			MyMobActiveSkillList[i] = null;
			MySkillData.MobActiveSkillDataList[i] = null;
		}
		
		for (int i = 0; i < MOB_ULTIMATE_SKILL_COUNT; i++) {
			
			if (MyMobUltimateSkillList[i] != null) {
				Destroy (MyMobUltimateSkillList [i].gameObject);
			}
			MyMobUltimateSkillList[i] = null;
			MySkillData.MobUltimateSkillDataList[i] = null;
		}
		
		for (int i = 0; i < MOB_ABILITY_SKILL_COUNT; i++) {
			
			if (MyMobAbilitySkillList[i] != null) {
				Destroy (MyMobAbilitySkillList [i].gameObject);
			}
			MyMobAbilitySkillList[i] = null;
			MySkillData.MobAbilitySkillDataList[i] = null;
		}
		

	}
	
	
	/// <summary>
	/// Fills slot i from the i-th id of each list through DataManager. The id lists can hold at
	/// most 4, 2 and 3 entries, since longer lists index past the slot arrays. Slots beyond a
	/// list's length keep their old contents, so call Reset first when reusing the unit.
	/// </summary>
	public void CreateSkill (ExMobStatData mobStatData)
	{
		
	
		DataManager dataManager = Singleton<DataManager>.Instance;

		for (int i = 0; i < mobStatData.mobActiveSkillIdList.Length; i++) {
			var mobActiveSkillData = dataManager.GetExportMobActiveSkillData (mobStatData.mobActiveSkillIdList [i]);
			CreateMobActiveSkill (i, mobActiveSkillData);
		}
		
		for (int i = 0; i < mobStatData.mobUltimateSkillIdList.Length; i++) {
			var mobUltimateSkillData = dataManager.GetExportMobUltimateSkillData (mobStatData.mobUltimateSkillIdList [i]);
			CreateMobUltimateSkill (i, mobUltimateSkillData);
		}
		
		for (int i = 0; i < mobStatData.mobAbilitySkillIdList.Length; i++) {
			var mobAbilitySkillData = dataManager.GetExportMobAbilitySkillData (mobStatData.mobAbilitySkillIdList [i]);
			CreateMobAbilitySkill (i, mobAbilitySkillData);
		}

		
	}
	
	/// <summary>
	/// A null record still overwrites the slot, leaving it empty. Otherwise the skill is built
	/// through SkillFactory and its effects are loaded up front.
	/// </summary>
	public void CreateMobActiveSkill (int index, ExMobActiveSkill mobActiveSkillData)
	{
		
		MobActiveSkill mobActiveSkill = null;

		if (mobActiveSkillData != null) {
			
			mobActiveSkill = SkillFactory.Create (Owner, mobActiveSkillData);
			
			
			
			
			mobActiveSkill.LoadFX ();

		}

		MyMobActiveSkillList [index] = mobActiveSkill;
		MySkillData.MobActiveSkillDataList [index] = mobActiveSkillData;
	}
	
	/// <summary>
	/// The effect is preloaded through FXManager from the new skill's own data.
	/// </summary>
	public void CreateMobUltimateSkill (int index, ExMobUltimateSkill mobUltimateSkillData)
	{
		
		MobUltimateSkill mobUltimateSkill = null;
		
		if (mobUltimateSkillData != null) {
			
			mobUltimateSkill = SkillFactory.Create (Owner, mobUltimateSkillData);
			
			
			Singleton<FXManager>.Instance.LoadFX (mobUltimateSkill.SkillData.fx, false);

		}

		MyMobUltimateSkillList [index] = mobUltimateSkill;
		MySkillData.MobUltimateSkillDataList [index] = mobUltimateSkillData;
	}
	
	/// <summary>
	/// Ability skills execute as soon as they are built. Here the parameter holds the data and the
	/// local variable holds the built skill.
	/// </summary>
	public void CreateMobAbilitySkill (int index, ExMobAbilitySkill mobAbilitySkill)
	{
		
		MobAbilitySkill mobAbilitySkillData = null;
		
		if (mobAbilitySkill != null) {
			
			mobAbilitySkillData = SkillFactory.Create (Owner, mobAbilitySkill);
			mobAbilitySkillData.Execute();
		}
		
		MyMobAbilitySkillList [index] = mobAbilitySkillData;
		MySkillData.MobAbilitySkillDataList [index] = mobAbilitySkill;
	}
	
	/// <summary>
	/// Returns the first non-empty slot whose Uid matches, or null.
	/// </summary>
	public MobActiveSkill GetMobActiveSkillByUid (long uid)
	{
		return Array.Find (MyMobActiveSkillList, s => s != null && s.Uid == uid);
	}
	
	
	/// <summary>
	/// The flag is cleared and Owner.Breaking is set before executing, so both happen even when the
	/// slot is empty.
	/// </summary>
	public void UseMobActiveSkill (int index)
	{
		EnableMobActiveSkill = false;
		Owner.Breaking = true;

		if (MyMobActiveSkillList [index] != null) {
			MyMobActiveSkillList [index].Execute ();
		}
	}
	
	
	/// <summary>
	/// The body runs only when the iterator is advanced, for example by StartCoroutine, and
	/// finishes in that first step at yield break. UltimateStand uses ultimate slot 1 and any other
	/// pattern uses slot 0, matching ChangeAttackPatternIcon.
	/// </summary>
	public IEnumerator UseUltimateSkill ()
	{
		Owner.feedbackData.UltimateCount++;

		Owner.CurrentMoveSpeed = 0.0f;
		Owner.currentMoveDistance = 0.0f;

		Owner.EnableActiveSkill = false;
		Owner.IsUltimateSkillOn = false;

		int ultimateIndex = 0;
		
		if (CurrentMobPattern == MobPattern.UltimateStand) {
			ultimateIndex = 1;
		}
		
		// Unity's bool conversion treats a destroyed skill as missing, as well as a null one.
		if (MyMobUltimateSkillList [ultimateIndex]) {
			MyMobUltimateSkillList [ultimateIndex].Execute ();
		}
		
		yield break;
	}
	
	public void RenewMobActiveSkillData ()
	{
		for (int i = 0; i < MyMobActiveSkillList.Length; i++) {
			RenewMobActiveSkillData (i);
		}
	}
	
	public void RenewMobActiveSkillData (int index)
	{
		if (MyMobActiveSkillList [index] != null) {
			MyMobActiveSkillList [index].RenewExDataList ();
		}
	}
		
		
	/// <summary>
	/// Returns null when the slot is empty or its skill is destroyed.
	/// </summary>
	public List<int> GetMobActiveSkillExDataList (int index)
	{
		if (MyMobActiveSkillList [index]) {
			return MyMobActiveSkillList [index].exDataList;
		} else {
			return null;
		}
	}
	
	
	public void SetMobActiveSkillExDataList (int index, List<int> list)
	{
		if (MyMobActiveSkillList [index]) {
			MyMobActiveSkillList [index].SetExDataList (list);
		}
	}
	
	public MobUltimateSkill GetMobUltimateSkillById (int id)
	{
		return Array.Find (MyMobUltimateSkillList, u => u != null && u.Id == id);
	}
	
	/// <summary>
	/// StartCoroutine runs each check up to its first yield before returning. Only that first part
	/// therefore sees the contacts, because ContactList is cleared right after.
	/// </summary>
	public void CheckMobUltimateSecondaryEffect () {
	
		for (int i = 0; i < MOB_ULTIMATE_SKILL_COUNT; i ++ ) {
			
			if (MyMobUltimateSkillList[i]) {
				StartCoroutine(MyMobUltimateSkillList[i].CheckSecondaryEffect());
				MyMobUltimateSkillList[i].ContactList.Clear();
			}
		}
	}

	public void Kill ()
	{
		HideUIMobStatus(0.0f);
		HideMobUltimateSkillEffect();

		HideSkillObject();
	}

	/// <summary>
	/// Creates the widget once under the object named UI Root and keeps it hidden until
	/// ShowUIMobStatus.
	/// </summary>
	private void CreateUIMobSatus ()
	{
		if (uiGameMobStatus == null) {
			GameObject canvas = GameObject.Find("UI Root");
			GameObject statusGO = NGUITools.AddChild(canvas, ResourceHelper.LoadPrefab("prefabs/GameUI/ui_game_mob_status"));
			uiGameMobStatus = statusGO.GetComponent<UIGameMobStatus>();
			statusGO.SetActive(false);
		}
	}

	public void ShowUIMobStatus (float delay = 0f)
	{
		StartCoroutine(ShowUIMobStatusWIthDelay(delay));
	}

	/// <summary>
	/// After the wait, shows the widget, binds it to Owner and reruns CheckCurrentTurn so the icon
	/// matches the queue.
	/// </summary>
	private IEnumerator ShowUIMobStatusWIthDelay (float delay)
	{
		yield return new WaitForSeconds(delay);

		uiGameMobStatus.gameObject.SetActive(true);
		uiGameMobStatus.TargetUnit = Owner;
		CheckCurrentTurn();
	}

	public void HideUIMobStatus (float delay)
	{
		if (uiGameMobStatus != null) {
			uiGameMobStatus.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Keeps a single ready effect, so a second call while one exists does nothing. Parenting it to
	/// BodyTransform makes it follow the body.
	/// </summary>
	public void ShowMobUltimateSkillEffect ()
	{
		if (fxAttackMonster == null) {
			fxAttackMonster = Singleton<FXManager>.Instance.ActivateFX ("ef_attack_ready_monster", Owner.BottomPosition, true);
			fxAttackMonster.transform.parent = Owner.BodyTransform;
		}
	}

	public void HideMobUltimateSkillEffect ()
	{
		if (fxAttackMonster) {
			fxAttackMonster.Kill ();
			fxAttackMonster = null;
		}
	}

	/// <summary>
	/// Kills only GravityField objects owned by Owner, with zero delay; other skill objects are
	/// left alone.
	/// </summary>
	public void HideSkillObject ()
	{
		var skillObject = EntityManager.GetSkillObject (Owner);

		if (skillObject != null) {
			for (int i = 0; i < skillObject.Count; i ++ ) {
				SkillObject temp = skillObject[i];
				if (temp is GravityField) {
					temp.Kill(0f, null);
				}
			}
		}
	}


	#region ステータス変更
	
	public void SetHP (int hp)
	{
		if (uiGameMobStatus) {
			uiGameMobStatus.SetHP (hp);
		}
	}
	
	#endregion


	#region 行動ターン

	/// <summary>
	/// Digits become counts 0 to 9, and any other character becomes PatternOffset plus its char
	/// code. The first character goes only into the live queue, and only if it is not a digit; the
	/// rest form patternList, with neighbouring digits summed. Example: "A12B" gives temp
	/// [1065,1,2,1066], patternList [3,1066] and currentPatternList [1065,3,1066]. An empty string
	/// throws at GetRange.
	/// </summary>
	public void SetPattern (string patt)
	{
		pattern = patt.Trim().ToUpper();

		patternList.Clear();
		currentPatternList.Clear();

		var tempList = new List<int>();

		for (int i = 0; i < pattern.Length; i ++ ) {
			int turn = (pattern[i] >= '0' && pattern[i] <= '9') ? pattern[i] - '0' : PatternOffset + pattern[i]; 
			tempList.Add(turn);
		}

		patternList.AddRange(tempList.GetRange(1, tempList.Count - 1));

		// Walks backwards so RemoveAt(i) never shifts an index still to be visited; a run 1,2,3
		// collapses into 6.
		for (int i = patternList.Count - 1; i > 0; i -- ) {
			// 前のシーケンスの数字が行動以上だったら
			if (patternList[i] < PatternOffset && patternList[i - 1] < PatternOffset) {
				// 数字を足して、一つ削除
				patternList[i - 1] += patternList[i];
				patternList.RemoveAt(i);
			}
		}

		// 必要最低限の情報をコピー
		currentPatternList.AddRange(patternList);
		if (tempList[0] >= PatternOffset) {
			currentPatternList.Insert(0, tempList[0]);
		}

		CheckCurrentTurn();
	}


	

	// 各ターンでのモンスター行動を担保するメソッド
	public void CheckCurrentTurn ()
	{
		// When CurrentMobPattern is StandBy, enableAttack is true only for a count of 0, and the
		// flags and icon preview the next entry. Otherwise attacking is allowed, and the flags and
		// icon follow the current action.
		MobPattern currentPattern = CurrentMobPattern;
		MobPattern nextPattern = NextMobPattern;

		if (currentPattern == MobPattern.StandBy) {
			enableAttack = currentPatternList[0] == 0 ? true : false;
			EnableMobActiveSkill = nextPattern == MobPattern.Active_01 || nextPattern == MobPattern.Active_02 || nextPattern == MobPattern.Active_03 || nextPattern == MobPattern.Active_04;
			EnableMobUltimateSkill = nextPattern == MobPattern.UltimateMove || nextPattern == MobPattern.UltimateStand;

			ChangeAttackPatternIcon(nextPattern);
		}
		else {

			enableAttack = true;
			EnableMobActiveSkill = currentPattern == MobPattern.Active_01 || currentPattern == MobPattern.Active_02 || currentPattern == MobPattern.Active_03 || currentPattern == MobPattern.Active_04;
			EnableMobUltimateSkill = currentPattern == MobPattern.UltimateMove || currentPattern == MobPattern.UltimateStand;

			ChangeAttackPatternIcon(currentPattern);
		}
	}

	/// <summary>
	/// Active_01 to Active_04 take icons from active data slots 0 to 3, and UltimateMove and
	/// UltimateStand from ultimate slots 0 and 1. SlingShot, other patterns and empty slots send an
	/// empty name to the widget.
	/// </summary>
	public void ChangeAttackPatternIcon (MobPattern p)
	{
		string iconName = string.Empty;

		if (p == MobPattern.SlingShot) {
		} else if (p == MobPattern.Active_01) {
			if (MySkillData.MobActiveSkillDataList[0] != null) {
				iconName = MySkillData.MobActiveSkillDataList[0].SkillInfo.IconName;
			}
		} else if (p == MobPattern.Active_02) {
			if (MySkillData.MobActiveSkillDataList[1] != null) {
				iconName = MySkillData.MobActiveSkillDataList[1].SkillInfo.IconName;
			}
		} else if (p == MobPattern.Active_03) {
			if (MySkillData.MobActiveSkillDataList[2] != null) {
				iconName = MySkillData.MobActiveSkillDataList[2].SkillInfo.IconName;
			}
		} else if (p == MobPattern.Active_04) {
			if (MySkillData.MobActiveSkillDataList[3] != null) {
				iconName = MySkillData.MobActiveSkillDataList[3].SkillInfo.IconName;
			}
		} else if (p == MobPattern.UltimateMove) {
			if (MySkillData.MobUltimateSkillDataList[0] != null) {
				iconName = MySkillData.MobUltimateSkillDataList[0].SkillInfo.IconName;
			}
		} else if (p == MobPattern.UltimateStand) {
			if (MySkillData.MobUltimateSkillDataList[1] != null) {
				iconName = MySkillData.MobUltimateSkillDataList[1].SkillInfo.IconName;
			}
		}
		
		if (uiGameMobStatus) {
			uiGameMobStatus.SetAttackPatternSprite(iconName);
		}
	}


	/// <summary>
	/// Targets the nearest alive user unit by centre distance. The direction is not normalised, so
	/// its length is that distance, and it is zero when there is no target.
	/// </summary>
	public virtual void Act (List<Unit> unitList, out Vector3 direction)
	{

		//クッキーターゲットの取得
		var target = unitList.Where (u => u.IsUser && u.IsAlive).OrderBy (u => Vector3.Distance (u.CenterPosition, Owner.CenterPosition)).FirstOrDefault ();
		

		if (target) {
			direction = target.CenterPosition - Owner.CenterPosition;	
		} else {
			direction = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Adds two side arrows rotated about Z by a random 5 to 20 degrees, one on each side of the
	/// main direction.
	/// </summary>
	public void ShowArrow(Vector3 direction) {
	
		var dir1 = Quaternion.Euler (0, 0, UnityEngine.Random.Range (5f, 20f)) * direction;
		var dir2 = Quaternion.Euler (0, 0, UnityEngine.Random.Range (-5f, -20f)) * direction;
		unitSelector.ShowEnemyArrowAnimation (direction, dir1, dir2);
	}


	// ターンを更新する(切り替わりがあったときのみ更新されるメソッド)
	public void UpdateTurn ()
	{
		// Takes one turn off a count head, clamped at 0, and drops the count on reaching 0 so the
		// pending action moves to the head. An action head is left for ResetTurn. Example:
		// [1,1066] becomes [1066], and the refill below with patternList [3,1066] gives
		// [1066,3,1066].
		int current = currentPatternList[0];

		// ターンの更新
		if (current < PatternOffset) {
			currentPatternList[0] = Mathf.Clamp(current -= 1, 0, int.MaxValue);

			if (currentPatternList[0] == 0) {
				currentPatternList.RemoveAt(0);
			}	
		}

		// 全てのパターンを消化したら、ループさせる
		if (currentPatternList.Count <= 1) {
			currentPatternList.AddRange(patternList);
		}

		// Merges counts made adjacent by the removal or the refill; e.g. [2] plus appended
		// [3,1066] becomes [5,1066].
		for (int i = currentPatternList.Count - 1; i > 0; i -- ) {
			// 前のシーケンスの数字が行動以上だったら
			if (currentPatternList[i] < PatternOffset && currentPatternList[i - 1] < PatternOffset) {
				// 数字を足して、一つ削除
				currentPatternList[i - 1] += currentPatternList[i];
				currentPatternList.RemoveAt(i);
			}
		}

		CheckCurrentTurn();
	}


	public void ResetTurn ()
	{
		// Ends an action step by removing an action head; a count head is kept. Example:
		// [1065,3,1066] becomes [3,1066].
		int current = currentPatternList[0];
		
		// ターンの更新
		if (current >= PatternOffset) {
			currentPatternList.RemoveAt(0);
		}
		
		// 全てのパターンを消化したら、ループさせる
		if (currentPatternList.Count <= 1) {
			currentPatternList.AddRange(patternList);
		}
		
		for (int i = currentPatternList.Count - 1; i > 0; i -- ) {
			// 前のシーケンスの数字が行動以上だったら
			if (currentPatternList[i] < PatternOffset && currentPatternList[i - 1] < PatternOffset) {
				// 数字を足して、一つ削除
				currentPatternList[i - 1] += currentPatternList[i];
				currentPatternList.RemoveAt(i);
			}
		}

		CheckCurrentTurn();
	}
	
	public void AddTurn (int turn)
	{
		// Delays the next action by turn steps, but only while Owner is alive and not on standby.
		// A count head grows, e.g. [2,1066] with turn 3 becomes [5,1066]. An action head gets a
		// new count in front, e.g. [1066] becomes [3,1066].
		if (Owner.IsAlive && !IsStandBy) {
			int current = currentPatternList[0];

			if (current < PatternOffset) {
				// 行動回数がプラスされる
				currentPatternList[0] = current + turn;
				
			} else {

				// 先頭に挿入する
				currentPatternList.Insert(0, turn);
			}
			
			CheckCurrentTurn();
		}
		
	}



	#endregion



	#region UIGameMobStatus関連
	
	public UIGameMobStatus GetUIGameMobStatus ()
	{
		return uiGameMobStatus;
	}

	public void AddGameStatusEffect (GameStatusEffectType type)
	{
		if (uiGameMobStatus)
			uiGameMobStatus.AddGameStatusEffect (type);
	}

	public void RemoveGameStatusEffect (GameStatusEffectType type)
	{
		if (uiGameMobStatus)
			uiGameMobStatus.RemoveGameStatusEffect (type);
	}
	
	#endregion
	
	/// <summary>
	/// Toggles the icon only when Owner.ignoreKnockback is set; otherwise the call does nothing.
	/// </summary>
	public void SetActiveUIIconIgnoreKnockback (bool value)
	{
		if (Owner.ignoreKnockback) {
			iconIgnoreKnockback.SetActive(value);
		}
	}
	/// <summary>
	/// Same rule for the siege icon, gated by Owner.isSeige.
	/// </summary>
	public void SetActiveUIIconSeige(bool value)
	{
		if (Owner.isSeige) {
			iconSeige.SetActive(value);
		}
	}


	// LootData
	public ApiLootData GetLoodData ()
	{
		return lootData;
	}

	/// <summary>
	/// A null argument is replaced by a new empty ApiLootData, so after this call GetLoodData does
	/// not return null.
	/// </summary>
	public void SetLootData (ApiLootData data)
	{
		lootData = data;

		if (lootData == null) {
			lootData = new ApiLootData();
		}
	}


} // class
