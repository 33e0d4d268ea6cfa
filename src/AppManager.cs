/*
 * Keeps app-wide client state from the server (session, user info, banners, mail, achievements,
 * events) in one singleton, and lets other code subscribe to changes through a static callback
 * list that some setters fire via OnChangeExecute. Init sets frame rate and cache limits, then
 * loads config, default data, user options, system text and platform achievement progress; the
 * saved language must be known before the text file is chosen. Small settings are stored as files
 * under persistent storage, named by the MD5 of a key and run through FGCrypt's AES methods, while
 * downloaded images are cached under the temporary cache path. Pause and resume hooks schedule or
 * cancel the stamina alarm and refresh user info, and static helpers route deep links and banner
 * actions to UI layers. The define enables the Conditional FPSCounter call made from Init.
 */
#define USE_FPS_COUNTER

using UnityEngine;

using System;

using System.IO;

using System.Text;

using System.Diagnostics;

using System.Collections;

using System.Collections.Generic;

using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;



/// <summary>
/// Instance comes from Singleton&lt;AppManager&gt;, while the language, dispatcher queue, change
/// listeners and web view are static and shared across every caller.
/// </summary>
public class AppManager : Singleton<AppManager>

{

    public const string AppBuildVersion = "1.0.0";

	public const string ResourceBuildVersion = "1.0.0";

    public const string SaveVersion = "1.0.1";



    public const string LineInviteMessage = "http://line.me/R/msg/text/?";



    public const int UI2DGUILayerID = 8;

	public const int DevWidth = 640;

	public const int DevHeight = 1136;

	public const int MaxMaterialUnitSlot = 4;

    public const int MaxUpgradeMaterialUnitSlot = 10;

    /// <summary>
    /// Accepts 2 to 8 characters, none of which may be a quote, ; : ( ) / - + @ &lt; &gt; or
    /// whitespace; for example "ab_c" matches and "ab c" does not.
    /// </summary>
    public const string NickNamePatternLimite = "^[^'\";:()/\\-+@<>\\s]{2,8}$";

    /// <summary>
    /// Same excluded characters as the nickname pattern but spaces are allowed and the length is 2
    /// to 25, so "hi there" matches.
    /// </summary>
    public const string CommantPatternLimite = "^[^'\";:()/\\-+@<>]{2,25}$";

    public const string PrefsKeyNameResource = "ResourceInfo";

    /// <summary>
    /// Key handed to AesEncrypt and AesDecrypt for every encrypted prefs file; changing it leaves
    /// existing files unreadable as before.
    /// </summary>
    public const string CryptDataKey = "YOUR_CRYPT_DATA_KEY_HERE";



    /// <summary>
    /// When false, both OnPause and OnResume return at once, so no alarm is registered and no
    /// refresh happens.
    /// </summary>
    public bool allowResume = true;



	/// <summary>
	/// Only one web view exists at a time; each WebViewSettting overload destroys the previous one
	/// before creating a new one.
	/// </summary>
	static WebViewObject webViewObject;

	public bool eventTime;



    [SerializeField]

	AppConfigs appConfigsData;

    [SerializeField]

    AppDefaultData appDefaultDataList;

    [SerializeField]

    ApiSession userSessionData;

    [SerializeField]

    ApiGameVersion gameVersionData;

    /// <summary>
    /// Starts as an empty object so isUserLogin can read user_oid before any server response has
    /// been assigned.
    /// </summary>
    [SerializeField]

    ApiUserInfo userInfoData = new ApiUserInfo();

    [SerializeField]

    PrefsGoogleUserData achieveUserData;

    [SerializeField]

    PrefsUserOption saveUserOptionData;

    [SerializeField]

    ApiUserSearchInfo userSearchInfoData;

    [SerializeField]

    ApiCrystalProduct crystalProductData;

    [SerializeField]

    int purchaseMonthlyAmount;



	ApiEquipEmblem userEmblemData;

    List<ApiNoticeData> noticeData;



    [SerializeField]

    List<ApiBannerData> bannerMainData;

    [SerializeField]

    List<ApiBannerData> bannerShopData;

    [SerializeField]

    List<ApiBannerData> bannerFriendData;

	[SerializeField]

	List<ApiOutCellBannerInfo> bannerOutcell;



    [SerializeField]

	List<ApiPostBoxData> postBoxData;



    [SerializeField]

	List<ApiAchieveData> achieveData;

	List<ApiAchieveData> achieveCompleteData;

	/// <summary>
	/// Default DateTime.MinValue, so the first later time passed to AchieveBeginTime is always
	/// taken.
	/// </summary>
	DateTime achieveBeginTime;

	DateTime achieveEndTime;



	int todayShereCount;

	int shareRewardCount;



	ApiBattleTierInfo battleTierInfo;

    int mission_complete_count;



	DateTime battleShopNextUpdate;

	List<ApiBattleShopGoods> battleShopGoods;



	List<ApiAchieveWeeklyData> achieveWeeklyData;

	List<ApiAchieveWeeklyData> achieveWeeklyCompleteData;



	[SerializeField]

	List<ApiGachaEvent> gachaEvent;



 	[SerializeField]

	ApiEnchantEvent enchantEvent;

 	[SerializeField]

	ApiAttendanceEvent attendanceEvent;



	[SerializeField]

	List<ApiOutCellTowerInfo> outCellTowerInfo;

	[SerializeField]

	ApiOutCellGachaInfo outCellGachaInfo;

	[SerializeField]

	List<ApiOutCellRewardInfo> outCellRewardInfo;



	/// <summary>
	/// Set directly here without the LanguageType setter, so the prefix "kr" stays in force until
	/// LanguageType is assigned, which LoadUserOption does during Init.
	/// </summary>
	static int languageType = 2;

	static string languagePrefix = "kr";



	Dictionary<string, ExportSystemText> exportSystemTextDic;

	public static bool IsDebugEditMode = false;



    /// <summary>
    /// The setter also rewrites LanguagePrefix: Korea gives "kr", Taiwan "tw", Thailand "th", China
    /// "cn", and any other code falls back to "en".
    /// </summary>
    public static int LanguageType

	{

		get{ return AppManager.languageType; }

		set 

		{

			AppManager.languageType = value;

			switch ((LanguageCode)languageType)

			{

			case LanguageCode.Korea:

				AppManager.LanguagePrefix = "kr";

				break;

			case LanguageCode.Taiwan:

				AppManager.LanguagePrefix = "tw";

				break;

			case LanguageCode.Thailand:

				AppManager.LanguagePrefix = "th";

				break;

			case LanguageCode.China:

				AppManager.LanguagePrefix = "cn";

				break;

			default:

				AppManager.LanguagePrefix = "en";

				break;

			}

		}

	}



	public static string LanguagePrefix

	{

		get{ return AppManager.languagePrefix; }

		set { AppManager.languagePrefix = value;}

    }

	/// <summary>
	/// Queue of actions that Update runs in posting order; DispatcherPost only appends, so work is
	/// deferred to the next Update.
	/// </summary>
	static List<Action> dispatcherList = new List<Action>();

	/// <summary>
	/// Listeners notified by OnChangeExecute; the same delegate added twice is called twice.
	/// </summary>
	static List<ApiDataEventDelegate> eventDataChange = new List<ApiDataEventDelegate>();



    public static void DispatcherPost(Action action)

	{

		AppManager.dispatcherList.Add(action);

	}



	/// <summary>
	/// Count is re-checked after each action, so an action posted while the queue drains still runs
	/// in this pass; an action that throws is not yet removed and is run again at the head on the
	/// next Update.
	/// </summary>
	void Update()

	{

		while(dispatcherList.Count > 0)

		{

			dispatcherList[0]();

			dispatcherList.RemoveAt(0);

		}

	}



	/// <summary>
	/// Appends the current prefix with an underscore, e.g. "SystemData/ExportSystemText" becomes
	/// "SystemData/ExportSystemText_kr" while the prefix is "kr".
	/// </summary>
	public static string LanguageAppendPrefix(string str)

	{

        return string.Format("{0}_{1}", str, LanguagePrefix);

	}

	public static bool ResourceLoadEditor

	{

		get 

		{

			return false;

		}

	}

	public static string ResSystemDataPath

