/*
 * Shows the emblem held in AppManager.userEmblem, with its description and the team's units
 * grouped by grade. InitData builds the team's unit list with collection states, and
 * InitEmblemUnitList splits that list into grade sections. The reused grid then renders each
 * section as a header row with the emblem skill, followed by rows of up to five unit slots. Units
 * that have a collection entry can be clicked to open their details.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIEmblemInfo : UIGNBLayer
{
	UIGridReuse contents;

	GameObject prefabUnitSlot;
	GameObject prefabEmblemUnitSlot;

	List<UserCharacter> AllTeamList;
	List<List<UserCharacter>> EmblemUnitList;

	UILabel description;

	void Awake()
	{
		Transform trans = transform;

		contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		prefabUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		prefabEmblemUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_Unit");

		EmblemUnitList = new List<List<UserCharacter>>();

		GameObject emblemObj = NGUITools.AddChild(trans.FindChild("emblem_position").gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_icon"));
		// userEmblem must already be set, as UIEmblem does before it loads this layer.
		Singleton<DataManager>.Instance.EmblemObjectSetting(emblemObj, Singleton<AppManager>.Instance.userEmblem.emblem_group, false);
		description = transform.FindChild("emblem_des").GetComponent<UILabel>();
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitle(Singleton<DataManager>.Instance.GetTeamDataById(Singleton<AppManager>.Instance.userEmblem.emblem_group).Name, GNBTitleType.SubTitle);
		InitData();
		InitEmblemUnitList();
	}

	void InitData()
	{
		AllTeamList = new List<UserCharacter>();

		List<ExCharacterData> exUserCharacterList = Singleton<DataManager>.Instance.GetExCharacterList();
		List<ApiCollectionData> unitCollectionList = new List<ApiCollectionData>();

		// The search runs on a copy so matched entries can be removed without changing
		// DataManager's list; each removal shortens later searches.
		unitCollectionList.AddRange(Singleton<DataManager>.Instance.collectionList);

		for (int i = 0 ; i < exUserCharacterList.Count ; i++)
		{
			if(exUserCharacterList[i].teamId == Singleton<AppManager>.Instance.userEmblem.emblem_group)
			{
				UserCharacter unitInfo = new UserCharacter(exUserCharacterList[i]);
				unitInfo.level = 1;

				if(unitInfo.CollectionUnitState == CollectionState.NULL)
				{
					// SingleOrDefault throws if two entries share the unit index; with no entry
					// the unit is marked None.
					ApiCollectionData data = unitCollectionList.Where(a => a.unit_table_index == unitInfo.char_id).SingleOrDefault();
					if(data != null)
					{
						unitInfo.CollectionUnitState = data.unit_state;
						unitCollectionList.Remove(data);
					}
					else
					{
						unitInfo.CollectionUnitState = CollectionState.None;
					}
				}
				AllTeamList.Add(unitInfo);
			}
		}

		ExTeamData teamData = Singleton<DataManager>.Instance.GetTeamDataById(Singleton<AppManager>.Instance.userEmblem.emblem_group);
		description.text = teamData.Description;
	}

	void InitEmblemUnitList()
	{
		if(AllTeamList.Count > 0)
		{
			// Sections appear in the order N, R, SR, SSR; empty grades are skipped and units of
			// any other grade are not listed.
			List<UserCharacter> N = AllTeamList.Where(a => a.grade == CharacterGrade.N).ToList();
			if(N.Count > 0)
			{
				SetEmblemUnit(N);
			}

			List<UserCharacter> R = AllTeamList.Where(a => a.grade == CharacterGrade.R).ToList();
			if(R.Count > 0)
			{
				SetEmblemUnit(R);
			}

			List<UserCharacter> SR = AllTeamList.Where(a => a.grade == CharacterGrade.SR).ToList();
			if(SR.Count > 0)
			{
				SetEmblemUnit(SR);
			}

			List<UserCharacter> SSR = AllTeamList.Where(a => a.grade == CharacterGrade.SSR).ToList();
			if(SSR.Count > 0)
			{
				SetEmblemUnit(SSR);
			}

			// The grid is built only when the team has at least one unit.
			LoadEmblemList();
		}
	}

	void LoadEmblemList()
	{
		contents.InitGrid(EmblemUnitList.Count, OnMakeReuseCellList);
	}

	protected virtual GameObject OnMakeReuseCellList(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = Instantiate(prefabEmblemUnitSlot);
		}
		// A null row is a section header and the row after it holds that section's units; because
		// empty grades add no section, index + 1 always exists.
		if(EmblemUnitList[index] == null)
		{
			reuseCell.transform.FindChild("ui").gameObject.SetActive(true);
			reuseCell.transform.FindChild("info").gameObject.SetActive(false);

			ExEmblemData emblemData = Singleton<DataManager>.Instance.GetEmblemDataByTeamId(Singleton<AppManager>.Instance.userEmblem.emblem_group, EmblemUnitList[index+1][0].grade);

			UILabel description = reuseCell.transform.FindChild("ui/label").GetComponent<UILabel>();
			description.text = emblemData.SkillDescription;
			UISprite badge_icon = reuseCell.transform.FindChild("ui/grade").GetComponent<UISprite>();
			
			badge_icon.spriteName = SpriteNameHelper.GetGradeNameEX(EmblemUnitList[index+1][0].gradeEX);
			badge_icon.MakePixelPerfect();
		}
		else
		{
			reuseCell.transform.FindChild("ui").gameObject.SetActive(false);
			reuseCell.transform.FindChild("info").gameObject.SetActive(true);

			// Slots Unit1 to Unit5 are filled in order up to the row's count, and the loop stops
			// at the first index past it.
			for (int i = 0; i < 5; i++)
			{
				if ((EmblemUnitList[index].Count) > i)
				{
					Transform unitSlotTrans = reuseCell.transform.FindChild(string.Format("info/Unit{0}", i + 1));
					UIUnitSlot unitSlot;

					// Each placeholder gets its unit slot instance on first use, and later calls
					// reuse that instance.
					if (unitSlotTrans.transform.childCount == 0)
					{
						GameObject unitSlotObj = Instantiate(prefabUnitSlot) as GameObject;
						unitSlotObj.AddComponent<UIDragScrollView>();
						unitSlotObj.transform.parent = unitSlotTrans;
						unitSlotObj.transform.localPosition = Vector3.zero;
						unitSlotObj.transform.localScale = Vector3.one;

						unitSlot = unitSlotObj.GetComponent<UIUnitSlot>();
					}
					else
					{
						unitSlot = unitSlotTrans.GetChild(0).GetComponent<UIUnitSlot>();
					}

					unitSlot.infoType = UIUnitSlot.InfoType.No;
					unitSlot.SetUserCharacter(EmblemUnitList[index][i], true);
					
					UISprite ui_slot_frame = unitSlot.transform.FindChild("ui_slot_frame").GetComponent<UISprite>();
					UITexture ui_unit_icon = ui_slot_frame.transform.FindChild("ui_unit_icon").GetComponent<UITexture>();

					ui_unit_icon.enabled = true;
					// Whether a slot is clickable and which frame it gets follow
					// DataManager.collectionList directly, not the state copied in InitData.
					ApiCollectionData data = Singleton<DataManager>.Instance.collectionList.Where(a => a.unit_table_index == unitSlot.userCharacter.char_id).SingleOrDefault();
					if(data != null)
					{
						unitSlot.isActived = true;
						unitSlot.onClick = OnClickUnitSlot;
						unitSlot.onLongClick = OnClickUnitSlot;

						// Experience shows a dimmed icon in a sliced 128 by 128 frame, and Get
						// shows a full-color icon; any other state keeps the slot's current look.
						switch (data.unit_state)
						{
						case CollectionState.Experience:
							ui_unit_icon.color = new Color(0.5f, 0.5f, 0.5f);
							ui_slot_frame.type = UIBasicSprite.Type.Sliced;
							ui_slot_frame.spriteName = "btn_frame";
							ui_slot_frame.SetDimensions(128, 128);
							break;
						case CollectionState.Get:
							ui_unit_icon.color = new Color(1f, 1f, 1f);
							ui_slot_frame.spriteName = "unit book_frame";
							ui_slot_frame.MakePixelPerfect();
							break;
						}
					}
					else
					{
						// Units without an entry show an empty frame and a hidden icon, and have
						// no click handlers.
						ui_unit_icon.color = new Color(0.5f, 0.5f, 0.5f);
						ui_unit_icon.enabled = false;
						unitSlot.isActived = false;
						unitSlot.onClick = null;
						unitSlot.onLongClick = null;
						
						ui_slot_frame.spriteName = "unit book_none";
						ui_slot_frame.color = Color.white;
						ui_slot_frame.MakePixelPerfect();
						
						unitSlot.transform.FindChild("ui_slot_frame/ui_info_bar/value").GetComponent<UILabel>().color = Color.gray;
					}

					UISprite gradeSprite = ui_slot_frame.transform.FindChild("ui_grade").GetComponent<UISprite>();
					// The grade badge is hidden on every slot; the section header carries the
					// grade badge instead.
					gradeSprite.enabled = false;
				}
				else
				{
					break;
				}
			}
		}
		return reuseCell;
	}
	/// <summary>
	/// Appends a null header, then the units in rows of five. For example, 12 units give rows of 5,
	/// 5 and 2, adding four entries in all.
	/// </summary>
	void SetEmblemUnit(List<UserCharacter> _emblemList)
	{
		EmblemUnitList.Add(null);
		int cnt = _emblemList.Count / 5;
		if (_emblemList.Count % 5 > 0)
		{
			cnt++;
		}
		for (int i = 0; i < cnt; i++)
		{
			List<UserCharacter> list = new List<UserCharacter>();
			for (int idx = 5 * i; idx < (5 * i) + 5; idx++)
			{
				if ((_emblemList.Count) > idx)
				{
					list.Add(_emblemList[idx]);
				}
				else
				{
					break;
				}
			}
			EmblemUnitList.Add(list);
		}
	}

	/// <summary>
	/// Handles both tap and long press, and opens the unit detail when the slot has a character.
	/// </summary>
	void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		if (item.userCharacter != null)
		{
			item.ShowUnitDetail(false);
		}
	}
}
