/*
 * Shows a unit beside the unit it becomes through a lucky sphere change, along with the luck and
 * gold the change costs, and runs the change. SetBaseSphere fills both slots and looks up the
 * change data. InitUIInfo, called from Start, reads that data and the base unit, so SetBaseSphere
 * has to run before Start, as the sphere list does right after loading this layer. The OK button
 * works only when both luck and gold suffice. It leads through a yes/no popup to the API call,
 * then a result popup, then back to the previous layer.
 */
using UnityEngine;

public class UIUnitLuckySphereChange : UIGNBLayer
{

    private DataManager dataManager;

    private ExportUnitLuckSphere LuckSphereData = null;

    private GameObject prefabSlot = null;

    private UIUnitSlot baseUnit = null;

    private UIUnitSlot afterUnit = null;

    private Transform trans = null;

    private UILabel luck_point = null;

    private UILabel gold = null;

    private UISprite btn_ok = null;

    private UILabel btn_label = null;

    #region MONO
    void Awake()
    {
        dataManager = Singleton<DataManager>.Instance;
        trans = transform;
        prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
        luck_point = trans.FindChild("luck_point").GetComponent<UILabel>();
        gold = trans.FindChild("gold").GetComponent<UILabel>();
        btn_ok = trans.FindChild("btn_ok").GetComponent<UISprite>();
        btn_label = btn_ok.transform.FindChild("Label").GetComponent<UILabel>();

        //base unit
        GameObject unit_slot_item = NGUITools.AddChild(trans.FindChild("ui_base_unit").gameObject, prefabSlot);
        baseUnit = unit_slot_item.GetComponent<UIUnitSlot>();
        baseUnit.name = prefabSlot.name;
        baseUnit.infoType = UIUnitSlot.InfoType.None;
        baseUnit.SetUserCharacter(null);
        baseUnit.onLongClick = OnClickUnitDetail;

        unit_slot_item = NGUITools.AddChild(trans.FindChild("ui_after_unit").gameObject, prefabSlot);
        afterUnit = unit_slot_item.GetComponent<UIUnitSlot>();
        afterUnit.name = prefabSlot.name;
        afterUnit.infoType = UIUnitSlot.InfoType.None;
        afterUnit.SetUserCharacter(null);
        afterUnit.onLongClick = OnClickUnitDetail;
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("Text_Change_Info", GNBTitleType.SubTitle);

        InitUIInfo();
    }
    #endregion

    public void SetBaseSphere(UserCharacter _baseUnit)
    {
        baseUnit.SetUserCharacter(_baseUnit);
        // Change data is found by the base unit's char_id; without it the OK button is hidden.
        LuckSphereData = dataManager.GetLuckSphereByID(_baseUnit.char_id);
        if (LuckSphereData != null)
        {
            // The preview is built from the export character for luck_id and shown at level 1.
            UserCharacter userCharacter = new UserCharacter(dataManager.GetExportCharacter(LuckSphereData.luck_id));
            if (userCharacter != null)
            {
                userCharacter.level = 1;
                afterUnit.SetUserCharacter(userCharacter);
            }
            else
            {
                btn_ok.gameObject.SetActive(false);
            }
        }
        else
        {
            btn_ok.gameObject.SetActive(false);
        }

    }

