/*
 * Shows one stage in the stage list: boss icon and element, AP cost with any adjusted event value,
 * the active event sprite, the stage name, a clear badge, the best clear rank and a no-continue
 * mark. Setting StageInfo stores the stage and redraws it through SetStageData. A tap raises
 * onClickItem with this item.
 */
using UnityEngine;
/// <summary>
/// 要求仕様　No.48
/// ステージ選択画面に移動したら、各ステージ毎のステージ難易度、スキップ結果を見ることができる。
/// ステージ内でもっとも高い星達成を反映する。
/// </summary>

public class UIStageItem : MonoBehaviour {
	public const string PrefabPath = "prefabs/GNBSingle/ui_stage_item";
	
	private UITexture ui_unit_icon;
	private UISprite bg_icon;
	private UISprite ui_property;
	private UISprite ui_new;
	private UILabel ui_stamina;
	private UILabel ui_half;
	private UILabel ui_stage_name;
	private UISprite ui_rank_text;
	private UISprite ui_stage_rank;
	private UISprite ui_event;
	private GameObject no_continu;

	public System.Action<UIStageItem> onClickItem;

	void Awake(){
		Transform trans = transform;
		ui_unit_icon = trans.FindChild("ui_unit/ui_unit_icon").GetComponent<UITexture>();
		bg_icon = trans.FindChild("ui_unit/bg_icon").GetComponent<UISprite>();
		ui_property = trans.FindChild("ui_unit/ui_property").GetComponent<UISprite>();
		ui_new = trans.FindChild("ui_new").GetComponent<UISprite>();
		ui_stamina = trans.FindChild("ui_stamina").GetComponent<UILabel>();
		ui_half = trans.FindChild("ui_half").GetComponent<UILabel>();
		ui_stage_name = trans.FindChild("ui_stage_name").GetComponent<UILabel>();
		ui_rank_text = trans.FindChild("ui_rank_text").GetComponent<UISprite>();
		ui_stage_rank = trans.FindChild("ui_stage_rank/ui_rank").GetComponent<UISprite>();
		ui_event = trans.FindChild("ui_event").GetComponent<UISprite>();
		// The event sprite starts hidden and is shown only once an event type is reported.
		ui_event.gameObject.SetActive(false);
		no_continu = trans.FindChild("no_continu").gameObject;
	}

	void OnClick(){
		if(onClickItem == null){
			return ;
		}
		onClickItem(this);
	}
	
	/// <summary>
	/// Serialized by Unity, so the assigned stage also appears in the inspector.
	/// </summary>
	[SerializeField]
	private ExStageData stageInfo;
	
	public ExStageData StageInfo{
		get{ return stageInfo; }
		set { SetStageData(value); }
	}
	
	private void SetStageData(ExStageData stageData){
		stageInfo = stageData;
		if(stageInfo == null){
			ui_unit_icon.mainTexture =null;
			bg_icon.enabled = true ;
			ui_property.spriteName = null;
			ui_new.spriteName = null;
			ui_stamina.text = null;
			ui_stage_name.text = null;
			ui_rank_text.gameObject.SetActive(false);
			ui_stage_rank.gameObject.SetActive(false);
			no_continu.SetActive(false);
			return;
		}
		
		// The blink is stopped and the alpha reset before redrawing, so a reused item that showed
		// New does not keep blinking once its stage is cleared.
		TweenAlpha anim = ui_new.GetComponent<TweenAlpha>();
		anim.enabled = false;
		ui_new.alpha =1;
		DataManager dataMgr = Singleton<DataManager>.Instance;
		ExCharacterData stageboss = dataMgr.GetExportCharacter(stageInfo.boss_unit_id);
		if(stageboss == null){
			ui_unit_icon.mainTexture =null;
			bg_icon.enabled = true ;
			ui_property.spriteName = null;
		}else{
			ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(stageboss.resourceData.resIcon);
			bg_icon.enabled = false;
			ui_property.spriteName = SpriteNameHelper.GetElementName( stageboss.element);
		}
		// ui_stamina always shows the base cost, and the adjusted value appears beside it only
		// when it differs. A cost of 10 adjusted to 5 shows "AP 10" and "5".
		int apValue = dataMgr.NowEventAP(stageInfo.bc_cost);
		//割引されていなければThis.gameobject
		if(apValue == stageInfo.bc_cost){
			ui_half.gameObject.SetActive(false);
		}else{
			ui_half.gameObject.SetActive(true);
			ui_half.text = apValue.ToString();
		}
		string s= dataMgr.NowEventType();
		//対象全部書き出すとか必要になった場合には書く場合には iconType もいじる必要がある
		if(!string.IsNullOrEmpty(s)){
			ui_event.gameObject.SetActive(true);
			ui_event.spriteName = s;
			ui_event.MakePixelPerfect();
		}else{
			ui_event.gameObject.SetActive(false);
		}
		ui_stamina.text = string.Format("AP {0}",stageInfo.bc_cost);
		ui_stage_name.text = stageInfo.Name;
		// An uncleared stage shows the blinking New badge and hides the rank. A cleared stage
		// shows the Clear badge and the small sprite for its ClearRank.
		if(!stageInfo.IsClear){
			//status   ∞ ★1～3 ★1 ★2 ★3 
			ui_new.spriteName = "quest_icon_new";
			ui_rank_text.gameObject.SetActive(false);
			ui_stage_rank.gameObject.SetActive(false);
			anim.enabled =true;
		}else{
			ui_new.spriteName = "quest_icon_clear";
			ui_rank_text.gameObject.SetActive(true);
			ui_stage_rank.gameObject.SetActive(true);
			ui_stage_rank.spriteName =  SpriteNameHelper.GetStageRankNameSmall(stageInfo.ClearRank);
			ui_stage_rank.MakePixelPerfect();
		}
		no_continu.SetActive(stageInfo.noContinue);
	}
}
