/*
 * Builds the episode screen. It groups the loaded episode list by team and creates one expandable
 * team item in a table for each team that has episodes. It also moves a single shared chapter list
 * under whichever item is opened. Awake caches scene objects and the episode list. Start then
 * groups the data before building the items, and that order is required because LoadTeamList reads
 * divisionEpisodeList. Opening an item springs the panel so the item lands at the "position"
 * marker and disables scrolling. The item's tween-finish callback turns scrolling back on once the
 * chapter list is no longer active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIQuestEpisode : UIGNBLayer {

    #region Private Variable

    private GameObject prefabEpisodeTeamItem;
    private DataManager dataManager;

    private Transform trans_root;
    private UIPanel panel;
    private UIScrollView scrollView;
    private UITable ui_table;

    [SerializeField]
    private List<ApiEpisodeData> episodeList;
    [SerializeField]
    private List<List<ApiEpisodeData>> divisionEpisodeList;
    /// <summary>
    /// Clip offset saved when an item opens; its negation is used to spring back when the item
    /// closes.
    /// </summary>
    private Vector3 backupOffset;
    private Transform movePosition;

    private GameObject ui_chapter_list;
    private UIScrollView scrollView_chapter;
    private UIGridReuse contents;

    #endregion // Private Variable

    #region UnityEvent

    void Awake() {
        // UI 오브젝트 보관
        prefabEpisodeTeamItem = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_episode_team_item");
        dataManager = Singleton<DataManager>.Instance;
        dataManager.SelectedMode = SingleModeType.Episode;

        trans_root = transform;
        scrollView = trans_root.FindChild("ui_list").GetComponent<UIScrollView>();
        panel = scrollView.GetComponent<UIPanel>();
        ui_table = scrollView.transform.FindChild("ui_table").GetComponent<UITable>();

        episodeList = dataManager.GetEpisodeList();
        divisionEpisodeList = new List<List<ApiEpisodeData>>();
        movePosition = trans_root.FindChild("position");

        ui_chapter_list = trans_root.FindChild("ui_chapter_list").gameObject;
        scrollView_chapter = ui_chapter_list.FindChildGameObject("ui_scroll").GetComponent<UIScrollView>();
        contents = scrollView_chapter.transform.FindChild("contents").GetComponent<UIGridReuse>();
    }

    // Use this for initialization
    void Start() {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("episode", GNBTitleType.SubTitle);
        InitData();
        LoadTeamList();
    }
    #endregion // UnityEvent

    #region Private Function

    private void InitData() {
        // With no episodes nothing is grouped, and LoadTeamList still lays out an empty table.
        if (episodeList.Count > 0) {
            List<ExTeamData> teamList = dataManager.GetTeamDataList();
            for (int i = 0; i < teamList.Count; i++) {
                // An episode whose Team_ID matches no team in the team list is never shown.
                List<ApiEpisodeData> list = episodeList.FindAll(a => a.Team_ID == teamList[i].id);
                if (list.Count > 0) {
                    divisionEpisodeList.Add(list);
                }
            }
        }
    }

    private void LoadTeamList() {
        if (divisionEpisodeList.Count > 0) {
            for (int i = 0; i < divisionEpisodeList.Count; i++) {
                GameObject item = Instantiate(prefabEpisodeTeamItem) as GameObject;
                // Lets drags that start on an item scroll the parent list.
                item.AddComponent<UIDragScrollView>();
                UIEpisodeTeamItem teamItem = item.GetComponent<UIEpisodeTeamItem>();
                // Runs after the item's open or close tween, so the scroll lock can be lifted.
                teamItem.SetTweenFinish(() =>
                {
                    StartCoroutine(TweenFinish());
                });
                teamItem.onClickItem = OnClickEpisodeTeamItem;
                teamItem.EpisodeDataList = divisionEpisodeList[i];
                item.transform.parent = ui_table.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
            }
        }
        // Lays out all items once they are parented, then moves the scroll view back to its start.
        ui_table.Reposition();
        scrollView.ResetPosition();
    }

    private void OnClickEpisodeTeamItem(UIEpisodeTeamItem item) {
        // Current scroll position, taken as the negated clip offset.
        Vector3 pos = -panel.clipOffset;
        // Negated item position in the marker's local space. Adding it to pos springs the item
        // onto the marker.
        Vector3 clip = -movePosition.InverseTransformPoint(item.transform.position);
        if (!item.IS_OPEN) {
            backupOffset = clip;
            scrollView.enabled = false;
            // There is only one chapter list, so opening an item takes it away from any item that
            // held it before.
            ui_chapter_list.transform.parent = item.Add_Parent;
            ui_chapter_list.transform.localPosition = Vector3.zero;
            ui_chapter_list.transform.localScale = Vector3.one;
            item.SetChapterList(contents);
            ui_chapter_list.SetActive(true);
        }
        else {
            // Undoes the opening move. If opening used clip (0,120,0), closing springs by
            // (0,-120,0) from the then-current position.
            clip = -backupOffset;
        }
        SpringPanel.Begin(panel.cachedGameObject, pos + clip, 8f);
    }

    private IEnumerator TweenFinish() {
        // Waits one frame so the chapter list's active state has settled before it is checked.
        yield return null;
        if (!ui_chapter_list.activeInHierarchy) {
            scrollView.enabled = true;
        }
        yield break;
    }

    #endregion // Private Function

}