    private void InitUIInfo()
    {
        // isInfo marks that the button already shows a blocking message. Luck is checked first, so
        // a luck shortfall's text wins over a coin shortfall's. Either shortfall grays the button,
        // and the click handler is attached only when neither applies.
        bool isInfo = false;
        //update luck
        if (baseUnit.userCharacter.luck_point < LuckSphereData.need_luck)
        {
            // Example: luck 3 against 5 needed shows 3 in red followed by /5.
            luck_point.text = string.Format("[ff0000]{0}[-][A8FF00FF]/{1}", baseUnit.userCharacter.luck_point, LuckSphereData.need_luck);
            btn_label.text = dataManager.GetGameText("Text_insufficient_Lucky");
            btn_ok.color = Color.gray;
            isInfo = true;
        }
        else
        {
            luck_point.text = string.Format("{0}[A8FF00FF]/{1}", baseUnit.userCharacter.luck_point, LuckSphereData.need_luck);
        }

        //update coin
        long coin = (long)Singleton<AppManager>.Instance.userInfo.game_money;
        // N0 adds group separators and no decimals, e.g. 12000 as 12,000 in an English culture.
        // The text is red when game_money is below the price and yellow otherwise.
        gold.text = string.Format("{0:N0}", LuckSphereData.price);
        if (coin < LuckSphereData.price)
        {
            gold.color = Color.red;
            if (!isInfo)
            {
                btn_label.text = dataManager.GetGameText("insufficient_coin");
                btn_ok.color = Color.gray;
                isInfo = true;
            }
        }
        else
        {
            gold.color = Color.yellow;

        }

        if (!isInfo)
        {
            btn_label.text = dataManager.GetGameText("Text_change_accept");
            FGEventListener.Get(btn_ok.gameObject).onClick = OnClickBtnOk;
        }

    }

    private void OnClickUnitDetail(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        item.ShowUnitDetail(false);
    }

    private void OnClickBtnOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        // The generic OK/Cancel popup is relabelled with yes/no keys. The change runs only on Ok,
        // and the popup is popped for either answer.
        UIPopupBase msgBox = UIPopupBase.Push("ui_popup_OkCancel");
        msgBox.PopupTextKey = "Text_Sphere_ChangeConfirm";
        msgBox.PopupTitleKey = "Text_Sphere_Change";
        UILocaleText ui_cancel = msgBox.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
        ui_cancel.findKey = "btn_no";
        ui_cancel.ApplyLableValue();
        UILocaleText ui_ok = msgBox.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
        ui_ok.findKey = "btn_yes";
        ui_ok.ApplyLableValue();

        msgBox.onPopupMessage = (popupBase) =>
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                ExecuteLuckSphere();
            }
            UIPopupBase.Pop(popupBase);
        };
    }

    private void ExecuteLuckSphere()
    {
        Singleton<ApiManager>.Instance.ShowProgress = true;
        StartCoroutine(Singleton<ApiManager>.Instance.ApiUnitLuckSphere(baseUnit.userCharacter.UserUnit.unit_oid, (result, unit) =>
        {
            Singleton<ApiManager>.Instance.ShowProgress = false;
            GetLuckySphere(result, unit);
        }));
    }

    /// <summary>
    /// An HTTP status error ends here with no popup. An API error shows the error popup and, once
    /// it closes, refreshes the unit list before going back. On success, the after slot is rebuilt
    /// from the returned unit and shown with the base unit in a result popup; only Ok there goes
    /// back.
    /// </summary>
    private void GetLuckySphere(ApiHttpResult result, ApiUserUnit unit)
    {
        if (result.isHttpStatusError) return;
        else if (result.isApiError)
        {
            Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, new PopupMessage((popupBase) =>
            {
                dataManager.UnitListRefresh(() => OnGNBLayerBack());
            }));
        }
        else if (result.isSuccess)
        {
            UIPopupLuckSphereChange msgBox = UIPopupBase.Push("ui_popup_lucksphere_change") as UIPopupLuckSphereChange;
            msgBox.BGAlpha = 0.8f;
            msgBox.popupTween = UIPopupTween.None;
            msgBox.PopupTitleKey = "Text_Received_Lucksphere";
            UserCharacter new_unit = new UserCharacter(unit);
            afterUnit.SetUserCharacter(new_unit);
            msgBox.SetSphereUnit(baseUnit.userCharacter, afterUnit.userCharacter);
            msgBox.onPopupMessage = (popupBase) =>
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    OnGNBLayerBack();
                }
                UIPopupBase.Pop(popupBase);
            };
        }
    }
}
