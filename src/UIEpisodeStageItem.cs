/*
 * Draws one episode stage row from an ExStageData assigned through the StageInfo setter. The row
 * shows the boss icon and element, the AP cost with any event-adjusted cost, the event badge, the
 * clear badge and rank, the episode clear percentage, and the one-time reward. Awake caches the
 * child widgets. SetStageData then fetches the episode record, the export episode stage and the
 * boss character from DataManager. Assigning null blanks the main widgets and returns early.
 * Clicks go to onClickItem.
 */
using UnityEngine;
using System;

public class UIEpisodeStageItem : MonoBehaviour
{
	
	private UITexture ui_unit_icon;
	private UISprite bg_icon;
	private UISprite ui_property;
	private UISprite ui_new ;
	private UILabel ui_stamina ;
	private UILabel ui_half ;
	private UILabel ui_stage_name ;
	private UISprite ui_rank_text ;
	private UISprite ui_stage_rank ;
	private UISprite ui_event ;
	private UISprite ui_check_icon;
	private GameObject ui_reward_bg;
	private UISprite ui_reward_icon;
	private UITexture ui_reward_texture;
	private UILabel ui_reward_value;
	private UIProgressBar ui_clear_point;
	private UILabel ui_clear_value;
	
	private GameObject no_continu;
	/// <summary>
	/// This is serialized so the assigned stage shows in the inspector; the StageInfo setter does
	/// not write the field directly but goes through SetStageData, which redraws the whole row.
	/// </summary>
	[SerializeField]
	private ExStageData stageInfo;

	public ExStageData StageInfo {
		get { return stageInfo; }
		set { SetStageData(value); }
	}
	
	/// <summary>
	/// The export episode stage whose reward_once and reward_count fill the reward widgets.
	/// </summary>
	private ExEpisodeStage episodeData;

	/// <summary>
	/// The episode record found by stage id in SetStageData; it is read for the clear percentage
	/// and exposed to click handlers.
	/// </summary>
	private ApiEpisodeData apiEpisodeData;
	
	public ApiEpisodeData ApiEpisodeData {
		get { return apiEpisodeData; }
	}
	
	public Action<UIEpisodeStageItem> onClickItem;
	
	
	void Awake()
	{
		#region 変数初期化
		Transform item = transform;
		
		ui_unit_icon = item.FindChild("ui_unit/ui_unit_icon").GetComponent<UITexture>();
		bg_icon = item.FindChild("ui_unit/bg_icon").GetComponent<UISprite>();
		ui_property = item.FindChild ("ui_unit/ui_property").GetComponent<UISprite>();
		ui_new = item.FindChild ("ui_new").GetComponent<UISprite>(); 
		ui_stamina = item.FindChild ("ui_stamina").GetComponent<UILabel>();
		ui_half = item.FindChild ("ui_half").GetComponent<UILabel>();
		ui_stage_name = item.FindChild("ui_stage_name").GetComponent<UILabel>();
		ui_rank_text = item.FindChild ("ui_rank_text").GetComponent<UISprite>();
		ui_stage_rank = item.FindChild("ui_stage_rank/ui_rank").GetComponent<UISprite>();
		ui_event = item.FindChild("ui_event").GetComponent<UISprite>();
		// The event badge starts hidden; SetStageData shows it only when an event type is
		// returned.
		ui_event.gameObject.SetActive(false);
		//报酬设定
		ui_reward_bg = item.FindChild ("ui_reward_bg").gameObject;
		ui_reward_icon = item.FindChild ("ui_reward_icon").GetComponent<UISprite>();
		ui_reward_texture = item.FindChild ("ui_reward_texture").GetComponent<UITexture>();
		ui_reward_value = ui_reward_icon.transform.FindChild ("value").GetComponent<UILabel>();

		ui_check_icon = item.FindChild ("ui_check_icon").GetComponent<UISprite>();
		
		ui_clear_point = item.FindChild ("ui_clear_point").GetComponent<UIProgressBar>();
		ui_clear_value = ui_clear_point.transform.FindChild ("value").GetComponent<UILabel>();
		
		no_continu = item.FindChild ("no_continu").gameObject;
		#endregion
	}
	
	private void OnClick()
	{
		if (onClickItem == null) return;
		
		onClickItem(this);
	}
	
	private void SetStageData(ExStageData stageData)
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		
		stageInfo = stageData;
		
		// The null case clears the name, cost, icon and badges, but leaves the half label, event
		// badge, clear bar and reward widgets as they were.
		if (stageInfo == null)
		{
			ui_unit_icon.mainTexture = null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
			ui_new.spriteName = null;
			ui_stamina.text = null;
			ui_stage_name.text = null;
			ui_rank_text.gameObject.SetActive(false);
			ui_stage_rank.gameObject.SetActive(false);
			no_continu.SetActive(false);
			return;
		}
		apiEpisodeData = dataManager.GetEpisodeDataByStageID(stageInfo.id);
		// The fade on the new badge is stopped and alpha reset on each refresh; only an uncleared
		// stage restarts it.
		TweenAlpha tween = ui_new.GetComponent<TweenAlpha>();
		tween.enabled = false;
		ui_new.alpha = 1f ;
		
		//敵首領顯示
		ExCharacterData boss_unit= dataManager.GetExportCharacter(stageInfo.boss_unit_id);
		// If the boss id has no export character, the empty placeholder is shown instead of an
		// icon.
		if (boss_unit == null)
		{
			ui_unit_icon.mainTexture = null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
		}
		else
		{
			ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(boss_unit.resourceData.resIcon);
			bg_icon.enabled = false;
			ui_property.spriteName = SpriteNameHelper.GetElementName (boss_unit.element);
		}
		
