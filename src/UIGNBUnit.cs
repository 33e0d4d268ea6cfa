/*
 * Drives the unit menu screen. Awake binds each child button under ui_list/btn_group to the
 * OnClickButtonNN handler with the same number. Start sets the root title and refreshes the
 * badges. CheckNotiCount shows or hides the new-unit and collection counters. CheckEnchantEvent
 * places and toggles the event marker beside the enhance button, and asks for fresh event info
 * when the cached event dates no longer cover the current time. Each handler plays the touch sound
 * and asks the global navigation to load one unit sub-layer.
 */
using System;
using Beebyte.Obfuscator;
using UnityEngine;

/// <summary>
/// UI ユニット表示対応
/// </summary>
public class UIGNBUnit : UIGNBLayer
{
    /// <summary>
    /// Cached own Transform, set in Awake. CheckNotiCount and CheckEnchantEvent look up children
    /// through it, so they depend on Awake having run first.
    /// </summary>
    private Transform trans;

    /// <summary>
    /// コンポーネントの初期化
    /// </summary>
    private void Awake()
    {
        trans = transform;

        Transform trans_btns = trans.FindChild("ui_list/btn_group");

        for (int i = 0; i < trans_btns.childCount; ++i)
        {
            // The two-digit index makes names match the children and the handlers: i = 3 gives
            // "03", so btn_03 is bound to OnClickButton03. The handler is looked up by this
            // string, so a handler's name must stay in the OnClickButtonNN form.
            string index_text = string.Format("{0:00}", i);

            Transform btnTransform = trans_btns.FindChild("btn_" + index_text);
            // btn_05, which leads to sphere processing, is hidden here but still gets a click
            // trigger below.
            if (i == 5)
            {
                btnTransform.gameObject.SetActive(false);
            }
            // Indices with no matching btn_NN child are skipped.
            if (btnTransform != null)
            {
                UIEventTrigger trigger = btnTransform.gameObject.AddComponent<UIEventTrigger>();
                trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + index_text));
            }
        }
    }

    /// <summary>
    /// イベント開始
    /// </summary>
    private void Start()
    {
        // タイトル表示
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_unit", GNBTitleType.RootTitle);

        // 通知個数・強化イベント表示チェック
        CheckNotiCount();
        CheckEnchantEvent();
    }

    /// <summary>
    /// 通知個数表示
    /// </summary>
    private void CheckNotiCount()
    {
        UILabel noti = trans.FindChild("ui_list/btn_group/btn_06/noti_unit").GetComponent<UILabel>();
        var count = Singleton<DataManager>.Instance.AmountNewUnitCount();
        // The badge on btn_06, the owned-unit button, is shown only for a positive count, as plain
        // digits: 4 gives "4". Zero or less hides it.
        if (0 < count)
        {
            noti.gameObject.SetActive(true);
            noti.text = string.Format("{0}", count);
        }
        else
        {
            noti.gameObject.SetActive(false);
        }

        // ミニノベルコレクション の通知個数表示
        UILabel noticol = trans.FindChild("ui_list/btn_group/btn_08/noti_collection").GetComponent<UILabel>();
        // The collection button btn_08 follows the same rule, using the count of new mini novels.
        count = Singleton<DataManager>.Instance.GetNovelNewCount();
        if (0 < count)
        {
            noticol.gameObject.SetActive(true);
            noticol.text = string.Format("{0}", count);
        }
        else
        {
            noticol.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 強化イベントチェック
    /// </summary>
    private void CheckEnchantEvent()
    {
        DateTime now = Singleton<TimeManager>.Instance.Now;
        AppManager app = Singleton<AppManager>.Instance;
        GameObject eventVeil = trans.FindChild("ui_list/btn_group/btn_01/Label/event").gameObject;
        // While an enhance event is flagged, a current time before its begin date or after its end
        // date means the cached dates are stale. Event info is then requested from the server with
        // the progress indicator shown.
        if (app.EnchantEvent.is_event)
        {
            if ((app.EnchantEvent.begin_date > now) || (app.EnchantEvent.end_date < now))
            {
                ApiManager api = Singleton<ApiManager>.Instance;
                api.ShowProgress = true;
                StartCoroutine(api.ApiEventInfomation(
                (ApiHttpResult result) =>
                {
                    // The progress indicator is cleared first, so it goes away on every outcome.
                    // An HTTP failure then returns with no message, while an API error shows the
                    // API error popup, whose close does nothing more.
                    api.ShowProgress = false;
                    if (result.isHttpStatusError)
                    {
                        // 通信エラー
                        return;
                    }
                    if (result.isApiError)
                    {
                        // APIエラー
                        api.ShowApiErrorPopup(result, delegate (UIPopupBase popupBase) { return; });
                        return;
                    }
                    if (result.isSuccess)
                    {
                    }
                }));
            }
        }
        // Places the marker one unit to the right of its parent label's width, keeping y and z: a
        // width of 120 gives x = 121.
        Vector3 position = eventVeil.transform.localPosition;
        position.x = eventVeil.transform.parent.GetComponent<UILabel>().width + 1;
        eventVeil.transform.localPosition = position;

        // Visibility follows only is_event, not whether the current time lies between the event
        // dates.
        eventVeil.SetActive(app.EnchantEvent.is_event);
    }

    /// <summary>
    /// OnClickButtonチーム編成
    /// </summary>
    [SkipRename]
    private void OnClickButton00()
    {
        // Each of the nine handlers plays the same touch sound and then loads one unit sub-layer;
        // this one opens team formation.
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Team);
    }

    /// <summary>
    /// OnClickButton強化
    /// </summary>
    [SkipRename]
    private void OnClickButton01()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);
    }

    /// <summary>
    /// OnClick覚醒
    /// </summary>
    [SkipRename]
    private void OnClickButton02()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_OverLevelList);
    }

    /// <summary>
    /// OnClick進化
    /// </summary>
    [SkipRename]
    private void OnClickButton03()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_EvolutionList);
    }

    /// <summary>
    /// OnClick超進化
    /// </summary>
    [SkipRename]
    private void OnClickButton04()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MutationList);
    }

    /// <summary>
    /// OnClick球体加工
    /// </summary>
    [SkipRename]
    private void OnClickButton05()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sphere);
    }

    /// <summary>
    /// OnClick所持ユニット
    /// </summary>
    [SkipRename]
    private void OnClickButton06()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_List);
    }

    /// <summary>
    /// OnClick売却
    /// </summary>
    [SkipRename]
    private void OnClickButton07()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);
    }

    /// <summary>
    /// OnClickコレクション
    /// </summary>
    [SkipRename]
    private void OnClickButton08()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Collection);
    }
}
