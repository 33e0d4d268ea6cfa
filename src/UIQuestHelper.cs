/*
 * Lists helper candidates for the next quest or battle. They are fetched from the API and shown in
 * a reusable grid, with completed-friend entries first. The list loads in Awake only when this
 * layer was the one requested at scene load, and again after a fade-in or slide-in. In both cases
 * it loads only while fewer than ten helpers are held. Picking a helper stores its character in
 * DataManager and opens team selection for either battle or quest. Going back returns to play-type
 * selection or to the episode stage list, depending on play mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIQuestHelper : UIGNBLayer
{

    #region Private Variable

    /// <summary>
    /// Template for new cells, picked on first use from the cache child or loaded from resources.
    /// </summary>
    private GameObject prefabHelperUnit;
    private Transform transUnitCache;

    private UIScrollView ui_scroll;
    private UIGridReuse ui_grid;

    private ApiManager apiManager;

    private List<ApiUserFriend> userHelperList;

    private bool is_load_list;
    #endregion // Private Variable

    #region UnityEvent

    void Awake()
    {
        apiManager = Singleton<ApiManager>.Instance;
        Transform trans_root = transform;
        ui_scroll = trans_root.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
        ui_grid = trans_root.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGridReuse>();

        transUnitCache = trans_root.FindChild("ui_list/ui_unit_cache");
        transUnitCache.gameObject.SetActive(false);

        ui_grid.ClearGrid();
        // Resets the requested layer so later scene loads do not reopen this layer.
        if (MainGNBScene.loadGNBLayer == GNBLayerMode.Quest_Helper)
        {
            MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
            if (!IsHelperListCheck())
            {
                LoadUserHelperList();
            }
        }
    }

    public override UIGNBLayer OnGNBLayerBack()
    {
        DataManager datamanager = Singleton<DataManager>.Instance;

        if (datamanager.SelectedPlayMode == GamePlayMode.MultiBattleMode)
        {
            UIGamePlayType gamePlaySelect = (UIGamePlayType)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.GamePlay_Type_Select);
        }
        else
        {
            ExEpisodeStage epsoideStage = datamanager.GetExportEpisodeStageByStageID(datamanager.SelectedStageId);
            // A stage that is not an episode stage falls back to the default back behaviour.
            if (epsoideStage == null) {
                return base.OnGNBLayerBack();
            }
            UIQuestEpisodeCharacter characterList = (UIQuestEpisodeCharacter)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_EpisodeCharacterList);
            // Hands the stage list of the unit that unlocks this stage to the returned layer,
            // which needs it before its Start.
            characterList.SetEpisodeData(datamanager.GetExportEpisodeStageListByUnitID(epsoideStage.unlock_unit_id));
        }

        // Returns null because navigation was already done here.
        return null;
    }

    public override void OnGNBLayerInit()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_helper_select", GNBTitleType.SubTitle);
    }

    public override LayerBGType GetLayerBGType() {
        return LayerBGType.BG_Quest;
    }

    public override void OnGNBFadeMode(GNBFadeMode fadeMode, float delay, System.Action onFinished)
    {
        // Wraps onFinished so the list loads after the base fade completes, and the caller's
        // callback still runs afterwards.
        base.OnGNBFadeMode(fadeMode, delay, () =>
        {
            if (fadeMode == GNBFadeMode.FadeIn || fadeMode == GNBFadeMode.SlideInLeft)
            {
                if (!IsHelperListCheck())
                {
                    LoadUserHelperList();
                }
            }
            if (onFinished != null)
                onFinished();
        });
    }

    #endregion // UnityEvent

    #region Private Function

    private void LoadUserHelperList()
    {
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiGetUserHelperList((result) => {
            apiManager.ShowProgress = false;
            if (result.isSuccess) {
                is_load_list = true;
                LoadScrollList();
            }
            else if (result.isHttpStatusError) {
                // Only in tutorial mode do failures retry: at once for HTTP errors, and after the
                // error popup closes for API errors.
                if (Singleton<DataManager>.Instance.IsTutorialMode) {
                    LoadUserHelperList();
                }
            }
            else if (result.isApiError) {
                apiManager.ShowApiErrorPopup(result, (popupBase) =>
                {
                    if (Singleton<DataManager>.Instance.IsTutorialMode) {
                        LoadUserHelperList();
                    }
                });
            }
        }));
    }

    private bool IsHelperListCheck()
    {
        if (userHelperList == null)
        {
            return false;
        }
        // Fewer than ten entries, including an empty list, counts as not loaded and triggers a
        // fetch.
        if (userHelperList.Count < 10)
        {
            return false;
        }
        return true;
    }

    private void LoadScrollList() {
        userHelperList = Singleton<DataManager>.Instance.GetUserHelperList();
        userHelperList.Sort(CompareHelper);
        ui_grid.InitGrid(userHelperList.Count, OnMakeReuseCell);
    }

    /// <summary>
    /// Compares y to x so that Complete (1) sorts before others (0). With x Complete and y not,
    /// 0.CompareTo(1) is -1, so x comes first. List.Sort is unstable, so order within each group is
    /// not kept.
    /// </summary>
    private int CompareHelper(ApiUserFriend x, ApiUserFriend y) {
        int b = x.status == FriendStatus.Complete ? 1 : 0;
        return (y.status == FriendStatus.Complete ? 1 : 0).CompareTo(b);
    }

    private GameObject OnMakeReuseCell(GameObject reuseCell, int index) {
        // A null cell means the grid needs a new one; otherwise the given cell is rebound to the
        // new index.
        if (reuseCell == null) {
            if (prefabHelperUnit == null) {
                if (transUnitCache.childCount > 0) {
                    prefabHelperUnit = transUnitCache.GetChild(0).gameObject;
                }
                else {
                    prefabHelperUnit = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_helper_unit");
                }
            }
            reuseCell = Instantiate(prefabHelperUnit);
        }
        UIHelperUnit item = reuseCell.GetComponent<UIHelperUnit>();
        item.onClick = OnClickHelperUnit;
        // Index comes from the grid, which was sized from this same list in LoadScrollList.
        item.userFriend = userHelperList[index];
        return reuseCell;
    }
    
    private void OnClickHelperUnit(UIHelperUnit item) {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        // Stamps the friend's oid onto the chosen character before it is stored as the friend
        // character.
        item.userCharacter.UserUnit.user_oid = item.userFriend.friend_oid;
        Singleton<DataManager>.Instance.SetFriendCharacter(item.userCharacter);
        if(Singleton<DataManager>.Instance.SelectedPlayMode == GamePlayMode.MultiBattleMode)
            UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Battle_SelectTeam);
        else
            UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Team);
    }

    #endregion // Private Function
}
