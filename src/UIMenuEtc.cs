/*
 * Miscellaneous menu layer. Its buttons open the terms, privacy, commercial and settlement pages
 * in a web view, and one button logs the user out. Buttons are wired by name, so btn_NN calls
 * OnClickButtonNN.
 */
using UnityEngine;

public class UIMenuEtc : UIGNBLayer
{
    Transform trans;

    void Awake()
    {
        trans = this.transform;

        string btnName;
        Transform btn_group = trans.FindChild("btn_group");
        // The loop runs up to childCount, so only indices below the number of children are tried;
        // for example, with 5 children, btn_00 to btn_04 are looked up.
        for(int i=0;i<btn_group.childCount; i++)
        {
            btnName = string.Format("{0:00}", i);
            Transform btn = btn_group.FindChild("btn_"+btnName);
            if(btn!=null)
            {
                UIEventTrigger uiEventTrigger = btn.gameObject.AddComponent<UIEventTrigger>();
                uiEventTrigger.onClick.Add(new EventDelegate(this, "OnClickButton" + btnName));
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_etc", GNBTitleType.SubTitle);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton00()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        // Each page button plays the touch sound and then opens a URL from ApiManager. The page
        // title comes from localized game text, and the color and size arguments are the same for
        // every page.
        AppManager.WebViewSettting(ApiManager.UrlAgreement, Singleton<DataManager>.Instance.GetGameText("terms_of_use"), "00CCFF", 25);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton01()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        AppManager.WebViewSettting(ApiManager.UrlPrivacy, Singleton<DataManager>.Instance.GetGameText("personal_law"), "00CCFF", 25);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton02()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        AppManager.WebViewSettting(ApiManager.UrlCommercial, Singleton<DataManager>.Instance.GetGameText("shop_business_law"), "00CCFF", 25);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton03()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        AppManager.WebViewSettting(ApiManager.UrlSettlement, Singleton<DataManager>.Instance.GetGameText("shop_payment_law"), "00CCFF", 25);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton04()
    {
        // Stops all sound first, calls UserLogout, and then loads the logo scene.
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        Singleton<FGSoundManager>.Instance.StopAll();
        Singleton<AppManager>.Instance.UserLogout();
        SceneHelper.LoadScene(SceneMode.Logo);
    }
}
