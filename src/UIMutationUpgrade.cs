/*
 * Drives the screen that turns one owned unit into an evolution or mutation target. SetBaseUnit
 * must run after Awake has built the slots and before Start reads the card count. It fills a
 * carousel with preview units, the evolution target first and then each mutation target, so
 * changeList, unitInfoList and the carousel children share the same indices. Centering a card
 * swaps exportChangeData, and ApplyMaterialData then recomputes material counts, cost, error_type
 * and the button state. The upgrade button acts only when white, and after a confirm popup it
 * calls the mutation or evolution API and shows a before-and-after result popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIMutationUpgrade : UIGNBLayer
{
	private GameObject prefabSlot;

	private GameObject btns;

	private UISprite btn_upgrade;
	private UILabel ui_upgrade_coin;

	[SerializeField]
	private UIUnitSlot baseUnit;
	/// <summary>
	/// Slot i shows material entry i of the selected change, so a change can list at most
	/// MaxMaterialUnitSlot materials; matUnitCount holds the matching have/need label for each
	/// slot.
	/// </summary>
	private UIUnitSlot[] matUnit = new UIUnitSlot[AppManager.MaxMaterialUnitSlot];
	private UILabel[] matUnitCount = new UILabel[AppManager.MaxMaterialUnitSlot];

	private List<UIUnitInfo> unitInfoList;

	private UILabel text_title;

    /// <summary>
    /// Both are recomputed by ApplyMaterialData on every selection change, and OnClickButtonUpgrade
    /// reads them to pick its error popup.
    /// </summary>
    private int unit_upgrade_price;
    private ErrorType error_type;

    [SerializeField]
    private ExportUnitEvolution exportEvolution;
    [SerializeField]
    private List<ExportUnitMutation> exportMutationList;
    /// <summary>
    /// The change for the centered card; it stays null until SetBaseUnit finds evolution or
    /// mutation data, and ApplyMaterialData reports null as No_Data.
    /// </summary>
    private ChangeUnitData exportChangeData;
    /// <summary>
    /// One shape for an evolution or a mutation, so the material and price logic need not know
    /// which it holds. Only mutations fill no, which the mutation API call sends, and
    /// mat_unit_luck; for evolutions the luck array stays null and every material needs luck 0.
    /// </summary>
    private class ChangeUnitData
    {
        public int no;
        public int change_id;
        public int change_unit_id;
        public int price;
        public int[] mat_unit_id;
        public int[] mat_unit_count;
        public int[] mat_unit_luck;
    }

    /// <summary>
    /// Target unit ids in carousel order: the evolution target at index 0 when there is one, then
    /// the mutation targets in list order.
    /// </summary>
    private List<int> changeList;

    [SerializeField]
    private UserCharacter prevUserCharacter;

	private DataManager dataManager;

    private Transform transBase;

    private UISprite ui_atk_type;

	private UIScrollView ui_scroll;
	private UIWrapContent ui_wrapcontent;
	private UICenterOnChild ui_center_child;

	/// <summary>
	/// Index into changeList, unitInfoList and the carousel children; SetBaseUnit also uses it to
	/// pick the first mutation when there is no evolution.
	/// </summary>
	[SerializeField]
	private int selectChangeIndex;

	/// <summary>
	/// False selects evolution texts and the evolution API, true selects mutation; it changes with
	/// the centered card.
	/// </summary>
	private bool IS_MUTATION = false;

	public enum ErrorType
	{
		None = 0,
		No_BaseUnit,
		No_Material,
        No_Data,
	}

	/// <summary>
	/// Builds the base slot, the material slots and the paging hooks once. Every material slot is
	/// cleared here so no count label shows before data arrives. Material anchors are looked up by
	/// the loop index plus one, so slot 0 sits under mat_amount_01 and slot 1 under mat_amount_02.
	/// </summary>
	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

		Transform trans = transform;

        transBase = trans.FindChild("ui_unit_base");

		baseUnit = NGUITools.AddChild(transBase.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
		baseUnit.name = "ui_unit_slot";
		baseUnit.infoType = UIUnitSlot.InfoType.Level;
		baseUnit.onClick = OnClickUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;

		btn_upgrade = trans.FindChild("btn_upgrade").GetComponent<UISprite>();
		FGEventListener.Get(btn_upgrade.gameObject).onClick = OnClickButtonUpgrade;



		// 캐릭터 타입
        ui_atk_type = transBase.FindChild("ui_atk_type").GetComponent<UISprite>();

		// [재료]
        for (int i = 0; i < AppManager.MaxMaterialUnitSlot; i++)
		{
            Transform transMat = transBase.FindChild("mat_amount_0" + (i + 1));
            matUnit[i] = NGUITools.AddChild(transMat.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
            matUnit[i].name = "mat_unit_icon_0" + i;
            matUnit[i].infoType = UIUnitSlot.InfoType.None;
			matUnitCount[i] = transMat.FindChild("ui_amount_info/value").GetComponent<UILabel>();
		}

		// [합성비]
        ui_upgrade_coin = transBase.FindChild("ui_coin").GetComponent<UILabel>();

		// [유닛 리스트]
		baseUnit.SetUserCharacter(null, true);
		for (int j = 0; j < matUnit.Length; j++)
		{
			SetMaterialUnit(j, null, 0, 0, 0);
		}


		unitInfoList = new List<UIUnitInfo>();
		ui_scroll = trans.FindChild("ui_mutation/ui_scroll").GetComponent<UIScrollView>();
		ui_wrapcontent = ui_scroll.transform.FindChild("contents").GetComponent<UIWrapContent>();
		ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild>();
		

		btns = trans.FindChild("btns").gameObject;
		
		FGEventListener.Get(btns.FindChildGameObject("btn_left")).onClick = OnClickBtnLeft;
		FGEventListener.Get(btns.FindChildGameObject("btn_right")).onClick = OnClickBtnRight;

        text_title = trans.FindChild("title/text").GetComponent<UILabel>();
        text_title.text = dataManager.GetGameText("text_unit");

	}

	/// <summary>
	/// The arrows are shown only when SetBaseUnit created more than one card. ApplyMaterialData
	/// runs before centering, so the panel is filled even when SelectedOnCenter stops on an invalid
	/// index.
	/// </summary>
	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("evolution_mutation", GNBTitleType.SubTitle);

		if (unitInfoList.Count > 1)
		{
			btns.SetActive(true);
		}
		else
		{
			btns.SetActive(false);
		}

		ApplyMaterialData();
		SelectedOnCenter();
	}

	private void SelectedOnCenter()
	{
		// Any SpringPanel on the scroll view is disabled first so a pending spring motion does not
		// continue after the jump to the selected card.
		SpringPanel panel = ui_scroll.GetComponent<SpringPanel>();
		if (panel != null)
		{
			panel.enabled = false;
		}
        
		ui_center_child.onCenter = OnCenterScrollView;
		// With no cards, for example when SetBaseUnit found no data, every index is out of range;
		// the arrows and the upgrade button are then hidden and nothing is selected.
		if (selectChangeIndex < 0 || selectChangeIndex >= ui_wrapcontent.transform.childCount)
		{
			btns.SetActive(false);

			btn_upgrade.gameObject.SetActive(false);

			return;
		}

		Transform trans = ui_wrapcontent.transform.GetChild(selectChangeIndex);
		FGUtil.ScrollOnCenter(ui_scroll, trans);

		// Calling the handler directly applies the selection at once rather than waiting for a
		// centering callback.
		OnCenterScrollView(trans.gameObject);
	}

	/// <summary>
	/// Runs when a card comes to rest in the centre. It finds the card's sibling index, and only
	/// when that card's target differs from the current change does it switch exportChangeData: the
	/// evolution if the id equals the evolution target, otherwise the mutation with that target id.
	/// Spring strength goes back to 20 after paging set it to 8.
	/// </summary>
	private void OnCenterScrollView(GameObject centeredObject)
	{
		ui_center_child.springStrength = 20f;

		int index = -1;
		Transform parent = ui_wrapcontent.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child == centeredObject.transform)
			{
				index = i;
				break;
			}
		}
        
		if (exportChangeData.change_unit_id != changeList[index])
		{
			selectChangeIndex = index;

            if (exportEvolution != null && changeList[index] == exportEvolution.evo_unit_id)
            {
                IS_MUTATION = false;
                exportChangeData = ChangeData(exportEvolution);
            }
            else
            {
                IS_MUTATION = true;
                // Matching by target id needs each mutation to have a distinct mut_unit_id, since
                // SingleOrDefault throws on duplicates.
                exportChangeData = ChangeData(exportMutationList.Where(a => a.mut_unit_id == changeList[index]).SingleOrDefault());
            }


			ApplyMaterialData();
		}
	}

    /// <summary>
    /// Copies a mutation row into the shared shape, including its no and its per-material luck
    /// requirements.
    /// </summary>
    private ChangeUnitData ChangeData(ExportUnitMutation mutation)
    {
        ChangeUnitData change = new ChangeUnitData();
        change.no = mutation.no;
        change.change_id = mutation.mutation_id;
        change.change_unit_id = mutation.mut_unit_id;
        change.price = mutation.price;
        change.mat_unit_id = mutation.mat_unit_id;
        change.mat_unit_count = mutation.mat_unit_count;
        change.mat_unit_luck = mutation.mat_unit_luck;

        return change;
    }
    /// <summary>
    /// Copies an evolution row; no and mat_unit_luck keep their defaults of 0 and null, so
    /// evolution materials carry no luck requirement.
    /// </summary>
    private ChangeUnitData ChangeData(ExportUnitEvolution evolution)
    {
        ChangeUnitData change = new ChangeUnitData();
        change.change_id = evolution.evolution_id;
        change.change_unit_id = evolution.evo_unit_id;
        change.price = evolution.price;
        change.mat_unit_id = evolution.mat_unit_id;
        change.mat_unit_count = evolution.mat_unit_count;

        return change;
    }

	/// <summary>
	/// Recomputes everything that depends on the base unit and the selected change. It clears all
	/// material slots, then classifies the state: no base unit, no change data, an unknown target
	/// or material id (No_Data), or a material in short supply (No_Material). The button label
	/// follows a fixed priority: missing base or data, base below max level, missing material, too
	/// little coin, else ready. The white colour, set only in the ready branch, is what
	/// OnClickButtonUpgrade treats as enabled.
	/// </summary>
	private void ApplyMaterialData()
	{
        if (IS_MUTATION)
        {
            text_title.text = dataManager.GetGameText("mutation_unit");
        }
        else 
        {
            text_title.text = dataManager.GetGameText("evolution_unit");
        }

        error_type = ErrorType.None;
        // The price stays 0 when the base unit, the change data or the target unit is missing, so
        // the coin label then shows 0.
        unit_upgrade_price = 0;

        // Clearing first leaves slots beyond the selected change's material count empty instead of
        // still showing the previous selection.
        for (int i = 0; i < matUnit.Length; i++)
        {
            SetMaterialUnit(i, null, 0, 0, 0);
        }

		if (baseUnit.userCharacter == null)
		{
			error_type = ErrorType.No_BaseUnit;
            
		}
        else if (exportChangeData == null)
        {
            error_type = ErrorType.No_Data;

        }
		else
		{
            ExCharacterData exportMutation = dataManager.GetExportCharacter(exportChangeData.change_unit_id);

            if (exportMutation == null)
            {
                error_type = ErrorType.No_Data;
            }
            else 
            {
                unit_upgrade_price = exportChangeData.price;

                for (int i = 0; i < exportChangeData.mat_unit_id.Length; i++)
                {
                    int matId = exportChangeData.mat_unit_id[i];
                    int needCount = exportChangeData.mat_unit_count[i];
                    // Evolutions have no luck array, so their materials need luck 0; mutations
                    // read the luck at the same index. mat_unit_count and mat_unit_luck must be at
                    // least as long as mat_unit_id.
                    int needLuck = exportChangeData.mat_unit_luck == null ? 0 : exportChangeData.mat_unit_luck[i];

                    // An id of 0 marks an unused material entry, and its slot stays cleared.
                    if (matId == 0)
                    {
                        continue;
                    }

                    //해당 정보가 없음면 error_type.No_Data로 종료
                    ExCharacterData exportMatData = dataManager.GetExportCharacter(matId);
                    if (exportMatData == null)
                    {
                        error_type = ErrorType.No_Data;
                        break;
                    }

                    // Owned copies count only if they are not the base unit itself, not held, and
                    // have at least the needed luck. Example: needing 2 copies at luck 3 while
                    // owning copies with luck 1, 3 and 5 gives hasCount 2, which is enough.
                    List<UserCharacter> hasUnitList = GetHasUnitList(exportMatData.char_id, needLuck);
                    int hasCount = hasUnitList.Count;


                    // A shortage does not stop the loop, so every slot is still filled with its
                    // own count; a later unknown material id still overrides it with No_Data
                    // through the break.
                    SetMaterialUnit(i, new UserCharacter(exportMatData), hasCount, needCount, needLuck);
                    if (hasCount < needCount)
                    {
                        error_type = ErrorType.No_Material;
                    }
                }
            }
		}

        // The price gets one colour tag when the user can afford it and another when not. {0:N0}
        // adds group separators, so 12500 shows as 12,500 under an English culture.
        if (unit_upgrade_price <= (long)Singleton<AppManager>.Instance.userInfo.game_money)
        {
            ui_upgrade_coin.text = string.Format("[FFD700]{0:N0}", unit_upgrade_price);
        }
        else
        {
            ui_upgrade_coin.text = string.Format("[FF4200]{0:N0}", unit_upgrade_price);
        }


		UILabel btnLabel = btn_upgrade.transform.FindChild("Label").GetComponent<UILabel>();

        if (error_type == ErrorType.No_BaseUnit)
		{
            if (IS_MUTATION)
            {
                btnLabel.text = dataManager.GetGameText("btn_mutation");
            }
            else 
            {
                btnLabel.text = dataManager.GetGameText("btn_evolution");
            }

			btn_upgrade.color = Color.gray;
		}
        else if (error_type == ErrorType.No_Data)
        {
            if (IS_MUTATION)
            {
                btnLabel.text = dataManager.GetGameText("btn_mutation");
            }
            else
            {
                btnLabel.text = dataManager.GetGameText("btn_evolution");
            }

            btn_upgrade.color = Color.gray;
        }
		else if (baseUnit.userCharacter.isMaxLevel() == false)
		{
			btnLabel.text = dataManager.GetGameText("insufficient_level");
			btn_upgrade.color = Color.gray;
		}
		else if (error_type == ErrorType.No_Material)
		{
			btnLabel.text = dataManager.GetGameText("insufficient_material");
			btn_upgrade.color = Color.gray;
		}
        else if (unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
		{
			btnLabel.text = dataManager.GetGameText("insufficient_coin");
			btn_upgrade.color = Color.gray;
		}
		else
		{
            if (IS_MUTATION)
            {
                btnLabel.text = dataManager.GetGameText("btn_mutation");
            }
            else 
            {
                btnLabel.text = dataManager.GetGameText("btn_evolution");
            }
			btn_upgrade.color = Color.white;
		}

		// The button is resized to the localized label's width plus 110 units of padding.
		btn_upgrade.width = btnLabel.width + 110;
	}

	/// <summary>
	/// Public entry that receives the unit to transform. It shows the unit and its attack type, and
	/// for a non-null unit it builds changeList and one carousel card for each target. A missing
	/// evolution row returns early and skips mutations too; a missing or empty mutation list
	/// returns after any evolution card is added.
	/// </summary>
	public void SetBaseUnit(UserCharacter baseUserCharacter)
	{
		baseUnit.SetUserCharacter(baseUserCharacter, true);
		baseUnit.CheckMaxLevel();

        //캐릭터 타입 표시
        if (baseUnit.userCharacter != null)
        {
            ui_atk_type.spriteName = baseUnit.userCharacter.GetAttackTypeImgName();
            ui_atk_type.MakePixelPerfect();

            GameObject shot_effect = ui_atk_type.transform.FindChild("timing_shot").gameObject;
            // The timing_shot marker shows only for units whose timing_tick is above zero.
            if (baseUnit.userCharacter.timing_tick > 0)
            {
                shot_effect.SetActive(true);
            }
            else
            {
                shot_effect.SetActive(false);
            }
        }
        

		if (baseUserCharacter != null)
		{
			changeList = new List<int>();

			if (baseUserCharacter.Origin.evolution_id != 0)
			{
                exportEvolution = dataManager.GetUnitEvolution(baseUserCharacter.Origin.evolution_id);

                if (exportEvolution == null)
                {
                    return;
                }

                // The evolution becomes the initial selection, so when both kinds exist the screen
                // opens on evolution with IS_MUTATION false.
                exportChangeData = ChangeData(exportEvolution);

				changeList.Add(exportChangeData.change_unit_id);

				GameObject obj = NGUITools.AddChild(ui_wrapcontent.gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_info_blue"));
				UIUnitInfo unitInfo = obj.GetComponent<UIUnitInfo>();
				// Each preview copies the base unit's record and keeps its luck, boosts and
				// ultimate-skill experience, but switches the unit id to the target and resets
				// level_upgrade and total experience to 0 before the stats are recomputed.
				UserCharacter userCharacter = new UserCharacter(dataManager.GetExportCharacter(exportEvolution.evo_unit_id));

                userCharacter.UserUnit = baseUserCharacter.UserUnit.Clone();
                userCharacter.UserUnit.unit_id = userCharacter.char_id;
                userCharacter.UserUnit.unit_luck_point = baseUserCharacter.luck_point;
                userCharacter.UserUnit.boost_attack = baseUserCharacter.UserUnit.boost_attack;
                userCharacter.UserUnit.boost_hp = baseUserCharacter.UserUnit.boost_hp;
                userCharacter.UserUnit.boost_distance = baseUserCharacter.UserUnit.boost_distance;

                userCharacter.UserUnit.ultimateskill_exp = baseUserCharacter.exp_now_total_ultimate;

                userCharacter.UserUnit.level_upgrade = 0;
                userCharacter.UserUnit.unit_total_exp = 0;

                userCharacter.SetCurrentUnitStat();

				unitInfo.userCharacter = userCharacter;
				unitInfoList.Add(unitInfo);
			}

            if (baseUserCharacter.Origin.mutation_id != 0)
			{
				exportMutationList = dataManager.GetUnitMutationList(baseUserCharacter.Origin.mutation_id);

                if (exportMutationList == null || exportMutationList.Count == 0)
                {
                    return;
                }

                // Without an evolution the first mutation selected is the one at
                // selectChangeIndex, which must be a valid index into exportMutationList.
                if (exportChangeData == null)
                {
                    IS_MUTATION = true;
                    exportChangeData = ChangeData(exportMutationList[selectChangeIndex]);
                }

                for (int i = 0; i < exportMutationList.Count; i++)
				{
					changeList.Add(exportMutationList[i].mut_unit_id);

					GameObject obj = NGUITools.AddChild(ui_wrapcontent.gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_info_blue"));
					UIUnitInfo unitInfo = obj.GetComponent<UIUnitInfo>();
					UserCharacter userCharacter = new UserCharacter(dataManager.GetExportCharacter(exportMutationList[i].mut_unit_id));

                    userCharacter.UserUnit = baseUserCharacter.UserUnit.Clone();
                    userCharacter.UserUnit.unit_id = userCharacter.char_id;
                    userCharacter.UserUnit.unit_luck_point = baseUserCharacter.luck_point;
                    userCharacter.UserUnit.boost_attack = baseUserCharacter.UserUnit.boost_attack;
                    userCharacter.UserUnit.boost_hp = baseUserCharacter.UserUnit.boost_hp;
                    userCharacter.UserUnit.boost_distance = baseUserCharacter.UserUnit.boost_distance;

                    userCharacter.UserUnit.ultimateskill_exp = baseUserCharacter.exp_now_total_ultimate;

                    userCharacter.UserUnit.level_upgrade = 0;
                    userCharacter.UserUnit.unit_total_exp = 0;

                    userCharacter.SetCurrentUnitStat();

					unitInfo.userCharacter = userCharacter;
					unitInfoList.Add(unitInfo);
				}
			}
		}
	}

	/// <summary>
	/// Shows one material slot, or clears it and hides its count label when matUserCharacter is
	/// null. For a luck requirement the display unit is set to level 1 with the required luck, so
	/// the icon reflects what the recipe needs.
	/// </summary>
	private void SetMaterialUnit(int index, UserCharacter matUserCharacter, int hasCount, int needCount, int needLuck)
	{
        if (matUserCharacter != null && needLuck != 0)
        {
            matUserCharacter.luck_point = needLuck;
            matUserCharacter.level = 1;
        }

		matUnit[index].SetUserCharacter(matUserCharacter, true);
		matUnit[index].onLongClick = OnClickUnitDetail;

		if (matUserCharacter == null)
		{
			matUnitCount[index].gameObject.SetActive(false);
		}
		else
		{
			matUnitCount[index].gameObject.SetActive(true);
			SetMatUnitCount(index, hasCount, needCount);
		}
	}

	/// <summary>
	/// Left steps the index up and right steps it down; OnClickPage wraps the result.
	/// </summary>
	private void OnClickBtnLeft()
	{
		selectChangeIndex ++;
		OnClickPage();
	}

	private void OnClickBtnRight()
	{
		selectChangeIndex --;
		OnClickPage();
	}

	/// <summary>
	/// Wraps the index at both ends and lets UICenterOnChild glide to that card with a softer
	/// spring of 8; the resulting onCenter call applies the selection. Example: with 3 cards, left
	/// from index 2 gives 3, which wraps to 0, and right from 0 gives -1, which wraps to 2.
	/// </summary>
	private void OnClickPage()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		ui_center_child.springStrength = 8f;
		if (selectChangeIndex < 0)
		{
			selectChangeIndex = unitInfoList.Count - 1;
		}
		else if (selectChangeIndex == unitInfoList.Count)
		{
			selectChangeIndex = 0;
		}
		Transform trans = ui_wrapcontent.transform.GetChild(selectChangeIndex);

		ui_center_child.CenterOn(trans);
	}

	/// <summary>
	/// Tapping the base unit slot closes this layer through OnGNBLayerBack.
	/// </summary>
	private void OnClickUnitIcon(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		OnGNBLayerBack();
	}

	/// <summary>
	/// A long press on the base slot or a material slot opens the unit detail; a null slot only
	/// plays the sound.
	/// </summary>
	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        
		if (item == null)
		{
			return;
		}

		item.ShowUnitDetail(false);
	}

	/// <summary>
	/// Formats the have/need label with NGUI colour tags, giving the have count a warning colour
	/// when it is short. Example: has 1 and needs 3 gives [FF4200]1[-][01C7FF]/3[-].
	/// </summary>
	private void SetMatUnitCount(int index, int hasCount, int needCount)
	{
		if (hasCount < needCount)
		{
            matUnitCount[index].text = string.Format("[FF4200]{0}[-][01C7FF]/{1}[-]", hasCount, needCount);
		}
		else
		{
            matUnitCount[index].text = string.Format("{0}[01C7FF]/{1}", hasCount, needCount);
		}
	}

	/// <summary>
	/// Filters the user's units with that character id; baseUnit.userCharacter must be set, which
	/// ApplyMaterialData ensures by calling this only after its no-base check.
	/// </summary>
	private List<UserCharacter> GetHasUnitList(int characterById, int needLuck)
	{
        List<UserCharacter> list = Singleton<DataManager>.Instance.GetUserCharacterListById(characterById);

        return list.Where(a => a.uid != baseUnit.userCharacter.uid && a.UserUnit.ishold == false && a.luck_point >= needLuck).ToList();
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		return base.OnGNBLayerBack();
	}

	/// <summary>
	/// Ignores taps unless ApplyMaterialData left the button white. It then re-checks base, data,
	/// materials, level and coin, and each failed check shows a one-button error popup and returns.
	/// Otherwise a warning popup asks for confirmation before the mutation or evolution call.
	/// </summary>
	private void OnClickButtonUpgrade()
	{
		if (btn_upgrade.color != Color.white)
		{
			return;
		}

		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		if (error_type == ErrorType.No_BaseUnit)
		{
			var v = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			v.SetButtonType(UIPopupButtonType.Ok);
			v.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			v.PopupTextKey = "no_target";

			v.onPopupMessage = (popupBase) => {
				UIPopupBase.Pop(popupBase);
			};

			return;
		}

        if (error_type == ErrorType.No_Data)
        {
            var v = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
            v.SetButtonType(UIPopupButtonType.Ok);
            v.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
            v.PopupTextKey = "no_data";

            v.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };

            return;
        }

		if (error_type == ErrorType.No_Material)
		{
			var v = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			v.SetButtonType(UIPopupButtonType.Ok);
			v.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);

            if (IS_MUTATION)
            {
                v.PopupTextKey = "mutation_material_is_low";
            }
            else
            {
                v.PopupTextKey = "evolution_material_is_low";
            }


            v.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };

			return;
		}

		if (baseUnit.userCharacter.isMaxLevel() == false)
		{
			var v = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			v.SetButtonType(UIPopupButtonType.Ok);
			v.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
            v.PopupTextKey = "level_is_low";

			v.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};

			return;
		}

        if (unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
		{
			var v = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			v.SetButtonType(UIPopupButtonType.Ok);
			v.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
            v.PopupTextKey = "coin_is_low";

            v.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };

			return;
		}



		var wv = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
		wv.SetButtonType(UIPopupButtonType.OkCancel);
		wv.SetIcon(UIPopupCommonWithIcon.IconType.Warning);
        wv.PopupTextKey = "material_destroyed_msg";


        wv.onPopupMessage = (popupBase) =>
        {
            // Only msg 0 starts the upgrade; any other reply just closes the popup.
            if (popupBase.popupParam.msg == 0)
			{
                if (IS_MUTATION)
                {
                    UpgradeMutation();
                }
                else
                {
                    UpgradeEvoltion();
                }
			}
			UIPopupBase.Pop(popupBase);
        };
	}

	/// <summary>
	/// Sets the over-level stars: the first level_upgrade stars are lit, stars past index grade
	/// minus 2 are hidden, and the rest show the default sprite. Example: grade 4 with
	/// level_upgrade 1 lights star 0, leaves stars 1 and 2 default and hides star 3 onward. Lit
	/// stars are checked first, so they are never hidden.
	/// </summary>
	private void SetUnitOverLevel(UserCharacter baseUserCharacter)
	{
		UISprite[] stars = transBase.FindChild("ui_over_level").GetComponentsInChildren<UISprite>();
		for (int i = 0; i < stars.Length; i++)
		{
			if (i < baseUserCharacter.level_upgrade)
			{
				stars[i].spriteName = "star_on";
				stars[i].MakePixelPerfect();
			}
			else if ((int)baseUserCharacter.grade - 2 < i)
			{
				stars[i].gameObject.SetActive(false);
			}
			else
			{
				stars[i].spriteName = "star_default";
				stars[i].MakePixelPerfect();
			}
		}
	}

    /// <summary>
    /// Snapshots the base unit, then sends the mutation row number and the unit's oid; the progress
    /// indicator stays up until the callback hides it and hands the result to
    /// ExecuteMutationSuccess.
    /// </summary>
    private void UpgradeMutation()
    {
        this.prevUserCharacter = baseUnit.userCharacter.Clone();
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(
            apiManager.ApiUnitMutation(exportChangeData.no, baseUnit.userCharacter.UserUnit.unit_oid, 
                (result, unit) =>
                {
                    apiManager.ShowProgress = false;
                    ExecuteMutationSuccess(result, unit);
                })
            );

    }

    /// <summary>
    /// Coroutine that pushes the illustration popup for the selected card's preview unit; closing
    /// it pops it and leaves this layer. The optional earlier popup is popped only after 0.1
    /// seconds, once the new one is already up.
    /// </summary>
    private IEnumerator ResultPopup(UIPopupBase befoPopup = null)
	{
		MainGNBScene.IsBackKeyCheck = true;

	    var popupResult = (UIPopupUnitEvolutionIllust) UIPopupBase.Push("ui_popup_unit_evolutionillust");
	    popupResult.Mutation = IS_MUTATION;
        popupResult.popupTween = UIPopupTween.None;
		popupResult.BGAlpha = 1f;

        popupResult.SetUserCharacter(unitInfoList[selectChangeIndex].userCharacter);

        popupResult.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
            OnGNBLayerBack();
        };

	    yield return new WaitForSeconds(0.1f);
        if (befoPopup != null)
        {
            UIPopupBase.Pop(befoPopup);
        }
	}

	/// <summary>
	/// Unlike mutation, evolution sends only the unit oid. In tutorial mode the tutorial endpoint
	/// is used and receives the next tutorial level, tutorial_level plus 1.
	/// </summary>
	private void UpgradeEvoltion()
	{
        prevUserCharacter = baseUnit.userCharacter.Clone();

        if (Singleton<DataManager>.Instance.IsTutorialMode)
        {
            Singleton<ApiManager>.Instance.ShowProgress = true;
            StartCoroutine(
                Singleton<ApiManager>.Instance.ApiUnitEvolutionTutorial(baseUnit.userCharacter.UserUnit.unit_oid,
                    (int)Singleton<AppManager>.Instance.userInfo.tutorial_level + 1,
                    (result, unit) =>
                    {
                        Singleton<ApiManager>.Instance.ShowProgress = false;
                        ExecuteEvolutionSuccess(result, unit);
                    })
            );
        }
        else 
        {
            Singleton<ApiManager>.Instance.ShowProgress = true;
            StartCoroutine(
                Singleton<ApiManager>.Instance.ApiUnitEvolution(baseUnit.userCharacter.UserUnit.unit_oid,
                    (result, unit) =>
                    {
                        Singleton<ApiManager>.Instance.ShowProgress = false;
                        ExecuteEvolutionSuccess(result, unit);
                    })
            );
        }
    }

    /// <summary>
    /// Handles the evolution reply. In tutorial mode an HTTP error, or a dismissed API error popup,
    /// repeats the request. Outside tutorial mode an HTTP error is dropped without a message, and
    /// an API error refreshes the unit list and then leaves the layer.
    /// </summary>
    private void ExecuteEvolutionSuccess(ApiHttpResult result, ApiUserUnit unit)
    {
        if (result.isHttpStatusError)
        {
            if (dataManager.IsTutorialMode)
            {
                UpgradeEvoltion();
            }

            return;
        }

        if (result.isApiError)
        {
            Singleton<ApiManager>.Instance.ShowApiErrorPopup((FGHttpResult)result,
            (popupBase) =>
            {
                if (dataManager.IsTutorialMode)
                {
                    UpgradeEvoltion();
                    return;
                }

                dataManager.UnitListRefresh(() =>
                {
                    OnGNBLayerBack();
                });

            });

            return;
        }

        if (result.isSuccess)
        {
            // Material units are collected from the slots before ApplyMaterialData clears and
            // refills them, so the popup gets the materials shown at the time of the call. The
            // back-key check is off while the result popup is open and is restored when it closes,
            // and a reply of msg 0 also leaves this layer.
            baseUnit.ApplyUintData();

            MainGNBScene.IsBackKeyCheck = false;
            var popup = (UIPopupEvolution)UIPopupBase.Push("ui_popup_evolution");
            List<UserCharacter> listMatUint = new List<UserCharacter>();

            for (int i = 0; i < matUnit.Length; i++)
            {
                if (matUnit[i].userCharacter != null)
                {
                    listMatUint.Add(matUnit[i].userCharacter);
                }
            }

            popup.SetEvolutionUnit(prevUserCharacter, baseUnit.userCharacter, listMatUint);
            popup.onPopupMessage = (popupAniBase) =>
            {
                MainGNBScene.IsBackKeyCheck = true;
                UIPopupBase.Pop(popupAniBase);
                if (popupAniBase.popupParam.msg == 0)
                {
                    OnGNBLayerBack();
                }
            };

            // Re-evaluates the panel against the updated data before the global navigation reloads
            // its own data.
            ApplyMaterialData();

            UIGlobalNavigation.Instance.ReloadChangeData();
        }
    }

    /// <summary>
    /// Follows the same flow as ExecuteEvolutionSuccess without tutorial retries: an HTTP error is
    /// ignored, an API error refreshes the unit list and leaves the layer after its popup, and
    /// success shows the mutation result popup.
    /// </summary>
    private void ExecuteMutationSuccess(ApiHttpResult result, ApiUserUnit unit)
    {
        if (result.isHttpStatusError)
        {
            return;
        }

        if (result.isApiError)
        {
            Singleton<ApiManager>.Instance.ShowApiErrorPopup((FGHttpResult)result,
                (popupBase) =>
                {
                    dataManager.UnitListRefresh(() =>
                    {
                        OnGNBLayerBack();
                    });
                });

            return;
        }

        if (result.isSuccess)
        {
            baseUnit.ApplyUintData();

            MainGNBScene.IsBackKeyCheck = false;
            var popup = (UIPopupMutation)UIPopupBase.Push("ui_popup_mutation");
            List<UserCharacter> listMatUint = new List<UserCharacter>();

            for (int i = 0; i < matUnit.Length; i++)
            {
                if (matUnit[i].userCharacter != null)
                {
                    listMatUint.Add(matUnit[i].userCharacter);
                }
            }

            popup.SetMutationUnit(prevUserCharacter, baseUnit.userCharacter, listMatUint);
            popup.onPopupMessage = (popupAniBase) =>
            {
                MainGNBScene.IsBackKeyCheck = true;
                UIPopupBase.Pop(popupAniBase);
                if (popupAniBase.popupParam.msg == 0)
                {
                    OnGNBLayerBack();
                }
            };

            ApplyMaterialData();

            UIGlobalNavigation.Instance.ReloadChangeData();
        }
    }
}
