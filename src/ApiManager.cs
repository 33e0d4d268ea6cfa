/*
 * Sends game commands to one JSON endpoint and turns the replies into client state. Each Api
 * method builds its parameters with CreateCommandParam, CreateDefaultParam or CreateDeviceParam
 * and passes the serialized text to HttpRequestEncrypt. HttpRequestEncrypt encrypts the text, runs
 * HttpRequest, decrypts and parses the reply in ApiResultDecrypt, and then calls the method's own
 * handler. Handlers copy reply tables into AppManager and DataManager before they invoke the
 * caller's callback. The endpoint and help host are static fields: Init sets them through
 * InitType, and SetServerInfoLine, SetServerHelpInfo or a successful ApiGameVersion can replace
 * them later.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// Limit passed to FGTimeOut.isTimeout on every frame of HttpRequest. When it trips, the
    /// request ends with code 408 and the message Request Timeout.
    /// </summary>
    public const float ApiRequestTimeout = 30.0f;
    public const float ApiDownloadTimeout = 15.0f;

    /// <summary>
    /// Static, so every caller shares it. InitType sets the default, and SetServerInfoLine replaces
    /// it together with FGSERVERURL.
    /// </summary>
    public static ServerType serverType { get; set; }

    /// <summary>
    /// Full URL that every Api method posts to. SetServerInfoLine builds it by appending
    /// /json_protocol.aspx to the given server address.
    /// </summary>
    public static string FGSERVERURL;
    /// <summary>
    /// Host prefix for every help, notice, invite, coupon and support URL built by the static URL
    /// members. It is updated from the version reply's help_page_url.
    /// </summary>
    private static string HELPSERVERHOST;

    /// <summary>
    /// Singleton references cached by Init. They stay null until Init runs, so no request, handler
    /// or popup may run before it.
    /// </summary>
    private AppManager appManager;
    private DataManager dataManager;
    private NativeManager nativeManager;

    /// <summary>
    /// Serialized so it appears in the Unity inspector. The sync_result block of every decrypted
    /// reply is merged into this one object. The achievement, attendance, friend, postbox and
    /// collection list requests each clear their own flag after reloading.
    /// </summary>
    [SerializeField]
    private ApiSyncResult syncResult = new ApiSyncResult();

    /// <summary>
    /// Current progress popup, or null when none is shown. Only the ShowProgress setter pushes and
    /// pops it.
    /// </summary>
    private UIPopupBase popupProgress;
    private bool show_progress;

    /// <summary>
    /// Optional observer for every encrypted request. It is called with the plain request text and
    /// the result, before the caller's callback runs.
    /// </summary>
    private ApiResultDelegate onApiResultDelegate;

    /// <summary>
    /// Count of consecutive failed transfers. HttpRequest adds one on a timeout or transport error
    /// and resets it to 0 on any completed transfer. For example, two timeouts followed by a
    /// success leave it at 0.
    /// </summary>
    public int error_count { get; set; }
    /// <summary>
    /// When true, HttpRequestEncrypt shows the connection-failure popup for network errors and
    /// holds back the callback until the popup is closed. Init turns it on.
    /// </summary>
    public bool use_error_popup { get; set; }

    /// <summary>
    /// Setting true pushes one progress popup with no tween, and later true values reuse it.
    /// Setting false pops the held popup and clears the reference, so the next true pushes a new
    /// one.
    /// </summary>
    public bool ShowProgress
    {
        get { return show_progress; }
        set
        {
            show_progress = value;
            if (show_progress == true)
            {
                if (popupProgress == null)
                {
                    popupProgress = UIPopupBase.Push("ui_popup_progress");
                    popupProgress.popupTween = UIPopupTween.None;
                }
            }
            else
            {
                UIPopupBase.Pop(popupProgress);
                popupProgress = null;
            }
        }
    }

    public ApiSyncResult SyncResult
    {
        get { return syncResult; }
    }

    public ApiResultDelegate OnApiResultDelegate
    {
        get { return onApiResultDelegate; }
        set { onApiResultDelegate = value;}
    }


    //====================================================================================================
    // ### ApiManager?  ###
    //====================================================================================================
    //! Init.
    public override void Init()
    {
        // These references are read by every handler and popup builder, so they must be cached
        // before the first request.
        appManager = Singleton<AppManager>.Instance;
        dataManager = Singleton<DataManager>.Instance;
        nativeManager = Singleton<NativeManager>.Instance;

        // Must run before any request, so that FGSERVERURL and HELPSERVERHOST hold their defaults.
        InitType();

        use_error_popup = true;
    }

    private void InitType()
    {
        // These defaults apply until SetServerInfoLine and SetServerHelpInfo are called with the
        // selected server's addresses.
        serverType = ServerType.KoreaRealServer;
        FGSERVERURL = "http://game.example/json_protocol.aspx";
        HELPSERVERHOST = "http://help.example";
    }

    /// <summary>
    /// 서버 선택 페이지에서 접속할 서버의 정보가 얻어온 뒤에 해당 url을 ApiManager에 등록
    /// </summary>
    public void SetServerInfoLine(ServerType stype, string server_url)
    {
        // server_url should carry no trailing slash. An address of the form host gives
        // host/json_protocol.aspx, while host/ would give a double slash before the page name.
        serverType = stype;
        FGSERVERURL = string.Format("{0}/json_protocol.aspx", server_url);
    }

    /// <summary>
    /// Replaces the host used by every URL member of this class. ApiGameVersion calls it with the
    /// help_page_url from the version table.
    /// </summary>
    public void SetServerHelpInfo(string help_url)
    {
        HELPSERVERHOST = help_url;
    }

    //====================================================================================================
    // ### Api View ###
    //====================================================================================================

    private void ShowNetworkErrorPopup(FGHttpResult httpResult, DelegateVoid onComplete)
    {
        // Forwards the result's code and message to the overload below.
        ShowNetworkErrorPopup(httpResult.errorCode, httpResult.errorMsg, onComplete);
    }

    private void ShowNetworkErrorPopup(int err_code, string err_msg, DelegateVoid onComplete)
    {
        // The popup always shows the localized connect_fail system text. Its OK handler first
        // closes the popup and then runs onComplete, if one was given.
        StringBuilder sb = new StringBuilder();
        sb.Append(appManager.GetSystemText("connect_fail"));

        var popup_ok = UIPopupBase.Push(UIPopupPrefab.Ok);
        popup_ok.PopupTag = "ApiErrorPopupTag";
        popup_ok.popupTween = UIPopupTween.Tween;
        popup_ok.PopupText = sb.ToString();
        popup_ok.onPopupMessage = popupBase =>
        {
            UIPopupBase.Pop(popupBase);
            if (onComplete != null)
            {
                onComplete();
            }
        };
    }

    public void ShowApiErrorPopup(FGHttpResult httpResult, PopupMessage onPopupMessage = null)
    {
        // Forwards the result's code and message to the overload below.
        ShowApiErrorPopup(httpResult.errorCode, httpResult.errorMsg, onPopupMessage);
    }

    public void ShowApiErrorPopup(int err_code, string err_msg, PopupMessage onPopupMessage)
    {
        // err_code decides both the text and what OK does. The popup is pushed at once, and every
        // follow-up step runs only when the user presses OK.
        StringBuilder sb = new StringBuilder();

        // For code 9000, a non-empty server message is shown verbatim. Every other code, and 9000
        // with an empty message, gets its text from dataManager.GetServerText using the code and
        // message.
        if (err_code == 9000 && !string.IsNullOrEmpty(err_msg))
        {
            sb.Append(err_msg);
        }
        else
        {
            sb.Append(dataManager.GetServerText(err_code, err_msg));
        }

        var popup_ok = UIPopupBase.Push(UIPopupPrefab.Ok);
        popup_ok.PopupTag = "ApiErrorPopupTag";
        popup_ok.popupTween = UIPopupTween.Tween;
        popup_ok.PopupText = sb.ToString();
        popup_ok.onPopupMessage = popupBase =>
        {
            UIPopupBase.Pop(popupBase);
            // 9004 is tested on its own, outside the chain below. After ADBrixEndSession and
            // Application.Quit, the final else still passes the popup to onPopupMessage.
            if (err_code == 9004)
            {
                nativeManager.ADBrixEndSession();
                Application.Quit();
            }
            // Outside the Intro scene, 9000 logs the user out and loads the Logo scene without
            // calling onPopupMessage; inside Intro, it hands the popup back to the caller instead.
            // Code 1009 logs out and loads Logo in every scene.
            if (err_code == 9000)
            {
                if (SceneHelper.IsActiveScene(SceneMode.Intro))
                {
                    if (onPopupMessage != null)
                    {
                        onPopupMessage(popupBase);
                    }
                }
                else
                {
                    Singleton<AppManager>.Instance.UserLogout();
                    SceneHelper.LoadScene(SceneMode.Logo);
                }
            }
            else if (err_code == 1009)
            {
                Singleton<AppManager>.Instance.UserLogout();
                SceneHelper.LoadScene(SceneMode.Logo);
            }
            else
            {
                if (onPopupMessage != null)
                {
                    onPopupMessage(popupBase);
                }
            }
        };
    }

    //====================================================================================================
    // ### Api Action ###
    //====================================================================================================

    private IEnumerator HttpRequest(string url, byte[] postData, VoidHttpResult httpResult)
    {
        // Runs one transfer and reports it exactly once through httpResult. A timeout reports code
        // 408, a transport failure reports code 9 with the transport error text, and a completed
        // transfer reports the response bytes with code 0.
        WWW www = new WWW(url, postData);
        FGTimeOut timeOut = new FGTimeOut();
        timeOut.init();

        // Polls once per frame. The timer receives the current progress, so FGTimeOut judges the
        // timeout against how far the download has come.
        while (!www.isDone)
        {
            if (timeOut.isTimeout(www.progress, ApiRequestTimeout))
            {
                ++error_count;

                string error_msg = "Request Timeout";
                int error_code = 408;

                httpResult(new ApiHttpResult(null, error_msg, error_code));

                www = null;

                // yield break ends the coroutine here, so a timed-out request never reaches the
                // error or success report below.
                yield break;
            }
            yield return null;
        }

        if (www.error != null)
        {
            ++error_count;

            int error_code = 9;
            string error_msg = www.error;

            httpResult(new ApiHttpResult(null, error_msg, error_code));
        }
        else
        {
            error_count = 0;
            httpResult(new ApiHttpResult(www.bytes, www.error, 0));
        }

        www = null;
    }

    private void HttpRequestPost(string url, string postData, VoidHttpResult httpResult)
    {
        // A null or empty text is sent as a null body; any other text goes out as UTF-8 bytes. The
        // coroutine is started but not awaited, so httpResult fires on a later frame.
        byte[] bytedata = null;

        if (!string.IsNullOrEmpty(postData))
        {
            bytedata = Encoding.UTF8.GetBytes(postData);
        }

        StartCoroutine(HttpRequest(url, bytedata, httpResult));
    }

    //====================================================================================================
    // ### 서버 Api ###
    //====================================================================================================

    private IEnumerator HttpRequestEncrypt(string url, string postData, VoidHttpResult httpResult)
    {
        // Only non-empty text is encrypted, with FGCrypt.AesEncryptBase64 and ENCRYPTAPIKEY. The
        // encrypted string is sent as UTF-8 bytes, and an empty postData leaves the body null.
        byte[] bytedata = null;

        if (!string.IsNullOrEmpty(postData))
        {
            string encrypt = FGCrypt.AesEncryptBase64(postData, FGCrypt.ENCRYPTAPIKEY);
            bytedata = Encoding.UTF8.GetBytes(encrypt);
        }

        // HttpRequest calls the lambda before it ends. An Api method that yields on this therefore
        // resumes only after its handler has run, unless the error popup holds the handler back.
        yield return StartCoroutine(HttpRequest(url, bytedata, (result) =>
        {
            // Network failures are not passed through ApiResultDecrypt. The observer sees the raw
            // failure first, and the callback then runs either at once or after the user closes
            // the connection popup.
            if (result.isError == true)
            {
                if (OnApiResultDelegate != null)
                {
                    OnApiResultDelegate(postData, result);
                }

                if (use_error_popup == true)
                {
                    ShowNetworkErrorPopup(result, () =>
                        {
                            httpResult(result);
                        });
                }
                else
                {
                    httpResult(result);
                }
            }
            else
            {
                // Decryption happens before the observer and the callback, so both see the plain
                // text, the parsed json and any server error copied from res_result. Server-side
                // errors do not open a popup here; each handler or caller deals with them.
                ApiResultDecrypt(result);

                if (OnApiResultDelegate != null)
                {
                    OnApiResultDelegate(postData, result);
                }

                httpResult(result);
            }
        }));
    }

    private void ApiResultDecrypt(ApiHttpResult httpResult)
    {
        // Network failures have no body to decrypt, so they are returned unchanged.
        if (httpResult.isError == true)
        {
            return;
        }

        // An empty body is left as it is, with no json parsed and no error code added.
        if (!string.IsNullOrEmpty(httpResult.text))
        {
            try
            {
                // Decrypts with DECRYPTAPIKEY and replaces the text with the plain JSON. The
                // parsed object is kept on the result, so handlers index result.json directly.
                httpResult.text = FGCrypt.AesDecryptBase64(httpResult.text, FGCrypt.DECRYPTAPIKEY);
                httpResult.json = JObject.Parse(httpResult.text);

                var res_rt = httpResult.json["res_result"];

                if (res_rt != null)
                {
                    // A res_result whose result flag is false copies err_code and err_msg onto the
                    // result. That is how a server refusal reaches callers through the same result
                    // object.
                    if ((bool)res_rt["result"] == false)
                    {
                        httpResult.errorCode = (int)res_rt["err_code"];
                        httpResult.errorMsg = (string)res_rt["err_msg"];
                    }
                }

                var sync_rt = httpResult.json["sync_result"];

                if (sync_rt != null)
                {
                    // Any reply that carries sync_result has it deserialized and merged into the
                    // shared SyncResult through Additive.
                    SyncResult.Additive(sync_rt.ToObject<ApiSyncResult>());
                }
            }
            catch (Exception)
            {
                // Any exception in the block above, whether from decryption, parsing, the
                // res_result casts or the sync merge, sets code -1 and the localized
                // network_data_error text. This also overwrites a server error code that was
                // already copied.
                httpResult.errorCode = -1;
                httpResult.errorMsg = appManager.GetSystemText("network_data_error");
            }
        }
    }

    //====================================================================================================

    private FGJsonObject CreateCommandParam(string command)
    {
        // Every request starts with CMD and a language code. For example, a LanguagePrefix of en
        // gives game_lang_code lang_en.
        FGJsonObject api_param = new FGJsonObject();
        api_param.Add("CMD", command);
        api_param.Add("game_lang_code", string.Format("lang_{0}", AppManager.LanguagePrefix));

        return api_param;
    }

    private FGJsonObject CreateDefaultParam(string command)
    {
        FGJsonObject api_param = CreateCommandParam(command);
        // Session fields are added only when a session exists. Before login, a request built here
        // carries just the command and the language.
        if (appManager.userSession != null)
        {
            api_param.Add("user_oid", appManager.userSession.user_oid);
            api_param.Add("sessionkey", appManager.userSession.sessionkey);
            api_param.Add("device_id", appManager.userSession.device_id);
        }
        return api_param;
    }

    private FGJsonObject CreateDeviceParam(string command)
    {
        FGJsonObject api_param = CreateCommandParam(command);
        // Device-based requests carry the account device data in place of session fields. Account
        // creation, login, restore, sign-up and guest transfer use them.
        api_param.AppendAndSerialize(nativeManager.accountDeviceData);

        return api_param;
    }

    /// <summary>
    /// Sends no session fields. On success, the time field is parsed as a DateTime and handed to
    /// TimeManager before the callback runs.
    /// </summary>
    public IEnumerator ApiServerTime(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_SERVER_TIME");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                DateTime server_time = result.json["time"].ToObject<DateTime>();
                Singleton<TimeManager>.Instance.SetServerTimeNow(server_time);
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// Sends fixed version strings, the push platform and appManager.TodayComment as hcode;
    /// ApiGetTodaySay sets that value. On success, the version table is stored and its
    /// help_page_url becomes the help host for every URL member.
    /// </summary>
    public IEnumerator ApiGameVersion(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_GET_VERSION");
        api_param.Add("version", "1.0.0");
        api_param.Add("resource_version", "1.0.0");
        api_param.Add("push_platform_type", nativeManager.accountDeviceData.push_platform_type.ToString());
        api_param.Add("hcode", (string) appManager.TodayComment);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.gameVersion = (ApiGameVersion) result.json["version_tbl"].ToObject<ApiGameVersion>();
                SetServerHelpInfo(appManager.gameVersion.help_page_url);
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// The three banner lists are replaced only when the reply contains banner_tbl; otherwise the
    /// lists loaded earlier stay in place.
    /// </summary>
    public IEnumerator ApiEventBannerList(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_GET_BANNER_LIST");
        api_param.Add("push_platform_type", nativeManager.accountDeviceData.push_platform_type.ToString());

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (ApiHttpResult result) =>
        {
            if (result.isSuccess == true)
            {
                JToken banner_tbl = result.json["banner_tbl"];
                if (banner_tbl != null)
                {
                    appManager.bannerMainList = banner_tbl["main_area"].ToObject<List<ApiBannerData>>();
                    appManager.bannerShopList = banner_tbl["shop_area"].ToObject<List<ApiBannerData>>();
                    appManager.bannerFriendList = banner_tbl["friend_area"].ToObject<List<ApiBannerData>>();
                }
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// Passes the result straight to the callback and stores nothing.
    /// </summary>
    public IEnumerator ApiGetGameRecord(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_GAMERECORD");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// On success, only appManager.userInfo is refreshed from user_tbl. Anything else the caller
    /// needs it reads from result.json.
    /// </summary>
    public IEnumerator ApiGetCrystalLog(VoidHttpResult callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_CRYSTAL");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// 업적 목록
    /// </summary>
    public IEnumerator ApiAchievementList(Action<ApiHttpResult> callBack)
    {
        // On success, the achievement sync flag is cleared, achievements are reloaded through
        // dataManager, and the regular and then the weekly tables are rebuilt, in that order.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_GET_ACHIEVEMENT");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                SyncResult.is_sync_achieve = false;
                // LoadAchievementList runs before the two save helpers, which read and then
                // replace dataManager.AchievementDicList and AchievementWeeklyDicList.
                dataManager.LoadAchievementList();
                AchievementListSave(result);
                AchievementWeeklyListSave(result);
            }

            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }

    /// <summary>
    /// 업적 보상
    /// </summary>
    public IEnumerator ApiAchievementReward(int achieve_oid, Action<ApiHttpResult> callBack)
    {
        // On success, userInfo is replaced, each returned unit is added through AddUserCharacter,
        // achievements are reloaded, and only the regular table is rebuilt.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_ACHIEVEMENT_REWARD");
        api_param.Add("achieve_oid", achieve_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // A JSON null unit_tbl gives a null list, and then no unit is added.
                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        dataManager.AddUserCharacter(unitList[i]);
                    }
                }

                dataManager.LoadAchievementList();
                AchievementListSave(result);
            }

            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }

    /// <summary>
    /// 주간 업적 보상
    /// </summary>
    public IEnumerator ApiAchievementWeeklyReward(int achieve_oid, int achieve_weekly_idx, Action<ApiHttpResult> callBack)
    {
        // Sends the weekly index along with the achievement oid. On success it refreshes userInfo
        // and units as the regular reward does, but rebuilds only the weekly table.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_ACHIEVEMENT_WEEKLY_REWARD");
        api_param.Add("achieve_oid", achieve_oid);
        api_param.Add("achieve_weekly_idx", achieve_weekly_idx);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if (unitList != null)
                {
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        dataManager.AddUserCharacter(unitList[i]);
                    }
                }

                dataManager.LoadAchievementList();
                AchievementWeeklyListSave(result);
            }

            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }

    /// <summary>
    /// Returns the MD5 hash string of the file at Application.dataPath. It returns string.Empty
    /// when that path is not an existing file or the stream cannot be read; File.Exists is false
    /// for a directory.
    /// </summary>
    public string ApiStringCode()
    {
        string hashCode = string.Empty;

        if (File.Exists(Application.dataPath))
        {
            using (FileStream fsRead = new FileStream(Application.dataPath, FileMode.Open, FileAccess.Read))
            {
                if (fsRead.CanRead == true)
                {
                    hashCode = FGCrypt.GetMD5HashString(fsRead);
                }

                fsRead.Close();
            }
        }

        return hashCode;
    }

    /// <summary>
    /// Keeps the per-achievement flags in step with the server list. The reply must contain both
    /// achieve_tbl and achieve_complete_tbl.
    /// </summary>
    private void AchievementListSave(ApiHttpResult result)
    {
        // OrderByDescending is stable. Entries with the larger is_achieve value come first, and
        // server order holds inside each group.
        appManager.achieveDataList = result.json["achieve_tbl"].ToObject<List<ApiAchieveData>>()
                                        .OrderByDescending(a => a.is_achieve).ToList();
        appManager.achieveCompleteDataList = result.json["achieve_complete_tbl"].ToObject<List<ApiAchieveData>>();

        // The dictionary is rebuilt from the current list only. New oids start true, known oids
        // keep their stored flag, and oids no longer listed are dropped. For example, stored
        // {5:false, 9:false} with a list of 5 and 7 becomes {5:false, 7:true}. A repeated oid in
        // achieve_tbl makes Add throw.
        Dictionary<int, bool> achievementDic = new Dictionary<int, bool>();
        for (int i = 0; i < appManager.achieveDataList.Count; i++)
        {
            int achievementOid = appManager.achieveDataList[i].achievement_oid;
            if (dataManager.AchievementDicList == null || !dataManager.AchievementDicList.ContainsKey(achievementOid))
            {
                achievementDic.Add(achievementOid, true);
            }
            else
            {
                achievementDic.Add(achievementOid, dataManager.AchievementDicList[achievementOid]);
            }
        }

        dataManager.AchievementDicList = achievementDic;
        // Writes the rebuilt dictionary to storage through dataManager.
        dataManager.SaveAchievementDic();
    }

    /// <summary>
    /// Weekly counterpart of AchievementListSave. It also sets AppManager's AchieveBeginTime and
    /// AchieveEndTime from the weekly entries' date strings.
    /// </summary>
    private void AchievementWeeklyListSave(ApiHttpResult result)
    {
        appManager.achieveWeeklyDataList = result.json["achieve_weekly_tbl"].ToObject<List<ApiAchieveWeeklyData>>()
                                              .OrderByDescending(a => a.is_achieve).ToList();
        appManager.achieveWeeklyCompleteDataList = result.json["achieve_weekly_complete_tbl"].ToObject<List<ApiAchieveWeeklyData>>();

        List<ApiAchieveWeeklyData> allWeeklyList = new List<ApiAchieveWeeklyData>();
        // Open and completed weekly entries are combined, and each loop pass overwrites both
        // times. The times left behind come from the last completed entry, or from the last open
        // entry when none are completed. With both lists empty, the times are not touched.
        allWeeklyList.AddRange(appManager.achieveWeeklyDataList);
        allWeeklyList.AddRange(appManager.achieveWeeklyCompleteDataList);

        for (int i = 0; i < allWeeklyList.Count; i++)
        {
            // Convert.ToDateTime parses with the current culture and throws on a string it cannot
            // read.
            appManager.AchieveBeginTime = Convert.ToDateTime(allWeeklyList[i].begin_date);
            appManager.AchieveEndTime = Convert.ToDateTime(allWeeklyList[i].end_date);
        }

        // Keys join the oid and weekly index with no separator, so oid 12 with index 3 gives key
        // 123. The merge otherwise follows the same keep, add-as-true and drop rules as the
        // regular table.
        Dictionary<string, bool> achievementWeeklyDic = new Dictionary<string, bool>();
        for (int i = 0; i < appManager.achieveWeeklyDataList.Count; i++)
        {
            string key = string.Format("{0}{1}", appManager.achieveWeeklyDataList[i].achievement_oid, appManager.achieveWeeklyDataList[i].achv_weekly_idx);
            if (dataManager.AchievementWeeklyDicList == null || !dataManager.AchievementWeeklyDicList.ContainsKey(key))
            {
                achievementWeeklyDic.Add(key, true);
            }
            else
            {
                achievementWeeklyDic.Add(key, dataManager.AchievementWeeklyDicList[key]);
            }
        }

        dataManager.AchievementWeeklyDicList = achievementWeeklyDic;
        // The same SaveAchievementDic call that persists the regular table also persists the
        // weekly one.
        dataManager.SaveAchievementDic();
    }

    /// <summary>
    /// Sends the achievement oid and passes the result to the callback, with no local state change.
    /// </summary>
    public IEnumerator ApiAchievementEtc(int achieve_oid, Action<ApiHttpResult> callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_ACHIEVEMENT_ETC");
        api_param.Add("achieve_oid", achieve_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }
}
