/*
 * Shows an episode stage clear result: a reward, then counters and a progress bar that animate
 * from the stage's previous clear points to the current ones. SetRewardItem fills in the reward
 * and then calls InitUI, which computes the point deltas and seeds the counters. Start launches
 * PlayTween, which plays the counters after one second and tweens the bar over play_time seconds.
 * A tap before the bar finishes completes all running tweens. Once the bar's completion has set
 * CLOSE, the next tap closes the popup. OnKeyBack returns false without closing anything.
 */
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using TNetSdk;
using UnityEngine;

public class UIPopupEpisodeClearPoint : UIPopupBase
{
	/// <summary>
	/// Set only by the progress tween's completion callback; NextStep closes the popup only when it
	/// is true.
	/// </summary>
	private bool CLOSE;
	private GameObject UnitSlotPrefab;
	private Transform trans;
	private UISprite ui_reward_icon;
	private UILabel ui_reward_value;
	private GameObject touch_screen;
	private HOTweenLabelCounter add_point;
	private HOTweenLabelCounter remain_point;
	private UIProgressBar ui_progress;
	private HOTweenLabelCounter rank_value;
	private UILabel stage_name;
	private ExEpisodeStage episode_StageData;
	private DataManager datamanager;
	/// <summary>
	/// Duration in seconds shared by all three counters and the progress bar.
	/// </summary>
	private int play_time = 3;
	
	void Awake()
	{
		datamanager = Singleton<DataManager>.Instance;
		
		trans = transform;
		
		touch_screen = trans.FindChild("touch_screen").gameObject;
		add_point = trans.FindChild("ui_clear_point/add_point").GetComponent<HOTweenLabelCounter>();
		remain_point = trans.FindChild("ui_clear_point/remain_point").GetComponent<HOTweenLabelCounter>();
		ui_progress = trans.FindChild("ui_clear_point/ui_progress").GetComponent<UIProgressBar>();
		rank_value = trans.FindChild("rank_value").GetComponent<HOTweenLabelCounter>();
		stage_name = trans.FindChild("stage_name").GetComponent<UILabel>();
		ui_reward_icon = trans.FindChild("ui_reward_icon").GetComponent<UISprite>();
		ui_reward_value = ui_reward_icon.transform.FindChild("ui_reward_value").GetComponent<UILabel>();
		UIEventListener.Get(trans.gameObject).onClick = NextStep;

		UnitSlotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		
		// Looked up by the currently selected stage; both InitUI and SetRewardItem read it.
		episode_StageData = datamanager.GetExportEpisodeStageByStageID(datamanager.SelectedStageId);
		
		touch_screen.SetActive(false);
	}
	
	void NextStep(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		if (CLOSE)
		{
			touch_screen.SetActive(false);
			trans.GetComponent<Collider2D>().enabled = false;
			OnPopupOk();
		}
		
		// Completing all tweens fires the progress bar's OnComplete, which sets CLOSE. So the
		// first tap skips ahead and the second tap closes.
		HOTween.Complete();
	}
	
	void Start()
	{
		StartCoroutine(PlayTween());
	}


	IEnumerator PlayTween()
	{
		yield return new WaitForSeconds(1.0f);

		rank_value.Play();
		add_point.Play();
		remain_point.Play();
		
		// The loop lasts as long as the rank counter and is stopped by the bar's completion
		// callback.
		Singleton<FGSoundManager>.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, rank_value.duration, 1f);
		
