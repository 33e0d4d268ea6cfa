/*
 * Shows one mailbox message in a popup and lets the player receive its attachment, lock or unlock
 * it, or delete it, each through an ApiManager request. Assigning PostBoxData redraws the screen
 * through ApplyData and SetAttachItem, so it must happen after OnAwake has looked up the child
 * widgets. An unread message shows only the OK button, which claims the attachment; a read one
 * shows delete, lock and close instead. Each request shows the progress overlay, hides it in its
 * callback, and on success closes the popup with a result code that the caller reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupPostBox : UIPopupBase
{
    private UISprite ui_bg_box;
    private UILabel ui_msg_title;
    private UILabel ui_msg_desc;

    private UISprite ui_lock;

    private GameObject ui_item_group;
    private UISprite ui_icon;
    private UILabel ui_item_count;

    private GameObject btn_delete;
    private GameObject btn_lock;
    private GameObject btn_close;
    private GameObject btn_ok;

    private DataManager dataManager;

    [SerializeField]
    private ApiPostBoxData postBoxData;

    /// <summary>
    /// Setting the data also refreshes every label, button and the attachment icon, so reassigning
    /// the same object redraws the screen.
    /// </summary>
    public ApiPostBoxData PostBoxData { get { return postBoxData; } set { postBoxData = value; ApplyData(); } }

    /// <summary>
    /// Resolves every widget by its child path and wires the four buttons; a missing child path
    /// throws here, before any data can be shown.
    /// </summary>
    protected override void OnAwake()
    {
        dataManager = Singleton<DataManager>.Instance;

        var trans = this.transform;

        ui_bg_box = trans.FindChild("ui_bg").GetComponent<UISprite>();

        ui_msg_title = trans.FindChild("ui_msg_title").GetComponent<UILabel>();
        ui_msg_desc = trans.FindChild("ui_msg_desc").GetComponent<UILabel>();

        ui_lock = trans.FindChild("ui_lock").GetComponent<UISprite>();

        ui_item_group = trans.FindChild("ui_item_group").gameObject;
        ui_icon = trans.FindChild("ui_item_group/ui_icon").GetComponent<UISprite>();
        ui_item_count = trans.FindChild("ui_item_count").GetComponent<UILabel>();

        btn_delete = trans.FindChild("btn_delete").gameObject;
        btn_lock = trans.FindChild("btn_lock").gameObject;
        btn_close = trans.FindChild("btn_close").gameObject;
        btn_ok = trans.FindChild("btn_ok").gameObject;

        FGEventListener.Get(btn_delete).onClick = OnClickDelete;
        FGEventListener.Get(btn_lock).onClick = OnClickLock;
        FGEventListener.Get(btn_close).onClick = OnClickClose;
        FGEventListener.Get(btn_ok).onClick = OnClickOk;

        btn_delete.transform.FindChild("text").GetComponent<UILabel>().text = dataManager.GetGameText("delete");
        // ApplyData overwrites this label from the message's hold state, so this text only shows
        // before data is assigned.
        btn_lock.transform.FindChild("text").GetComponent<UILabel>().text = dataManager.GetGameText("text_unlock");
        btn_close.transform.FindChild("text").GetComponent<UILabel>().text = dataManager.GetGameText("btn_close");
        btn_ok.transform.FindChild("text").GetComponent<UILabel>().text = dataManager.GetGameText("btn_confirm");
	}

    /// <summary>
    /// Back on an unread message claims it like the OK button; otherwise it behaves like close. It
    /// returns true in every case.
    /// </summary>
    public override bool OnKeyBack()
    {
        if (postBoxData != null && !postBoxData.is_read)
            OnClickOk();
        else
            OnClickClose();

        return true;
    }

    /// <summary>
    /// データ情報を画面に反映します。
    /// </summary>
    void ApplyData()
    {
        if (postBoxData == null)
        {
            return;
        }

        // A read message shows delete, lock and close; an unread one shows only OK, so the two
        // sets are never visible together.
        var is_read = postBoxData.is_read;

        // 確認済みの場合、操作ボタンを表示する。
        btn_delete.SetActive(is_read);
        btn_lock.SetActive(is_read);
        btn_close.SetActive(is_read);
        btn_ok.SetActive(!is_read);

        // ボタンの活性を結果に沿って制御する（該当ボタンだけ色を薄くする）
        SetButtonEnabled(btn_delete, !postBoxData.is_hold);

        // The lock button's label names the action a tap will take: "unlock" while held, "lock"
        // otherwise.
        if (postBoxData.is_hold)
        {
            ui_lock.gameObject.SetActive(true);
            btn_lock.FindComponentInChildren<UILabel>("text").text = dataManager.GetGameText("text_unlock");
        }
        else
        {
            ui_lock.gameObject.SetActive(false);
            btn_lock.FindComponentInChildren<UILabel>("text").text = dataManager.GetGameText("text_lock");
        }

        ui_msg_title.text = string.Format("[{0}]", postBoxData.subject);
        ui_msg_desc.text = postBoxData.body;

        SetAttachItem();
    }

    /// <summary>
    /// 受取アイテム情報を画面に反映する
    /// </summary>
    void SetAttachItem()
    {
        // With no data or no attachment, the item group and count are hidden and nothing else
        // changes.
        if (postBoxData == null || postBoxData.AttachItemType() == ApiPostBoxData.AttachItem.None)
        {
            ui_item_group.SetActive(false);
            ui_item_count.enabled = false;
            return;
        }

        ui_item_group.SetActive(true);
        ui_item_count.enabled = true;

        // The default count text is "x" plus attach_value; the friend point case replaces it with
        // an "FP" prefix.
        ui_item_count.text = string.Format("x{0}", postBoxData.attach_value);

        switch (postBoxData.AttachItemType())
        {
            case ApiPostBoxData.AttachItem.Crystal:
                ui_icon.spriteName = "crystal";
                ui_icon.MakePixelPerfect();
                break;
            case ApiPostBoxData.AttachItem.Gold:
                ui_icon.spriteName = "icon_gold_l";
                ui_icon.MakePixelPerfect();
                break;
            case ApiPostBoxData.AttachItem.FriendPoint:
                ui_icon.spriteName = "icon_f-point";
                ui_item_count.text = string.Format("FP x{0}", postBoxData.attach_value);
                ui_icon.MakePixelPerfect();
                break;
            case ApiPostBoxData.AttachItem.Unit:
                // A unit attachment hides the plain icon and shows a unit slot prefab instead,
                // built from the character looked up by attach_oid and scaled to 75%.
                ui_icon.gameObject.SetActive(false);
                var slot = NGUITools.AddChild(ui_item_group, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
                var unit_slot = slot.GetComponent<UIUnitSlot>();
                var char_data = dataManager.GetExportCharacter((int)postBoxData.attach_oid);
                unit_slot.infoType = UIUnitSlot.InfoType.None;
                unit_slot.SetUserCharacter(new UserCharacter(char_data), true);
                unit_slot.transform.localScale = new Vector3(0.75f, 0.75f);
                break;
            case ApiPostBoxData.AttachItem.AP:
                ui_icon.spriteName = "icon_f_ap";
                ui_icon.MakePixelPerfect();
                break;
            case ApiPostBoxData.AttachItem.UnitTag:
                // The min and max grades are the second and third decimal digits of attach_oid:
                // for an id written 1350, min is 3 and max is 5, giving the range sprite; for
                // 1040, min is 0, so the single sprite for grade 4 is used.
                var minGrade = int.Parse(postBoxData.attach_oid.ToString().Substring(1, 1));
                var maxGrade = int.Parse(postBoxData.attach_oid.ToString().Substring(2, 1));
                if(minGrade == 0 || maxGrade == 0)
                {
                    var grade = minGrade;
                    if (minGrade == 0)
                    {
                        grade = maxGrade;
                    }
                    ui_icon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)grade);
                }
                else
                {
                    ui_icon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)minGrade, (CharacterGrade)maxGrade);
                }
                ui_icon.MakePixelPerfect();
                break;
        }
    }

    /// <summary>
    /// ボタンのオブジェクトから見た目を有効 or 無効に設定する
    /// UIButtonを使用していないボタンに対しておこなってください。
    /// </summary>
    /// <param name="button">対象オブジェクト。</param>
    /// <param name="is_enabled">有効にする場合は true そうじゃない場合は false。</param>
    private void SetButtonEnabled(GameObject button, bool is_enabled)
    {
        // A button with a UIWidget is tinted grey when disabled; a button without one is hidden
        // instead.
        var widget = button.GetComponent<UIWidget>();
        if (widget != null)
            widget.color = is_enabled ? UnityEngine.Color.white : UnityEngine.Color.grey;
        else
            button.SetActive(is_enabled);

        var collider = button.GetComponent<BoxCollider2D>();
        // Turning off the 2D collider is what actually blocks taps, since the tint alone changes
        // only the look.
        if (collider != null) collider.enabled = is_enabled;
    }

    /// <summary>
    /// 削除ボタン押下時の処理。
    /// APへのリクエストの後に結果をハンドリングする。
    /// </summary>
    void OnClickDelete()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (postBoxData == null)
            return;

        // Held messages return early even if the button is tapped, matching the disabled delete
        // button.
        if (postBoxData.is_hold)
            return;

        var popup = Push("ui_popup_common_OkCancel");
        popup.PopupText = dataManager.GetGameText("postbox_delete_msg");
        // The confirm popup's OK label is switched to the "delete" text key and re-applied so the
        // button reads as delete.
        var okbtn_label = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();

        if (okbtn_label != null)
        {
            okbtn_label.findKey = "delete";
            okbtn_label.ApplyLableValue();
        }

        popup.onPopupMessage = (popupBase) =>
        {
            // The confirm popup is closed before the request starts; cancelling just closes it and
            // nothing else happens.
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                var api = Singleton<ApiManager>.Instance;
                api.ShowProgress = true;
                StartCoroutine(
                    api.ApiPostBoxRemove(postBoxData.postbox_oid,
                        (result) =>
                        {
                            api.ShowProgress = false;
                            if (result.isApiError)
                            {
                                api.ShowApiErrorPopup(result);
                                return;
                            }

                            if (result.isSuccess)
                            {
                                // Code 0 tells the caller the message was deleted; on an API error
                                // the error popup shows and this popup stays open.
                                OnPopupCustom(0);
                            }
                        })
                    );
            }
        };
    }

    /// <summary>
    /// ロックボタン押下時の処理。
    /// APへのリクエストの後に結果をハンドリングする。
    /// </summary>
    void OnClickLock()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (postBoxData == null)
            return;

        var api = Singleton<ApiManager>.Instance;
        api.ShowProgress = true;
        // Sends the opposite of the current hold flag, so each tap toggles the lock. The local
        // data is not changed here; on success the popup closes with OK.
        StartCoroutine(
            api.ApiPostBoxHold(postBoxData.postbox_oid, !postBoxData.is_hold,
                (result) =>
                {
                    api.ShowProgress = false;
                    if (result.isApiError)
                    {
                        api.ShowApiErrorPopup(result);
                        return;
                    }

                    if (result.isSuccess)
                    {
                        OnPopupOk();
                    }
                })
            );
    }

    /// <summary>
    /// 閉じるボタン押下時の処理。
    /// </summary>
    void OnClickClose()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        OnPopupCancel();
    }

    /// <summary>
    /// 決定ボタン押下時の処理。
    /// APへのリクエストの後に結果をハンドリングする。
    /// </summary>
    void OnClickOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (postBoxData == null)
            return;

        // The crystal flags are set before the request so the navigation bar's crystal increase
        // effect starts from this popup's icon.
        var api = Singleton<ApiManager>.Instance;
        {
            //NavigationBarにある結晶表示のエフェクト表示用の設定
            if (postBoxData.AttachItemType() == ApiPostBoxData.AttachItem.Crystal)
            {
                UIGlobalNavigation.Instance.is_crystal_increase = true;
                UIGlobalNavigation.Instance.crystal_start_target = ui_icon.transform;
            }
        }

        api.ShowProgress = true;
        StartCoroutine(
            api.ApiPostBoxReward(postBoxData.postbox_oid,
            new FGApiGachaUnitVIP(
                (result, unitList, vpoint_gacha, vpoint_retake) =>
                {
                    // The crystal flag is cleared as soon as the reply arrives, whether or not the
                    // request succeeded.
                    UIGlobalNavigation.Instance.is_crystal_increase = false;
                    api.ShowProgress = false;
                    if (result.isApiError)
                    {
                        api.ShowApiErrorPopup(result,
                        popupBase =>
                        {
                            // After an API error, once the error popup is closed, the mailbox list
                            // is fetched again and this popup closes with code 1.
                            ReloadPostBoxDataList();
                        });
                        return;
                    }

                    if (result.isSuccess)
                    {
                        // A unit tag reward shows the units received in the gacha illustration
                        // popup, and this popup then closes with OK.
                        if (postBoxData.AttachItemType() == ApiPostBoxData.AttachItem.UnitTag)
                        {
                            ShowPopupUnit(unitList, vpoint_gacha, vpoint_retake);
                        }
                        OnPopupOk();
                    }
                })
            )
        );
    }

    /// <summary>
    /// 郵便物リストのリロード。
    /// </summary>
    void ReloadPostBoxDataList()
    {
        // The reply is not checked: the popup closes with code 1 once the list request finishes,
        // even if it failed.
        var api = Singleton<ApiManager>.Instance;
        api.ShowProgress = true;
        StartCoroutine(
            api.ApiPostBoxList(
                (result) =>
                {
                    api.ShowProgress = false;
                    OnPopupCustom(1);
                })
            );
    }

    /// <summary>
    /// ガチャのポップアップを表示
    /// </summary>
    private void ShowPopupGacha(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
    {
        // Waits for the navigation bar's data reload, then pushes the premium gacha result popup
        // if the list has any units; it closes itself when it sends a message.
        StartCoroutine(UIGlobalNavigation.Instance.LoadChangeDataList(
        () =>
        {
            if (list != null && list.Count > 0)
            {
                UIPopupGacha popupwindow = (UIPopupGacha)Push("ui_popup_gacha");
                popupwindow.popupTween = UIPopupTween.None;                
                popupwindow.Primium = true;  

                popupwindow.SetGachaList(list, vpoint_gacha, vpoint_retake);

                popupwindow.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                };
            }
        }));
    }

    /// <summary>
    /// ガチャのポップアップを表示
    /// </summary>
    private void ShowPopupUnit(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
    {
        // Like ShowPopupGacha, but uses the illustration popup with an opaque background and no
        // open tween.
        StartCoroutine(UIGlobalNavigation.Instance.LoadChangeDataList(
        () =>
        {
            if (list != null && list.Count > 0)
            {
                UIPopupGachaIllust popupwindow = (UIPopupGachaIllust)Push("ui_popup_gacha_illust");
                popupwindow.BGAlpha = 1.0f;
                popupwindow.popupTween = UIPopupTween.None;
                popupwindow.SetGachaList(list, vpoint_gacha, vpoint_retake);
                popupwindow.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                };
            }
        }));
    }

}
