/*
 * Option menu layer with three buttons bound by the btn_NN to OnClickButtonNN naming. Each plays
 * the touch sound and loads a sub-layer through the global navigation.
 */
using UnityEngine;

public class UIMenuOption : UIGNBLayer
{
    Transform trans;
    ApiManager apiManager;

    void Awake()
    {
        trans = this.transform;
        apiManager = Singleton<ApiManager>.Instance;

        string btnName;
        Transform btn_group = trans.FindChild("btn_group");
        // Each child named by a two-digit index gets a click trigger that calls its handler by
        // string name. A renamed handler therefore no longer matches its button.
        for (int i = 0; i < btn_group.childCount; i++)
        {
            btnName = string.Format("{0:00}", i);
            Transform btn = btn_group.FindChild("btn_" + btnName);
            if (btn != null)
            {
                UIEventTrigger uiEventTrigger = btn.gameObject.AddComponent<UIEventTrigger>();
                uiEventTrigger.onClick.Add(new EventDelegate(this, "OnClickButton" + btnName));
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        string titleText = Singleton<DataManager>.Instance.GetGameText("text_option");
        UIGlobalNavigation.Instance.ShowGNBTitle(titleText, GNBTitleType.SubTitle);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton00()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        // Layer modes map as follows: 00 is sound, 01 is production, 02 is game options.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Option_Sound);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton01()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Option_Production);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton02()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Option_Game);
    }

}
