/*
 * Queues achievement rewards as toasts on a single shared instance that ShowMessage creates on
 * demand. Each toast fades in over 0.3 s, holds, then fades out, and OnCompleteToast moves on to
 * the next. ui_tweener and REWARD_POPUP decide when the queue may move on. Ok opens an achievement
 * popup for the head toast, and Ok in that popup claims the daily or weekly reward through
 * ApiManager. No skips the toast, and being on the Achievement layer empties the queue.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;
using SimpleJSON;

public class UIToastAchievement : MonoBehaviour
{
    /// <summary>
    /// One queued toast; exactly one of data and dataWeekly is set, and that choice picks the daily
    /// or weekly path.
    /// </summary>
    public struct ToastData
    {
        public string message;
        public float duration;
        public ApiAchieveData data;
        public ApiAchieveWeeklyData dataWeekly;

        public ToastData(string msg, float duration, ApiAchieveData data, ApiAchieveWeeklyData dataWeekly)
        {
            this.message = msg;
            this.duration = duration;
            this.data = data;
            this.dataWeekly = dataWeekly;
        }
    }

    // static
    static UIToastAchievement instance;

    // UIComponents
    UIPanel ui_panel;
    UILabel ui_message;

    /// <summary>
    /// Non-null while a fade runs; ToastMessageProc returns early on it, so new entries just wait
    /// in the queue.
    /// </summary>
    Tweener ui_tweener;
    private UISprite rewardItemIcon;
    private GameObject trans_unit;
    private GameObject trans_icon;
    /// <summary>
    /// While true, OnCompleteToast hides the toast but keeps the head entry for the open popup.
    /// </summary>
    bool REWARD_POPUP = false;
    GameObject NoticeObj;

    // variables
    List<ToastData> toastDataList = new List<ToastData>();

    public string message
    {
        get { return ui_message.text; }
        set { ui_message.text = value; }
    }

    /// <summary>
    /// A second copy destroys itself and stops before looking up any widgets.
    /// </summary>
    void Awake()
    {
        NoticeObj = gameObject;
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(NoticeObj);
            return;
        }

        ui_panel = GetComponent<UIPanel>();
        ui_message = transform.FindChild("ui_message").GetComponent<UILabel>();
        // Starts hidden; the panel's alpha is what the fades tween.
        ui_panel.alpha = 0;

        Transform toastTransform = transform;
        rewardItemIcon = toastTransform.FindChild("reward/icon/icon").GetComponent<UISprite>();
        trans_unit = toastTransform.FindChild("reward/unit").gameObject;
        trans_icon = toastTransform.FindChild("reward/icon").gameObject;

        FGEventListener.Get(toastTransform.FindChild("ui/btn/btn_ok").gameObject).onClick = OnClickAchievementNotice;
        FGEventListener.Get(toastTransform.FindChild("ui/btn/btn_no").gameObject).onClick = OnClickBtn_No;

    }

    void ShowToast()
    {
        if (toastDataList.Count > 0)
        {
            ToastMessageProc();
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Shows the head of the queue without removing it. The fade-in's handler starts a fade-out
    /// after data.duration seconds and keeps ui_tweener non-null until OnCompleteToast clears it.
    /// </summary>
    void ToastMessageProc()
    {
        float tween_duration = 0.3f;

        if (ui_tweener != null)
        {
            return;
        }

        // Here ui_tweener is already null; this only hides the toast when the queue is empty.
        if (toastDataList.Count == 0)
        {
            ui_tweener = null;
            NoticeObj.SetActive(false);
            return;
        }

        ToastData data = toastDataList[0];
        message = data.message;
        // Daily entries use the first reward entry's value; weekly entries use their single reward
        // value.
        SetReward(data.data != null ? data.data.reward[0].Reward : data.dataWeekly.reward);
        ui_panel.alpha = 0;
        NoticeObj.SetActive(true);

		TweenParms param = new TweenParms();
        param.Prop("alpha", 1.0f);

        param.OnComplete(() =>
        {
            ui_tweener = null;
			param = new TweenParms();
            param.Prop("alpha", 0f);

            param.Delay(data.duration);
            param.OnComplete(OnCompleteToast);

            ui_tweener = HOTween.To(ui_panel, tween_duration, param);
        });

        ui_tweener = HOTween.To(ui_panel, tween_duration, param);
    }

    /// <summary>
    /// Clears the tween guard, drops the head and shows the next toast. If the queue is empty or a
    /// popup is open, it hides the toast instead.
    /// </summary>
    void OnCompleteToast()
    {
        ui_tweener = null;

        // On the Achievement layer the whole queue is dropped, so no more toasts show there.
        if (UIGlobalNavigation.Instance.currentLayer.gnbLayerMode == GNBLayerMode.Achievement)
        {
            toastDataList.Clear();
        }
        
        if (toastDataList.Count > 0 && !REWARD_POPUP)
        {
            toastDataList.RemoveAt(0);
            ToastMessageProc();
        }
        else
        {
            NoticeObj.SetActive(false);
        }
    }

    /// <summary>
    /// Adds one toast per daily and per weekly achievement found for the ids, daily ones first. It
    /// starts the queue only if no toast is already fading, and returns the shared instance.
    /// </summary>
    public static UIToastAchievement ShowMessage(List<long> achievementList, float duration = 3)
    {
        // create instance.
        if (instance == null)
        {
            GameObject ui_popup = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_toast_achievement");
            // Builds a new UI root on the UI_0 layer and adds the prefab under it.
            instance = NGUITools.AddChild(NGUITools.CreateUI(false, (int)UICamera.Layers.UI_0).gameObject, ui_popup).GetComponent<UIToastAchievement>();
            instance.name = ui_popup.name;
        }

        List<ApiAchieveData> aList = Singleton<AppManager>.Instance.GetAchieveData(achievementList);
        List<ApiAchieveWeeklyData> aListWeekly = Singleton<AppManager>.Instance.GetAchieveWeeklyData(achievementList);
        string temp = "";

        for (int i = 0; i < aList.Count; i++)
        {
            // set
            ApiAchieveData api_achieve_data = aList[i];
            instance.SetReward(api_achieve_data.reward[0].Reward);

            // Subjects longer than 12 characters are cut to their first 12 plus "..".
            temp = ((api_achieve_data.subject.Length > 12) ? string.Format("{0}..", api_achieve_data.subject.Substring(0, 12)) : api_achieve_data.subject);

            // Mathf.Clamp(3, 1, 5) gives 3, so each toast holds for 3 seconds.
            instance.toastDataList.Add(new ToastData(temp, Mathf.Clamp(3, 1, 5), api_achieve_data, null));
        }
        for (int i = 0; i < aListWeekly.Count; i++)
        {
            // set
            ApiAchieveWeeklyData api_achieve_data = aListWeekly[i];
            instance.SetReward(api_achieve_data.reward);

            temp = ((api_achieve_data.subject.Length > 12) ? string.Format("{0}..", api_achieve_data.subject.Substring(0, 12)) : api_achieve_data.subject);

            instance.toastDataList.Add(new ToastData(temp, Mathf.Clamp(3, 1, 5), null, api_achieve_data));
        }
        instance.ShowToast();
        return instance;
    }

   

    /// <summary>
    /// Kill stops the current tween without its OnComplete, so no fade-out is left to end the next
    /// toast; REWARD_POPUP then stops the queue from moving on until the popup closes.
    /// </summary>
    void OnClickAchievementNotice()
    {
        REWARD_POPUP = true;

        ui_tweener.Kill();
        ui_panel.alpha = 0;

        // sound
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // next scene toast message skip
        if (UIGlobalNavigation.Instance.currentLayer.gnbLayerMode == GNBLayerMode.Achievement)
        {
            REWARD_POPUP = false;
            instance.OnCompleteToast();
            return;
        }

        bool CHECK_WEEKLY = false;
        UIPopupAchievement popupAchieve = UIPopupBase.Push("ui_popup_achievement") as UIPopupAchievement;
        // The popup gets whichever data the head toast carries, and CHECK_WEEKLY records which
        // path it is.
        if (toastDataList[0].data != null)
        {
            popupAchieve.AchieveData = toastDataList[0].data;
            CHECK_WEEKLY = false;
        }
        else
        {
            popupAchieve.AchieveWeeklyData = toastDataList[0].dataWeekly;
            CHECK_WEEKLY = true;
        }

        popupAchieve.CHECK_WEEKLY = CHECK_WEEKLY;
       
        // Runs for any popup result; only Ok claims the reward. The head is claimed before
        // OnCompleteToast removes it.
        popupAchieve.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                Transform trans_reward = popupAchieve.transform.FindChild("reward");
                if (toastDataList[0].data != null)
                {
                    GetAchievementReward(toastDataList[0].data, trans_reward);
                }
                else
                {
                    GetAchievementWeeklyReward(toastDataList[0].dataWeekly, trans_reward);
                }
               
            }

            REWARD_POPUP = false;
            instance.OnCompleteToast();

            
            UIPopupBase.Pop(popupBase);
            
        };
        
    }

    /// <summary>
    /// Claims a daily reward. Whatever the result, the callback hides the progress indicator and
    /// clears the crystal flag. An HTTP error returns quietly and an API error shows an error
    /// popup. Only success removes the achievement from the local list, saves it, reloads changed
    /// data and recounts completed missions.
    /// </summary>
    private void GetAchievementReward(ApiAchieveData _achieveData, Transform rewardTrans)
    {
        // A reward value of 1 sets the crystal-increase flag, with the popup's reward transform as
        // the start target.
        if (_achieveData.reward[0].Reward == 1)
        {
            UIGlobalNavigation.Instance.is_crystal_increase = true;
            UIGlobalNavigation.Instance.crystal_start_target = rewardTrans;
        }

        ApiManager apimanager = Singleton<ApiManager>.Instance;
        apimanager.ShowProgress = true;

        StartCoroutine(apimanager.ApiAchievementReward(_achieveData.achievement_oid, delegate(ApiHttpResult result)
        {
            apimanager.ShowProgress = false;
            UIGlobalNavigation.Instance.is_crystal_increase = false;

            if (result.isHttpStatusError == true)
            {
                return;
            }

            if (result.isApiError == true)
            {
                apimanager.ShowApiErrorPopup(result, null);

                return;
            }

            if (result.isSuccess == true)
            {
                Singleton<DataManager>.Instance.AchievementDicList.Remove(_achieveData.achievement_oid);
                Singleton<DataManager>.Instance.SaveAchievementDic();
                StartCoroutine(UIGlobalNavigation.Instance.LoadChangeDataList(null));

                AppManager instance = Singleton<AppManager>.Instance;
                instance.MissionComleteCount = (instance.AmountAchieveSuccess() + instance.AmountAchieveWeeklySuccess());
            }

            
        }));
    }

    /// <summary>
    /// The weekly version of GetAchievementReward: it passes the weekly index to the API and does
    /// not reload changed data.
    /// </summary>
    private void GetAchievementWeeklyReward(ApiAchieveWeeklyData _achieveData, Transform rewardTrans)
    {
        if (_achieveData.reward == 1)
        {
            UIGlobalNavigation.Instance.is_crystal_increase = true;
            UIGlobalNavigation.Instance.crystal_start_target = rewardTrans;
        }

        ApiManager apimanager = Singleton<ApiManager>.Instance;
        apimanager.ShowProgress = true;

        StartCoroutine(apimanager.ApiAchievementWeeklyReward(_achieveData.achievement_oid, _achieveData.achv_weekly_idx, delegate(ApiHttpResult result)
        {
            apimanager.ShowProgress = false;
            UIGlobalNavigation.Instance.is_crystal_increase = false;

            if (result.isHttpStatusError == true)
            {
                return;
            }

            if (result.isApiError == true)
            {
                apimanager.ShowApiErrorPopup(result, null);

                return;
            }

            if (result.isSuccess == true)
            {
                // The local key joins the id and weekly index with no separator: id 12 with index
                // 3 gives "123".
                Singleton<DataManager>.Instance.AchievementWeeklyDicList.Remove(string.Format("{0}{1}", _achieveData.achievement_oid, _achieveData.achv_weekly_idx));
                Singleton<DataManager>.Instance.SaveAchievementDic();

                AppManager instance = Singleton<AppManager>.Instance;
                instance.MissionComleteCount = (instance.AmountAchieveSuccess() + instance.AmountAchieveWeeklySuccess());
            }


        }));
    }

    /// <summary>
    /// Kills the current fade, which does not run its handler, then moves the queue on directly.
    /// </summary>
    void OnClickBtn_No()
    {
        ui_tweener.Kill();
        OnCompleteToast();
    }

    /// <summary>
    /// Shows the reward. The four currency types set an icon sprite. A unit-tag value sets a grade
    /// tag sprite. Any other value is looked up as an exported character and shown in a unit slot.
    /// </summary>
    void SetReward(int reward)
    {
        switch ((RewardType)reward)
        {
            case RewardType.CRYSTAL:
                rewardItemIcon.spriteName = "icon_crystal";
                rewardItemIcon.MakePixelPerfect();
                trans_unit.SetActive(false);
                trans_icon.SetActive(true);
                break;
            case RewardType.FRIENDPOINT:
                rewardItemIcon.spriteName = "icon_f-point";
                rewardItemIcon.MakePixelPerfect();
                trans_unit.SetActive(false);
                trans_icon.SetActive(true);
                break;
            case RewardType.GOLD:
                rewardItemIcon.spriteName = "icon_gold_l";
                rewardItemIcon.MakePixelPerfect();
                trans_unit.SetActive(false);
                trans_icon.SetActive(true);
                break;
            case RewardType.AP:
                rewardItemIcon.spriteName = "icon_ap";
                rewardItemIcon.MakePixelPerfect();
                trans_unit.SetActive(false);
                trans_icon.SetActive(true);
                break;
            default:
                if(Singleton<AppManager>.Instance.IsUnitTag(reward))
                {
                    // The second and third decimal digits are two grades. If one of them is 0, the
                    // other gives a single-grade sprite: digits 3 and 0 give grade 3. Two nonzero
                    // digits, such as 2 and 4, give the range sprite from 2 to 4.
                    int count1 = int.Parse(reward.ToString().Substring(1, 1));
                    int count2 = int.Parse(reward.ToString().Substring(2, 1));

                    if (count1 == 0 || count2 == 0)
                    {
                        int i = count1;
                        if (count1 == 0)
                        {
                            i = count2;
                        }
                        rewardItemIcon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade) i);
                    }
                    else
                    {
                        rewardItemIcon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade) count1, (CharacterGrade) count2);
                    }
                    rewardItemIcon.MakePixelPerfect();
                    trans_unit.SetActive(false);
                    trans_icon.SetActive(true);
                }
                else
                {
                    ExCharacterData exportCharData = Singleton<DataManager>.Instance.GetExportCharacter(reward);
                    UIUnitSlot slot;
                    // Only the first call builds the unit slot; later calls reuse that child.
                    if (trans_unit.transform.childCount == 0)
                    {
                    slot = NGUITools.AddChild(this.trans_unit, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot")).GetComponent<UIUnitSlot>();
                    }
                    else
                    {
                        slot = trans_unit.transform.GetChild(0).GetComponent<UIUnitSlot>();
                    }
                    slot.infoType = UIUnitSlot.InfoType.None;
                    slot.SetUserCharacter(new UserCharacter(exportCharData));

                    trans_unit.SetActive(true);
                    trans_icon.SetActive(false);
                }
                break;
        }
    }
}
