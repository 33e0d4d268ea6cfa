/*
 * Shows the cut scene's dialogue log as a scrolling list. SetLogDataList stores the list and
 * rebuilds the items at once, cloning the hidden ui_log_item template under the table for each
 * entry. Speaker names alternate between green and blue whenever the speaker changes, and the
 * close button plays a touch sound and closes through OnPopupOk.
 */
using System.Collections.Generic;
using UnityEngine;

/** <summary>
 * 스토리 로그 팝업 클래스
 * </summary>
 */
public class UIPopupCutSceneLog : UIPopupBase
{
	private GameObject prefab_log_item;
    private UIScrollView ui_scroll;
    private UITable ui_table;
    private UIScrollBar ui_scrollbar;

    private List<CutSceneLogData> wordLogDataList;

    /// <summary>
    /// RGB 168,255,0 and 38,156,255 scaled to the 0 to 1 range that Color uses.
    /// </summary>
    private Color color_green = new Color(168f / 255f, 1f, 0f);
    private Color color_blue = new Color(38f / 255f, 156f / 255f, 1f);

    protected override void OnAwake()
	{		
		Transform trans = this.transform;
		ui_scroll = trans.FindChild("ui_scroll").GetComponent<UIScrollView>();
		ui_table = trans.FindChild("ui_scroll/ui_table").GetComponent<UITable>();
        ui_scrollbar = trans.FindChild("ui_scrollbar").GetComponent<UIScrollBar>();

        FGEventListener.Get(trans.FindChild("btn_close").gameObject).onClick = OnClickClose;
        
        this.prefab_log_item = trans.FindChild("ui_log_item").gameObject;
        // The template stays inactive so only its clones show.
        prefab_log_item.SetActive(false);
	}

    protected override void OnStart()
    {
        if (this.popupRoot != null)
        {
            // A dark backdrop, alpha 240/255, set only when the popup has a root.
            this.BGColor = new Color(1f / 255f, 23f / 255f, 39f / 255f, 240f / 255f);
        }
    }

    // 닫기 버튼
    private void OnClickClose()
    {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        OnPopupOk();
    }

    // 로그 데이터 보관
    public void SetLogDataList(List<CutSceneLogData> logList)
    {
        this.wordLogDataList = logList;
        LoadDataList();
    }

    // 로그 데이터 재생산
    void LoadDataList()
    {
        Transform trans = this.ui_table.transform;
        // Unity destroys objects at the end of the frame, so DetachChildren takes the old items
        // off the table at once and Reposition lays out only the new ones.
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            NGUITools.Destroy(trans.GetChild(i).gameObject);
        }
        trans.DetachChildren();

        if (this.wordLogDataList != null)
        {
            string name = null;
            bool is_green = false;
            Color active_color = this.color_green;

            for (int i = 0; i < this.wordLogDataList.Count; i++)
            {
                var item = this.wordLogDataList[i];

                GameObject obj = NGUITools.AddChild(ui_table.gameObject, prefab_log_item);		
				obj.SetActive (true);
				obj.name = string.Format ("item_{0}", i);
				Transform item_trans = obj.transform;
                UISprite ui_bg = obj.GetComponent<UISprite>();

                UISprite ui_arrow = item_trans.FindChild("ui_arrow").GetComponent<UISprite>();
                UILabel ui_word_name = item_trans.FindChild("ui_name").GetComponent<UILabel>();
                UILabel ui_word_text = item_trans.FindChild("ui_word").GetComponent<UILabel>();

                // name holds the previous speaker and starts null, so the first entry turns green;
                // speakers A, A, B, A give green, green, blue, green.
                if (!item.name.Equals(name))
                {
                    is_green = !is_green;
                }


                if (is_green)
                {
                    ui_arrow.color = this.color_green;
                    ui_word_name.color = this.color_green;
                }
                else
                {
                    ui_arrow.color = this.color_blue;
                    ui_word_name.color = this.color_blue;
                }


                ui_word_name.text = item.name;
                ui_word_text.text = item.word;

                // The background's anchors are recomputed after the label text is set, so they
                // follow the new text.
                ui_bg.ResetAnchors();
                ui_bg.UpdateAnchors();

                name = item.name;
            }                    

        }
        ui_table.Reposition();
        ui_scroll.ResetPosition();
        // When the list is taller than the view, the scroll bar is set to 1, its end value.
        if (ui_scroll.shouldMoveVertically)
        {
            ui_scrollbar.value = 1.0f;
        }
    }
}

// 로그 데이터 양식
[System.Serializable]
public class CutSceneLogData
{
    public string name;
    public string word;

    public CutSceneLogData(string name, string word)
    {
        this.name = name;
        this.word = word;
    }
}
