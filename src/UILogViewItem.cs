/*
 * One row of the log list. Awake looks up three child widgets by name. Assigning debugLog pushes
 * the record into the label and the icon tint. NGUI clicks are forwarded through onClick, and
 * SetBoxColor alternates the row background.
 */
using System;
using UnityEngine;

public class UILogViewItem : MonoBehaviour
{
    private UISprite ui_icon;
    private UISprite ui_box;
    private UILabel  ui_message;

    private DebugLogData debugLogData;

    /// <summary>
    /// The setter calls ApplyData at once, so it must run after Awake has resolved the child
    /// widgets.
    /// </summary>
    public DebugLogData debugLog
    {
        get 
        {
            return debugLogData;
        }

        set
        {
            debugLogData = value;
            ApplyData();
        }
    }

    public Action<UILogViewItem> onClick;

	void Awake()
    {
        var trans = transform;
        // The children ui_icon, ui_box and ui_message must exist; otherwise GetComponent is called
        // on a null Transform.
        ui_icon = trans.FindChild("ui_icon").GetComponent<UISprite>();
        ui_box = trans.FindChild("ui_box").GetComponent<UISprite>();
        ui_message = trans.FindChild("ui_message").GetComponent<UILabel>();
    }

    /// <summary>
    /// The row reports itself, which lets the popup read the record through item.debugLog.
    /// </summary>
    void OnClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    void ApplyData()
    {
        // A null record blanks the text and the sprite name but leaves the previous icon color.
        if (debugLogData == null)
        {
            ui_message.text = string.Empty;
            ui_icon.spriteName = string.Empty;
        }
        else
        {
            ui_message.text = debugLogData.message;

            if (debugLogData.logType == LogType.Log)
            {
                ui_icon.color = Color.white;
            }
            else if(debugLogData.logType == LogType.Warning)
            {
                ui_icon.color = Color.yellow;
            }
            else
            {
                // Every type other than Log and Warning, such as Error, Assert or Exception, is
                // tinted red.
                ui_icon.color = Color.red;
            }
        }
    }

    public void SetBoxColor(int colorType)
    {
        // Even values give a blue tone and odd values give the same components swapped into
        // orange; negative odd values give a remainder of -1, so they also take the orange branch.
        if (colorType % 2 == 0)
        {
            ui_box.color = new Color(0.38039216f, 0.60784316f, 0.7372549f);
        }
        else
        {
            ui_box.color = new Color(0.7372549f, 0.60784316f, 0.38039216f);
        }
    }
}
