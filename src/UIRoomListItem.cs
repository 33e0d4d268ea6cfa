/*
 * Shows one multiplayer room in a room list: the owner's name and unit, the area, chapter and
 * stage names, the player count, the stage boss as target, and a friend gauge. Awake finds the
 * child widgets and creates its own unit slot from a prefab. SetApiMultiRoomListInfo resolves ids
 * through DataManager and fills every widget. A tap on the row or on its slot raises onClick with
 * this item.
 */
using UnityEngine;

public class UIRoomListItem : MonoBehaviour {
	public const string PrefabItem = "prefabs/GNBMulti/ui_roomlist_item";

	private UILabel ui_user_name;
	private UILabel ui_act_name;
	private UILabel ui_quest_name;
	private UILabel ui_stage_name;
	private UILabel ui_acount_num;
	private UIUnitSlot ui_unit_slot;
	private UITexture ui_target_icon;
	private UISprite ui_target_element;
	private GameObject ui_target_empty;
	private Transform trans_emblem;
	private GameObject ui_friend_point;

	/// <summary>
	/// 友達を選択するときのコールバック。
	/// </summary>
	public System.Action<UIRoomListItem> onClick;

	void Awake(){
		Transform trans = transform;
		ui_user_name = trans.FindChild("ui_user_name").GetComponent<UILabel>();
		ui_act_name = trans.FindChild("ui_act_name").GetComponent<UILabel>();
		ui_quest_name = trans.FindChild("ui_quest_name").GetComponent<UILabel>();
		ui_stage_name = trans.FindChild("ui_stage_name").GetComponent<UILabel>();
		ui_acount_num = trans.FindChild("ui_acount_num").GetComponent<UILabel>();
		trans_emblem = trans.FindChild("ui_emblem");
		ui_friend_point = trans.FindChild("ui_friend_point").gameObject;

		// The slot is instantiated as a child, not taken from a pool, so Unity destroys it
		// together with this item.
		GameObject obj = NGUITools.AddChild(gameObject,ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot")) ;
		obj.transform.localPosition = new Vector3(-228,-126);
		ui_unit_slot = obj.GetComponent<UIUnitSlot>();
		ui_unit_slot.onClick = OnClickUnitSlot;
		ui_unit_slot.infoType = UIUnitSlot.InfoType.None;

		ui_target_icon = trans.FindChild("ui_target/icon").GetComponent<UITexture>();
		ui_target_element = trans.FindChild("ui_target/element").GetComponent<UISprite>();
		ui_target_empty = trans.FindChild("ui_target/empty").gameObject;
	}

	void OnClick(){
		OnClickUnitSlot(ui_unit_slot);
	}

	private void OnClickUnitSlot(UIUnitSlot item){
		if(onClick != null){
			onClick(this);
		}
	}

	
	/// <summary>
	/// サーバーから帰ってきたデータを反映させる。
	/// </summary>
	private ApiMultiRoomListInfo multiRoomInfo;

	public ApiMultiRoomListInfo multiRoomListInfo{
		get{ return multiRoomInfo; }
	}
	public UserCharacter userCharacter{
		get { return ui_unit_slot.userCharacter; }
	}

	
	/// <summary>
	/// Sets the API multi room list info.
	/// </summary>
	/// <param name="roomListInfo">Room list info.</param>
	public void SetApiMultiRoomListInfo(ApiMultiRoomListInfo roomListInfo){
		multiRoomInfo = roomListInfo;
		DataManager dataMgr = Singleton<DataManager>.Instance;
		UserCharacter pro_unit1 = null;
		// The owner's unit is built from exported character data looked up by table index. If the
		// room or that data is missing, the slot is cleared with null.
		if(multiRoomInfo != null ){
			ExCharacterData character = dataMgr.GetExportCharacter(multiRoomInfo.owner_unit_table_index);
			if(character != null){
				pro_unit1 = new UserCharacter(character);
			}
		}
		ui_unit_slot.SetUserCharacter(pro_unit1);

		//表示しているクエストがボスステージであるなら、ターゲット情報を表示する必要がある。
		ExStageData stage = roomListInfo == null ? null : dataMgr.GetStageDataById(roomListInfo.stage_id);
		if(stage != null && stage.boss_unit_id != 0){
			ExCharacterData boss_unit = dataMgr.GetExportCharacter( stage.boss_unit_id);
			ui_target_icon.enabled = true;
			ui_target_icon.mainTexture = ResourceHelper.LoadCharacterIcon(boss_unit.resourceData.resIcon);
			ui_target_element.enabled = true;
			ui_target_element.spriteName = SpriteNameHelper.GetElementName( boss_unit.element);
			ui_target_empty.SetActive(false);
		}else{
			ui_target_icon.enabled = false;
			ui_target_element.enabled = false;
			ui_target_empty.SetActive(true);
		}

		// Display depends on pro_unit1, not on the room alone. A room whose owner unit cannot be
		// resolved is shown blank with "0/4".
		if(pro_unit1 == null){
			ui_user_name.text = null;
			ui_act_name.text = null;
			ui_quest_name.text = null;
			ui_stage_name.text = null;
			ui_acount_num.text = string.Format("{0}[4DDCFE]/4[-]", 0);
		}else{
			ui_user_name.text = multiRoomInfo.owner_nickname;
			int playCount = multiRoomInfo.GetPlayerCount();
			// Four players is treated as the limit and is shown as "Full" instead of "4/4". Two
			// players give "2/4", with the "/4" part colored.
			if(playCount == 4){
				ui_acount_num.text = "Full";
			}else{
				ui_acount_num.text = string.Format("{0}[4DDCFE]/4[-]",playCount);
			}

			ExStageData stage_ex = dataMgr.GetStageDataById(multiRoomInfo.stage_id);
			if(stage_ex != null){
				//名前は全角だと 10 文字 半角だと 20文字におさめたい。
				if(stage_ex.Name.Length > 11){
					ui_stage_name.text = string.Format("{0}...", stage_ex.Name.Substring(0,10));
				}else{
					ui_stage_name.text = stage_ex.Name;				
				}
				ExChapterData chapter_ex = dataMgr.GetChapterDataById(stage_ex.chapterId);
				if(chapter_ex != null){
					if(chapter_ex.Name.Length > 11){
						ui_quest_name.text = string.Format("{0}...", chapter_ex.Name.Substring(0,10));
					}else{
						ui_quest_name.text = chapter_ex.Name;				
					}
				}else{
					ui_quest_name.text = null;
				}
				ExAreaData area_ex = dataMgr.GetAreaDataById(stage_ex.AreaID);
				if(area_ex != null){
					if(area_ex.Name.Length > 11){
						ui_act_name.text = string.Format("{0}...", area_ex.Name.Substring(0,10));
					}else{
						ui_act_name.text = area_ex.Name;				
					}
				}else{
					ui_act_name.text = null;
				}
			}else{
				ui_act_name.text = null;
				ui_stage_name.text = null;
				ui_quest_name.text = null;
			}

			// The gauge appears only when the room owner is found among the user's friends. Its
			// value is rspoint divided by 100, so an rspoint of 50 fills half the bar.
			ApiUserFriend friend = dataMgr.GetUserFriend(multiRoomInfo.roomowner_oid);
			if(friend != null){
				ui_friend_point.SetActive(true);
				UIProgressBar bar = ui_friend_point.GetComponent<UIProgressBar>();
				bar.value = friend.rspoint / 100f;
			}else{
				ui_friend_point.SetActive(false);
			}
		}
	}

	private void SetAcountNumber(){
		
	}
}