	{

		get 

		{

			return "SystemData/";

		}

	}
		
	public static string DownloadDataPath

	{

		get 

		{

			return Application.persistentDataPath;

		}

	}
	/// <summary>
	/// Calls listeners by index and skips null entries, passing the same event type to each one.
	/// </summary>
	public static void OnChangeExecute(ApiChangeEventType eventType)

	{

		for(int i=0 ; i < eventDataChange.Count ; ++i)

		{

			ApiDataEventDelegate change = eventDataChange[i];

			if(change != null)

			{

				change(eventType);

			}

		}

	}

	public static void AddChangeDataEvent(ApiDataEventDelegate eventDelegate)

	{

		eventDataChange.Add(eventDelegate);

	}

	/// <summary>
	/// List.Remove drops only the first matching delegate, so a delegate added twice has to be
	/// removed twice.
	/// </summary>
	public static void RemoveChangeDataEvent(ApiDataEventDelegate eventDelegate)

	{

		eventDataChange.Remove(eventDelegate);

	}

    public AppConfig appConfig

	{

		// Reads through appConfigsData, which LoadAppConfigsData fills in Init when the serialized
		// field is empty.
		get { return appConfigsData.appConfig; }

	}

    public AppDefaultData appDefaultData

	{

		get { return appDefaultDataList;}

    }



    public List<AchieveConfig> googleAchieveList

	{

		get { return appDefaultDataList.googleAchieveList; }

	}

    public List<AchieveConfig> appleAchieveList

	{

		get { return appDefaultDataList.appleAchieveList; }

	}

	public AudioClip defaultStartSound

	{

		get { return appDefaultDataList.defaultStartSound; }

	}
	public List<ExportSoundData> defaultSoundList

	{
		get { return appDefaultDataList.defaultSoundList; }
	}



    public ApiSession userSession

	{

		set 

		{

			userSessionData = value;

		}

		get 

		{

			return userSessionData;

		}

	}

    public bool push_on

	{

		// Reads and writes the flag on the session object, so a session must be assigned first.
		get { return userSession.pushonoff; }

		set { userSession.pushonoff = value; }

	}

	public long currentUserID

	{

		// Returns 0 with no session, which isUserLogin and the per-user prefs key prefix both rely
		// on.
		get { return userSession == null ? 0 : userSession.user_oid; }

	}

	/// <summary>
	/// Both the session id and the user info id must be positive; either one alone is not counted
	/// as logged in.
	/// </summary>
	public bool isUserLogin

	{

		get 

		{

			if(currentUserID > 0L && (long)this.userInfoData.user_oid > 0L)

			{

				return true;

			}

			return false;

		}

	}

	public long saveUserID

	{

		get

		{

			long id = 0L;

			// Stored as text in the encrypted prefs file; a missing file or text that does not
			// parse gives 0, because TryParse sets id to 0 when it fails.
			string id_str = GetPublicPrefsCrypt("GameUserID");

			if(!string.IsNullOrEmpty(id_str))

			{

				long.TryParse(id_str, out id);

			}

			return id;

		}

		set

		{

			SetPublicPrefsCrypt("GameUserID", value.ToString());

		}

	}

    public ApiGameVersion gameVersion

	{

		set

		{

			gameVersionData = value;

		}

		get

		{

			return gameVersionData;

		}

	}

    public ApiUserInfo userInfo

	{

		set 

		{

			// Assigning the value already held returns early, so no UserInfo event fires for it.
			if(this.userInfoData == value)

			{

				return;

			}

			this.userInfoData = value;



            if (this.userInfoData != null)

			{

				// The server clock is synced from the new info before ApplyData runs on it; a null
				// assignment skips both steps.
				TimeManager.Instance.SetServerTimeNow(this.userInfoData.server_time);

				this.userInfoData.ApplyData();

            }



            // Fires UserInfo for every new value, including null on logout.
            OnChangeExecute(ApiChangeEventType.UserInfo);

		}

		get 

		{

			return this.userInfoData;

		}

	}

    public PrefsUserOption saveUserOption

	{

		get { return saveUserOptionData; }

	}

	public bool UpgradeSkip

	{

		get { return saveUserOptionData.upgrade_skip; }

		set { saveUserOptionData.upgrade_skip = value; }

	}

	public bool OverLevelSkip

	{

		get { return saveUserOptionData.overLevel_skip; }

		set { saveUserOptionData.overLevel_skip = value; }

	}

	public bool EvolutionSkip

	{

		get { return saveUserOptionData.evolution_skip; }

		set { saveUserOptionData.evolution_skip = value; }

	}

	public bool MutationSkip

	{

		get { return saveUserOptionData.mutation_skip; }

		set { saveUserOptionData.mutation_skip = value; }

	}

	public bool GameOption

	{

		get { return saveUserOptionData.game_option; }

		set { saveUserOptionData.game_option = value; }

	}

	public bool LineFriendNick

	{

		get{ return saveUserOptionData.line_friend_nickname; }

		set{ saveUserOptionData.line_friend_nickname = value; }

	}

    public ApiUserSearchInfo userSearchInfo

	{

		set 

		{

			userSearchInfoData = value;

		}

		get 

		{

			return userSearchInfoData;

		}

	}

	public ApiCrystalProduct crystalProduct

	{

		set 

		{

			crystalProductData = value;

		}

		get 

		{

			return crystalProductData;

		}

	}

	/// <summary>
	/// Linear scan that returns the first item with a matching no, or null; crystalProductData must
	/// already be assigned.
	/// </summary>
	public ApiCrystalItem GetCrystalItemByNo(int no)

	{

		for(int i=0 ; i < crystalProductData.crystal_info.Count ; ++i)

		{

			if(crystalProductData.crystal_info[i].no == no)

			{

				return crystalProductData.crystal_info[i];

			}

		}

		return null;

	}

	public ApiCrystalPackageItem GetCrystalPackageItemByNo(int no)

	{

		for(int i=0 ; i < crystalProductData.package_info.Count ; ++i)

		{

			if(crystalProductData.package_info[i].no == no)

			{

				return crystalProductData.package_info[i];

			}

		}

		return null;

	}

	public int PurchaseMonthlyAmount

	{

		set 

		{

			purchaseMonthlyAmount = value;

		}

		get 

		{

			return purchaseMonthlyAmount;

		}

	}

	public ApiEquipEmblem userEmblem

	{

		set 

		{

			userEmblemData = value;

		}

		get 

		{

			return userEmblemData;

		}

	}

	public List<ApiNoticeData> noticeDataList

	{

		get { return noticeData; }

		set { noticeData = value; }

	}

	public List<ApiBannerData> bannerMainList

	{

		get { return bannerMainData; }

		set { bannerMainData = value; }

	}

	public List<ApiBannerData> bannerShopList

	{

		get { return bannerShopData; }

		set { bannerShopData = value; }

	}

	public List<ApiBannerData> bannerFriendList

	{

		get { return bannerFriendData; }

		set { bannerFriendData = value; }

	}

	public List<ApiOutCellBannerInfo> bannerOutcellList

	{

		get { return bannerOutcell; }

		set { bannerOutcell = value; }

	}

	public List<ApiPostBoxData> postBoxDataList

	{

		set 

		{

			// Assigning a whole new list fires PostDataList, while the Remove helpers below edit
			// the list in place without any event.
			postBoxData = value;

			OnChangeExecute(ApiChangeEventType.PostDataList);

		}

		get 

		{

			return postBoxData;

		}

	}

 	public List<ApiAchieveData> achieveDataList

	{

		set 

		{

			// Each of the four achievement list setters fires the same AchievementList event.
			achieveData = value;

			OnChangeExecute(ApiChangeEventType.AchievementList);

		}

		get 

		{

			return achieveData;

		}

	}

	public List<ApiAchieveData> achieveCompleteDataList

	{

		set

		{

			achieveCompleteData = value;

			OnChangeExecute(ApiChangeEventType.AchievementList);

		}

		get 

		{

			return achieveCompleteData;

		}

	}

	/// <summary>
	/// Returns matches in the order of indexList and skips ids that are not found; each long id is
	/// cast to int before comparing, and SingleOrDefault throws if two entries share an id.
	/// </summary>
	public List<ApiAchieveData> GetAchieveData(List<long> indexList)

