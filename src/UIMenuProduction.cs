/*
 * Production option layer with two toggles that set AppManager's UpgradeSkip and EvolutionSkip.
 * The values are loaded in Awake, updated on click and saved in OnDestroy.
 */
using UnityEngine;

public class UIMenuProduction : UIGNBLayer
{
    enum SKIP
    {
        UPGRADE,EVOLUTION
    };

    private UIToggle[] toggle;

    void Awake()
    {
        Transform trans = this.transform;

        Transform btn_group = trans.FindChild("btn_group");
        // The array is sized by child count, and index i matches btn_NN, so OnClickToggle00 reads
        // toggle[0] and OnClickToggle01 reads toggle[1].
        toggle = new UIToggle[btn_group.childCount];

        string btnName;
        for (int i = 0; i < btn_group.childCount; i++)
        {
            btnName = string.Format("{0:00}", i);
            Transform btn = btn_group.FindChild("btn_" + btnName);
            if (btn != null)
            {
                toggle[i] = btn.GetComponent<UIToggle>();
                ToggleInit(toggle[i], btnName);
                UIEventTrigger uiEventTrigger = btn.gameObject.AddComponent<UIEventTrigger>();
                uiEventTrigger.onClick.Add(new EventDelegate(this, "OnClickToggle" + btnName));
            }
        }

        FGEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickBtnOk;
    }
    // Use this for initialization
    void Start()
    {
        string titleText = Singleton<DataManager>.Instance.GetGameText("text_production_option");        
        UIGlobalNavigation.Instance.ShowGNBTitle(titleText, GNBTitleType.SubTitle);        
    }

    /// <summary>
    /// "00" loads UpgradeSkip and "01" loads EvolutionSkip. Toggles with any other name are left
    /// unchanged.
    /// </summary>
    void ToggleInit(UIToggle _toggle, string _str)
    {
        switch (_str)
        {
            case "00":   // 강화 스킵연출                
                _toggle.Set(Singleton<AppManager>.Instance.UpgradeSkip, true);
                break;
            case "01":   // 진화 스킵연출                 
                _toggle.Set(Singleton<AppManager>.Instance.EvolutionSkip, true);
                break;
        }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickToggle00()
    {
        // Copies the toggle's value after the click into the setting. It is persisted only when
        // OnDestroy saves.
        Singleton<AppManager>.Instance.UpgradeSkip = toggle[0].value;
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickToggle01()
    {
        Singleton<AppManager>.Instance.EvolutionSkip = toggle[1].value;
    }


    /// <summary>
    /// OK only plays the sound and goes back. The saving happens in OnDestroy, when the layer is
    /// removed.
    /// </summary>
    void OnClickBtnOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        OnGNBLayerBack();
    }

    /// <summary>
    /// Skips the save when the AppManager instance tests false.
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
