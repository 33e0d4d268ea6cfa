/*
 * Reveals a queue of rewards one at a time in an animated result popup. Callers fill RewardList
 * through the Set methods before Start runs; Start waits one second, then the RelationshipReward
 * coroutine shows each reward and waits until a tap on the popup sets NEXT_STEP. Tapping also
 * disables the touch prompt and the popup's collider until OnTouchAble turns them back on. When
 * the list is done, or an entry with oid 0 is reached, the popup closes with OK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupRelationship : UIPopupBase
{
	private DataManager dataManager;

	private UILabel count;
	private UISprite Reward_Icon;
    private Animator reward_ani;
	private GameObject UnitSlotPrefab;
	private GameObject touchScreen;

	private Transform trans;

	/// <summary>
	/// One queued reward: oid is either a RewardType value, a unit tag id or a character id, and
	/// value is its count.
	/// </summary>
	private class rewardItem
	{
		/// <summary>
		/// 項目ID
		/// </summary>
		public int oid;
		/// <summary>
		/// 項目数
		/// </summary>
		public int value;
	}

	private List<rewardItem> RewardList;
	/// <summary>
	/// Set by a tap and cleared before each reward, so the coroutine moves on only after a tap made
	/// during that reward.
	/// </summary>
	private bool  NEXT_STEP;
	
	void Awake()   
	{
		dataManager = Singleton<DataManager>.Instance;
		RewardList = new List<rewardItem>();

		trans = transform;

		Reward_Icon = trans.FindChild("ef_result_reward_point/Reward_Icon").GetComponent<UISprite>();
        reward_ani = trans.FindChild("ef_result_reward_point").GetComponent<Animator>();
		count = Reward_Icon.transform.FindChild("count").GetComponent<UILabel>();
		touchScreen = trans.FindChild("ef_result_reward_point/touch_screen").gameObject;
		UnitSlotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		// The tap listener is on the popup root itself, so a tap anywhere on it counts.
		UIEventListener.Get(trans.gameObject).onClick = NextStep;
    } 

	/// <summary>
	/// 画面クリック時に次の報酬発表
	/// </summary>
	/// <param name="obj"></param>
	private void NextStep(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		touchScreen.SetActive(false);
		// The collider stays off after a tap; taps only register again once OnTouchAble is called.
		trans.GetComponent<Collider2D>().enabled = false;
		NEXT_STEP = true;
	}

	/// <summary>
	/// 全体終了の後クリック許可
	/// </summary>
	public void OnTouchAble()
	{
		touchScreen.SetActive(true);
		trans.GetComponent<Collider2D>().enabled = true;
	}

    void Start () 
    {
		touchScreen.SetActive(false);
        reward_ani.gameObject.SetActive( false );
        // The touch prompt and the effect stay hidden until the coroutine starts showing the first
        // reward.
        StartCoroutine(RelationshipReward());
    }

	public override bool OnKeyBack()
	{
		// Returns false, so the back key does not close or skip this popup.
		return false;
	}

    public void  SetBgTexture(bool active = false)
	{
		trans.FindChild("ui_bg").GetComponent<UITexture>().enabled =  active ;
	}
	
	/// <summary>
	/// A lucky sphere unit is queued as one copy of its character id.
	/// </summary>
	public void SetLuckySphereUnit(UserCharacter luckSphere)
	{
		var reward = new rewardItem();
		reward.oid = luckSphere.char_id;
		reward.value = 1;
		RewardList.Add(reward);
	}

	public void SetRewardItem( ApiChapterReward chapterReward )
	{
		var reward = new rewardItem();
		reward.oid = chapterReward.reward_oid;
		reward.value = chapterReward.reward_value;
		RewardList.Add(reward);
	}

	public void SetRewardList(ApiUserFriend[] relationshipList)
	{
		for (int i = 0; i < relationshipList.Length; i++)
		{
			// Only friends with an achieved relationship point goal add a reward; the others are
			// skipped.
			if (relationshipList[i].is_rspoint_achieve)
			{
				var reward = new rewardItem();
				reward.oid = relationshipList[i].rspoint_reward_oid;
				reward.value = relationshipList[i].rspoint_reward_value;
				RewardList.Add(reward);
			}
		}
	}

	IEnumerator RelationshipReward()
	{
		yield return new WaitForSeconds(1f);
		for (int i = 0; i < RewardList.Count; i++)
		{
            reward_ani.gameObject.SetActive( true );
            NEXT_STEP = false;
			// An oid of 0 ends the whole sequence at once, including any rewards after it.
			if (RewardList[i].oid == 0)
			{
				break;
			}
			Reward_Icon.enabled = true;
			count.gameObject.SetActive(true);
			UIUnitSlot unitslot;
			// The icon's only child is the count label, so a single child means the unit slot has
			// not been made yet; it is created once, named "unitslot", and found by that name for
			// later rewards.
			if (Reward_Icon.transform.childCount == 1)
			{
				unitslot = NGUITools.AddChild(Reward_Icon.gameObject, UnitSlotPrefab).GetComponent<UIUnitSlot>();
				unitslot.name = "unitslot";
				unitslot.transform.localScale = new Vector3(0.8f, 0.8f,0.8f);
			}
			else
			{
				unitslot = Reward_Icon.transform.FindChild("unitslot").GetComponent<UIUnitSlot>();
			}	
			// The slot is hidden for every reward and shown again only in the unit branch below.
			unitslot.gameObject.SetActive(false);
			switch ((RewardType)RewardList[i].oid)
			{
				case RewardType.CRYSTAL:
					//報酬：結晶
					Reward_Icon.spriteName = "crystal";
					Reward_Icon.MakePixelPerfect();
					count.text = string.Format("x{0}", RewardList[i].value);
					break;
				case RewardType.GOLD:
					//報酬：ゴールド
					Reward_Icon.spriteName = "icon_gold_l";
					Reward_Icon.MakePixelPerfect();
					count.text = string.Format("{0}", RewardList[i].value);
					break;
				case RewardType.FRIENDPOINT:
					//報酬：フレンドポイント
					Reward_Icon.spriteName = "icon_f-point";
					Reward_Icon.MakePixelPerfect();
					count.text = string.Format("{0}", RewardList[i].value);
					break;
				case RewardType.AP:
					//報酬：AP
					Reward_Icon.spriteName = "icon_ap";
					Reward_Icon.MakePixelPerfect();
					count.text = string.Format("{0}", RewardList[i].value);
					break;
				case RewardType.NOBLE:
					//報酬：ノーブル
					Reward_Icon.spriteName = "icon_unit-btn_nevel";
					Reward_Icon.MakePixelPerfect();
					count.gameObject.SetActive(false);
					break;
				default:

					if (Singleton<AppManager>.Instance.IsUnitTag(RewardList[i].oid))
					{
						//タグ表示
						var minGrade = int.Parse(RewardList[i].oid.ToString().Substring(1, 1));
						var maxGrade = int.Parse(RewardList[i].oid.ToString().Substring(2, 1));
						if (minGrade == 0 || maxGrade == 0)
						{
							var grade = minGrade;
							if (minGrade == 0)
							{
								grade = maxGrade;
							}
							Reward_Icon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)grade);
						}
						else
						{
							Reward_Icon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)minGrade, (CharacterGrade)maxGrade);
						}
						Reward_Icon.MakePixelPerfect();
						count.text = string.Format("x{0}", RewardList[i].value);
						break;
					}

					//------------------------------------
					//ユニット
					Reward_Icon.enabled = false;
					ExCharacterData cha = dataManager.GetExportCharacter(RewardList[i].oid);
					unitslot.gameObject.SetActive(true);
					unitslot.infoType = UIUnitSlot.InfoType.None;
					unitslot.SetUserCharacter(new UserCharacter(cha), true);
					var type = cha.char_type;
					switch (type)
					{
						case CharacterType.Normal:
							// A Normal unit received more than once shows the extra copies as luck
							// points on the slot; other types show the name and count on two
							// lines.
							if (RewardList[i].value > 1)
							{
								unitslot.SetLuckPoint(RewardList[i].value);
							}
							count.text = cha.Name;
							break;
						default:
							System.Text.StringBuilder sb = new System.Text.StringBuilder();
							sb.AppendLine(cha.Name);
							sb.Append(string.Format("x{0}", RewardList[i].value));
							count.text = sb.ToString();
							break;
					}

					unitslot.GetComponent<BoxCollider2D>().enabled = false;
					break;
			}
            reward_ani.gameObject.SetActive(true);

			// Polls every half second until NextStep sets the flag.
			while (!NEXT_STEP)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // The reveal animation is replayed only when another reward follows, not after the
            // last one.
            if(i < RewardList.Count - 1){
                reward_ani.Play("ef_result_reward_point");
            }
		}
		yield return null;
		OnPopupOk();
	}

}