	{

		List<ApiAchieveData> infoList = new List<ApiAchieveData>();

		for(int i = 0; i < indexList.Count; i++)

		{

			ApiAchieveData data = this.achieveData.Where(delegate(ApiAchieveData a)

				{

					return (a.achievement_oid == (int)indexList[i]);

				}).SingleOrDefault();



			if(data != null)

			{

				infoList.Add(data);

			}

		}

		return infoList;

	}

	public DateTime AchieveBeginTime

	{

		set

		{

			if(achieveBeginTime == value)

			{

				return;

			}

			// Only a later time replaces the stored one; an earlier time is ignored, e.g. holding
			// 10:00, setting 09:00 keeps 10:00.
			if(value > achieveBeginTime)

			{

				achieveBeginTime = value;

			}

		}

		get { return achieveBeginTime; }

	}

	public DateTime AchieveEndTime

	{

		set

		{

			if(achieveEndTime == value)

			{

				return;

			}

			// Like AchieveBeginTime, the stored end time only moves forward.
			if(value > achieveEndTime)

			{

				achieveEndTime = value;

			}

		}

		get { return achieveEndTime; }

	}

	public int ToDayShareCount

	{

		set 

		{

			todayShereCount = value;

		}

		get 

		{

			return todayShereCount;

		}

	}

	public int ShareRewardCount

	{

		set 

		{

			shareRewardCount = value;

		}

		get 

		{

			return shareRewardCount;

		}

	}

	public ApiBattleTierInfo BattleTierInfo

	{

		set

		{

			battleTierInfo = value;

		}

		get { return battleTierInfo; }

	}

	public int MissionComleteCount

	{

		set

		{

			mission_complete_count = value;

		}

		get { return mission_complete_count;}

	}

	public DateTime BattleShopNextUpdate

	{

		set 

		{

			battleShopNextUpdate = value;

		}

		get 

		{

			return battleShopNextUpdate;

		}

	}

	public List<ApiBattleShopGoods> BattleShopList

	{

		set 

		{

			battleShopGoods = value;

		}

		get 

		{

			return battleShopGoods;

		}

	}

	public List<ApiAchieveWeeklyData> achieveWeeklyDataList

	{

		set 

		{

			achieveWeeklyData = value;

			OnChangeExecute(ApiChangeEventType.AchievementList);

		}

		get 

		{

			return achieveWeeklyData;

		}

	}

	public List<ApiAchieveWeeklyData> achieveWeeklyCompleteDataList

	{

		set

		{

			achieveWeeklyCompleteData = value;

			OnChangeExecute(ApiChangeEventType.AchievementList);

		}

		get 

		{

			return achieveWeeklyCompleteData;

		}

	}

	/// <summary>
	/// Weekly counterpart of GetAchieveData with the same order, skipping and duplicate rules.
	/// </summary>
	public List<ApiAchieveWeeklyData> GetAchieveWeeklyData(List<long> indexList)

	{

		List<ApiAchieveWeeklyData> infoList = new List<ApiAchieveWeeklyData>();

		for(int i = 0; i < indexList.Count; i++)

		{

			ApiAchieveWeeklyData data = this.achieveWeeklyData.Where(delegate(ApiAchieveWeeklyData a)

				{

					return (a.achievement_oid == (int)indexList[i]);

				}).SingleOrDefault();



			if(data != null)

			{

				infoList.Add(data);

			}

		}

		return infoList;

	}

	public static void OnEventButtonUI(string ButtonType)

	{

		List<ApiAchieveData> TypeButtonList = AppManager.Instance.achieveDataList;

		ApiAchieveData achieveData = TypeButtonList.Where(delegate(ApiAchieveData a)

			{

				// Only location_value is upper-cased, so ButtonType must already be in upper case
				// to match.
				return (a.location_value.ToUpper() == ButtonType);

			}).SingleOrDefault();



		// A request is sent only for an achievement that is found and not yet achieved, so a
		// second press after success sends nothing.
		if (achieveData != null && achieveData.is_achieve == false)

		{

			ApiManager apiManager = ApiManager.Instance;

			apiManager.StartCoroutine(apiManager.ApiAchievementEtc(achieveData.achievement_oid, delegate(ApiHttpResult result)

				{

					// The two result flags are checked separately; an API error shows its popup
					// and a success updates state.
					if (result.isApiError)

					{

						apiManager.ShowApiErrorPopup((FGHttpResult)result);

					}

					if(result.isSuccess)

					{

						achieveData.is_achieve = true;

						// OrderByDescending on the bool puts achieved entries first and keeps the
						// earlier order within each group; assigning through the property fires
						// AchievementList.
						AppManager.Instance.achieveDataList = TypeButtonList.OrderByDescending(a => a.is_achieve).ToList();



						AppManager.Instance.NoticeAchievementComplete();

					}



				}));

		}

	}

	public List<ApiGachaEvent> GachaEvent

	{

		set

		{

			gachaEvent = value;

		}

		get { return gachaEvent;}

	}

	public ApiEnchantEvent EnchantEvent

	{

		set

		{

			enchantEvent = value;

		}

		get { return enchantEvent;}

	}

	public ApiAttendanceEvent AttendanceEvent

	{

		set

		{

			attendanceEvent = value;

		}

		get { return attendanceEvent;}

	}

	public List<ApiOutCellTowerInfo> OutCellTowerInfo

	{

		set 

		{

			outCellTowerInfo = value;

		}

		get 

		{

			return outCellTowerInfo;

		}

	}

	public ApiOutCellGachaInfo OutCellGachaInfo

	{

		set

		{

			outCellGachaInfo  = value;

		}

		get 

		{

			return outCellGachaInfo;

		}

	}

	public List<ApiOutCellRewardInfo> OutCellRewardInfo

	{

		set 

		{

			outCellRewardInfo = value;

		}

		get 

		{

			return outCellRewardInfo;

		}

	}

    #region--UnityMethod--

    /// <summary>
    /// Order matters: LoadUserOption sets LanguageType, and so the prefix, before
    /// LoadSystemTextData picks the per-language text file.
    /// </summary>
    public override void Init()

	{

        Application.targetFrameRate = 60;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// A floor of 828000000 bytes; UpdateAppConfigsData only ever raises the limit above this
		// value.
		Caching.maximumAvailableDiskSpace = 828000000L;



		LogMode();

		LoadAppConfigsData();

        LoadAppDefaultData();

  		LoadUserOption();

		LoadSystemTextData();

		LoadPlatformAchieveUserData();

		// Clears alarms scheduled at the last pause or exit, since the app is now running.
		AlarmCancelAll();

        // The Conditional attribute removes this call unless USE_FPS_COUNTER is defined, as it is
        // at the top of the file.
        FPSCounter();

	}



	public void OnApplicationPause(bool pause)

	{

		if(pause)

		{

			OnPause();

		}

		else

		{

			OnResume();

		}



		// Passes the pause state to NativeManager whether or not allowResume blocked the handlers
		// above.
		NativeManager.Instance.OnTuneApplicationPause(pause);

	}



	void OnResume()

	{

		if(!allowResume)

		{

			return;

		}

		AlarmCancelAll();

		// Listeners are told to refresh from the user info already held, before any new data
		// arrives.
		OnChangeExecute(ApiChangeEventType.UserInfo);

		// When NativeManager reports it has not started, the method stops here and skips the
		// server refresh and the deep link.
		bool state = NativeManager.Instance.IsOnStart();

		if(!state)

		{//app start



			return;

		}



		if(!isUserLogin)

		{

			return;

		}



		// Built and then called at once, so the work runs synchronously within the resume.
		Action action = delegate

		{

			if(SceneHelper.IsActiveScene(SceneMode.MainGNB))

			{

				UIPopupBase currentPopup = UIPopupBase.CurrentPopup();

				// The user info refresh is skipped while an API error popup is on top, so a second
				// error flow is not started over it.
				if(currentPopup == null || currentPopup.PopupTag != "ApiErrorPopupTag")

				{

					ApiManager.Instance.ShowProgress = true;



					StartCoroutine(ApiManager.Instance.ApiGetUserInfo(delegate

						{

							ApiManager.Instance.ShowProgress = false;

						}));



				}



                // After the refresh request, a URL scheme that NativeManager holds is routed
                // through UrlSchemeHandle.
                if (AppManager.UrlSchemeHandle(NativeManager.Instance.GetUrlScheme()))

                {

                }

            }

		};

		action();

	}



