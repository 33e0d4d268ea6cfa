/*
 * Fills a popup describing an event-dungeon stage: the boss, the units that can drop, and, in
 * MUTATION mode, the mutations that use the boss as a material. Awake caches child widgets by path
 * and looks up the mutation widgets only when TYPE is MUTATION, so TYPE must not change between
 * Awake and SetSpecialInfo. SetSpecialInfo must run after Awake, and it runs SetBossInfo first
 * because that step stores bossData, which SetMutationMaterialInfo reads. Every unit slot is taken
 * from the shared UIUnitSlot pool and recorded in unitSlotList, and OnDestroy returns them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UIPopupSpecialInfo : UIPopupBase
{
	public enum INFO_TYPE
	{
		MUTATION,
		LOOT_ONLY
	}

	private const int add_bg_value = 110;

	private const int add_unitslot_value_y = 150;

	private const int add_unitslot_value_x = 170;

	private const int max_col_item = 5;

	private DataManager dataManager;

	private UIScrollView ui_scroll;

	private UITable ui_table;

	private Transform ui_stage_info;

	private GameObject ui_loot_info;

	private UISprite ui_loot_bg;

	private Transform ui_loot_position;

	private GameObject ui_mutation_info;

	private UISprite ui_mutation_bg;

	private Transform ui_mutation_position;

	private GameObject ui_mutation_item;

	private UILabel ui_unit_count;

	private List<UIUnitSlot> unitSlotList;

	private ExChapterData chapterData;

	private ExportChapterBossInfoData bossInfo;

	private ExCharacterData bossData;

	/// <summary>
	/// Read in both Awake and SetSpecialInfo to decide whether the mutation section is wired up and
	/// filled.
	/// </summary>
	public UIPopupSpecialInfo.INFO_TYPE TYPE;

	private void Awake()
	{
		this.dataManager = Singleton<DataManager>.Instance;
		Transform transforms = base.transform;
		this.ui_scroll = transforms.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		this.ui_table = this.ui_scroll.transform.FindChild("ui_table").GetComponent<UITable>();
		this.ui_stage_info = this.ui_table.transform.FindChild("ui_stage_info").transform;
		this.ui_loot_info = this.ui_table.transform.FindChild("ui_loot_info").gameObject;
		this.ui_loot_bg = this.ui_loot_info.transform.FindChild("ui/bg").GetComponent<UISprite>();
		this.ui_loot_position = this.ui_loot_info.transform.FindChild("unit");
		if (this.TYPE == UIPopupSpecialInfo.INFO_TYPE.MUTATION)
		{
			this.ui_mutation_info = this.ui_table.transform.FindChild("ui_mutation_info").gameObject;
			this.ui_unit_count = this.ui_mutation_info.transform.FindChild("unit_count").GetComponent<UILabel>();
			this.ui_mutation_bg = this.ui_mutation_info.transform.FindChild("ui/bg").GetComponent<UISprite>();
			this.ui_mutation_item = this.ui_mutation_info.transform.FindChild("ui_mutation_item").gameObject;
			this.ui_mutation_position = this.ui_mutation_info.transform.FindChild("items");
		}
		this.unitSlotList = new List<UIUnitSlot>();
	}

	public void SetSpecialInfo(ExportChapterBossInfoData _bossInfo, ExChapterData _chapterData)
	{
		this.bossInfo = _bossInfo;
		this.chapterData = _chapterData;
		this.SetBossInfo();
		this.SetLootInfo();
		if (this.TYPE == UIPopupSpecialInfo.INFO_TYPE.MUTATION)
		{
			this.SetMutationMaterialInfo();
		}
		// The table and scroll view are reset only after all sections are filled, so the layout
		// uses the final background heights.
		this.ui_table.Reposition();
		this.ui_scroll.ResetPosition();
	}

	private void SetBossInfo()
	{
		UILabel nameLabel = ((Component)this.ui_stage_info.FindChild("name")).GetComponent<UILabel>();
		UILabel elementLabel = ((Component)this.ui_stage_info.FindChild("element")).GetComponent<UILabel>();
		UILabel gimmickLabel = ((Component)this.ui_stage_info.FindChild("specificity")).GetComponent<UILabel>();
		UISprite elementSprite = ((Component)this.ui_stage_info.FindChild("ui_unit/ui_property")).GetComponent<UISprite>();
		UITexture unitIcon = ((Component)this.ui_stage_info.FindChild("ui_unit/ui_unit_icon")).GetComponent<UITexture>();
		// The boss record is kept in a field because the mutation lookup needs its char_id.
		this.bossData = this.dataManager.GetExportCharacter(this.bossInfo.boss_unit_id);
		// Only Normal bosses get full details. Any other type shows the chapter name, "?" for
		// element and gimmick, no element sprite and no icon.
		if (this.bossData.char_type == CharacterType.Normal)
		{
			nameLabel.text = this.bossData.Name;
			// The text key is built from the lowercased element name, so an element named X looks
			// up "text_x".
			elementLabel.text = this.dataManager.GetGameText(string.Format("text_{0}", this.bossData.element.ToString().ToLower()));
			// If the first gimmick is "none", the whole list counts as none. Otherwise every entry
			// that is not "none" is joined one per line, so ["a","none","b"] becomes "a" and "b"
			// on two lines.
			if (this.bossInfo.gimmickList.First<string>() != "none")
			{
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < this.bossInfo.gimmickList.Count; i++)
				{
					if (this.bossInfo.gimmickList[i] != "none")
					{
						// A line break goes only before the second and later kept entries, so the
						// label never starts with a blank line.
						if (stringBuilder.ToString() != string.Empty)
						{
							stringBuilder.AppendLine();
						}
						stringBuilder.Append(this.bossInfo.gimmickList[i]);
					}
				}
				if (stringBuilder.ToString() != string.Empty && stringBuilder.Length > 0)
				{
					gimmickLabel.text = stringBuilder.ToString();
				}
				else
				{
					// Reached when every entry was "none", even though the first one was not.
					gimmickLabel.text = this.dataManager.GetGameText("text_none");
				}
			}
			else
			{
				gimmickLabel.text = this.dataManager.GetGameText("text_none");
			}
			elementSprite.spriteName = SpriteNameHelper.GetElementName(this.bossData.element);
			unitIcon.mainTexture = ResourceHelper.LoadCharacterIcon(this.bossData.resourceData.resIcon);
			((Component)this.ui_stage_info.FindChild("ui_unit/bg_icon")).gameObject.SetActive(false);
		}
		else
		{
			nameLabel.text = this.chapterData.Name;
			elementLabel.text = "?";
			gimmickLabel.text = "?";
			((Component)elementSprite).gameObject.SetActive(false);
			unitIcon.mainTexture = null;
		}
	}

	private void SetLootInfo()
	{
		// The loot comes from the selected event dungeon, not from bossInfo.
		List<int> stageLootList = this.dataManager.SelectedEventDungeon.stage_loot_list;
		List<UserCharacter> userCharacters = new List<UserCharacter>();
		for (int i = 0; i < stageLootList.Count; i++)
		{
			ExCharacterData exportCharacter = this.dataManager.GetExportCharacter(stageLootList[i]);
			UserCharacter userCharacter = new UserCharacter(exportCharacter);
			userCharacters.Add(userCharacter);
		}
		// LINQ OrderBy is a stable sort, so the second sort groups units by char_type in ascending
		// order and keeps the highest grade first within each group.
		userCharacters = userCharacters.OrderByDescending<UserCharacter, CharacterGrade>((UserCharacter a) => a.grade).ToList<UserCharacter>();
		userCharacters = userCharacters.OrderBy<UserCharacter, CharacterType>((UserCharacter a) => a.char_type).ToList<UserCharacter>();
		for (int j = 0; j < userCharacters.Count; j++)
		{
			// Pooled slots must be tracked in unitSlotList so that OnDestroy can release them.
			UIUnitSlot uIUnitSlot = UIUnitSlot.unitSlotPool.Get();
			uIUnitSlot.onClick = new Action<UIUnitSlot>(this.OnClickUnitSlot);
			uIUnitSlot.onLongClick = new Action<UIUnitSlot>(this.OnClickUnitSlot);
			uIUnitSlot.infoType = UIUnitSlot.InfoType.None;
			// The level is forced to 1 so every loot unit is displayed at its base level.
			userCharacters[j].level = 1;
			uIUnitSlot.SetUserCharacter(userCharacters[j], true);
			((Component)uIUnitSlot).transform.parent = this.ui_loot_position;
			((Component)uIUnitSlot).transform.localScale = Vector3.one;
			((Component)uIUnitSlot).transform.localPosition = new Vector3((float)(j % 5 * 170), (float)(j / 5 * -150));
			uIUnitSlot.ParentHasChangedChild();
			// Dragging on a slot then scrolls the list. The check stops a reused pooled slot from
			// getting a second drag component.
			if (((Component)uIUnitSlot).GetComponent<UIDragScrollView>() == null)
				((Component)uIUnitSlot).gameObject.AddComponent<UIDragScrollView>();
			this.unitSlotList.Add(uIUnitSlot);
		}
		// Counts rows beyond the first. One to five units give 0, six to ten give 1, and twelve
		// give 2. An empty list gives (-1)/5 = 0 because integer division truncates toward zero.
		int extraRows = Mathf.Clamp((stageLootList.Count - 1) / 5, 0, (stageLootList.Count - 1) / 5);
		UISprite height = this.ui_loot_bg;
		// The background grows by 110 for each extra row, added onto its current height.
		height.height = height.height + extraRows * 110;
	}

	private void SetMutationMaterialInfo()
	{
		// Looks up the mutations whose material list includes the boss's char_id.
		List<ExportUnitMutation> unitMutationByMaterialID = this.dataManager.GetUnitMutationByMaterialID(this.bossData.char_id);
		if (unitMutationByMaterialID.Count > 0)
		{
			this.ui_unit_count.text = string.Format("{0} {1}", this.dataManager.GetGameText("text_mutation_count"), unitMutationByMaterialID.Count);
			for (int i = 0; i < unitMutationByMaterialID.Count; i++)
			{
				// Each mutation gets a copy of the template row, named item_00, item_01 and so on.
				// Rows are stacked 150 apart.
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.ui_mutation_item);
				gameObject.name = string.Format("item_{0:00}", i);
				gameObject.transform.parent = this.ui_mutation_position;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = new Vector3(0f, (float)(i * -150));
				ExCharacterData exportCharacter = this.dataManager.GetExportCharacter(unitMutationByMaterialID[i].mut_unit_id);
				UserCharacter userCharacter = new UserCharacter(exportCharacter);
				UISprite component = ((Component)gameObject.transform.FindChild("ui_atk_type")).GetComponent<UISprite>();
				component.spriteName = userCharacter.GetAttackTypeImgName();
				// Sizes the attack-type sprite to its native pixel size after the sprite name
				// changes.
				component.MakePixelPerfect();
				UIUnitSlot uIUnitSlot = UIUnitSlot.unitSlotPool.Get();
				uIUnitSlot.infoType = UIUnitSlot.InfoType.None;
				userCharacter.level = 1;
				uIUnitSlot.SetUserCharacter(userCharacter, true);
				((Component)uIUnitSlot).transform.parent = gameObject.transform.FindChild("mutation_unit");
				((Component)uIUnitSlot).transform.localPosition = Vector3.zero;
				((Component)uIUnitSlot).transform.localScale = Vector3.one;
				uIUnitSlot.ParentHasChangedChild();
				if (((Component)uIUnitSlot).GetComponent<UIDragScrollView>() == null)
					((Component)uIUnitSlot).gameObject.AddComponent<UIDragScrollView>();
				uIUnitSlot.onClick = new Action<UIUnitSlot>(this.OnClickUnitSlot);
				uIUnitSlot.onLongClick = new Action<UIUnitSlot>(this.OnClickUnitSlot);
				this.unitSlotList.Add(uIUnitSlot);
				// Material index j goes into the child mat_amount_{j+1}, so j = 0 uses
				// mat_amount_01. Ids of 0 are skipped and leave that child empty.
				for (int j = 0; j < unitMutationByMaterialID[i].mat_unit_id.Length; j++)
				{
					if (unitMutationByMaterialID[i].mat_unit_id[j] != 0)
					{
						ExCharacterData characterId = this.dataManager.GetExportCharacter(unitMutationByMaterialID[i].mat_unit_id[j]);
						UserCharacter userCharacter1 = new UserCharacter(characterId);
						UIUnitSlot uIUnitSlot1 = UIUnitSlot.unitSlotPool.Get();
						uIUnitSlot1.infoType = UIUnitSlot.InfoType.None;
						userCharacter1.level = 1;
						uIUnitSlot1.SetUserCharacter(userCharacter1, true);
						((Component)uIUnitSlot1).transform.parent = gameObject.transform.FindChild(string.Format("mat_amount_{0:00}", j + 1));
						((Component)uIUnitSlot1).transform.localScale = Vector3.one;
						((Component)uIUnitSlot1).transform.localPosition = Vector3.zero;
						uIUnitSlot1.ParentHasChangedChild();
						if (((Component)uIUnitSlot1).GetComponent<UIDragScrollView>() == null)
							((Component)uIUnitSlot1).gameObject.AddComponent<UIDragScrollView>();
						uIUnitSlot1.onClick = new Action<UIUnitSlot>(this.OnClickUnitSlot);
						uIUnitSlot1.onLongClick = new Action<UIUnitSlot>(this.OnClickUnitSlot);
						this.unitSlotList.Add(uIUnitSlot1);
					}
				}
			}
			// The background grows by 150 for each mutation after the first, so three mutations
			// add 300.
			int extraRows = Mathf.Clamp(unitMutationByMaterialID.Count - 1, 0, unitMutationByMaterialID.Count - 1);
			UISprite height = this.ui_mutation_bg;
			height.height = height.height + extraRows * 150;
		}
		// The template is hidden in every case, including when no mutations were found, so only
		// the clones are visible.
		this.ui_mutation_item.SetActive(false);
	}

	/// <summary>
	/// Both click and long click on any slot play the touch sound and open the unit detail.
	/// </summary>
	private void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		item.ShowUnitDetail(false);
	}

	/// <summary>
	/// Returns every pooled slot from the loot and mutation sections so the pool can reuse them.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < this.unitSlotList.Count; i++)
		{
			UIUnitSlot.unitSlotPool.Release(this.unitSlotList[i]);
		}
	}
}
