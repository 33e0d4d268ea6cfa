/*
 * Popup that edits the unit filter and sort settings, which are kept in static fields so they
 * outlast the popup instance. OnAwake wires six element check boxes, the two sort-direction boxes
 * unless UNIT_BOOK is set, the three extra toggles only when ETC_SORT is set, and one button per
 * child of group_sort. OnStart then draws every wired control from the static values. Each click
 * writes its static value at once and redraws. The change button works only while both the element
 * and grade masks are non-zero, and it closes with OnPopupOk.
 */
using UnityEngine;

public class UIPopupUnitSort : UIPopupBase
{
    /// <summary>
    /// Bit i of this mask belongs to element button i; the mask is shared by every instance of the
    /// popup.
    /// </summary>
    public static UnitSortElement SortElementBitMask = UnitSortElement.ALL;
    public static UnitSortGrade SortGradeBitMask = UnitSortGrade.ALL;
    public static UnitSortMode SortMode;
    public static UnitSortBy SortBy = UnitSortBy.OrderByDescending;

    public static bool IS_HOID = false;
    public static bool IS_SETTING_UNIT = false;
    public static bool IS_MATERIAL = false;

    private GameObject[] btn_element;
    private GameObject[] btn_sort_by;
    private GameObject[] btn_sort;

    private GameObject btn_is_hoid;
    private GameObject btn_setting_unit;
    private GameObject btn_material;

    private UISprite btn_change;
	
	/// <summary>
	/// Both flags are read in OnAwake and OnStart, so they must hold their values before those run
	/// to change which groups are wired and drawn.
	/// </summary>
	public bool UNIT_BOOK = false; //도감에서 처리하는 것과 일반적으로 처리하는 것이 다름

	public bool ETC_SORT;
    protected override void OnAwake()
    {
		var tr = transform;

        /* element*/
        btn_element = new GameObject[6];

        for (int i = 0; i < btn_element.Length; ++i)
        {
            // The element buttons must be named btn_check00 to btn_check05 under group_element.
            btn_element[i] = tr.FindChild(string.Format("group_element/btn_check{0:00}", i)).gameObject;
            UIEventListener.Get(btn_element[i]).onClick = OnClickElement;
        }

		if(!UNIT_BOOK)
		{

	        /* sort by*/
	        btn_sort_by = new GameObject[2];

	        for (int i = 0; i < btn_sort_by.Length; ++i)
	        {
	            btn_sort_by[i] = tr.FindChild(string.Format("group_sort_by/btn_check{0:00}", i)).gameObject;
	            UIEventListener.Get(btn_sort_by[i]).onClick = OnClickSortBy;
			}
		}
		
		if(ETC_SORT)
		{
	        /* is_hoid */
	        btn_is_hoid = tr.FindChild("group_etc/btn_check00").gameObject;
	        UIEventListener.Get(btn_is_hoid).onClick = OnClickIsHoid;

	        /* setting unit */
	        btn_setting_unit = tr.FindChild("group_etc/btn_check01").gameObject;
	        UIEventListener.Get(btn_setting_unit).onClick = OnClickSettingUnit;

	        /* material */
	        btn_material = tr.FindChild("group_etc/btn_check02").gameObject;
	        UIEventListener.Get(btn_material).onClick = OnClickMaterial;
		}
        /* sort */
        var group_sort = tr.FindChild("group_sort");
        // Each child of group_sort is a mode button whose name is the integer value of its
        // UnitSortMode; a child named "2" selects mode 2. A name that is not a number makes
        // int.Parse throw.
        btn_sort = new GameObject[group_sort.childCount];

        for (int i = 0; i < btn_sort.Length; ++i)
        {
            btn_sort[i] = group_sort.GetChild(i).gameObject;
            UIEventListener.Get(btn_sort[i]).onClick = OnClickSortMode;
        }

        /* change & cancel */
        btn_change = tr.FindChild("btn_change").GetComponent<UISprite>();
        UIEventListener.Get(btn_change.gameObject).onClick = OnClickChange;
        UIEventListener.Get(tr.FindChild("btn_pop2_no").gameObject).onClick = OnClickBtnCancel;
    }

    protected override void OnStart()
    {
        ApplyElementBitMask(SortElementBitMask);
		
		if(!UNIT_BOOK)
		{
        	ApplySortBy();
		}
		
		if(ETC_SORT)
		{
	        ApplyIsHoid();
	        ApplySettingUnit();
	        ApplyMaterialUnit();
		}
        ApplySortType(SortMode);
    }

    /// <summary>
    /// XOR flips only the given bits; for example, mask 5 toggled with 4 gives 1.
    /// </summary>
    private void SetElementToggle(UnitSortElement element)
    {
        //토글
        SortElementBitMask ^= element;
    }

    /// <summary>
    /// OR sets and AND with the complement clears only the given bits; for example, mask 6 cleared
    /// of 4 leaves 2.
    /// </summary>
    private void SetElementChecked(UnitSortElement element, bool is_checked)
    {
        //선택
        if (is_checked)
        {
            SortElementBitMask |= element;
        }
        //해제
        else
        {
            SortElementBitMask &= ~element;
        }
    }

    private void SetGradeToggle(UnitSortGrade grade)
    {
        //토글
        SortGradeBitMask ^= grade;
    }

    /// <summary>
    /// Uses the same bit rules as the element setters, applied to the grade mask, which has no
    /// buttons in this popup.
    /// </summary>
    private void SetGradeChecked(UnitSortGrade grade, bool is_checked)
    {
        //선택
        if (is_checked)
        {
            SortGradeBitMask |= grade;
        }
        //해제
        else
        {
            SortGradeBitMask &= ~grade;
        }
    }