	void OnPause()

	{

		if(!allowResume)

		{

			return;

		}

        // Schedules the stamina-full alarm on pause; OnResume cancels it again.
        AlarmRegisterHandle();

	}
    #endregion

    #region--DebugLog--

    public void LogMode()

	{

	}

    #endregion

    #region--FPSCounter--

    [Conditional("USE_FPS_COUNTER")]

    void FPSCounter()

    {

        CodeStage.AdvancedFPSCounter.AFPSCounter counter

            = CodeStage.AdvancedFPSCounter.AFPSCounter.AddToScene();

        int layerNo = LayerMask.NameToLayer("GUI");

        counter.gameObject.layer = layerNo;

        // Only direct children are moved to the GUI layer; deeper descendants keep their layer.
        int count = counter.transform.childCount;

        for (int i = 0; i < count; ++i)

        {

            Transform tr = counter.transform.GetChild(i);

            tr.gameObject.layer = layerNo;

        }

        counter.deviceInfoCounter.Color = Color.white;

        CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.keepAlive = true;

        // Disabled mode with keepAlive leaves the counter present across scenes but inactive until
        // its mode is changed.
        CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Disabled;



        GameObject camera = new GameObject("GUICamera", typeof(Camera),typeof(GUILayer));

        // Depth-only clearing draws this camera over the frame already drawn, and depth 20 makes
        // it render after cameras with a lower depth.
        camera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;

        // Culls everything except the GUI layer, e.g. layer 8 gives mask 1 << 8 = 256.
        camera.GetComponent<Camera>().cullingMask = 1 << layerNo;

        camera.GetComponent<Camera>().orthographic = true;

        camera.GetComponent<Camera>().nearClipPlane = -10f;

        camera.GetComponent<Camera>().farClipPlane = 10f;

        camera.GetComponent<Camera>().depth = 20f;



        // Kept across scene loads, like the counter itself.
        DontDestroyOnLoad(camera);

    }
    #endregion

    #region--GameVersion--
    public void UserLogout()

	{

		// Writes "0" into the encrypted GameUserID file, so saveUserID reads back 0.
		saveUserID = 0L;

		userSession = null;

		// Goes through the userInfo setter, so UserInfo listeners are notified of the logout.
		userInfo = null;

		gameVersion = null;

		PlayerPrefs.SetString("lantelio_auth_accessToken", null);

		PlayerPrefs.SetString("lantelio_provider_type", null);



		NativeManager.Instance.LantelioAuthAccessToken = null;

		NativeManager.Instance.LantelioProviderType = null;

		NativeManager.Instance.LantelioID = null;

		AssetBundleManager.Instance.FreeAllAssets();

	}

    /// <summary>
    /// Stored as JSON in the encrypted "GameVersion" file; LoadGameVersionData returns null when
    /// that file is absent.
    /// </summary>
    public void SaveGameVersionData(ApiGameVersion game_version)

    {

        string str = JsonHelper.SerializeObject(game_version);

		SetPublicPrefsCrypt("GameVersion", str);

    }

    public ApiGameVersion LoadGameVersionData()

    {

        ApiGameVersion game_version = null;

        string str = GetPublicPrefsCrypt("GameVersion");

        if (!string.IsNullOrEmpty(str))

        {

            game_version = JsonHelper.DeserializeObject<ApiGameVersion>(str);

        }

        return game_version;

    }

    #endregion

    #region--AppConfigData--

    /// <summary>
    /// Builds a default config only when no AppConfigs was assigned to the serialized field, so an
    /// assigned asset is kept.
    /// </summary>
    public void LoadAppConfigsData()

	{

		if (this.appConfigsData == null)

		{

			this.appConfigsData = ScriptableObject.CreateInstance<AppConfigs>();

			this.appConfigsData.appConfig = new AppConfig();

			this.appConfigsData.appConfig.InitConfigKorea();

		}



	}

	public void UpdateAppConfigsData()

	{

		string dataStr = ResourceHelper.LoadJsonData("ExportAppConfigs");

		if (!string.IsNullOrEmpty(dataStr))

		{

            try

            {

                var info = JsonHelper.DeserializeObject<AppConfigs>(dataStr);

                if (info != null && info.appConfig != null)

                {

                    // The loaded config replaces the current one only when its acv is higher; any
                    // exception during parsing leaves the current config in place.
                    if (this.appConfigsData.acv < info.acv)

                    {

                        this.appConfigsData = info;



                        // Only a size above the 828000000-byte floor is applied; e.g. 500000000 is
                        // ignored and 1000000000 is used.
                        if (this.appConfigsData.appConfig.max_cache_size > 828000000L)

                        {

                            Caching.maximumAvailableDiskSpace = this.appConfigsData.appConfig.max_cache_size;

                        }

                    }

                }

            }

            catch(Exception)

            {



            }

		}

	}

    #endregion

    #region--AppDefaultData--

    public void LoadAppDefaultData()

	{

        if (this.appDefaultDataList == null)

		{

            this.appDefaultDataList = ScriptableObject.CreateInstance<AppDefaultData>();

          

        }

        // Copies only the sounds from the Resources asset; the achievement lists below are rebuilt
        // in code on every call.
        AppDefaultData new_data=Resources.Load<AppDefaultData>("AppDefaultData");



        this.appDefaultDataList.defaultStartSound = new_data.defaultStartSound;

        this.appDefaultDataList.defaultSoundList = new_data.defaultSoundList;



        // Entries are paired by position with the Apple list below and use the same stage ids, so
        // both platforms unlock for the same stages.
        List<AchieveConfig> googleList = new List<AchieveConfig>();

        googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_01", AchieveConfig.AchieveType.StageClear, 1110203));

		googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_02", AchieveConfig.AchieveType.StageClear, 1120405));

		googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_03", AchieveConfig.AchieveType.StageClear, 1130502));

		googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_04", AchieveConfig.AchieveType.StageClear, 1140602));

		googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_05", AchieveConfig.AchieveType.StageClear, 1150603));

		googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_06", AchieveConfig.AchieveType.StageClear, 1160605));

		googleList.Add(new AchieveConfig().Set("GOOGLE_ACHIEVEMENT_ID_07", AchieveConfig.AchieveType.StageClear, 1170306));

		this.appDefaultDataList.googleAchieveList = googleList;



        List<AchieveConfig> appleList = new List<AchieveConfig>();

		appleList.Add(new AchieveConfig().Set("clear_act_01", AchieveConfig.AchieveType.StageClear, 1110203));

		appleList.Add(new AchieveConfig().Set("clear_act_02", AchieveConfig.AchieveType.StageClear, 1120405));

		appleList.Add(new AchieveConfig().Set("clear_act_03", AchieveConfig.AchieveType.StageClear, 1130502));

		appleList.Add(new AchieveConfig().Set("clear_act_04", AchieveConfig.AchieveType.StageClear, 1140602));

		appleList.Add(new AchieveConfig().Set("clear_act_05", AchieveConfig.AchieveType.StageClear, 1150603));

		appleList.Add(new AchieveConfig().Set("clear_act_06", AchieveConfig.AchieveType.StageClear, 1160605));

		appleList.Add(new AchieveConfig().Set("clear_act_07", AchieveConfig.AchieveType.StageClear, 1170306));

		this.appDefaultDataList.appleAchieveList = appleList;

	}

	public void LoadStartSoundUpdate(bool unload_asset)