		// NowEventAP gives the cost after any event change. When it equals bc_cost the extra label
		// stays hidden; with a cost of 10 and nowAp of 5, it shows 5 beside AP 10.
		int nowAp = dataManager.NowEventAP (stageInfo.bc_cost);
		if(nowAp == stageInfo.bc_cost)
		ui_half.gameObject.SetActive (false);
		else{
		ui_half.gameObject.SetActive (true);
		ui_half.text = nowAp.ToString() ;
		}
		
		// A non-empty event type is used directly as the sprite name of the event badge.
		string eventType = dataManager.NowEventType();
		if (string.IsNullOrEmpty(eventType) == false)
		{
			ui_event.gameObject.SetActive(true);
			ui_event.spriteName = eventType;
			ui_event.MakePixelPerfect();
		}
		else
		{
			ui_event.gameObject.SetActive(false);
		}
		
		ui_stamina.text = string.Format ("AP {0}", stageInfo.bc_cost);
		ui_stage_name.text = stageInfo.Name;
		// Uncleared stages show the new badge and hide the rank; cleared stages show the clear
		// badge and the small sprite for ClearRank.
		if (stageInfo.IsClear == false)
		{
			ui_new.spriteName = "quest_icon_new";
			ui_rank_text.gameObject.SetActive(false);
			ui_stage_rank.gameObject.SetActive(false);
			
			tween.enabled = true;
		}
		else
		{
			ui_new.spriteName = "quest_icon_clear";
			ui_rank_text.gameObject.SetActive(true);
			ui_stage_rank.gameObject.SetActive(true);
			ui_stage_rank.spriteName = SpriteNameHelper.GetStageRankNameSmall(stageInfo.ClearRank);
			ui_stage_rank.MakePixelPerfect();
		}
		
		// clear_point is a percentage: 75 gives a bar value of 0.75 and the text 75%. The check
		// icon is hidden when the bar is below full; when the bar is full, the icon keeps whatever
		// state it already had.
		ui_clear_point.value = apiEpisodeData.clear_point / 100f;
		ui_clear_value.text = string.Format ("{0}%", (ui_clear_point.value * 100f));
		if (ui_clear_point.value != 1f)
		{
			ui_check_icon.gameObject.SetActive(false);
		}
		
 		episodeData = dataManager.GetExportEpisodeStageByStageID (stageInfo.id);

		// reward_once holds a RewardType value or an id; NONE hides the reward background, icon,
		// value and check icon.
		switch ((RewardType)episodeData.reward_once){
		case RewardType.NONE :
			ui_reward_bg.SetActive(false);
			ui_reward_icon.gameObject.SetActive(false);
			ui_reward_value.gameObject.SetActive(false);
			ui_check_icon.gameObject.SetActive(false);
			break;
		
		case RewardType.CRYSTAL: /** クリスタル */
			ui_reward_icon.spriteName = "icon_crystal" ;
			ui_reward_icon.MakePixelPerfect();
			// Crystal and unit-tag counts get an x prefix, while gold, friend points and AP show
			// the bare count.
			ui_reward_value.text = string.Format ("x{0}", episodeData.reward_count);
			break ;
		case RewardType.GOLD : /** ゴールド */
			ui_reward_icon.spriteName = "icon_gold_l" ;
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format ("{0}", episodeData.reward_count);
			break ;
		case RewardType.FRIENDPOINT : /** F */
			ui_reward_icon.spriteName = "icon_f-point" ;
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format ("{0}", episodeData.reward_count);
			break ;
		case RewardType.AP : /** AP */
			ui_reward_icon.spriteName = "icon_ap" ;
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format ("{0}", episodeData.reward_count);
			break ;
		case RewardType.NOBLE : /** 貴族の血 */
			ui_reward_icon.spriteName = "icon_unit-btn_nevel";
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.gameObject.SetActive(false);
			break ;
		
		default :	/** unit_id */
			// Unit tags take their grades from the second and third decimal digits: one zero digit
			// gives a single-grade tag for the other digit, and two non-zero digits give a range
			// tag.
			if (Singleton<AppManager>.Instance.IsUnitTag(episodeData.reward_once)) {
				int fst = int.Parse(episodeData.reward_once.ToString().Substring(1,1));
				int lst = int.Parse(episodeData.reward_once.ToString().Substring(2,1));
				if (fst == 0 || lst == 0) {
					int i = fst;
					if (fst == 0) {
						i = lst;
					}
					ui_reward_icon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)i);
				} else {
					ui_reward_icon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)fst, (CharacterGrade)lst);
				}
				ui_reward_icon.MakePixelPerfect();
				ui_reward_value.text = string.Format ("x{0}", episodeData.reward_count);
			} else {
				// A reward that is a plain unit replaces the sprite with the character's icon
				// texture, and the count is shown as +n after an NGUI colour tag, such as +1.
				ui_reward_icon.enabled = false;
				ui_reward_texture.enabled = true;
				ExCharacterData character = Singleton<DataManager>.Instance.GetExportCharacter(episodeData.reward_once);
				ui_reward_texture.mainTexture = ResourceHelper.LoadCharacterIcon(character.resourceData.resIcon);
			ui_reward_value.text = string.Format("[A8FF00]+{0}", episodeData.reward_count);
			}
			break ;
		}
		
		// noContinue switches the no_continu marker on every non-null refresh.
		no_continu.SetActive(stageInfo.noContinue);
	}
}
