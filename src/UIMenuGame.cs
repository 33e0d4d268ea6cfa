/*
 * Play-screen option layer whose toggles are tied to AppManager settings. Each toggle's state is
 * loaded in Awake, written back on click, and saved once when the layer is destroyed.
 */
using UnityEngine;

public class UIMenuGame : UIGNBLayer
{
    enum ETC_OPTION
    {
        ELEMENT_LIST,
        PUSH
    };

    private UIToggle[] toggle;

    void Awake()
    {
        Transform trans = this.transform;

        UIEventTrigger uiEventTrigger;
        string btnName;
        Transform btn_group = trans.FindChild("btn_group");
        // There is one slot per child, and index i matches the button name, so toggle[0] is
        // btn_00. Slots stay null for children without a btn_NN name.
        toggle = new UIToggle[btn_group.childCount];
        for (int i = 0; i < btn_group.childCount; i++)
        {
            btnName = string.Format("{0:00}", i);
            Transform btn = btn_group.FindChild("btn_" + btnName);
            if (btn != null)
            {
                toggle[i] = btn.GetComponent<UIToggle>();
                // The toggle's initial state is applied before the click trigger is attached.
                ToggleGameOptionInit(toggle[i], btnName);
                uiEventTrigger = btn.gameObject.AddComponent<UIEventTrigger>();
                uiEventTrigger.onClick.Add(new EventDelegate(this, "OnClickToggleGame" + btnName));
            }
        }

        FGEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickBtnOk;
    }
    // Use this for initialization
    void Start()
    {
        string titleText = Singleton<DataManager>.Instance.GetGameText("text_playscreen_option");
        UIGlobalNavigation.Instance.ShowGNBTitle(titleText, GNBTitleType.SubTitle);
    }

    /// <summary>
    /// Maps the button suffix to a setting: "00" reads GameOption and "01" reads push_on. Any other
    /// suffix leaves the toggle as it is.
    /// </summary>
    void ToggleGameOptionInit(UIToggle _toggle, string _str)
    {
        switch (_str)
        {
            case "00":   // 진화 소재 목록                
                _toggle.Set(Singleton<AppManager>.Instance.GameOption, true);
                break;
            case "01":  // 푸쉬 알림 설정
                _toggle.Set(Singleton<AppManager>.Instance.push_on, true);
                break;
        }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickToggleGame00()
    {
        // Copies the toggle's value after the click into GameOption; the value is persisted later,
        // in OnDestroy.
        Singleton<AppManager>.Instance.GameOption = toggle[0].value;
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickToggleGame01()
    {
    }


    void OnClickBtnOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        OnGNBLayerBack();
    }
    /// <summary>
    /// Saves the options once when the layer is destroyed, rather than on each toggle change. The
    /// save is skipped if the AppManager instance tests false.
    /// </summary>
    public void OnDestroy()
    {
        AppManager appManager = Singleton<AppManager>.Instance;
        if (appManager)
        {
            appManager.SaveUserOption();
        }
    }
}
