/*
 * Shows completed achievements in a recycled grid and switches between AppManager's weekly and
 * regular completed lists. Awake wires up the two tab labels, the grid and a button that loads the
 * achievement layer. Start fills the grid and starts a scrolling guide line. CHECK_WEEKLY is read
 * by both the grid loader and the item click handler, so the flag and the grid must change
 * together for a tapped cell index to point into the right list. Tapping a cell opens the
 * achievement popup in completed mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIAchieveComplete : UIGNBLayer
{
	GameObject btn_change;
	GameObject achieveItem;

	Transform trans;
	Transform trans_guide;
	UILabel ui_guide_text;
	UIGridReuse gridContents;

	/// <summary>
	/// Regular-list subjects longer than this many characters are cut to this length and end in
	/// "..."; weekly subjects are shown whole.
	/// </summary>
	int title_subCount = 39;

	UISprite[] BtnsIcon = new UISprite[2];
	UILabel[] BtnsLabel = new UILabel[2];

	/// <summary>
	/// True selects achieveWeeklyCompleteDataList and false selects achieveCompleteDataList; the
	/// layer starts on the weekly list.
	/// </summary>
	bool CHECK_WEEKLY = true;

	void Awake()
	{
		trans = transform;

		BtnsLabel[0] = trans.FindChild("ui_btn/unfinished").GetComponent<UILabel>();
		BtnsLabel[1] = trans.FindChild("ui_btn/finished").GetComponent<UILabel>();

		// Each tab label's first child is its marker, with alpha 1 on the active tab and 0 on the
		// other.
		BtnsIcon[0] = BtnsLabel[0].transform.GetChild(0).GetComponent<UISprite>();
		BtnsIcon[1] = BtnsLabel[1].transform.GetChild(0).GetComponent<UISprite>();

		UIEventListener.Get(BtnsLabel[0].gameObject).onClick = OnClickListType;
		UIEventListener.Get(BtnsLabel[1].gameObject).onClick = OnClickListType;

		gridContents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		achieveItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/achieveItem");

		trans_guide = trans.FindChild("ui_guide/ui_guide_text");
		ui_guide_text = trans_guide.GetComponent<UILabel>();

		btn_change = trans.FindChild("btn_change").gameObject;
		btn_change.GetComponent<UISprite>().spriteName = "btn_get";
		btn_change.GetComponentInChildren<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_weekly_not_cleared");
		FGEventListener.Get(btn_change).onClick = OnClickChageBtn;
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_achieve", GNBTitleType.SubTitle, btn_change.transform, new Vector3(-90f, 0f), -1);

		LoadSelectAchieveList();

		StartCoroutine(TweenGuideText());
	}

	/// <summary>
	/// Rebuilds the grid with the current list's count and the matching cell builder; an empty list
	/// gives an empty grid.
	/// </summary>
	void LoadSelectAchieveList()
	{
		int nCount;
		if (CHECK_WEEKLY)
		{
			nCount = Singleton<AppManager>.Instance.achieveWeeklyCompleteDataList.Count;
			gridContents.InitGrid(nCount, OnMakeReuseCellAchieveWeekly);
		}
		else
		{
			nCount = Singleton<AppManager>.Instance.achieveCompleteDataList.Count;
			gridContents.InitGrid(nCount, OnMakeReuseCellAchieve);
		}
	}

	GameObject OnMakeReuseCellAchieve(GameObject reuseCell, int index)
	{
		// The grid passes back a recycled cell when it has one, so every property below is set on
		// each call, not only on creation.
		if (reuseCell == null)
		{
			reuseCell = Instantiate(achieveItem);
		}

		ApiAchieveData item = Singleton<AppManager>.Instance.achieveCompleteDataList[index];

		reuseCell.transform.FindChild("new").gameObject.SetActive(false);
		var check_mark = reuseCell.transform.FindChild("fin");
		check_mark.GetChild(0).gameObject.SetActive(false);
		check_mark.GetComponent<UISprite>().spriteName = "icon_complete_reward";
		UILabel title = reuseCell.transform.FindChild("title").GetComponent<UILabel>();
		// For example, a 45-character subject shows its first 39 characters followed by "...".
		if (item.subject.Length > title_subCount)
		{
			title.text = string.Format("{0}...", item.subject.Substring(0, title_subCount));
		}
		else
		{
			title.text = item.subject;
		}

		// Only the first reward entry is shown, so the array must hold at least one.
		RewardSetting(item.reward[0].Reward, item.reward[0].Count, reuseCell.transform.FindChild("reward").gameObject);
		reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";
		title = reuseCell.transform.FindChild("count").GetComponent<UILabel>();
		// Progress reads as value/goal, e.g. "3/5"; single-step achievements show no count text.
		if (item.achieve_goal > 1)
		{
			title.text = string.Format("{0}/{1}", item.achieve_value, item.achieve_goal);
		}
		else
		{
			title.text = null;
		}
		

		UIEventListener.Get(reuseCell).onClick = OnClickListItem;

		return reuseCell;
	}

	GameObject OnMakeReuseCellAchieveWeekly(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = Instantiate(achieveItem);
		}

		ApiAchieveWeeklyData item = Singleton<AppManager>.Instance.achieveWeeklyCompleteDataList[index];

		reuseCell.transform.FindChild("new").gameObject.SetActive(false);
		var check_mark = reuseCell.transform.FindChild("fin");
		check_mark.GetChild(0).gameObject.SetActive(false);
		check_mark.GetComponent<UISprite>().spriteName = "icon_complete_reward";
		UILabel title = reuseCell.transform.FindChild("title").GetComponent<UILabel>();
		title.text = item.subject;

		RewardSetting(item.reward, item.reward_value, reuseCell.transform.FindChild("reward").gameObject);
		reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";
		title = reuseCell.transform.FindChild("count").GetComponent<UILabel>();
		if (item.achieve_goal > 1)
		{
			title.text = string.Format("{0}/{1}", item.achieve_value, item.achieve_goal);
		}
		else
		{
			title.text = null;
		}

		UIEventListener.Get(reuseCell).onClick = OnClickListItem;

		return reuseCell;
	}

	/// <summary>
	/// Picks the reward icon for a reward id and writes the amount, e.g. 5 as "x5". Currency ids
	/// map to fixed sprites. Any other id is either a unit tag, read digit by digit, or a character
	/// id whose grade picks the icon.
	/// </summary>
	void RewardSetting(int reward, int count, GameObject targetObj)
	{
		targetObj.SetActive(true);

		UISprite icon_Sprite = targetObj.GetComponent<UISprite>();
		RewardType rType = (RewardType)reward;
		switch (rType)
		{
		case RewardType.CRYSTAL:
			icon_Sprite.spriteName = "gnb_crystal";
			icon_Sprite.MakePixelPerfect();
			break;
		case RewardType.FRIENDPOINT:
			icon_Sprite.spriteName = "icon_f-point";
			icon_Sprite.MakePixelPerfect();
			break;
		case RewardType.GOLD:
			icon_Sprite.spriteName = "gnb_gold";
			icon_Sprite.MakePixelPerfect();
			break;
		case RewardType.AP:
			icon_Sprite.spriteName = "icon_ap";
			icon_Sprite.MakePixelPerfect();
			break;
		default:
			if (Singleton<AppManager>.Instance.IsUnitTag(reward))
			{
				// The second and third decimal digits are the two grades. An id of 1230 gives 2
				// and 3, which shows a range icon. An id of 1030 gives 0 and 3, which shows a
				// single grade-3 tag.
				int firstGrade = int.Parse(reward.ToString().Substring(1, 1));
				int lastGrade = int.Parse(reward.ToString().Substring(2, 1));
				if (firstGrade == 0 || lastGrade == 0)
				{
					int applyGrade = firstGrade;

					if (firstGrade == 0)
						applyGrade = lastGrade;

					icon_Sprite.spriteName = SpriteNameHelper.GetUnitTagNameSingle((CharacterGrade)applyGrade);
				}
				else {
					icon_Sprite.spriteName = SpriteNameHelper.GetUnitTagNameRange((CharacterGrade)firstGrade, (CharacterGrade)lastGrade);
				}
				icon_Sprite.MakePixelPerfect();
			}
			else
			{
				ExCharacterData exCharacterData = Singleton<DataManager>.Instance.GetExportCharacter(reward);
				// SR and above use icon_unit; lower grades use icon_unit_normal.
				if (exCharacterData.grade >= CharacterGrade.SR)
				{
					icon_Sprite.spriteName = "icon_unit";
				}
				else
				{
					icon_Sprite.spriteName = "icon_unit_normal";
				}
				icon_Sprite.MakePixelPerfect();
			}
			break;
		}

		targetObj.transform.FindChild("count").GetComponent<UILabel>().text = string.Format("x{0}", count);
	}

	void OnClickListType(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		obj.GetComponent<UILabel>().color = new Color(0.09803922f, 0.1254902f, 0.16470589f);
		obj.transform.GetChild(0).GetComponent<UISprite>().alpha = 1;
		// The first label selects the weekly list and the second the regular list; the grid is
		// rebuilt either way, even when the active tab is tapped again.
		if (obj == BtnsLabel[0].gameObject)
		{
			BtnsLabel[1].color = new Color(0.5058824f, 0.57254905f, 0.654902f);
			BtnsIcon[1].alpha = 0;
			CHECK_WEEKLY = true;
		}
		else
		{
			BtnsLabel[0].color = new Color(0.5058824f, 0.57254905f, 0.654902f);
			BtnsIcon[0].alpha = 0;
			CHECK_WEEKLY = false;
		}
		LoadSelectAchieveList();
	}

	void OnClickListItem(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// The cell index is looked up in whichever list CHECK_WEEKLY selects now, which matches
		// the grid because OnClickListType changes both together.
		int index = obj.GetComponent<UIReuseCell>().Index;
		UIPopupAchievement popup = (UIPopupAchievement)UIPopupBase.Push("ui_popup_achievement");
		if (CHECK_WEEKLY)
		{
			ApiAchieveWeeklyData item = Singleton<AppManager>.Instance.achieveWeeklyCompleteDataList[index];
			popup.AchieveWeeklyData = item;
		}
		else
		{
			ApiAchieveData item = Singleton<AppManager>.Instance.achieveCompleteDataList[index];
			popup.AchieveData = item;
		}
		popup.CHECK_WEEKLY = CHECK_WEEKLY;
		popup.COMPLETE = true;
		// The popup closes itself through UIPopupBase.Pop when it reports a message.
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Loops until Unity stops the coroutine with its object. After a 3-second wait it moves the
	/// text left 130 units per second. Once the right edge plus a 50-unit margin passes x = -320,
	/// the text jumps to x = 320. For example, a 400-wide label at x = -771 has an edge of -321, so
	/// it wraps on that frame.
	/// </summary>
	IEnumerator TweenGuideText()
	{
		yield return new WaitForSeconds(3.0f);

		while(true)
		{
			float delta_speed = 130.0f;

			Vector3 cur_pos = trans_guide.localPosition;

			float pos_right = cur_pos.x + ui_guide_text.width + 50.0f;
			if( pos_right < -320f )
			{
				cur_pos.x = 320.0f;

				trans_guide.localPosition = cur_pos;
			}
			else
			{
				cur_pos.x -= Time.deltaTime * delta_speed;

				trans_guide.localPosition = cur_pos;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Asks the global navigation to load the Achievement layer.
	/// </summary>
	void OnClickChageBtn()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Achievement);
	}
}