	{

		// Uses the version list last saved to prefs, not the one held in memory; with none saved,
		// nothing happens.
		ApiGameVersion gameVersion = LoadGameVersionData();

		if(gameVersion!=null)

		{

			string AudioBundleName = "AssetDirSndStart";

			AssetBundleManager assetBandleManager = AssetBundleManager.Instance;

			for(int i=0 ; i < gameVersion.resourceList.Count ; ++i)

			{

				ApiResourceVersion info = gameVersion.resourceList[i];

				string assetBundleName = AssetBundleManager.GetBundleName(info.url);



				if(!string.Equals(AudioBundleName, assetBundleName))

				{

					continue;

				}



				// The start sound is loaded only when that bundle version is already cached;
				// otherwise the default sound stays.
				if(Caching.IsVersionCached(info.url, info.VersionInt))

				{

					base.StartCoroutine(assetBandleManager.Download(assetBundleName, info.url, info.VersionInt,

						(success,error_msg)=>{



							if(success)

							{

								AssetBundle bundle = assetBandleManager.GetAssetBundle(assetBundleName);



								string[] nameList = bundle.GetAllAssetNames();

								// Random.Range with ints excludes the upper bound, so with 3 asset
								// names the index is 0, 1 or 2.
								int rnd = UnityEngine.Random.Range(0, nameList.Length);

								var audioclip = bundle.LoadAsset<AudioClip>(nameList[rnd]);

								if(audioclip!=null)

								{

									appDefaultData.defaultStartSound = audioclip;

								}

							}



							// The bundle is freed only when requested, after the clip has been
							// taken from it.
							if(unload_asset)

							{

								assetBandleManager.FreeAsset(assetBundleName);

							}



						},null));

				}

				// Stops after the first resource whose bundle name matches, whether or not it was
				// cached.
				break;

			}

		}

	}

	#endregion

	#region--GoogleAchieveData--

	/// <summary>
	/// With no saved file a fresh object is used, so achieveUserData is never null after this runs.
	/// </summary>
	public void LoadPlatformAchieveUserData()

	{

		string achieveStr = GetPublicPrefsCrypt("GoogleAchieve");

        if (!string.IsNullOrEmpty(achieveStr))

        {

            achieveUserData = JsonHelper.DeserializeObject<PrefsGoogleUserData>(achieveStr);

        }

        else

        {

            achieveUserData = new PrefsGoogleUserData();

        }

	}

	public void SavePlatformAchieveUserData()

	{

		string str = JsonHelper.SerializeObject(achieveUserData);

		SetPublicPrefsCrypt("GoogleAchieve", str);

	}

    #endregion

    /// <summary>
    /// Returns true only when at least one platform unlock was sent and the progress was saved.
    /// </summary>
    public bool GoogleAchieveHandle()

	{

		NativeManager na = NativeManager.Instance;

		if(!isUserLogin)

		{

			return false;

		}



        string uid = null;

        List<AchieveConfig> achieveConfigList = null;

        // The Apple push platform uses Game Center and the Apple list; every other platform uses
        // Google Play Games and the Google list.
        if (na.GetPushPlatform()== PushPlatformType.push_apple)

        {

            if (!na.IsGameCenterLogIn())

			{

				return false;

			}

            uid = na.GetGameCenterID();

            achieveConfigList = appleAchieveList;

        }

        else

        {

            if(!na.GPGSIsAuthenticated())

			{

				return false;

			}

            uid = na.GPGSAccountID();

            achieveConfigList = googleAchieveList;

        }

		if(string.IsNullOrEmpty(uid))

		{

			return false;

		}



		// Saved progress is tied to a format marker "2" and a platform account id; if either
		// differs, the record is cleared and marked modified so it is re-sent for the current
		// account.
		if(!"2".Equals(achieveUserData.sv) || !string.Equals(achieveUserData.uid, uid))

		{

            achieveUserData.sv = "2";

			achieveUserData.uid = uid;

			achieveUserData.achieve_modify = true;

			achieveUserData.ClearAchieve();

		}



		for(int i=0 ; i < achieveConfigList.Count ; ++i)

		{

			AchieveConfig info = achieveConfigList[i];

			// Ids already recorded are skipped, so each achievement is added at most once.
			if(achieveUserData.HasAchieveItem(info.achieve_id))

			{

				continue;

			}

			if(info.atype == AchieveConfig.AchieveType.StageClear)

			{

				ExStageData stage = DataManager.Instance.GetStageDataById(info.atype_value);

				if(stage!=null && stage.IsClear)

				{

					achieveUserData.SetAchieveItem(info.achieve_id);

				}

				else

				{

					continue;

				}

			}



		}



		// Entries set to false are recorded but not yet sent; each is unlocked on the platform and
		// flipped to true.
		if(achieveUserData.achieve_modify)

		{

			achieveUserData.achieve_modify = false;



			Dictionary<string,bool> achieve_dic = achieveUserData.achieve_dic;

			// Keys are copied first because setting values while enumerating the dictionary's key
			// collection would throw.
			var key_list = new List<string>(achieve_dic.Keys);

			for(int i=0 ; i < key_list.Count ; ++i)

			{

				if(achieve_dic[key_list[i]] == false)

				{

					achieve_dic[key_list[i]] = true;

                    if (na.GetPushPlatform() == PushPlatformType.push_apple)

                    {

                        na.GameCenterAchieveUnlock(key_list[i]);

                    }

                    else

                    {

                        na.GPGSAchievementUnlock(key_list[i]);

                    }

				}

			}



			SavePlatformAchieveUserData();



			return true;

		}



		return false;

	}



	public void ExitGamePopup()

	{

		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);

		popup.PopupText = AppManager.Instance.GetSystemText("game_exit_question");

