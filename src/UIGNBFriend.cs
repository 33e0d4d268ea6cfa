/*
 * Root friend menu with navigation buttons, badge counts for new friends and new requests, and an
 * optional event banner. Awake wires the buttons, hides both badges and starts loading the first
 * friend banner. Start fills the badges from DataManager when a friend list is already held, and
 * otherwise fetches it first. OnDestroy releases the downloaded banner texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGNBFriend : UIGNBLayer {

    private List<ApiUserFriend>     userFriendList = null;
    private List<ApiUserFriend>     userFriendRequestList = null;

    private UILabel friendcount = null;
    private UILabel requestcount = null;

    private UITexture ui_event_banner = null;

    private void Awake()
    {
        Transform trans = transform;

        Transform group = trans.FindChild("btn_group");

        friendcount = trans.FindChild("friendcount").GetComponent<UILabel>();
        requestcount = trans.FindChild("requestcount").GetComponent<UILabel>();
        ui_event_banner = trans.FindChild("ui_event_banner").GetComponent<UITexture>();

        friendcount.gameObject.SetActive(false);
        requestcount.gameObject.SetActive(false);

        FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;

        // Buttons are found by the names btn_00, btn_01 and so on up to childCount - 1; with four
        // children that is btn_00 to btn_03, and any missing name is skipped.
        for (int buttonIndex = 0; buttonIndex < group.childCount; buttonIndex++)
        {
            string num = string.Format("{0:00}", buttonIndex);
            Transform btn = group.FindChild("btn_" + num);
            if (btn != null)
            {
                if (buttonIndex == 0)
                {
                    btn.gameObject.SetActive(false);//맨처음 친구코드검색 비공개
                }

                UIEventTrigger et = btn.gameObject.AddComponent<UIEventTrigger>();
                // The handler is looked up by method name, so OnClickButton00 to OnClickButton03
                // must keep these exact names.
                et.onClick.Add(new EventDelegate(this, "OnClickButton" + num));
            }
        }

        userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
        userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();

        // ---------이벤트 배너
        AppManager app = Singleton<AppManager>.Instance;

        //표시할 이벤트 배너가 없음
        if (null == app.bannerFriendList || 0 == app.bannerFriendList.Count)
        {
            ui_event_banner.gameObject.SetActive(false);
        }
        else
        {
            ui_event_banner.gameObject.SetActive(true);

            // Only the first friend banner is shown, and OnClickEventBanner acts on that same
            // entry.
            ApiBannerData banner = app.bannerFriendList[0];
            app.LoadFromCacheOrDownload(banner.resource_url, (_WWW) =>
            {
                // The null check covers a download that finishes after this layer is destroyed,
                // since Unity compares destroyed components equal to null.
                if (string.IsNullOrEmpty(_WWW.error) && ui_event_banner != null)
                {
                    ui_event_banner.mainTexture = _WWW.texture;
                }
                _WWW.Dispose();
                _WWW = null;
            });
        }
    }

    private void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("helper_type_friend", GNBTitleType.RootTitle);

        // A list already held by DataManager skips the fetch and shows the counts at once.
        if (null != userFriendList)
        {
            ListCountingSetting();
        }
        else
        {
            LoadUserFriendList();    
        }
    }

    /// <summary>
    /// The texture from the download is a new object, so it is destroyed here to free it along with
    /// the layer.
    /// </summary>
    private void OnDestroy()
    {
        if(ui_event_banner.mainTexture != null)
        {
            Destroy(ui_event_banner.mainTexture);
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    void OnClickButton00()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Invite);
    }

    [Beebyte.Obfuscator.SkipRename]
    void OnClickButton01()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Search);
    }

    [Beebyte.Obfuscator.SkipRename]
    void OnClickButton02()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_List);
    }

    [Beebyte.Obfuscator.SkipRename]
    void OnClickButton03()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Request_List);
    }

    private void OnClickEventBanner()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        AppManager app = Singleton<AppManager>.Instance;
        if (null != app.bannerFriendList && 0 < app.bannerFriendList.Count)
        {
            ApiBannerData banner = app.bannerFriendList[0];
            AppManager.BannerActionHandle(banner.type_id, banner.action_uri);
        }
    }

    private void ListCountingSetting()
    {
        int countNumber = Singleton<DataManager>.Instance.AmountNewFriendCount();

        // A badge is shown only when its count is above zero; nothing here hides it again, so it
        // relies on Awake having hidden it.
        if (countNumber > 0)
        {
            friendcount.gameObject.SetActive(true);
            friendcount.text = string.Format("{0:N0}", countNumber);
        }

        countNumber = Singleton<DataManager>.Instance.AmountNewFriendRequestCount();

        if (countNumber > 0)
        {
            requestcount.gameObject.SetActive(true);
            requestcount.text = string.Format("{0:N0}", countNumber);
        }
    }

    private void LoadUserFriendList()
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        // Success rereads both lists and fills the badges; an HTTP error leaves the badges hidden
        // without any message.
        StartCoroutine(apiManager.ApiGetUserFriendList(result =>
        {
            apiManager.ShowProgress = false;

            if (result.isSuccess)
            {
                userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
                userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();
                ListCountingSetting();
            }
            else if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result);
            }
        }));
    }
}