		touch_screen.SetActive(true);
		trans.GetComponent<Collider2D>().enabled = true;
		
		
		HOTween.To (ui_progress, play_time, new TweenParms().
		            Prop ("value", datamanager.EpisodeData.clear_point/100f)
		            .OnComplete(delegate() {
			
			Singleton<FGSoundManager>.Instance.StopLoopEFT();
			CLOSE = true;
		}));
	}
	
	
	void InitUI()
	{
		
		ApiEpisodeData _preData = datamanager.GetEpisodeDataByStageID(episode_StageData.stage_id);
		
		// Points gained this time. For example, previous 40 and current 75 give 35.
		float get_point = datamanager.EpisodeData.clear_point - _preData.clear_point;
		
		stage_name.text = episode_StageData.StageData.Name;
		
		rank_value.GetComponent<UILabel>().text = "0";
		rank_value.from = 0;
		rank_value.to = episode_StageData.stage_clear_point;
		rank_value.duration = play_time;

		add_point.transform.GetComponent<UILabel>().text = string.Format("+{0}",get_point);
		add_point.from = (int)get_point;
		// The added-points label starts at "+35" and counts down to 0.
		add_point.to =0;
		add_point.duration = play_time;
	
		
		// Points still missing before this clear: 100 - 40 = 60.
		float rm = 100f - _preData.clear_point;
		
		float cv = rm - get_point;
		// After this clear: 60 - 35 = 25. The value is clamped so it never counts below zero.
		if(cv<0) cv = 0f;
		
		remain_point.transform.GetComponent<UILabel>().text = rm.ToString();
		remain_point.from =(int) rm;
		remain_point.to = (int)cv;
		remain_point.duration = play_time;

		// The bar starts at the previous fraction, 0.40, and PlayTween moves it to the new one.
		ui_progress.value = _preData.clear_point / 100f;
		
		datamanager.SetEpisodeData(datamanager.EpisodeData);
	}
	
	public void SetBgActive(bool active = false)
	{
		trans.FindChild ("ui_background").gameObject.SetActive (active);
	}
	
	public void SetRewardItem (ApiChapterReward reward_Item)
	{
		// A zero reward_oid means no reward was supplied, so the stage's one-time reward and count
		// fill the passed object in place.
		if (reward_Item.reward_oid == 0)
		{
			reward_Item.reward_oid    = episode_StageData.reward_once;
			reward_Item.reward_value  = episode_StageData.reward_count;
		}
		
		// ★ 보상 종류 타입.
		switch ((RewardType)reward_Item.reward_oid)
		{
		// 결정석.
		case RewardType.CRYSTAL:
			ui_reward_icon.spriteName = "crystal";
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format("x{0}", reward_Item.reward_value);
			break;
		
		// 골드.
		case RewardType.GOLD:
			ui_reward_icon.spriteName = "icon_gold_l";
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format("{0}", reward_Item.reward_value);
			break;
		
		// 친구포인트.
		case RewardType.FRIENDPOINT:
			ui_reward_icon.spriteName = "icon_f-point";
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format("{0}", reward_Item.reward_value);
			break;
		
		// AP.
		case RewardType.AP:
			ui_reward_icon.spriteName = "icon_ap";
			ui_reward_icon.MakePixelPerfect();
			ui_reward_value.text = string.Format("{0}", reward_Item.reward_value);
			break;
		
		// 계급.
		case RewardType.NOBLE:
			ui_reward_icon.spriteName = "icon_unit-btn_nevel";
			ui_reward_icon.MakePixelPerfect();           
			ui_reward_value.gameObject.SetActive(false);
			break;
		

		
		default:
			if(Singleton<AppManager>.Instance.IsUnitTag(reward_Item.reward_oid))
			{
				// 12 캐릭터 등급은 C[3], B[6], A[9].
				int startGrade = int.Parse(reward_Item.reward_oid.ToString().Substring(1, 1));
				int endGrade = int.Parse(reward_Item.reward_oid.ToString().Substring(2, 1));
				
				if (startGrade == 0 || endGrade == 0)
				{
					int grade = startGrade;
					if (startGrade == 0)
					{
						grade = endGrade;
					}
					ui_reward_icon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)grade);
				}
				else
				{
					ui_reward_icon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)startGrade, (CharacterGrade)endGrade);
				}
				ui_reward_icon.MakePixelPerfect();
				
				// 댓수
				ui_reward_value.text = string.Format("x{0}", reward_Item.reward_value);
			}
			else
			{
				// Any other id is treated as a character id. The icon is hidden and a unit slot is
				// built under "ui_unit" instead.
				ui_reward_icon.gameObject.SetActive(false);

				UIUnitSlot newUnitSlot = NGUITools.AddChild(trans.FindChild("ui_unit").gameObject, UnitSlotPrefab).GetComponent<UIUnitSlot>();
				newUnitSlot.name = "unitslot";
				
				ExCharacterData character = datamanager.GetExportCharacter(reward_Item.reward_oid);
				
				newUnitSlot.gameObject.SetActive(true);
				newUnitSlot.infoType = UIUnitSlot.InfoType.None;
				newUnitSlot.SetUserCharacter(new UserCharacter(character),true);

				if(reward_Item.reward_value > 1)
				{
					newUnitSlot.SetLuckPoint(reward_Item.reward_value);
				}
			}
			break;
		}
		
		// Counters and the bar are seeded only here, so SetRewardItem must run before PlayTween's
		// one-second delay ends.
		InitUI();
	}
	
	public override bool OnKeyBack()
	{
		return false;
	}
}
