/*
 * Shows one achievement, regular or weekly, with its title, text, first reward and a button
 * layout. A caller stores the data through AchieveData or AchieveWeeklyData and sets CHECK_WEEKLY
 * and COMPLETE before Start runs. Start then picks the matching Set method, which fills the
 * labels, calls SetRewardData and arranges the OK and cancel buttons from the completion and
 * achieve state. Awake has already cached the labels and the reward icon by then.
 */
using UnityEngine;

public class UIPopupAchievement : UIPopupBase
{
	/// <summary>
	/// Unit slot prefab, loaded once in Awake and instantiated under the reward icon only when the
	/// reward is a unit.
	/// </summary>
	private GameObject UnitSlotPrefab;
	
	[SerializeField]
	private ApiAchieveData achieveData;
	private ApiAchieveWeeklyData achieveWeeklyData;
	
	/// <summary>
	/// Chooses the data Start displays: true reads achieveWeeklyData, false reads achieveData. The
	/// setters only store values, so the flags and data must be set before Start.
	/// </summary>
	public bool CHECK_WEEKLY = false;
	/// <summary>
	/// When true, only the OK button is shown, centered, whatever the achieve state is.
	/// </summary>
	public bool COMPLETE = false;
	
	private UISprite rewardItemIcon;
	private UILabel rewardItemName;
	private UILabel rewardItemCount;
	
	private UILabel title;
	private UILabel text;
	
	public ApiAchieveData AchieveData {
		set {
			achieveData = value;
		}
	}
	
	public ApiAchieveWeeklyData AchieveWeeklyData{
		set {
			achieveWeeklyData = value;
		}
	}
	
	private void Awake()
	{
		Transform trans = this.transform;
		
		title = trans.FindChild("title").GetComponent<UILabel>();
		text = trans.FindChild("text").GetComponent<UILabel>();
		
		rewardItemIcon = trans.FindChild("reward").GetComponent<UISprite>();
		rewardItemName = rewardItemIcon.transform.FindChild("item_name").GetComponent<UILabel>();
		rewardItemCount = rewardItemIcon.transform.FindChild("item_count").GetComponent<UILabel>();
		
		UnitSlotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		
		// Both buttons are wired here only to play the touch sound.
		FGEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickBtnSound;
		FGEventListener.Get(trans.FindChild("btn_cancel").gameObject).onClick = OnClickBtnSound;
	}
	
	private void OnClickBtnSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}
	
	private void Start()
	{
		if( CHECK_WEEKLY == true){
			SetAchieveWeeklyData();
		}else{
			SetAchieveData();
		}
	}
	
	private void SetAchieveData()
	{
		title.text = achieveData.subject;
		text.text = achieveData.content;
		
		// Only the first reward entry is shown, so the reward array must hold at least one
		// element.
		SetRewardData(achieveData.reward[0].Reward, achieveData.reward[0].Count);
		
		// Completed: OK moves to the center at y -209, cancel hides, and the achieve-state layout
		// below is skipped.
		if (COMPLETE == true) {
			transform.FindChild("btn_ok").localPosition = new Vector3(0, -209);
			transform.FindChild("btn_cancel").gameObject.SetActive(false);
			return;
		}

		if (achieveData.is_achieve == true)
		{
			transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_receive");
		}
		else
		{
			// Not yet achieved: a nonzero location_type turns OK into a challenge button with the
			// btn_friend sprite; zero hides OK and centers cancel at y -209.
			if (achieveData.location_type != 0)
			{
				transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("now_challenge");
				transform.FindChild("btn_ok").GetComponent<UISprite>().spriteName = "btn_friend";
			}
			else
			{
				transform.FindChild("btn_ok").gameObject.SetActive(false);
				transform.FindChild("btn_cancel").localPosition = new Vector3(0, -209);
			}
		}
	}
	
	/// <summary>
	/// Same layout rules as SetAchieveData, but weekly data carries a single reward id and value
	/// instead of a reward list.
	/// </summary>
	private void SetAchieveWeeklyData()
	{
		title.text = achieveWeeklyData.subject;
		text.text = achieveWeeklyData.content;
		
		SetRewardData(achieveWeeklyData.reward, achieveWeeklyData.reward_value);
		
		if (COMPLETE == true) {
			transform.FindChild("btn_ok").localPosition = new Vector3(0, -209);
			transform.FindChild("btn_cancel").gameObject.SetActive(false);
			return;
		}
		if (achieveWeeklyData.is_achieve == true)
		{
			transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_receive");
		}
		else
		{
			if (achieveWeeklyData.location_type != 0)
			{
				transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("now_challenge");
				transform.FindChild("btn_ok").GetComponent<UISprite>().spriteName = "btn_friend";
			}
			else
			{
				transform.FindChild("btn_ok").gameObject.SetActive(false);
				transform.FindChild("btn_cancel").localPosition = new Vector3(0, -209);
			}
		}
	}
	
	/// <summary>
	/// Fills the reward icon, name and count from a reward id. The four currency types get fixed
	/// sprites and game-text names. Any other id is either a unit tag, drawn as a grade icon with
	/// an empty name, or a unit id, drawn as a unit slot with the unit's name.
	/// </summary>
	private void SetRewardData(int reward, int count)
	{
		switch ((RewardType)reward) 
		{
			case RewardType.CRYSTAL:
				rewardItemIcon.spriteName = "icon_crystal";
				rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("crystal");
			break;
			case RewardType.FRIENDPOINT:
				rewardItemIcon.spriteName = "icon_f-point";
				rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("friend_point");
			break;
			case RewardType.GOLD:
				rewardItemIcon.spriteName = "icon_gold_l";
				rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("gold");
			break;
		    case RewardType.AP:
				rewardItemIcon.spriteName = "icon_ap";
				rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("text_ap");
			break;
			default:
				if (Singleton<AppManager>.Instance.IsUnitTag(reward))
				{
					// Grades come from the second and third decimal digits of the id: 1350 gives
					// firstGrade 3 and secondGrade 5, so a range icon; 1030 gives 0 and 3, so a
					// single grade 3 icon.
					int firstGrade = int.Parse(reward.ToString().Substring(1, 1));
					int secondGrade = int.Parse(reward.ToString().Substring(2, 1));

					if (firstGrade == 0 || secondGrade == 0)
					{
						int grade = firstGrade;
						if (firstGrade == 0) {
							grade = secondGrade;
						}
						
						rewardItemIcon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)grade);
					}
					else
					{
						rewardItemIcon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)firstGrade,  (CharacterGrade)secondGrade);
					}
					
					rewardItemName.text = string.Empty;
				}
				else
				{
					ExCharacterData unitData = Singleton<DataManager>.Instance.GetExportCharacter(reward);
					// On this path the icon's sprite name is not changed; the unit slot is added
					// as its child.
					UIUnitSlot unitSlot = NGUITools.AddChild(rewardItemIcon.gameObject , UnitSlotPrefab).GetComponent<UIUnitSlot>();
					unitSlot.infoType = UIUnitSlot.InfoType.None;
					unitSlot.SetUserCharacter(new UserCharacter(unitData), true);
					rewardItemName.text = unitData.Name;
				}
				break;
        }
			
		// Resizes the icon to its current sprite's native size; the count always shows as x plus
		// the number, e.g. x5.
		rewardItemIcon.MakePixelPerfect();
		rewardItemCount.text = string.Format("x{0}", count);
	}
}
