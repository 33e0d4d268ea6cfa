/*
 * One player slot of a recruiting room. It shows a turn label, the player name, a unit level and a
 * unit, or a waiting state when the slot is empty. Awake finds the widgets, gathers the dots of
 * the waiting bar, adds a scaled unit slot and starts in the empty state. SetRoomCharacter
 * switches between the empty, leader and second-unit displays, running the waiting-dot coroutine
 * whenever the slot is waiting. SetTurnNumber labels the slot and colors its badge.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// /「募集」させるときに表示するスロット
/// </summary>
public class UIRoomPlayerItem : MonoBehaviour {
	public const string PrefabItem = "prefabs/GNBMulti/ui_room_player_item";
	private UILabel ui_turn;
	private UILabel ui_name;
	private UILabel ui_level;
	private Color level_color;
	private UIUnitSlot ui_unit_slot;
	//ステータス部分
	private GameObject ui_unit_empty;
	private GameObject ui_wait_text;
	private Transform[] trans_wait_dot;

	public System.Action<UIRoomPlayerItem> onClick;
	// Use this for initialization
	void Awake () {
	// ステータス部分
		Transform trans = transform;
		ui_turn = trans.FindChild("ui_turn").GetComponent<UILabel>();
		ui_name = trans.FindChild("ui_name").GetComponent<UILabel>();
		ui_level = trans.FindChild("ui_level").GetComponent<UILabel>();
		// The label's prefab color is kept so the leader display can restore it after the
		// second-unit display has recolored the level.
		level_color = ui_level.color;
		ui_unit_empty = trans.FindChild("ui_unit_empty").gameObject;
		ui_wait_text = trans.FindChild("ui_wait_text").gameObject;
		Transform dotTrans = trans.FindChild("ui_wait_text/ui_waiting_bar");
		// If there is no waiting bar, or it has no dots, trans_wait_dot stays null and the
		// animation coroutine ends at once.
		if(dotTrans != null && dotTrans.childCount > 0){
			trans_wait_dot = new Transform[dotTrans.childCount];
			for(int i = 0 ; i < dotTrans.childCount ; i++){
				trans_wait_dot[i] = dotTrans.GetChild(i);
			}
		}

		GameObject obj = NGUITools.AddChild(gameObject,ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot")) ;
		obj.transform.localPosition = new Vector3(-226,0);
		obj.transform.localScale = new Vector3(0.9f,0.9f);
		ui_unit_slot = obj.GetComponent<UIUnitSlot>();
		// A tap and a long press both open the unit detail with a touch sound.
		ui_unit_slot.onClick = PopupDetail;
		ui_unit_slot.onLongClick = PopupDetail;
		ui_unit_slot.infoType = UIUnitSlot.InfoType.None;

		SetRoomCharacter(null);
	}
	
	private void PopupDetail(UIUnitSlot item){
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		item.ShowUnitDetail(false);
	}
	
	
	public MultiRoomCharacter roomCharacter{
		get{ return roomCharacterData; }
	}
	
	public UserCharacter userCharacter{
		get { return ui_unit_slot.userCharacter; }
	}
	
	/// <summary>
	/// Sets the room character.
	/// </summary>
	/// <param name="_roomCharacter">Room character.</param>
	/// <param name="leaderUsed">If set to <c>true</c> leader used.</param>
	private MultiRoomCharacter roomCharacterData;
	public void SetRoomCharacter(MultiRoomCharacter _roomCharacter, bool leaderUsed =true){
		// Stopping coroutines first keeps only one waiting animation running, since both the empty
		// branch and the second-unit branch start a new one.
		StopAllCoroutines();
		roomCharacterData = _roomCharacter;
		if(roomCharacterData == null){
			ui_unit_slot.SetUserCharacter(null);
			ui_unit_empty.SetActive(true);
			ui_wait_text.SetActive(true);
			ui_unit_slot.gameObject.SetActive(false);
			ui_name.gameObject.SetActive(false);
			ui_level.gameObject.SetActive(false);
			StartCoroutine(PlayWaitingBarProgress());
		}else{
			ui_unit_empty.SetActive(false);
			ui_unit_slot.gameObject.SetActive(true);
			if(leaderUsed){
				ui_unit_slot.isSlotEnabled = true;
				ui_unit_slot.SetUserCharacter(roomCharacterData.characterUnit1);
				ui_wait_text.SetActive(false);
				ui_name.gameObject.SetActive(true);
				ui_level.gameObject.SetActive(true);
				ui_name.text = roomCharacterData.roomPlayer.RoomPlayer_Nickname;
				ui_level.text = string.Format("{0}", userCharacter.level );
				ui_level.color = level_color;
			}else{
				// With leaderUsed false, the slot shows characterUnit2 disabled. It hides the
				// name, shows the level in a fixed color, and keeps the waiting text and animation
				// on.
				ui_unit_slot.isSlotEnabled = false;
				ui_unit_slot.SetUserCharacter(roomCharacterData.characterUnit2);
				ui_wait_text.SetActive(true);
				ui_name.gameObject.SetActive(false);
				ui_level.gameObject.SetActive(true);
				ui_level.text = string.Format("{0}", userCharacter.level);
				ui_level.color = new Color(0.11372549f, 0.5137255f, 0.6313726f);
				StartCoroutine(PlayWaitingBarProgress());
			}
		}
	}

	private int turn_number;
	/// <summary>
	/// Sets the turn number.
	/// </summary>
	/// <param name="number">Number.</param>
	public void SetTurnNumber(int number){
		turn_number = number;
		ui_turn.text = string.Format("{0}P",turn_number);
		// The text is the number followed by "P", so 3 gives "3P". Turn 1 gets its own badge
		// color, and every other turn shares a second color.
		if(turn_number == 1){
			ui_turn.GetComponentInChildren<UISprite>().color = new Color(0.65882355f, 1, 0);
		}else{
			ui_turn.GetComponentInChildren<UISprite>().color = new Color(0.3882353f,0.4509804f,0.5411765f);		
		}
	}

	private IEnumerator PlayWaitingBarProgress(){
		if(trans_wait_dot == null){
			yield break;
		}

		// Every half second, each dot moves to the position of the next dot and the last dot takes
		// the first dot's old place. With dots at p0, p1 and p2, they end at p1, p2 and p0, so the
		// positions rotate along the bar. The loop only ends when the coroutine is stopped or the
		// object is disabled.
		while(true){
			yield return new WaitForSeconds(0.5f);
			//右にまわす順に回転させる
			int index = 0;
			Vector3 startPos = trans_wait_dot[index].localPosition;
			for(; index < trans_wait_dot.Length-1 ; index ++){
				trans_wait_dot[index].localPosition = trans_wait_dot[index+1].localPosition;
			}
			trans_wait_dot[index].localPosition = startPos;
		}
	}
}