    private void SetCheckBoxEnable(GameObject btn, bool is_checked)
    {
        //여부 표시
        btn.transform.FindChild("check").gameObject.SetActive(is_checked);
    }

    private void SetCheckBoxActive(GameObject btn, bool is_active)
    {
        //활성화 여부
        var widget = btn.transform.FindChild("check").GetComponent<UIWidget>();

        if (is_active)
        {
            widget.alpha = 1;
        }
        else
        {
            // An inactive check mark is dimmed to 0.2 alpha rather than hidden.
            widget.alpha = 0.2f;
        }
    }

    private void SetSortBoxEnable(GameObject btn, bool is_checked)
    {
        Color txt_color;
        var sprite = btn.GetComponent<UISprite>();

        if (is_checked)
        {
            txt_color = Color.black;
            sprite.spriteName = "btn_small";
        }
        else
        {
            txt_color = new Color(0.48235294f, 0.54901963f, 0.62745100f);
            sprite.spriteName = "btn_defalt";
        }

        btn.transform.FindChild("text").GetComponent<UILabel>().color = txt_color;
    }
    private void ChangeButtonEnableCheck()
    {
        bool is_enable = false;

        // Change needs at least one element bit and one grade bit. Otherwise the button is greyed
        // and its 2D collider is turned off so it cannot be clicked.
        if ((int)SortElementBitMask > 0 && (int)SortGradeBitMask > 0)
        {
            is_enable = true;
        }

        if (is_enable)
        {
            btn_change.color = Color.white;
        }
        else
        {
            btn_change.color = Color.gray;
        }
        btn_change.GetComponent<BoxCollider2D>().enabled = is_enable;
    }

    private void ApplyElementBitMask(UnitSortElement bitmask)
    {
        SortElementBitMask = bitmask;

        for (int i = 0; i < btn_element.Length; ++i)
        {
            // Button i shows as checked when bit 1 << i is set; for example, mask 6 checks buttons
            // 1 and 2.
            UnitSortElement element = (UnitSortElement)(1 << i);
            var is_checked = (SortElementBitMask & element) == element;
            SetCheckBoxEnable(btn_element[i], is_checked);
        }

        // When every ALL bit is set, only button 0's mark is at full alpha and the others are
        // dimmed. Otherwise button 0 is dimmed and the rest are at full alpha.
        bool all_check = false;
        bool all_not_check = true;

        //모든 체크가 되어 있는 상태
        if ((SortElementBitMask & UnitSortElement.ALL) == UnitSortElement.ALL)
        {
            all_check = true;
            all_not_check = false;
        }

        SetCheckBoxActive(btn_element[0], all_check);

        for (int i = 1; i < btn_element.Length; ++i)
        {
            SetCheckBoxActive(btn_element[i], all_not_check);
        }

        ChangeButtonEnableCheck();
    }

    private void ApplySortType(UnitSortMode mode)
    {
        SortMode = mode;
        for (int i = 0; i < btn_sort.Length; ++i)
        {
            // Each button's name is parsed as the mode it stands for and compared with the current
            // mode.
            var is_checked = ((int)SortMode == int.Parse(btn_sort[i].name));
            SetSortBoxEnable(btn_sort[i], is_checked);
        }
    }

    private void ApplySortBy()
    {
        for (int i = 0; i < btn_sort_by.Length; ++i)
        {
            // Box i is checked when SortBy's integer value equals i, so the boxes follow the
            // enum's order.
            SetCheckBoxEnable(btn_sort_by[i], ((int)SortBy == i));
        }
    }

    private void ApplyIsHoid()
    {
        SetCheckBoxEnable(btn_is_hoid, IS_HOID);
    }

    private void ApplySettingUnit()
    {
        SetCheckBoxEnable(btn_setting_unit, IS_SETTING_UNIT);
    }

    private void ApplyMaterialUnit()
    {
        SetCheckBoxEnable(btn_material, IS_MATERIAL);
    }

    private void OnClickElement(GameObject go)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        var idx = -1;

        for (int i = 0; i < btn_element.Length; ++i)
        {
            if (btn_element[i] == go)
            {
                idx = i;
                break;
            }
        }

        // The clicked button's index becomes its bit; for example, index 3 gives 8.
        UnitSortElement element = (UnitSortElement)(1 << idx);

        //다중선택이 아닌데 다중선택 상태일 경우, -> 초기화
        if (element != UnitSortElement.ALL)
        {
            // Clearing every ALL bit before the toggle means clicking a single element leaves it
            // as the only selected element among those bits.
            SetElementChecked(UnitSortElement.ALL, false);
        }

        SetElementToggle(element);
        ApplyElementBitMask(SortElementBitMask);
    }

    private void OnClickSortBy(GameObject go)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        for (int i = 0; i < btn_sort_by.Length; ++i)
        {
            if (btn_sort_by[i] == go)
            {
                // The button's index is taken directly as the UnitSortBy value.
                SortBy = (UnitSortBy)i;
                ApplySortBy();
                break;
            }
        }
    }

    private void OnClickIsHoid(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        IS_HOID = !IS_HOID;
		ApplyIsHoid();
	}

    private void OnClickSettingUnit(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        IS_SETTING_UNIT = !IS_SETTING_UNIT;
		ApplySettingUnit();
	}

    private void OnClickMaterial(GameObject go)
    {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        IS_MATERIAL = !IS_MATERIAL;
		ApplyMaterialUnit();
    }

    private void OnClickSortMode(GameObject go)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UnitSortMode mode = (UnitSortMode)(int.Parse(go.name));
        ApplySortType(mode);
    }

        private void OnClickChange(GameObject go)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        // The settings were already written to the statics on each click, so this only closes with
        // the OK result.
        OnPopupOk();

    }

        private void OnClickBtnCancel(GameObject go)
        {
            Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        }
}
