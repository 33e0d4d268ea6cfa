/*
 * Shows an achievement screen as a scrollable list that switches between a weekly list and a
 * regular list, both read from AppManager. Awake finds the child widgets and binds click handlers.
 * Start sets the title and fills the grid. LoadSelectAchieveList rebuilds the grid with one of two
 * cell builders, chosen by CHECK_WEEKLY. Tapping a cell clears its new flag in DataManager and
 * opens an achievement popup. On Ok, the popup either claims the reward through ApiManager or
 * starts the achievement's linked action, and successful calls reload the list and its badge
 * counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIAchieve : UIGNBLayer
{
	private AppManager appManager;
	/// <summary>
	/// Button that opens the completed-achievements layer; it is also the anchor passed to the GNB
	/// subtitle in Start, so it must be set in Awake first.
	/// </summary>
	private GameObject btn_change;

	private GameObject achieveItem;
	private Transform trans, trans_guide;
	/// <summary>
	/// Number of characters of a regular achievement title kept before "..." is added; weekly
	/// titles are never cut.
	/// </summary>
	private int title_subCount = 39;
	private UILabel ui_guide_text, ui_complete_noti, ui_weekly_complete_noti;
	/// <summary>
	/// Index 0 is the tab for the weekly list and index 1 is the tab for the regular list, in both
	/// arrays; OnClickListType depends on this order.
	/// </summary>
	private UISprite[] BtnsIcon = new UISprite[2];
	private UILabel[] BtnsLabel = new UILabel[2];
	private UIGridReuse gridContents;
	/// <summary>
	/// True shows the weekly list, false shows the regular list; it starts true, so the weekly list
	/// appears first, and it is copied into each popup.
	/// </summary>
	private bool CHECK_WEEKLY = true;

	#region initialize
	void Awake()
	{
		appManager = AppManager.Instance;

		trans = transform;

		BtnsLabel[0] = trans.FindChild("ui_btn/unfinished").GetComponent<UILabel>();
		BtnsLabel[1] = trans.FindChild("ui_btn/finished").GetComponent<UILabel>();

		BtnsIcon[0] = BtnsLabel[0].transform.FindChild("btn_unfinished").GetComponent<UISprite>();
		BtnsIcon[1] = BtnsLabel[1].transform.FindChild("btn_finished").GetComponent<UISprite>();

		// Each tab label holds its own count badge: the weekly badge sits under tab 0 and the
		// regular badge under tab 1.
		ui_weekly_complete_noti = BtnsLabel[0].transform.FindChild("noti_count").GetComponent<UILabel>();
		ui_complete_noti = BtnsLabel[1].transform.FindChild("noti_count").GetComponent<UILabel>();

		// Both tabs share one handler, which tells them apart by comparing the clicked object with
		// BtnsLabel[0].
		UIEventListener.Get(BtnsLabel[0].gameObject).onClick = OnClickListType;
		UIEventListener.Get(BtnsLabel[1].gameObject).onClick = OnClickListType;

		gridContents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		achieveItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/achieveItem");

		trans_guide = trans.FindChild("ui_guide/ui_guide_text");
		ui_guide_text = trans_guide.GetComponent<UILabel>();

		btn_change = trans.FindChild("btn_change").gameObject;
		btn_change.GetComponentInChildren<UILabel>().text = DataManager.Instance.GetGameText("text_weekly_cleared");
		btn_change.GetComponent<UISprite>().spriteName = "btn_get_non";
		FGEventListener.Get(btn_change).onClick = OnClickChageBtn;
	}

	/// <summary>
	/// Runs after Awake, so btn_change already exists when it is handed to the GNB title; the guide
	/// text coroutine runs for the life of this object.
	/// </summary>
	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_achieve", GNBTitleType.SubTitle, btn_change.transform, new Vector3(-90, 0));
		LoadSelectAchieveList();
		StartCoroutine(TweenGuideText());
	}

	/// <summary>
	/// Refreshes the badges, then resets the grid to the length of the selected list; the grid
	/// calls the matching builder for each visible index.
	/// </summary>
	void LoadSelectAchieveList()
	{
		SetNotiCount();

		int achieveCount;

		if(CHECK_WEEKLY)
		{
			achieveCount = appManager.achieveWeeklyDataList.Count;
			gridContents.InitGrid(achieveCount, OnMakeReuseCellAchieveWeekly);
		}
		else
		{
			achieveCount = appManager.achieveDataList.Count;
			gridContents.InitGrid(achieveCount, OnMakeReuseCellAchieve);
		}

	}

	/// <summary>
	/// A badge is hidden when its count text is "0" and shown for any other value, so a count of 3
	/// shows "3" while 0 hides the badge.
	/// </summary>
	void SetNotiCount()
	{
		ui_complete_noti.text = appManager.AmountAchieveSuccess().ToString();

		ui_weekly_complete_noti.text = appManager.AmountAchieveWeeklySuccess().ToString();

		if(ui_complete_noti.text == "0")
		{
			ui_complete_noti.gameObject.SetActive(false);
		}
		else
		{
			ui_complete_noti.gameObject.SetActive(true);
		}

		if(ui_weekly_complete_noti.text == "0")
		{
			ui_weekly_complete_noti.gameObject.SetActive(false);
		}
		else
		{
			ui_weekly_complete_noti.gameObject.SetActive(true);
		}
	}
	#endregion

	#region grid event function
	/// <summary>
	/// Grid callback for the regular list: receives a recycled cell, or null on first use, and
	/// fills it from achieveDataList[index]. Because cells are reused, every branch sets each
	/// widget both ways so no state from an earlier row remains.
	/// </summary>
	GameObject OnMakeReuseCellAchieve(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = Instantiate(achieveItem);
		}

		ApiAchieveData achieveData = AppManager.Instance.achieveDataList[index];

		Transform goTrans = reuseCell.transform;
		//new 스프라이트 제어
		goTrans.FindChild("new").gameObject.SetActive(DataManager.Instance.AchievementDicList[achieveData.achievement_oid]);


		Transform isSuccessFinSp = goTrans.FindChild("fin");

		// Achieved rows get the on icon, its child mark and the dark slot background; other rows
		// get the off icon and the common background.
		if (achieveData.is_achieve == true)
		{
			isSuccessFinSp.GetChild(0).gameObject.SetActive(true);
			isSuccessFinSp.GetComponent<UISprite>().spriteName = "icon_complete_on";
			reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";
		}
		else
		{
			isSuccessFinSp.GetComponent<UISprite>().spriteName = "icon_complete_off";
			isSuccessFinSp.GetChild(0).gameObject.SetActive(false);
			reuseCell.GetComponent<UISprite>().spriteName = "slot_common";
		}

		UILabel tempLabel = goTrans.FindChild("title").GetComponent<UILabel>();

		// With title_subCount at 39, a 45-character subject shows its first 39 characters followed
		// by "...", while a 39-character subject is shown whole.
		if(achieveData.subject.Length > title_subCount)
		{
			tempLabel.text = string.Format("{0}...", achieveData.subject.Substring(0, title_subCount));
		}
		else
		{
			tempLabel.text = achieveData.subject;
		}
		//리워드 아이템
		RewardSetting(achieveData.reward[0].Reward, achieveData.reward[0].Count, goTrans.FindChild("reward").gameObject);

		tempLabel = goTrans.FindChild("count").GetComponent<UILabel>();
		// Progress text appears only for multi-step goals, e.g. value 2 with goal 5 shows "2/5"; a
		// goal of 1 or less clears the label.
		if(achieveData.achieve_goal > 1)
		{
			tempLabel.text = string.Format("{0}/{1}", achieveData.achieve_value, achieveData.achieve_goal);
		}
		else
		{
			tempLabel.text = null;
		}

		UIEventListener.Get(reuseCell).onClick = OnClickListItem;

		// A period is shown only when begin_data is present; the dates are shown as month/day,
		// e.g. "3/4 ~ 3/10".
		if(!string.IsNullOrEmpty(achieveData.begin_data))
		{
			goTrans.FindChild("period").gameObject.SetActive(true);
			System.DateTime beginTime = System.Convert.ToDateTime(achieveData.begin_data);
			System.DateTime endTime = System.Convert.ToDateTime(achieveData.end_date);
			tempLabel = goTrans.FindChild("period").GetComponent<UILabel>();

			tempLabel.text = string.Format("{0}/{1} ~ {2}/{3}", beginTime.Month, beginTime.Day, endTime.Month, endTime.Day);
		}
		else
		{
			goTrans.FindChild("period").gameObject.SetActive(false);
		}

		return reuseCell;
	}

	/// <summary>
	/// Grid callback for the weekly list; it builds cells the same way as the regular builder, but
	/// its new-flag key, reward fields and period rule differ.
	/// </summary>
	GameObject OnMakeReuseCellAchieveWeekly(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = Instantiate(achieveItem);

		}
		ApiAchieveWeeklyData achieveData = AppManager.Instance.achieveWeeklyDataList[index];

		// Weekly new flags are keyed by achievement_oid followed directly by achv_weekly_idx, e.g.
		// oid 12 and index 3 give "123"; the click and reward handlers build the same key.
		reuseCell.transform.FindChild("new").gameObject.SetActive(DataManager.Instance.AchievementWeeklyDicList[string.Format("{0}{1}", achieveData.achievement_oid, achieveData.achv_weekly_idx)]);

		Transform isSuccessFinSp = reuseCell.transform.FindChild("fin");

		if (achieveData.is_achieve == true)
		{
			isSuccessFinSp.GetChild(0).gameObject.SetActive(true);
			isSuccessFinSp.GetComponent<UISprite>().spriteName = "icon_complete_on";
			reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";
		}
		else
		{
			isSuccessFinSp.GetComponent<UISprite>().spriteName = "icon_complete_off";
			isSuccessFinSp.GetChild(0).gameObject.SetActive(false);
			reuseCell.GetComponent<UISprite>().spriteName = "slot_common";
		}

		UILabel tempLabel = reuseCell.transform.FindChild("title").GetComponent<UILabel>();
		// The weekly title is shown in full, without the title_subCount cut.
		tempLabel.text = achieveData.subject;
		RewardSetting(achieveData.reward, achieveData.reward_value, reuseCell.transform.FindChild("reward").gameObject);

		tempLabel = reuseCell.transform.FindChild("count").GetComponent<UILabel>();
		if(achieveData.achieve_goal > 1)
		{
			tempLabel.text = string.Format("{0}/{1}", achieveData.achieve_value, achieveData.achieve_goal);
		}
		else
		{
			tempLabel.text = null;
		}

		System.DateTime beginTime = System.Convert.ToDateTime(achieveData.begin_date);
		System.DateTime endTime = System.Convert.ToDateTime(achieveData.end_date);

		// A row whose begin time differs from AppManager's current AchieveBeginTime shows the
		// unreceived marker instead of its period; a matching row shows its date range.
		if(beginTime != appManager.AchieveBeginTime)
		{
			reuseCell.transform.FindChild("unreceived").gameObject.SetActive(true);
			reuseCell.transform.FindChild("period").gameObject.SetActive(false);
		}
		else
		{
			reuseCell.transform.FindChild("unreceived").gameObject.SetActive(false);
			reuseCell.transform.FindChild("period").gameObject.SetActive(true);
			tempLabel = reuseCell.transform.FindChild("period").GetComponent<UILabel>();
			tempLabel.text = string.Format("{0}/{1} ~ {2}/{3}", beginTime.Month, beginTime.Day, endTime.Month, endTime.Day);
		}

		UIEventListener.Get(reuseCell).onClick = OnClickListItemWeekly;


		return reuseCell;
	}

	/// <summary>
	/// Sets the reward icon and the "x{count}" label on targetObj. Currency types use fixed
	/// sprites; AP uses a fixed 62x44 size, while the other types are sized to the sprite. Any
	/// other id is treated as a unit tag or a character id.
	/// </summary>
	void RewardSetting(int reward, int count, GameObject targetObj)
	{
		targetObj.SetActive(true);

		UISprite rewardSp = targetObj.GetComponent<UISprite>();

		switch((RewardType)reward)
		{
		case RewardType.CRYSTAL:
			rewardSp.spriteName = "gnb_crystal";
			rewardSp.MakePixelPerfect();
			break;
		case RewardType.FRIENDPOINT:
			rewardSp.spriteName = "icon_f-point";
			rewardSp.MakePixelPerfect();
			break;
		case RewardType.GOLD:
			rewardSp.spriteName = "gnb_gold";
			rewardSp.MakePixelPerfect();
			break;
		case RewardType.AP:
			rewardSp.spriteName = "icon_ap";
			rewardSp.SetDimensions(62, 44);
			break;

		default:
			if(AppManager.Instance.IsUnitTag(reward))
			{
				// Reads the second and third decimal digits of the id as grades: 1230 gives grades
				// 2 and 3, which select a range sprite, while 1030 has a zero, so only grade 3
				// selects a single-grade sprite.
				int grade1 = int.Parse(reward.ToString().Substring(1, 1));
				int grade2 = int.Parse(reward.ToString().Substring(2, 1));

				if(grade1 == 0 || grade2 == 0)
				{
					int AcoutGrade = grade1;
					if(grade1 == 0)
					{
						AcoutGrade = grade2;
					}
					rewardSp.spriteName = SpriteNameHelper.GetUnitTagNameSingle((CharacterGrade)AcoutGrade);
				}
				else
				{
					rewardSp.spriteName = SpriteNameHelper.GetUnitTagNameRange((CharacterGrade)grade1, (CharacterGrade)grade2);
				}

				rewardSp.MakePixelPerfect();
			}
			else
			{
				// A character id maps to one of two icons, split at Epic grade; an unknown id
				// clears the sprite name, but the count label is still set.
				ExCharacterData data = DataManager.Instance.GetExportCharacter(reward);
				if(data != null)
				{
					if(data.grade >= CharacterGrade.Epic)
					{
						rewardSp.spriteName = "icon_unit";
					}
					else
					{
						rewardSp.spriteName = "icon_unit_normal";
					}
					
					rewardSp.MakePixelPerfect();
				}
				else
				{
					rewardSp.spriteName = string.Empty;
				}
			}

			break;
		}

		targetObj.transform.FindChild("count").GetComponent<UILabel>().text = string.Format("x{0}", count);
	}
	#endregion

	#region menu event
	/// <summary>
	/// Highlights the tapped tab with a dark label and a visible icon, dims the other tab with a
	/// grey label and a hidden icon, sets CHECK_WEEKLY from which tab was tapped, and rebuilds the
	/// grid.
	/// </summary>
	void OnClickListType(GameObject obj)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		obj.GetComponent<UILabel>().color = new Color(25 / 255f, 32 / 255f, 42 / 255f);
		obj.transform.GetChild(0).GetComponent<UISprite>().alpha = 1;

		if(obj == BtnsLabel[0].gameObject)
		{
			BtnsLabel[1].color = new Color(129 / 255f, 146 / 255f, 167 / 255f);
			BtnsIcon[1].alpha = 0;
			CHECK_WEEKLY = true;
		}
		else
		{
			BtnsLabel[0].color = new Color(129 / 255f, 146 / 255f, 167 / 255f);
			BtnsIcon[0].alpha = 0;
			CHECK_WEEKLY = false;
		}

		LoadSelectAchieveList();
	}


	/// <summary>
	/// The row index comes from the UIReuseCell on the tapped cell, so it points into
	/// achieveDataList in the order the grid was built.
	/// </summary>
	void OnClickListItem(GameObject obj)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		int index = obj.GetComponent<UIReuseCell>().Index;
		ApiAchieveData achieveData = AppManager.Instance.achieveDataList[index];

		// Clearing the new flag is written to storage at once, so the marker stays hidden when the
		// grid rebuilds.
		if(DataManager.Instance.AchievementDicList[achieveData.achievement_oid] == true)
		{
			obj.transform.FindChild("new").gameObject.SetActive(false);
			DataManager.Instance.AchievementDicList[achieveData.achievement_oid] = false;
			DataManager.Instance.SaveAchievementDic();
		}
		
		UIPopupAchievement popupAchieve = (UIPopupAchievement)UIPopupBase.Push("ui_popup_achievement");
		popupAchieve.AchieveData = achieveData;
		popupAchieve.CHECK_WEEKLY = CHECK_WEEKLY;
		// The popup's reply is handled here, and the popup is popped at the end whatever the
		// message was.
		popupAchieve.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				if(achieveData.is_achieve == true)
				{
					//달성일때 업적 보상달성 api 실행
					Transform rewardObj = popupAchieve.transform.FindChild("reward");
					GetAchievementReward(achieveData, rewardObj);
				}
				else
				{
					//미달성 상태
					if(achieveData.location_type == BannerAction.Http)
					{
						ApiManager apiManager = ApiManager.Instance;
						apiManager.ShowProgress = true;
						
						StartCoroutine(apiManager.ApiAchievementEtc(achieveData.achievement_oid, delegate (ApiHttpResult result) {
							
							apiManager.ShowProgress = false;
							
							if (result.isApiError) {
								apiManager.ShowApiErrorPopup(result);
							}
							
							if (result.isSuccess) {
								achieveData.is_achieve = true;
								// OrderByDescending on a bool puts achieved items first and, being
								// a stable sort, keeps the earlier order within each group; the
								// grid is then rebuilt to match.
								AppManager.Instance.achieveDataList = AppManager.Instance.achieveDataList.OrderByDescending(a => a.is_achieve == true).ToList<ApiAchieveData>();
								LoadSelectAchieveList();
							}
						}));
					}
					
					// This runs for every unachieved item, including the Http case above; when the
					// handler returns false, a common Ok popup with the now_challenge_fail text is
					// shown.
					if(AppManager.BannerActionHandle(achieveData.location_type, achieveData.location_value) == false)
					{
						UIPopupOk popupOk = (UIPopupOk)UIPopupBase.Push("ui_popup_common_ok");
						popupOk.PopupTextKey = "now_challenge_fail";
						popupOk.onPopupMessage = delegate(UIPopupBase popupbase)
						{
							UIPopupBase.Pop(popupbase);
						};
					}
				}
			}
			
			UIPopupBase.Pop(popupBase);	
		};
	}

	/// <summary>
	/// Claims a regular reward. A reward id of 1 turns on the GNB crystal-increase effect, starting
	/// from the popup's reward widget. The flag is cleared as soon as any response arrives.
	/// </summary>
	void GetAchievementReward(ApiAchieveData _achieveData, Transform rewardTrans)
	{
		if(_achieveData.reward[0].Reward == 1)
		{
			UIGlobalNavigation.Instance.is_crystal_increase = true;
			UIGlobalNavigation.Instance.crystal_start_target = rewardTrans;
		}
		
		ApiManager apimanager = ApiManager.Instance;
		apimanager.ShowProgress = true; 
		StartCoroutine(apimanager.ApiAchievementReward(_achieveData.achievement_oid, delegate(ApiHttpResult result) {
			
			apimanager.ShowProgress = false;
			UIGlobalNavigation.Instance.is_crystal_increase = false;
			
			if (result.isApiError) {
				apimanager.ShowApiErrorPopup(result);
				return;
			}
			
			if (result.isSuccess) {
				
				// On success the GNB data is reloaded and the grid is rebuilt. The achievement's
				// new-flag entry is then removed and saved, so OnMakeReuseCellAchieve would throw
				// if that row were built again without the key.
				StartCoroutine(UIGlobalNavigation.Instance.LoadChangeDataList());
				//GNB에 레벨 경험치 크리스탈 변경 사항 적용

				LoadSelectAchieveList();
				DataManager.Instance.AchievementDicList.Remove(_achieveData.achievement_oid);
				DataManager.Instance.SaveAchievementDic();

				// The overall mission count is recomputed as the regular plus weekly success
				// counts, e.g. 2 and 1 give 3.
				AppManager.Instance.MissionComleteCount = AppManager.Instance.AmountAchieveSuccess() + AppManager.Instance.AmountAchieveWeeklySuccess();
			}
		}));
	}

	/// <summary>
	/// Weekly counterpart of OnClickListItem, using the combined oid-and-index key for the new
	/// flag.
	/// </summary>
	void OnClickListItemWeekly(GameObject obj)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		int index = obj.GetComponent<UIReuseCell>().Index;
		ApiAchieveWeeklyData achieveData = AppManager.Instance.achieveWeeklyDataList[index];

		string dic_key = string.Format("{0}{1}", achieveData.achievement_oid, achieveData.achv_weekly_idx);

		if(DataManager.Instance.AchievementWeeklyDicList[dic_key] == true)
		{
			obj.transform.FindChild("new").gameObject.SetActive(false);
			DataManager.Instance.AchievementWeeklyDicList[dic_key] = false;
			DataManager.Instance.SaveAchievementDic();
		}

		UIPopupAchievement popupAchieve = (UIPopupAchievement)UIPopupBase.Push("ui_popup_achievement");
		popupAchieve.AchieveWeeklyData = achieveData;
		popupAchieve.CHECK_WEEKLY = CHECK_WEEKLY;
		popupAchieve.onPopupMessage = delegate(UIPopupBase popupBase)
		{

			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				if(achieveData.is_achieve == true)
				{
					//달성일때 업적 보상달성 api 실행
					Transform rewardObj = popupAchieve.transform.FindChild("reward");
					GetAchievementWeeklyReward(achieveData, rewardObj);
				}
				else
				{
					//미달성 상태
					if(achieveData.location_type == BannerAction.Http || achieveData.location_type == BannerAction.UIButton)
					{
						ApiManager apiManager = ApiManager.Instance;
						apiManager.ShowProgress = true;
						
						StartCoroutine(apiManager.ApiAchievementEtc(achieveData.achievement_oid, delegate (ApiHttpResult result) {
							
							apiManager.ShowProgress = false;
							
							if (result.isApiError) {
								apiManager.ShowApiErrorPopup(result);
							}
							
							if (result.isSuccess) {
								achieveData.is_achieve = true;
								AppManager.Instance.achieveWeeklyDataList = AppManager.Instance.achieveWeeklyDataList.OrderByDescending(a => a.is_achieve == true).ToList<ApiAchieveWeeklyData>();
								LoadSelectAchieveList();
							}
						}));
					}

					if(AppManager.BannerActionHandle(achieveData.location_type, achieveData.location_value) == false)
					{
						UIPopupOk popupOk = (UIPopupOk)UIPopupBase.Push("ui_popup_common_ok");
						popupOk.PopupTextKey = "now_challenge_fail";
						popupOk.onPopupMessage = delegate(UIPopupBase popupbase)
						{
							UIPopupBase.Pop(popupbase);
						};
					}
				}
			}
			
			UIPopupBase.Pop(popupBase);	
		};
	}

	/// <summary>
	/// Claims a weekly reward by oid and weekly index; the crystal effect follows the same rule as
	/// GetAchievementReward. An API error shows a popup and execution then falls through to the
	/// isSuccess check.
	/// </summary>
	void GetAchievementWeeklyReward(ApiAchieveWeeklyData _achieveData, Transform rewardTrans)
	{
		if(_achieveData.reward == 1)
		{
			UIGlobalNavigation.Instance.is_crystal_increase = true;
			UIGlobalNavigation.Instance.crystal_start_target = rewardTrans;
		}

		ApiManager apimanager = ApiManager.Instance;
		apimanager.ShowProgress = true; 
		StartCoroutine(apimanager.ApiAchievementWeeklyReward(_achieveData.achievement_oid, _achieveData.achv_weekly_idx,  delegate(ApiHttpResult result) {

			apimanager.ShowProgress = false;
			UIGlobalNavigation.Instance.is_crystal_increase = false;
			
			if (result.isApiError) {
				apimanager.ShowApiErrorPopup(result);
			}
			
			if (result.isSuccess) {
				LoadSelectAchieveList();
				DataManager.Instance.AchievementWeeklyDicList.Remove(string.Format("{0}{1}", _achieveData.achievement_oid, _achieveData.achv_weekly_idx));
				DataManager.Instance.SaveAchievementDic();

				AppManager.Instance.MissionComleteCount = AppManager.Instance.AmountAchieveSuccess() + AppManager.Instance.AmountAchieveWeeklySuccess();
			}
		}));
	}
	#endregion

	#region keyevent
	/// <summary>
	/// Scrolls the guide text across the screen forever, starting after a 3-second delay.
	/// </summary>
	IEnumerator TweenGuideText()
	{
		yield return new WaitForSeconds(3f);
		
		while(true)
		{
			float delta_speed = 130f;
			Vector3 cur_pos = trans_guide.localPosition;
			// The right edge is the x position plus the text width plus a 50-unit margin; e.g.
			// with width 400, x = -771 gives -321, which is past -320, so the text jumps back to x
			// = 320.
			float pos_right = cur_pos.x + ui_guide_text.width + 50;
			
			if(pos_right < -320)
			{
				cur_pos.x = 320;
				trans_guide.localPosition = cur_pos;
			}
			else
			{
				// At 130 units per second, a 60 fps frame moves the text about 2.2 units to the
				// left.
				cur_pos.x -= Time.deltaTime * delta_speed;
				trans_guide.localPosition = cur_pos;
			}
			yield return null;
		}
	}
	#endregion

	#region GNB Control
	/// <summary>
	/// Plays the tap sound and switches the GNB to the completed-achievements layer.
	/// </summary>
	void OnClickChageBtn()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.AchievementComplete);
	}

	#endregion
}
