/*
 * Lets the player pick material units for upgrading a base unit and returns the choice to the
 * upgrade layer. SetSelectUnit must run before the layer starts, because OnStart and InfoUpdate
 * read baseUnit; it seeds both the working list and a backup from the non-null materials passed
 * in. Clicking grid slots toggles units in the working list up to
 * AppManager.MaxUpgradeMaterialUnitSlot. Each change reruns InfoUpdate, which recomputes total
 * exp, predicted level, price and category badges. Confirming returns the working list, while
 * plain back returns the backup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UIDefine;

public class UIUpgradeMatList : UIUnitListCategory
{
  [SerializeField]
  protected List<UserCharacter> matUnitList = new List<UserCharacter>();
  protected UserCharacter baseUnit;
  UserCharacter upgradeUserCharacter;
  /// <summary>
  /// Scroll progress restored when the list loads; 0 leaves the progress as the reload set it.
  /// </summary>
  float savePosition;

  UIButton btn_select;
  UIButton btn_reset;

  UILabel total_coin_value;
  UILabel total_select_value;
  UILabel unit_amount_value;
  UILabel unit_amount_value2;

  UILabel noti_unit_count;
  UILabel noti_material_count;

  /// <summary>
  /// Materials as they were on entry. OnGNBLayerBack sends these back, so backing out leaves the
  /// upgrade layer's selection as it was.
  /// </summary>
  private List<UserCharacter> backupMatUnitList = new List<UserCharacter>();

  protected override void OnAwake()
  {
    base.OnAwake();

    IS_UNIT_LIST = false;

    noti_unit_count = trans_root.transform.FindChild("ui_category/unit/noti_count").GetComponent<UILabel>();
    noti_material_count = trans_root.transform.FindChild("ui_category/material/noti_count").GetComponent<UILabel>();
  }

  protected override void OnStart()
  {
    SetReSizeScroll(640, 565);

    GameObject bottom_prefab = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_unit_upgrade_bottom");
    GameObject b = NGUITools.AddChild(trans_bottom.gameObject, bottom_prefab);

    // The bottom bar's sale button is reused as the confirm button and relabeled.
    btn_select = b.transform.FindChild("btn_sale").GetComponent<UIButton>();
    btn_select.onClick.Add(new EventDelegate(OnClickButtonSelect));

    UILocaleText btn_select_text = btn_select.transform.GetChild(0).GetComponent<UILocaleText>();
    btn_select_text.findKey = "btn_confirm";
    btn_select_text.ApplyLableValue();

    btn_reset = b.transform.FindChild("btn_reset").GetComponent<UIButton>();
    btn_reset.onClick.Add(new EventDelegate(OnClickButtonReset));

    // Confirm starts disabled, and InfoUpdate enables it once at least one material is selected.
    btn_select.isEnabled = false;
    SetEnableAmount(false);

    total_coin_value = b.transform.FindChild("ui_unit_sell_info/total_coin_value").GetComponent<UILabel>();
    total_coin_value.color = Color.white;
    total_select_value = b.transform.FindChild("ui_unit_sell_info/total_select_value").GetComponent<UILabel>();
    unit_amount_value = b.transform.FindChild("ui_unit_sell_info/unit_amount_value").GetComponent<UILabel>();
    unit_amount_value2 = b.transform.FindChild("ui_unit_sell_info/unit_amount_value2").GetComponent<UILabel>();

    UILocaleText total_coin_text = b.transform.FindChild("ui_unit_sell_info/total_coin_text").GetComponent<UILocaleText>();
    total_coin_text.findKey = "total_needprice";
    total_coin_text.ApplyLableValue();

    if (baseUnit != null)
    {
      // A sphere base unit gets a list filtered by SameSphereUnit and no sort button in the title.
      if (baseUnit.char_type == CharacterType.Sphere)
      {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("material_unit", GNBTitleType.SubTitle);
        SameSphereUnit(baseUnit); // 구체는 요구구체만 보여 주도록함.
      }
      else
      {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("material_unit", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f), -1);
      }
    }
    else
    {
      UIGlobalNavigation.Instance.ShowGNBTitleKey("material_unit", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f), -1);
    }

    InfoUpdate();
  }

  public void SetSelectUnit(UserCharacter baseUnit, UserCharacter[] matList, float returnPosition)
  {
    this.baseUnit = baseUnit;
    this.matUnitList.Clear();
    savePosition = returnPosition;

    // Null entries are skipped, so empty slots from the caller are not counted as materials.
    for (int i=0; i< matList.Length; i++)
    {
      if (matList[i] != null)
      {
        this.matUnitList.Add(matList[i]);
        backupMatUnitList.Add(matList[i]);
      }
    }

    SetBaseUnit(baseUnit, this.matUnitList);
  }

  protected override void LoadUnitList()
  {
    base.LoadUnitList();
    if (savePosition != 0)
      progress = savePosition;
  }

  void OnClickButtonReset()
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    // Clears only the working list, so the backup still holds the entry materials for the back
    // button.
    matUnitList.Clear();
    LoadUnitList();
    InfoUpdate();
  }

  void InfoUpdate()
  {
    // Total exp is the sum of each material's GetUpgradeMatExp against the base unit. For example,
    // materials worth 300 and 500 give 800.
    int total_exp = 0;

    for (int i = 0; i < matUnitList.Count; i++)
    {
      total_exp += matUnitList[i].GetUpgradeMatExp(baseUnit);
    }

    total_select_value.text = string.Format("{0:N0}", total_exp);
    unit_amount_value.text = baseUnit.level.ToString();

    if(baseUnit != null)
    {
      // The prediction uses a clone, so applying material exp and recomputing stats leave the real
      // base unit unchanged.
      upgradeUserCharacter = baseUnit.Clone();
      upgradeUserCharacter.SetMaterialExp(total_exp);
      upgradeUserCharacter.SetCurrentUnitStat();
      unit_amount_value2.text = upgradeUserCharacter.level.ToString();
    }

    {
      int coin_value = 0;
      // Price depends on the number of materials. It gets one NGUI color tag when it exceeds the
      // player's game_money and another otherwise.
      coin_value = baseUnit.GetUpgradePrice(matUnitList.Count);
      if (coin_value > (long)Singleton<AppManager>.Instance.userInfo.game_money)
        total_coin_value.text = string.Format("[FF2814]{0:N0}[-]", coin_value);
      else
        total_coin_value.text = string.Format("[FFD700]{0:N0}[-]", coin_value);
    }


    btn_select.isEnabled = matUnitList.Count > 0 ? true : false;
    // 재료 유닛 종류 표시.
    if (matUnitList.Count > 0)
    {
      int unit_material_count = 0;
      int material_count = 0;
      // LuckyGem, LuckySphere and Normal count toward the unit tab badge, and every other type
      // toward the material tab. For example, Normal, LuckyGem and one other type give badges 2
      // and 1. A badge with a zero count is hidden.
      for (int i = 0; i < matUnitList.Count; i++)
      {
        if(matUnitList[i].char_type == CharacterType.LuckyGem)
        {
          unit_material_count++;
        }
        else if(matUnitList[i].char_type == CharacterType.LuckySphere)
        {
          unit_material_count++;
        }
        else if (matUnitList[i].char_type == CharacterType.Normal)
        {
          unit_material_count++;
        }
        else
        {
          material_count++;
        }
      }

      if (unit_material_count > 0)
      {
        noti_unit_count.gameObject.SetActive(true);
        noti_unit_count.text = unit_material_count.ToString();
      }
      else
      {
        noti_unit_count.gameObject.SetActive(false);
      }

      if (material_count > 0)
      {
        noti_material_count.gameObject.SetActive(true);
        noti_material_count.text = material_count.ToString();
      }
      else
      {
        noti_material_count.gameObject.SetActive(false);
      }
    }
    else
    {
      noti_unit_count.gameObject.SetActive(false);
      noti_material_count.gameObject.SetActive(false);
    }
  }

  protected override void OnLongClickUnitSlot(UIUnitSlot item)
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    if (item.userCharacter == null)
    {
      return;
    }

    UIPopupUnitDetail pop = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
    pop.SetButtonType(UIPopupButtonType.Ok);
    // Opens an opaque detail popup with only an Ok button, which just closes it.
    pop.BGAlpha = 1f;
    pop.userCharacter = item.userCharacter;
    pop.onPopupMessage = (popupBase) =>
    {
      UIPopupBase.Pop(popupBase);
    };
  }

  protected override void OnGridVisibleChange(UIGridVisible grid_visible, Rect rect, UIGridVisible.UIGridVisibleItem item_index)
  {
    if (item_index.visible)
    {
      UserCharacter item = (UserCharacter)grid_visible.UserDataList[item_index.index];

      UIUnitSlot unit_slot;
      // A slot coming into view takes a pooled UIUnitSlot or reuses the one already bound to that
      // cell. A drag component is added once, so dragging on the slot scrolls the list.
      if (item_index.userObject == null)
      {
        unit_slot = UIUnitSlot.unitSlotPool.Get();
        if (unit_slot.GetComponent<UIDragScrollView>() == null)
          unit_slot.gameObject.AddComponent<UIDragScrollView>();
      }
      else
      {
        unit_slot = (UIUnitSlot)item_index.userObject;
      }

      unit_slot.sortInfoType = UIPopupUnitSort.SortMode;

      unit_slot.SetUserCharacter(item, true);
      unit_slot.onClick = OnClickMatItem;
      unit_slot.onLongClick = OnLongClickUnitSlot;

      // The same icon starts on for units sharing the base unit's personId and for LuckyGem units,
      // and is turned off for the base unit itself.
      bool sameSphereIcon = baseUnit.personId == unit_slot.userCharacter.personId || unit_slot.userCharacter.char_type == CharacterType.LuckyGem;
      // 같은 유닛인지 체크.
      if (unit_slot.userCharacter.hasBattleTeam() || unit_slot.userCharacter.hasOutCellTeam())
      {
        // Team members are shown inactive with no selection number.
        unit_slot.isActived = false;
        unit_slot.showTeamMember = true;
        unit_slot.showIconNumber = -1;
        if (baseUnit == unit_slot.userCharacter)
        {
          sameSphereIcon = false;
        }
      }
      else
      {
        if (baseUnit == unit_slot.userCharacter) // 기본 유닛과 같은 유닛인 경우
        {
          unit_slot.isActived = false;
          unit_slot.showTeamMember = false;
          unit_slot.showIconNumber = -1;
          sameSphereIcon = false;
        }
        else
        {
          // Selected units show their 1-based position in matUnitList, e.g. the second material
          // picked shows 2.
          int select_index = matUnitList.IndexOf(unit_slot.userCharacter);
          if (select_index > -1) // 이미 선택되어 있는 유닛인 경우..
          {
            unit_slot.isActived = true;
            unit_slot.showTeamMember = false;
            unit_slot.showIconNumber = select_index + 1;
          }
          else
          {
            unit_slot.isActived = true;
            unit_slot.showTeamMember = false;
            unit_slot.showIconNumber = -1;
          }
        }
      }

      // Held units are inactive regardless of the checks above.
      if(unit_slot.userCharacter.UserUnit.ishold)
      {
        unit_slot.showUnLockIcon = true;
        unit_slot.isActived = false;
      }
      else
      {
        unit_slot.showUnLockIcon = false;
      }

      unit_slot.showSameIcon = sameSphereIcon;

      Transform trans = unit_slot.transform;
      trans.parent = grid_visible.local_trans;
      // Centers the slot horizontally in its cell and offsets it 70 units down from rect.y.
      trans.localPosition = new Vector3(rect.x + grid_visible.itemSize.x / 2, rect.y - 70f, 0f);
      trans.localScale = Vector3.one;
      unit_slot.ParentHasChangedChild();
      item_index.userObject = unit_slot;
    }
    else
    {
      // A slot leaving view goes back to the pool and is unbound from its cell.
      UIUnitSlot.unitSlotPool.Release((UIUnitSlot)item_index.userObject);
      item_index.userObject = null;
    }
  }

  protected void OnClickMatItem(UIUnitSlot item)
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    // Held units can be neither added nor removed.
    if (item.userCharacter.UserUnit.ishold)
    {
      return;
    }

    // A number above -1 marks a selected unit, so clicking removes it and refreshes the list.
    if (item.showIconNumber > -1)
    {
      int rm_index = item.showIconNumber;
      matUnitList.Remove(item.userCharacter);
      ReFreshList();
      item.showIconNumber = rm_index;
      item.SetIconNumber(-1, false);
    }
    else
    {
      // Adding stops silently at the slot limit; otherwise the new unit gets number Count, which
      // is its 1-based position.
      if (matUnitList.Count >= AppManager.MaxUpgradeMaterialUnitSlot)
        return;

      matUnitList.Add(item.userCharacter);
      item.SetIconNumber(matUnitList.Count, false);
    }

    InfoUpdate();
  }

  void OnClickButtonSelect()
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

    // Any material of grade 2 or higher opens one check popup listing all such materials. The
    // method returns after the first match, so only one popup opens.
    for (int i=0; i<matUnitList.Count; i++)
    {
      if ((int)matUnitList[i].grade >= 2)
      {
        UIPopupUnitUpgradeCheck pop = (UIPopupUnitUpgradeCheck)UIPopupBase.Push("ui_popup_unit_upgrade_check");
        pop.matUnitList = matUnitList.Where(a => (int)a.grade >= 2).ToList();
        pop.onPopupMessage = (popupbase) =>
        {
          if (popupbase.popupParam.msg == UIPopupMsg.Ok)
          {
            // OnGNBLayerBack first hands the backup list to the upgrade layer, and the call right
            // after replaces it with the current selection. Scroll position is 0 while the
            // material category is shown; otherwise it is the current progress.
            UIUpgradeUnit layer = (UIUpgradeUnit)OnGNBLayerBack();
            layer.SetUpgradeUnit(baseUnit, matUnitList.ToArray(), is_category_material ? 0f : progress);
          }

          UIPopupBase.Pop(popupbase);
        };
        return;
      }
    }

    // Same hand-back as in the popup path, used when no material reaches grade 2.
    UIUpgradeUnit _layer = (UIUpgradeUnit)OnGNBLayerBack();
    _layer.SetUpgradeUnit(baseUnit, matUnitList.ToArray(), is_category_material ? 0f : progress);
    
  }

  public override UIGNBLayer OnGNBLayerBack()
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    // Restores the materials held on entry, so edits made here are dropped unless the confirm path
    // overrides them afterwards.
    UIUpgradeUnit layer = (UIUpgradeUnit)base.OnGNBLayerBack();
    layer.SetUpgradeUnit(baseUnit, backupMatUnitList.ToArray(), is_category_material ? 0f : progress);
    return layer;
  }
}
