/*
 * Shows one helper candidate: a pooled unit slot plus labels for nickname, rank, attack type, a
 * stat gauge and the friend points the helper yields. Awake looks up the child widgets and takes a
 * slot from UIUnitSlot.unitSlotPool. OnDestroy returns that slot to the pool unless the
 * application is quitting. Assigning userFriend stores the data and redraws it through ApplyData.
 * A tap on the row or on the slot raises onClick with this item, and a long press on the slot
 * opens the unit detail view.
 */
using UnityEngine;

public class UIHelperUnit : MonoBehaviour {

	public const string PrefabHelperUnit = "prefabs/GNBSingle/ui_helper_unit";

	private UILabel ui_nickname;
	private UILabel ui_rank;
	private UISprite ui_attack_type;
	private UILabel ui_friend_type;
	private UILabel ui_friend_point;
	private UIUnitSlot unitSlot;
	private UIMainStatGage ui_stat_gage;

	/// <summary>
	/// 友達を選択するときのコールバック。
	/// </summary>
	public System.Action<UIHelperUnit> onClick;

	private void Awake(){
		Transform trans = transform;
		ui_nickname = trans.FindChild("ui_nickname").GetComponent<UILabel>();
		ui_rank = trans.FindChild("ui_rank").GetComponent<UILabel>();
		ui_stat_gage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
		ui_stat_gage.InitUI();
		ui_attack_type = trans.FindChild("ui_attack_type").GetComponent<UISprite>();
		ui_friend_type = trans.FindChild("ui_friend_type").GetComponent<UILabel>();
		ui_friend_point = trans.FindChild("ui_friend_point").GetComponent<UILabel>();

		// This guard stops a second Awake call, made from ApplyData, from taking another slot out
		// of the pool.
		if(unitSlot == null){
			unitSlot = UIUnitSlot.unitSlotPool.Get();
			unitSlot.transform.parent = transform;
			unitSlot.transform.localScale = Vector3.one;
			NGUITools.MarkParentAsChanged(unitSlot.gameObject);
			unitSlot.transRoot.localPosition = new Vector3(-220,20);
			unitSlot.infoType = UIUnitSlot.InfoType.Level;
			unitSlot.onClick =OnClickUnitSlot;
			// The component is added only when the pooled slot lacks one, so a reused slot never
			// gets a duplicate.
			if(unitSlot.GetComponent<UIDragScrollView>() == null){
				unitSlot.gameObject.AddComponent<UIDragScrollView>();
			}
		}
	}

	private void Start(){
		ui_stat_gage.IsVisibleGageMax = true;
		ui_stat_gage.IsVisibleGageAfter = false;
	}

	public void OnDestroy(){
		if (!Singleton<AppManager>.IsApplicationQuitting) {
			UIUnitSlot.unitSlotPool.Release(unitSlot);
		}
	}
	
	/// <summary>
	/// サーバーから帰ってきたデータを反映させる。
	/// </summary>
	private ApiUserFriend userFriendData;

	public ApiUserFriend userFriend{
		get{ return userFriendData; }
		set {
			userFriendData= value;
			ApplyData();
		}
	}

	public UserCharacter userCharacter{
		get { return unitSlot.userCharacter; }
	}

	private void ApplyData(){
		// The setter can run before Unity has called Awake, while the widget fields are still
		// unset. Calling Awake here fills them first.
		if(unitSlot == null){
			Awake();
		}
		
		// A null friend clears the slot and the gauge, but the text labels keep their previous
		// values.
		if(userFriendData == null){
			unitSlot.SetUserCharacter(null); //不在になったりする。
			ui_stat_gage.SetUserCharacter(null, false);
			return;
		}


		DataManager dataMgr =Singleton<DataManager>.Instance;

		unitSlot.SetUserCharacter(userFriendData.userCharacter);
		unitSlot.onLongClick = OnClickUnitDetail;
		ui_stat_gage.SetUserCharacter(userFriendData.userCharacter, true);
		ui_nickname.text = userFriendData.nickname;
		// This uses NGUI color markup, so only the word "Rank" is colored. Level 25 gives "Rank
		// 25".
		ui_rank.text = string.Format("[00BEF2]{0}[-] {1}", "Rank", userFriendData.user_level);
		ui_attack_type.spriteName = unitSlot.userCharacter.GetAttackTypeImgName();
		ui_attack_type.MakePixelPerfect();
		var obj = ui_attack_type.transform.FindChild("timing_shot").gameObject;
		// tick が 0以下はなし
		if(unitSlot.userCharacter.timing_tick > 0){
			obj.SetActive(true);
		}else{
			obj.SetActive(false);
		}
		// A friend with Complete status shows the friend point amount from the app config, with
		// "Rank" style coloring, and the friend text. Every other status shows the recommend point
		// amount and the recommend text.
		if(userFriendData.status == FriendStatus.Complete){
			ui_friend_point.text = string.Format("[FF4E00]{0}[-] [00BEF2]FP[-]",Singleton<AppManager>.Instance.appConfig.help_friend_point);
			ui_friend_type.text = string.Format("[i]{0}",dataMgr.GetGameText("helper_type_friend"));
		}else{
			ui_friend_point.text = string.Format("{0} [00BEF2]FP[-]", Singleton<AppManager>.Instance.appConfig.help_recommend_point);
			ui_friend_type.text = string.Format("[i]{0}",dataMgr.GetGameText("helper_type_recommend"));
		}
	}
	private void OnClick(){
		if(onClick == null){
			return ;
		}
		onClick(this);
	}

	private void OnClickUnitSlot(UIUnitSlot item){
		if(onClick == null){
			return ;
		}
		onClick(this);
	}

	private void OnClickUnitDetail(UIUnitSlot item){
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		item.ShowUnitDetail(false);
	}
}