		popup.onPopupMessage = (popupBase)=>{

			

			// The popup is popped before the answer is checked, so Cancel only closes it.
			UIPopupBase.Pop(popupBase);



			if(popupBase.popupParam.msg == UIPopupMsg.Ok)

			{

				// On OK the stamina alarm is scheduled and the native session ended before the app
				// quits.
				AppManager.Instance.AlarmRegisterHandle();



				NativeManager.Instance.ADBrixEndSession();

                Application.Quit();

			}

		};

	}



	/// <summary>

	/// 스테미너 스트식업 알람 등록

	/// </summary>

	public bool AlarmRegisterHandle()

	{

		// Both a login and push_on must hold, else no alarm is scheduled and false is returned.
		if(!isUserLogin)

		{

			return false;

		}

		if(!push_on)

		{

			return false;

		}





		// An alarm is needed only while energy is below bc_max.
		if(userInfoData.last_energy < userInfoData.bc_max)

		{

		    DateTime endTime = userInfoData.GetApMaxServerTime();

		    TimeSpan spanServerTime = endTime - TimeManager.Instance.Now;

			if(spanServerTime.TotalSeconds > 10)

			{

			    // The remaining time on the server clock is added to device time, e.g. 30 minutes
			    // left on the server at local 21:05 gives an alarm at 21:35.
			    DateTime localTime = DateTime.Now + spanServerTime; 

		        NativeManager.Instance.CallAlarmRegister(localTime, GetSystemText("app_name"), GetSystemText("push_app_charged"));

		        return true;

			}

		}

		return false;

	}
		
	public void AlarmCancelAll()

	{

		NativeManager.Instance.CallAlarmCancelAll();

	}

	/// <summary>
	/// Loads the per-language JSON, releases the TextAsset once parsed and returns null when no
	/// file exists.
	/// </summary>
	public List<ExportGameTip> GetSystemGameTipList()

	{

		string fileName = LanguageAppendPrefix(ResSystemDataPath + "ExportGameTip");

		TextAsset asset = Resources.Load<TextAsset>(fileName);

		if(asset == null)

		{

			return null;

		}

		List<ExportGameTip> list = JsonHelper.DeserializeObject<List<ExportGameTip>>(asset.text);



		Resources.UnloadAsset(asset);



		return list;

	}

	/// <summary>
	/// Clears the old entries first, so text from the previous language does not remain after a
	/// change.
	/// </summary>
	public void LoadSystemTextData()

	{

		if(this.exportSystemTextDic != null)

		{

			this.exportSystemTextDic.Clear();

		}

		string fileName = LanguageAppendPrefix(ResSystemDataPath + "ExportSystemText");

		TextAsset asset = Resources.Load<TextAsset>(fileName);

		if(asset == null)

		{

			this.exportSystemTextDic = new Dictionary<string, ExportSystemText>();

		}

		else

		{

			List<ExportSystemText> list = JsonHelper.DeserializeObject<List<ExportSystemText>>(asset.text);

			// Keyed by name; ToDictionary throws on a duplicate name.
			this.exportSystemTextDic = list.ToDictionary((i)=>{return i.name;});

		}

		Resources.UnloadAsset(asset);

		asset = null;



	}

	/// <summary>
	/// Returns null for an unknown key; callers such as AlarmRegisterHandle pass that null on
	/// unchanged.
	/// </summary>
	public string GetSystemText(string key)

	{

		if(this.exportSystemTextDic.ContainsKey(key))

		{

			return this.exportSystemTextDic[key].Text;

		}

		else

		{

			return null;

		}

	}

	public bool UserInventoryMaxCheck()

	{

		if(isUserLogin)

		{

			DataManager dataManager = DataManager.Instance;

			int haveListCount = dataManager.GetUserCharacterList().Count;

			int inventoryMax = (int)userInfo.unit_inventory_max;



			if(haveListCount > inventoryMax)

			{

				string error_msg = dataManager.GetGameText("unit_overflow_msg");

				if(error_msg != null)

				{

					// The overflow count fills the format, e.g. 105 units with a maximum of 100
					// gives 5, and "[i]" is put in front; when the text is missing the message
					// stays null.
					error_msg = string.Format("[i]" + error_msg, haveListCount - inventoryMax);

				}



				UIPopupBase popup = UIPopupBase.Push("ui_popup_unit_overflow");

				popup.PopupText = error_msg;

				popup.onPopupMessage = (popupBase)=>{

					UIPopupBase.Pop(popupBase);



					// Popup param 1 opens the upgrade list, 2 the sell screen, and any other value
					// the shop.
					switch(popupBase.popupParam.param)

					{

					case 1:

						UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);

						break;

					case 2:

						UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);

						break;

					default:

						UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Shop);

						break;

					}



				};





				// True means the overflow popup was shown; false means logged out or within the
				// limit.
				return true;

			}

		}

		return false;

	}

	#region--PostData--

	/// <summary>
	/// Returns the first entry with that id, or null when the list is unset or has no match.
	/// </summary>
	public ApiPostBoxData GetPostBoxDataById(long postbox_oid)

	{

		if(this.postBoxData != null)

		{

			for(int i=0 ; i < this.postBoxData.Count ; ++i)

			{

				if(this.postBoxData[i].postbox_oid == postbox_oid)

				{

					return this.postBoxData[i];

				}

			}

		}



		return null;

	}

	/// <summary>
	/// Counts unread entries; an unset list counts as 0.
	/// </summary>
	public int AmountNewPostCount()

	{

		if(postBoxData != null)

		{

			return this.postBoxData.Where(delegate(ApiPostBoxData a)

				{

					return (a.is_read == false);

				}).Count();

		}

		return 0;

	}



	/// <summary>
	/// Removes by reference without firing PostDataList, unlike assigning the whole list.
	/// </summary>
	public void RemovePostBoxData(ApiPostBoxData postData)

	{

		if(this.postBoxData != null)

		{

			this.postBoxData.Remove(postData);

		}

	}

	/// <summary>
	/// Only the first entry with the id is removed, and the loop stops there.
	/// </summary>
	public void RemovePostBoxDataById(long postbox_oid)

	{

		if(this.postBoxData != null)

		{

			for(int i=0 ; i < this.postBoxData.Count ; ++i)

			{

				if(this.postBoxData[i].postbox_oid == postbox_oid)

				{

					this.postBoxData.RemoveAt(i);

					break;

				}

			}

		}

	}

    #endregion



    

    /// <summary>
    /// Counts entries already achieved; an unset list gives 0.
    /// </summary>
    public int AmountAchieveSuccess()

	{

		if(achieveDataList != null)

		{

			return this.achieveDataList.Where(delegate(ApiAchieveData a)

				{

					bool check = true;

					return (a.is_achieve == check);

				}).Count();

		}

		return 0;

	}



	public int AmountAchieveWeeklySuccess()

	{

		if(achieveWeeklyDataList != null)

		{

			return achieveWeeklyDataList.Where(delegate(ApiAchieveWeeklyData a)

				{

					bool check = true;

					return (a.is_achieve == check);

				}).Count();

		}

		return 0;

	}



	/// <summary>

	/// 한줄 코멘트

	/// </summary>

	public ObscuredString TodayComment { get; set;}



	#region-- 서버로부터 이미지 다운로드, HDD 캐쉬를 이용함 --



	/// <summary>

	/// 서버로부터 이미지를 다운로드 하거나 캐싱된 이미지를 로드합니다.

	/// <summary>

	public WWW LoadFromCacheOrDownload(string url, Action<WWW> onComplete = null)

	{

		// The same URL always maps to the same cache file, so a second call reads the file instead
		// of the network.
		string cachePath = GetCacheFullPath(url);

		WWW www = null;

		// A cached file is loaded through a file URL and not written again; a fresh download is
		// saved to cachePath once it completes.
		if (IsCached(url))

		{

			www = new WWW("file:///" + cachePath);



			StartCoroutine(DownloadCacheWriteResizeImage(www, false/*캐시 저장 불필요*/, 

				null/*캐시 파일 생성 경로 없음*/, -1, -1, onComplete));

		}

		else

		{

			www = new WWW(url);



			StartCoroutine(DownloadCacheWriteResizeImage(www, true/*캐시 저장 필요*/, 

				cachePath/*캐시 파일 생성 경로*/, -1, -1, onComplete));

		}



		// The WWW is returned at once; onComplete runs from the coroutine when loading ends. Both
		// resize values are -1, so the bytes are cached unchanged.
		return www;

	}



	/// <summary>

	/// <para>서버로부터 이미지를 다운로드 하거나 캐싱된 이미지를 로드합니다. </para>

	/// <para>단, 이미지의 크기를 resize_width, resize_height 크기로 조절하여 텍스쳐로 저장합니다. </para>

	/// <para>따라서 onComplete 시 전달되는 www.texture는 리사이즈된 텍스쳐가 되며, </para>

	/// <para>www.bytes 를 호출할시 적용되지 않습니다.</para>

	/// <para>캐시에 저장되는 png형식이 아닌 jpg 형식으로 저장되기 때문에 투명도는 사라집니다.<para>

	/// <para>인터넷상에 공개된 아이템 이미지로 visible_lv 에 사용됩니다.</para>

	/// <summary>

	public WWW LoadFromCacheOrDownloadResizeImage(string url, int resize_width, int resize_height, Action<WWW> onComplete = null)

	{

		string cachePath = GetCacheFullPath(url);

		WWW www = null;

		if (IsCached(url))

		{

			// Resizing happens only while writing the cache on download; a cached load reads the
			// file that was already written resized.
			www = new WWW("file:///" + cachePath);



			StartCoroutine(DownloadCacheWriteResizeImage(www, false/*캐시 저장 불필요*/, 

				null/*캐시 파일 생성 경로 없음*/, resize_width, resize_height, onComplete));

		}

		else

		{

			www = new WWW(url);



			StartCoroutine(DownloadCacheWriteResizeImage(www, true/*캐시 저장 필요*/, 

				cachePath/*캐시 파일 생성 경로*/, resize_width, resize_height, onComplete));

		}

		return www;

	}



	/// <summary>

	/// www.bytes 형식으로 데이터를 캐시에 기록한다.

	/// <summary>

	private IEnumerator DownloadCacheWriteResizeImage(WWW www, bool writeCache, 

		string writePath, int resize_width, int resize_height, Action<WWW> onComplete)

	{

		// Waits until the request finishes, whether it succeeds or fails.
		yield return www;



		// Nothing is written when the request failed or the source was already a cache file.
		if(writeCache && string.IsNullOrEmpty(www.error))

		{ //캐시파일로 저장할 시 resize_width, resize_height 이 모두 -1이 아니면 리사이즈된 이미지로 텍스쳐를 만들어 캐시파일로 저장함

			byte[] write_data = null;

			if(resize_width > 0 && resize_height > 0)

			{

				Texture2D texture_2d = www.texture;

				// With no decodable texture the raw bytes are cached unresized.
				if(texture_2d == null)
				{

					write_data = www.bytes;

				}
				else
				{

					Texture2D texture_resize = ResizeTexture(texture_2d, resize_width, resize_height);

					write_data = texture_resize.EncodeToJPG();



					// Both textures are destroyed right after encoding, so neither is kept alive.
					GameObject.Destroy (texture_resize);

					GameObject.Destroy (texture_2d);



				}

			}
			else
			{
				write_data = www.bytes;

			}



			// FileMode.Create replaces any existing file at the path.
			using (FileStream fs = new FileStream(writePath, FileMode.Create, FileAccess.Write))

			{

				fs.Write(write_data, 0, write_data.Length);

				fs.Flush();

				fs.Close();

			}



			write_data = null;

		}



		if(onComplete != null)

		{

			onComplete(www);

		}

	}



	/// <summary>

	/// 텍스쳐 크기조절, Resources.Load()에서 얻어온 경우엔 텍스쳐의 원본크기가 Max Size값이 되기때문에 처리할 수 없다.

	/// <summary>

	private Texture2D ResizeTexture(Texture2D source, int targetWidth, int targetHeight)

	{

		// linear interpolation version of texture scaling

		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);

		// Taken from the new texture only to get an array of width times height pixels.
		Color[] rpixels = result.GetPixels(0);

		float incX = (1.0f / targetWidth);

		float incY = (1.0f / targetHeight);

		for (int px = 0; px < rpixels.Length; px++)

		{

			// Index px maps to column px % width and row px / width, sampled at normalized
			// coordinates; e.g. width 4, height 2, px 6 gives column 2, row 1 and samples (0.5,
			// 0.5).
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px%targetWidth), incY * Mathf.Floor(px/targetWidth));

		}

		result.SetPixels(rpixels,0);

		result.Apply();

		return result;

	}



	/// <summary>

	/// 캐쉬파일로 부터 데이타를 로드합니다. 바이너리가 좋지 않아 잘못된 파일이 생성되었을 경우 널입니다.

	/// <summary>

	public byte[] LoadFromCacheFile(string url)

	{

		byte[] data = null;



		// Opening a missing file throws FileNotFoundException, so IsCached should be true first.
		using (FileStream fs = new FileStream(GetCacheFullPath(url), FileMode.Open, FileAccess.Read))

		{

			if (fs.CanRead)

			{

				var str_len = (int)fs.Length;

				data = new byte[str_len];

				fs.Read(data, 0, data.Length);

			}

			fs.Close();

		}



		return data;

	}



	/// <summary>

	/// 유저 설정 정보 로드, 게임 초기화 되면서 언어를 설정함

	/// <summary>

	public void LoadUserOption()

	{



		string userOptionStr = GetPublicPrefsCrypt("UserOption");

		if(!string.IsNullOrEmpty(userOptionStr))

		{

			saveUserOptionData = JsonHelper.DeserializeObject<PrefsUserOption>(userOptionStr);

		}

		else

		{

			// Fresh options take the current LanguageType and turn line_friend_nickname on.
			saveUserOptionData = new PrefsUserOption();

			saveUserOptionData.language = LanguageType;

			saveUserOptionData.line_friend_nickname = true;

		}



		// Assigning the type saved in the options to LanguageType runs its setter, so the prefix
		// matches that type.
		LanguageType = saveUserOptionData.language;

	}



	public void SaveUserOption()

	{

		// Copies the current LanguageType in before serializing, so a language change is saved
		// with the rest.
		saveUserOptionData.language = LanguageType;

		string json = JsonHelper.SerializeObject(saveUserOptionData);

		SetPublicPrefsCrypt("UserOption", json);

	}



	/// <summary>

	/// 웹킷에서 특정 url 호출하기

	/// <summary>

	public static void OpenURL(string url)

	{

		Application.OpenURL(url);

	}



	/// <summary>
	/// Handles only a URI whose Host is "playgame"; it reads the u and f query values into
	/// multiRoomSetting and returns true when a layer change was requested.
	/// </summary>
	public static bool UrlSchemeHandle(string url)

	{

		if(string.IsNullOrEmpty(url))

		{

			return false;

		}



		UriParam uri = new UriParam(url);

		if(string.Equals(uri.Host, "playgame") == true)

		{

			string str_uid = uri.GetQueryParam("u");

			string str_type = uri.GetQueryParam("f");





			DataManager dataManager = DataManager.Instance;

			dataManager.multiRoomSetting.SetFlatformUid(str_uid);

			dataManager.multiRoomSetting.SetFlatformType(str_type);





			// Continues only when a platform type and a positive uid were parsed.
			if(dataManager.multiRoomSetting.platform_type != GamePlatform.None && dataManager.multiRoomSetting.platform_uid > 0)

			{

				UIGlobalNavigation navigation = UIGlobalNavigation.Instance;

				// A uid equal to the current user makes this player the host of the selected
				// stage; any other uid joins as a guest.
				if(AppManager.Instance.currentUserID == dataManager.multiRoomSetting.platform_uid)

				{



					ExStageData stageData = dataManager.GetStageDataById(dataManager.SelectedStageId);

					// The host path needs the selected stage to exist and be unlocked, else it
					// falls through and returns false.
					if(stageData!=null  && stageData.IsUnlock )

					{

						navigation.currentLayer.OnGNBLayerChange((is_complete)=>{



							if(is_complete)

							{

								dataManager.SelectedPlayMode = GamePlayMode.MultiMode;

								dataManager.IsHost = true;



								// If the current mode already equals the target, it is reset to
								// GNB_None first, so GNBLayerLoad is not called with the mode
								// already current.
								if(navigation.currentLayer.gnbLayerMode == GNBLayerMode.Multi_RoomWaiting)

								{

									navigation.currentLayer.gnbLayerMode = GNBLayerMode.GNB_None;

								}

								navigation.GNBLayerLoad(GNBLayerMode.Multi_RoomWaiting);

							}

						});





						return true;

					}



				}else{





					navigation.currentLayer.OnGNBLayerChange((is_complete)=>{



						if(is_complete)

						{

							dataManager.SelectedPlayMode = GamePlayMode.MultiMode;

							dataManager.IsHost = false;



							if(navigation.currentLayer.gnbLayerMode == GNBLayerMode.Multi_SelectTeam)

							{

								navigation.currentLayer.gnbLayerMode = GNBLayerMode.GNB_None;

							}



							navigation.GNBLayerLoad(GNBLayerMode.Multi_SelectTeam);

						}

					});



					return true;

				}





			}



		}



		return false;

	}

	/// <summary>

	/// 배너 클릭으로 서버가 준 uri 불러오기

	/// <summary>

	public static bool BannerActionHandle(BannerAction action, string uri)

	{

		// Notice is given the untrimmed uri; every other action uses the trimmed text.
		string str = uri.Trim();



		switch(action)

		{

		case BannerAction.Notice:

			WebViewNotice(uri, null);

			return true;

		case BannerAction.Scene:

			// Scene values take the form "LayerMode/arg...", e.g. "GNB_Gacha/abc" splits into
			// "GNB_Gacha" and "abc".
			string[] arr = str.Split('/');

			if(arr.Length > 1)

			{

				// Enum.Parse throws on an unknown name, and so does int.Parse on a non-number, so
				// malformed banner data raises an exception.
				GNBLayerMode Gnbmode = (GNBLayerMode)Enum.Parse(typeof(GNBLayerMode), arr[0]);



				if(Gnbmode == GNBLayerMode.GNB_Gacha)

				{

					UIGNBGacha gacha = (UIGNBGacha)UIGlobalNavigation.Instance.GNBLayerLoad(Gnbmode);

					gacha.SelectedGachaKind = arr[1];

					return true;

				}

				else if(Gnbmode == GNBLayerMode.Shop_PackageBuy)

				{

					UIShopPackage package = (UIShopPackage)UIGlobalNavigation.Instance.GNBLayerLoad(Gnbmode);

					int packageNo = 0;

					// A package number that does not parse leaves the selection unchanged.
					if(int.TryParse(arr[1], out packageNo))

					{

						package.SelectedPackageNo = packageNo;

					}

					return true;

				}

				else if(Gnbmode == GNBLayerMode.Quest_Stage)

				{

					DataManager dataManager = DataManager.Instance;

					GamePlayMode playMode = (GamePlayMode)Enum.Parse(typeof(GamePlayMode), arr[1]);

					// Quest_Stage needs a third part, as "Quest_Stage/<play mode>/<stage id>"; a
					// locked or unknown stage returns false before anything changes.
					int stageId = int.Parse(arr[2]);





					ExStageData stageData = dataManager.GetStageDataById(stageId);

					if(stageData == null)

					{

						return false;

					}

					if(!stageData.IsUnlock)

					{

						return false;

					}



					dataManager.SelectedPlayMode = playMode;

					dataManager.IsHost = true;



					dataManager.SelectedAreaId = stageData.AreaID;

					dataManager.SelectedChapterId = stageData.chapterId;



				}

				// Reached by Quest_Stage after its selection is set, and by any other mode with
				// arguments; the arguments of other modes are not used.
				UIGlobalNavigation.Instance.GNBLayerLoad(Gnbmode);

			}

			else

			{

				GNBLayerMode Gnbmode = (GNBLayerMode)Enum.Parse(typeof(GNBLayerMode), str);

				UIGlobalNavigation.Instance.GNBLayerLoad(Gnbmode);

			}



			return true;

		case BannerAction.Popup:

		{

			// The value names the popup to push, and the popup simply closes itself on any
			// message.
			UIPopupBase popup = UIPopupBase.Push(str);

			if(popup != null)

			{

				popup.onPopupMessage = (popupBase)=>{

					UIPopupBase.Pop(popupBase);

				};

			}

		}

			return true;

		case BannerAction.Http:

			OpenURL(str);

			return true;

		case BannerAction.UIButton:

			// Compares against the upper-cased value, so "mini_novel" opens the collection too;
			// any other value opens the menu.
			if (str.ToUpper() == ButtonEvent.MINI_NOVEL.ToString())

			{

				UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Collection);

			}

			else

			{

				UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Menu);

			}

			return true;

		}

		// Any unhandled action value returns false.
		return false;

	}


	/// <summary>

	/// 캐쉬여부 검사 문자열 해시(MD5) 파일명

	/// <summary>

	public static bool IsCached(string url)

	{

		string cachePath = GetCacheFullPath(url);

		return File.Exists(cachePath);

	}



	public static string GetCacheFullPath(string name)

	{

		// The MD5 hash of the name gives a fixed file name under the temporary cache path with a
		// ".tmp" suffix.
		return Application.temporaryCachePath + "/" + FGCrypt.GetMD5HashString(name) + ".tmp";

	}





	/// <summary>

	/// Prefs 값 가져오기

	/// <summary>

	public static string GetPublicPrefsCrypt(string keyName)

	{

		// Despite the Prefs name, values are files under persistentDataPath named by the MD5 of
		// the key, so each key has its own file.
		string key = FGCrypt.GetMD5HashString(keyName);

		string writePath = string.Format("{0}/{1}", Application.persistentDataPath, key);

		string result_data = null;



		if(File.Exists(writePath))

		{

			using(FileStream fs = new FileStream(writePath, FileMode.Open, FileAccess.Read) )

			{

				if(fs.CanRead)

				{

					byte[] bytes = new byte[fs.Length];

					fs.Read(bytes, 0, bytes.Length);

					// The file bytes are decrypted with CryptDataKey at key size 256 and read as
					// UTF-8; no file gives null.
					result_data = Encoding.UTF8.GetString(FGCrypt.AesDecrypt(bytes, CryptDataKey, 256));

				}

				fs.Close();

			}

		}



		return result_data;

	}



	/// <summary>

	/// Prefs 값 설정

	/// <summary>

	public static void SetPublicPrefsCrypt(string keyName, string data)

	{

		string key = FGCrypt.GetMD5HashString(keyName);

		string writePath = string.Format("{0}/{1}", Application.persistentDataPath, key);



		byte[] write_data = Encoding.UTF8.GetBytes(data);

		byte[] crypt_write_data = FGCrypt.AesEncrypt(write_data, CryptDataKey, 256);



		// FileMode.Create replaces the previous value completely.
		using (FileStream fs = new FileStream(writePath, FileMode.Create, FileAccess.Write))

		{

			fs.Write(crypt_write_data, 0, crypt_write_data.Length);

			fs.Flush();

			fs.Close();

		}



	}



	/// <summary>

	/// user_id 가 포함된 Prefs 값 가져오기

	/// <summary>

	public static string GetPlayerPrefsCrypt(string keyName)

	{

		// The key is prefixed with the current user id, e.g. user 12345 and "Opt" give "12345Opt";
		// while logged out the prefix is "0".
		return GetPublicPrefsCrypt(AppManager.Instance.currentUserID.ToString() + keyName);

	}



	/// <summary>

	/// user_id 가 포함된 Prefs 값 설정

	/// <summary>

	public static void SetPlayerPrefsCrypt(string keyName, string data)

	{

        SetPublicPrefsCrypt(AppManager.Instance.currentUserID.ToString() + keyName, data);

	}







	/// <summary>

	/// 게임 공지 페이지 웹뷰 열기

	/// <summary>

	public static void WebViewNotice(string notice_id = null, Action onWebViewClose = null)

	{

		// Closing the popup pops it and then calls onWebViewClose if one was given.
		UIPopupNotice popup = (UIPopupNotice)UIPopupNotice.Push();

		popup.notice_id = notice_id;

		popup.onPopupMessage = (popupBase)=>{

			UIPopupBase.Pop(popupBase);

			if(onWebViewClose != null)

			{

				onWebViewClose();

			}

		};

	}



	/// <summary>

	/// 웹뷰 열기 기본버튼(close)

	/// <summary>

	public static void WebViewSettting(string url, Action onWebViewDestroy = null)

	{

		// A previous web view is destroyed first, since the static field holds only one.
		if(webViewObject != null)

		{

			GameObject.Destroy(webViewObject.gameObject);

			webViewObject = null;

		}



		webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();

		// The destroy callback is set before Init, so it is in place however the view is closed.
		webViewObject.onDestroy = onWebViewDestroy;

		// A "close" or "back" message from the page destroys the view and clears the static field.
		webViewObject.Init((msg) => {

			if( msg.Equals("close") || msg.Equals("back"))

			{

				GameObject.Destroy(webViewObject.gameObject);

				webViewObject = null;

			}

		});



		webViewObject.LoadURL(url);

		webViewObject.ShowCloseButton("btn_close");

		webViewObject.SetVisibility(true);



		// Pushed onto the popup stack so it is handled like other popups.
		UIPopupBase.Push(webViewObject.gameObject);

	}



	/// <summary>

	/// 웹뷰 열기 (titleName, bgColor, fontSize, 기본버튼 closeButton)

	/// <summary>

	public static void WebViewSettting(string url, string titleName, string bgColor = "00CCFF", 

		int fontSize = 25, Action onWebViewDestroy = null)

	{

		if(webViewObject != null)

		{

			GameObject.Destroy(webViewObject.gameObject);

			webViewObject = null;

		}



		webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();

		webViewObject.onDestroy = onWebViewDestroy;

		// Same flow as the other overload, with the title, background color hex and font size
		// passed to Init.
		webViewObject.Init(titleName, bgColor, fontSize, (msg) => {

			if( msg.Equals("close") || msg.Equals("back"))

			{

				GameObject.Destroy(webViewObject.gameObject);

				webViewObject = null;

			}

		});



		webViewObject.LoadURL(url);

		webViewObject.ShowCloseButton("btn_close");

		webViewObject.SetVisibility(true);



		UIPopupBase.Push(webViewObject.gameObject);

	}






	#endregion



	/// <summary>

	/// 업적 달성시 토스트 출력

	/// </summary>



	public void NoticeAchievementComplete()

	{

		ApiManager apiManager = ApiManager.Instance;

		// Reads the completed achievements that ApiManager collected in SyncResult.
		if(apiManager.SyncResult.li_complete_achievement.Count > 0)

		{

            if (!DataManager.Instance.IsTutorialMode)

            {

                UIToastAchievement.ShowMessage(apiManager.SyncResult.li_complete_achievement, 3f);

            }

            

			// Cleared even in tutorial mode when no toast was shown, so the same achievements are
			// never announced later.
			apiManager.SyncResult.li_complete_achievement.Clear();

		}

	}



   	public bool IsUnitTag( int reward_oid)

	{

		// True when SubstringFirst with length 1 on the decimal text returns "3" and the id is
		// below 100000000, i.e. at most eight digits.
		if(StringExtension.SubstringFirst(reward_oid.ToString(),1) == "3" && reward_oid < 100000000)

		{

			return true;

		}



		return false;

	}

}
