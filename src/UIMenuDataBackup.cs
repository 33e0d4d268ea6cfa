/*
 * Data backup menu layer. One button opens the backup precautions page in a web view, and the
 * other loads the backup layer through the global navigation.
 */
using UnityEngine;

public class UIMenuDataBackup : UIGNBLayer
{
    Transform trans;

    void Awake()
    {
        trans = this.transform;

        // Buttons are bound by name. Index i is formatted as two digits, so i = 0 finds btn_00 and
        // clicking it calls OnClickButton00. Children with no matching name are skipped, and each
        // handler must exist under exactly that name.
        string btnName;
        Transform btn_group = trans.FindChild("btn_group");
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
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_databackup", GNBTitleType.SubTitle);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton00()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        AppManager.WebViewSettting(ApiManager.UrlDatabackup, Singleton<DataManager>.Instance.GetGameText("precautions_short"), "00CCFF", 25, null);
    }
    [Beebyte.Obfuscator.SkipRenameAttribute]
    void OnClickButton01()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_Backup);
    }
}
