/*
 * A popup that lists entries from DebugLog.logDataList, with toggle buttons for logs, warnings and
 * everything else. OnAwake caches the widgets and wires the handlers. OnStart paints the toggles
 * and calls LoadLogData. LoadLogData recounts each category, rebuilds a filtered copy sorted
 * newest first, and hands its count and OnMakeReuseCell to UIGridReuse. The grid then asks
 * OnMakeReuseCell for each row it displays, passing a recycled cell or null. Clicking a row fills
 * and opens the detail panel, and clicking that panel's background hides it again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPopupDebugLog : UIPopupBase
{
    GameObject prefab_item;
    UIGridReuse ui_grid;
    UIScrollView ui_scroll_view;

    UISprite btn_log;
    UISprite btn_warning;
    UISprite btn_error;

    /// <summary>
    /// By default logs and errors are shown and warnings are hidden, because on_warning starts
    /// false.
    /// </summary>
    public bool on_log = true;
    public  bool on_warning;
    public bool on_error = true;

    UILabel ui_count_log;
    UILabel ui_count_warning;
    UILabel ui_count_error;

    /// <summary>
    /// A filtered, sorted copy of the shared list; the indexes the grid passes to OnMakeReuseCell
    /// refer to this list, so it is rebuilt before every InitGrid.
    /// </summary>
    private List<DebugLogData> logDataList = new List<DebugLogData>();

    private GameObject ui_detail;
    private UILabel ui_log_detail;

    /// <summary>
    /// Pushes the popup by prefab name and casts the result; the cast throws if that prefab's popup
    /// is a different type.
    /// </summary>
    public static UIPopupDebugLog ShowDebugLog()
    {
        return (UIPopupDebugLog)UIPopupBase.Push("ui_popup_debug_log");
    }

    protected override void OnAwake()
    {
        prefab_item = ResourceHelper.LoadPrefab("prefabs/Common/ui_logview_item");

        var trans = transform;

        ui_grid = trans.FindChild("ui_list/ui_scroll/grid").GetComponent<UIGridReuse>();
        ui_scroll_view = trans.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();


        var button = trans.FindChild("btn_close").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickBtnClose));

        button = trans.FindChild("ui_toolbar/btn_clear").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickBtnClear));

        btn_log = trans.FindChild("ui_toolbar/btn_log").GetComponent<UISprite>();
        btn_warning = trans.FindChild("ui_toolbar/btn_warning").GetComponent<UISprite>();
        btn_error = trans.FindChild("ui_toolbar/btn_error").GetComponent<UISprite>();

        // The toggles use UIEventListener, so their handlers receive the clicked GameObject.
        UIEventListener.Get(btn_log.gameObject).onClick = OnClickBtnLog;
        UIEventListener.Get(btn_warning.gameObject).onClick = OnClickBtnWarning;
        UIEventListener.Get(btn_error.gameObject).onClick = OnClickBtnError;

        // The count labels sit inside the toggle buttons and show totals even for categories that
        // are switched off.
        ui_count_log = trans.FindChild("ui_toolbar/btn_log/Label").GetComponent<UILabel>();
        ui_count_warning = trans.FindChild("ui_toolbar/btn_warning/Label").GetComponent<UILabel>();
        ui_count_error = trans.FindChild("ui_toolbar/btn_error/Label").GetComponent<UILabel>();

        ui_detail = trans.FindChild("ui_detail").gameObject;

        ui_log_detail = trans.FindChild("ui_detail/ui_list/ui_log_detail").GetComponent<UILabel>();

        // A click on the detail background is the only handler shown that hides the detail panel.
        UIEventListener.Get(trans.FindChild("ui_detail/ui_bg").gameObject).onClick = OnClickLogDetailBG;
    }

    protected override void OnStart()
    {
        SetColorOnOff(btn_log, on_log);
        SetColorOnOff(btn_warning, on_warning);
        SetColorOnOff(btn_error, on_error);

        LoadLogData();
    }

    /// <summary>
    /// A null reuseCell means the grid has no cell to recycle, so a new row is created. Otherwise
    /// an existing row is rebound to the new index.
    /// </summary>
    public GameObject OnMakeReuseCell(GameObject reuseCell, int index)
    {
        if(reuseCell == null)
        {
            reuseCell = GameObject.Instantiate(ResourceHelper.LoadPrefab("prefabs/Common/ui_logview_item"));
            // Only new cells get UIDragScrollView, so a drag that starts on a row still scrolls
            // the list.
            reuseCell.AddComponent<UIDragScrollView>();
        }

        var item = reuseCell.GetComponent<UILogViewItem>();
        // The index must be below logDataList.Count, the count given to InitGrid; the record and
        // handler are reassigned every time, so a recycled row never keeps old data.
        item.debugLog = logDataList[index];
        item.onClick = OnClickLogItem;

        return reuseCell;
    }

    private void LoadLogData()
    {
        // Clear is called before any filter, so each call builds the list from scratch.
        logDataList.Clear();
        // Where is lazy: Count and AddRange each enumerate the shared list again. Counts are
        // computed even for hidden categories.
        var tempDataList = DebugLog.logDataList.Where(item => item.logType == LogType.Log);
        ui_count_log.text = tempDataList.Count().ToString();
        if (on_log)
            logDataList.AddRange(tempDataList);

        tempDataList = DebugLog.logDataList.Where(item => item.logType == LogType.Warning);
        ui_count_warning.text = tempDataList.Count().ToString();
        if (on_warning)
            logDataList.AddRange(tempDataList);

        // The third category is everything that is neither Log nor Warning, matching the red tint
        // in UILogViewItem.
        tempDataList = DebugLog.logDataList.Where(item => item.logType != LogType.Log && item.logType != LogType.Warning);
        ui_count_error.text = tempDataList.Count().ToString();
        if (on_error)
            logDataList.AddRange(tempDataList);

        // Newest first. For example, a log at tick 100 and an error at tick 200 list the error
        // first. Ties keep the Log, Warning, Error order from above, because the sort is stable.
        logDataList = logDataList.OrderByDescending(item => item.tickTime).ToList();

        // The grid is reinitialized with the new count, so a list shrunk by a filter or by Clear
        // drops the extra rows.
        ui_grid.InitGrid(logDataList.Count, OnMakeReuseCell);
    }

    void OnClickLogItem(UILogViewItem item)
    {
        ui_detail.SetActive(true);
        // For example, this shows "[Error]" followed by the message, a blank line, then the stack
        // trace.
        ui_log_detail.text = string.Format("[{0}]{1}\r\n\r\n{2}",item.debugLog.logType , item.debugLog.message, item.debugLog.stackTrace);
    }

    void OnClickLogDetailBG(GameObject go)
    {
        ui_detail.SetActive(false);
    }

    void OnClickBtnClose()
    {
        UIPopupBase.Pop(this);
    }

    void OnClickBtnClear()
    {
        // This empties the shared static list itself, not just the view; the reload then shows
        // zero counts and an empty grid.
        DebugLog.logDataList.Clear();
        LoadLogData();
    }

    void OnClickBtnLog(GameObject go)
    {
        // Each toggle flips its flag, repaints its button and rebuilds the list, so the filter
        // applies at once.
        on_log = !on_log;
        SetColorOnOff(btn_log, on_log);
        LoadLogData();
    }

    void OnClickBtnWarning(GameObject go)
    {
        on_warning = !on_warning;
        SetColorOnOff(btn_warning, on_warning);
        LoadLogData();
    }

    void OnClickBtnError(GameObject go)
    {
        on_error = !on_error;
        SetColorOnOff(btn_error, on_error);
        LoadLogData();
    }

    void SetColorOnOff(UIWidget widget, bool is_on)
    {
        // On is a lighter grey of about 0.41 per channel, and off is a darker grey of about 0.24.
        if (is_on)
        {
            widget.color = new Color(0.40784314f, 0.40784314f, 0.40784314f);
        }
        else
        {
            widget.color = new Color(0.23529412f, 0.23529412f, 0.23529412f);
        }
    }
}
