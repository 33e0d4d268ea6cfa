/*
 * Lists restorable accounts in a scrolling grid, one row per account, sorted from highest rank
 * down, and records the first checked row as SelectedInfo when OK is pressed. Each row is a cloned
 * hidden template with a nested component added at runtime to hold its data and toggle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPopupRestoreList : UIPopupBase
{
    class UIPopupRestoreListItem : MonoBehaviour
    {
        UIToggle ui_toggle;
        UILabel ui_id;
        UILabel ui_nickname;
        UILabel ui_rank;

        public ApiRestoreAccountInfo account_info;
        /// <summary>
        /// Reads the row's toggle directly; the value is only valid after Awake has found the
        /// toggle.
        /// </summary>
        public bool Selected { get { return ui_toggle.value; } }

        void Awake()
        {
            var trans = transform;
            ui_toggle = trans.FindChild("checkbox/box").GetComponent<UIToggle>();
            ui_id = trans.FindChild("game_id").GetComponent<UILabel>();
            ui_nickname = trans.FindChild("nickname").GetComponent<UILabel>();
            ui_rank = trans.FindChild("rank").GetComponent<UILabel>();
        }

        /// <summary>
        /// アイテムのデータをセット
        /// </summary>
        /// <param name="info"></param>
        public void SetData(ApiRestoreAccountInfo info)
        {
            account_info = info;
            SetData(account_info.user_oid, account_info.nickname, account_info.rank);
        }

        /// <summary>
        /// ゲームID、ニックネーム、ランクをセット
        /// </summary>
        void SetData(long game_id, string nickname, int user_rank)
        {
            // The "N0" format adds group separators, so 1234567 prints as "1,234,567" in an
            // English culture.
            ui_id.text = game_id.ToString("N0");
            ui_nickname.text = nickname;
            ui_rank.text = user_rank.ToString();
        }
    }

    private GameObject prefab_item;
    private UIScrollView ui_scroll;
    private UIGrid ui_grid;

    public ApiRestoreAccountInfo SelectedInfo;

    List<UIPopupRestoreListItem> restoreItemList = new List<UIPopupRestoreListItem>();

    protected override void OnAwake()
    {
        Init();
    }

    protected override void OnStart()
    {
    }

    /// <summary>
    /// The lookup runs once; it is called from both OnAwake and SetRestoreListData so the list can
    /// be filled before Awake has run.
    /// </summary>
    void Init()
    {
        if (ui_scroll == null)
        {
            var trans = transform;
            ui_scroll = trans.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
            ui_grid = trans.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGrid>();
            prefab_item = trans.FindChild("ui_list/ui_item").gameObject;
            prefab_item.SetActive(false);
        }
    }

    void ClearListData()
    {
        SelectedInfo = null;
        restoreItemList.Clear();

        var trans = ui_grid.transform;
        for (int i = trans.childCount - 1; i >= 0; --i)
            NGUITools.Destroy(trans.GetChild(i).gameObject);

        // Unity destroys objects at the end of the frame, so the old rows are detached now to keep
        // the grid's reposition from counting them.
        trans.DetachChildren();
    }

    public void SetRestoreListData(List<ApiRestoreAccountInfo> restoreList)
    {
        Init();
        ClearListData();

        if (restoreList != null)
        {
            // ランク順でソート
            restoreList.Sort((a, b) => { return b.rank.CompareTo(a.rank); });

            for (int i = 0; i < restoreList.Count; ++i)
            {
                var go = NGUITools.AddChild(ui_grid.gameObject, prefab_item);
                go.SetActive(true);
                var item = go.AddComponent<UIPopupRestoreListItem>();
                item.SetData(restoreList[i]);

                restoreItemList.Add(item);
            }
        }

        ui_grid.Reposition();
        ui_scroll.ResetPosition();
    }

    public void OnClickCancel()
    {
        OnPopupBtnSound();
        OnPopupCancel();
    }

    public void OnClickOK()
    {
        for (int i = 0; i < restoreItemList.Count; ++i)
        {
            // Takes the first checked row; if none is checked, SelectedInfo stays null from
            // ClearListData.
            if (restoreItemList[i].Selected)
            {
                SelectedInfo = restoreItemList[i].account_info;
                break;
            }
        }
        OnPopupBtnSound();
        OnPopupOk();
    }
}
