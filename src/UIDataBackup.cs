/*
 * Runs the account data backup as a navigation layer. It asks for a yes/no confirmation, shows a
 * platform choice, signs in with that platform to get an account identifier, calls the server
 * backup, and shows the result. Each step is a popup whose callback pops itself and then either
 * starts the next step or leaves through OnGNBLayerBack. The fields backup_platform and
 * backup_account are filled during the flow, and the backup call and the success popup read them.
 * While sign-in and the server call run, allowResume is cleared and the progress indicator is
 * shown. Both are restored on login failure and when the server answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIDataBackup : UIGNBLayer
{
    Transform trans;
    AppManager appManager;
    ApiManager apiManager;
    DataManager datamanager;
    NativeManager nativeManager;

    /// <summary>
    /// Account identifier from sign-in: the Google email, the Facebook profile email, or the Game
    /// Center ID. It is sent to the server together with the platform.
    /// </summary>
    string backup_account;
    /// <summary>
    /// Set from the platform choice popup. It decides which sign-in path BackupPlatformLogin takes
    /// and which icon the success popup shows.
    /// </summary>
    BackupPlatform backup_platform;

    /// <summary>
    /// Caches the shared singleton managers once, so the later popup and sign-in callbacks reuse
    /// them.
    /// </summary>
    void Awake()
    {
        trans = this.transform;
        appManager = Singleton<AppManager>.Instance;
        apiManager = Singleton<ApiManager>.Instance;
        datamanager = Singleton<DataManager>.Instance;
        nativeManager = Singleton<NativeManager>.Instance;
    }

    /// <summary>
    /// Only delegates to the base class, but every exit from this flow goes through it.
    /// </summary>
    public override UIGNBLayer OnGNBLayerBack()
    {
        return base.OnGNBLayerBack();
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_databackup", GNBTitleType.SubTitle);

        // The generic OK/Cancel popup is reused here, with its two button labels replaced by the
        // yes and no game texts.
        UIPopupBase popup = UIPopupBase.Push("ui_popup_OkCancel");
        popup.transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = datamanager.GetGameText("btn_yes");
        popup.transform.FindChild("btn_cancel/Label").GetComponent<UILabel>().text = datamanager.GetGameText("btn_no");
        popup.PopupTitleKey = "text_databackup";
        popup.PopupTextKey = "text_databackup_popup";

        // The callback removes the popup before the next step runs. Any answer other than Ok,
        // including Cancel, leaves the layer.
        popup.onPopupMessage =
            (UIPopupBase popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                if (popup.popupParam.msg == UIPopupMsg.Ok)
                {
                    // 백업 확인
                    // 백업 플랫폼 선택
                    BackupPlatformSelected();
                }
                else
                {
                    // 메뉴로 돌아감
                    OnGNBLayerBack();
                }
            };
    }

    /// <summary>
    /// Shows the platform choice. The Game Center button is hidden in this popup, so it offers only
    /// the remaining buttons.
    /// </summary>
    void BackupPlatformSelected()
    {
        // 플랫폼 선택
        UIPopupBase popup = UIPopupBase.Push("ui_popup_platform_choice");
        Transform btn_gc = popup.transform.FindChild("btn_group/btn_gamecenter");
        btn_gc.gameObject.SetActive(false);
        popup.PopupTitle = appManager.GetSystemText("select_login_platform");

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            // A Custom message carries the chosen platform in popupParam.param, cast to
            // BackupPlatform. Any other message returns to the menu.
            if (popupBase.popupParam.msg == UIPopupMsg.Custom)
            {
                // 백업할 플랫폼 연결
                backup_platform = (BackupPlatform)popupBase.popupParam.param;
                BackupPlatformLogin();
            }
            else
            {
                OnGNBLayerBack();
            }
        };
    }

    /// <summary>
    /// Signs in with backup_platform and, on success, stores the account and calls DataBackupExec.
    /// Every failure path goes to PlatformLoginFail. The two flags set here stay set until
    /// PlatformLoginFail or the backup result callback resets them.
    /// </summary>
    void BackupPlatformLogin()
    {
        appManager.allowResume = false;
        apiManager.ShowProgress = true;

        // Google takes two asynchronous steps: sign-in, then an email lookup. A null or empty
        // email counts as a failed login.
        if (backup_platform == BackupPlatform.Google)
        {
            nativeManager.GPGSLogin((is_success) =>
            {
                if (is_success == false)
                {
                    PlatformLoginFail();
                    return;
                }

                nativeManager.GPGSAccountEmail((email) =>
                {
                    if (string.IsNullOrEmpty(email) == true)
                    {
                        PlatformLoginFail();
                        return;
                    }
                    backup_account = email;
                    DataBackupExec();

                });
            }, false);
        }
        else if (backup_platform == BackupPlatform.Facebook)
        {
            // Facebook takes two steps as well: login, then a profile fetch. The account is read
            // from FBUserEmail only after the fetch reports success.
            nativeManager.FBLoginWithReadPermissions((is_login) =>
            {
                if (is_login == false)
                {
                    PlatformLoginFail();
                    return;
                }
                nativeManager.FBGetUserProfile((is_success) =>
                {
                    if (is_success == false)
                    {
                        PlatformLoginFail();
                        return;
                    }
                    backup_account = nativeManager.FBUserEmail;
                    DataBackupExec();
                });
            }, null);
        }
        else if (backup_platform == BackupPlatform.GameCenter)
        {
            // Game Center takes a single step, and the player ID it returns becomes the account.
            nativeManager.GameCenterAuthenticate((is_login) =>
            {
                if (is_login == false)
                {
                    PlatformLoginFail();
                    return;
                }
                backup_account = nativeManager.GetGameCenterID();
                DataBackupExec();
            }, false);
        }
    }

    /// <summary>
    /// Resets the flags set by BackupPlatformLogin before showing the failure message, then leaves
    /// the layer once the message is dismissed.
    /// </summary>
    void PlatformLoginFail()
    {
        appManager.allowResume = true;
        apiManager.ShowProgress = false;

        UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
        popup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_login_failed");

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            // 메뉴로 돌아감
            OnGNBLayerBack();
        };
    }

    /// <summary>
    /// Runs the server backup as a coroutine on this component. The callback first restores the two
    /// flags, then branches on the result.
    /// </summary>
    void DataBackupExec()
    {
        // 데이터 백업
        StartCoroutine(apiManager.ApiAccountBackup(backup_platform, backup_account, (ApiHttpResult result) =>
        {
            appManager.allowResume = true;
            apiManager.ShowProgress = false;

            // An HTTP status error returns to the menu with no popup from this code. An API error
            // shows the API error popup and returns only after that popup is closed.
            if (result.isHttpStatusError == true)
            {
                OnGNBLayerBack();
            }
            else if (result.isApiError == true)
            {
                apiManager.ShowApiErrorPopup(result, (popupBase) =>
                {
                    // 메뉴로 돌아감
                    OnGNBLayerBack();
                });
            }
            else
            {
                // 데이터 백업 완료
                DataBackupSuccess(backup_platform, appManager.userInfo.user_oid, backup_account);
            }
        }));
    }

    /// <summary>
    /// Fills the result popup: game_id gets user_oid as decimal text and platform_id gets the
    /// account name. Exactly one of the three icons is enabled to match the platform; for example,
    /// Facebook enables icon_facebook and hides the Google and Game Center icons.
    /// </summary>
    void DataBackupSuccess(BackupPlatform platform, long user_oid, string accountName)
    {
        UIPopupBase popup = UIPopupBase.Push("ui_popup_databackup");
        popup.PopupTitleKey = "databackup_complete";
        popup.PopupTextKey = "text_databackup_complete1";

        Transform t = popup.transform;
        t.FindChild("game_id").GetComponent<UILabel>().text = user_oid.ToString();
        t.FindChild("platform_id").GetComponent<UILabel>().text = accountName;
        t.FindChild("ui_bottom_text").GetComponent<UILabel>().text = datamanager.GetGameText("text_databackup_complete2");

        if (platform == BackupPlatform.Google)
        {
            t.FindChild("platform_id/icon_google").gameObject.SetActive(true);
            t.FindChild("platform_id/icon_facebook").gameObject.SetActive(false);
            t.FindChild("platform_id/icon_gamecenter").gameObject.SetActive(false);
        }
        else if (platform == BackupPlatform.Facebook)
        {
            t.FindChild("platform_id/icon_google").gameObject.SetActive(false);
            t.FindChild("platform_id/icon_facebook").gameObject.SetActive(true);
            t.FindChild("platform_id/icon_gamecenter").gameObject.SetActive(false);
        }
        else if (platform == BackupPlatform.GameCenter)
        {
            t.FindChild("platform_id/icon_google").gameObject.SetActive(false);
            t.FindChild("platform_id/icon_facebook").gameObject.SetActive(false);
            t.FindChild("platform_id/icon_gamecenter").gameObject.SetActive(true);
        }

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            // Only Ok sends the button event and calls the achievement handler. Any message leaves
            // the layer first and then pops the popup.
            if (popup.popupParam.msg == UIPopupMsg.Ok)
            {
                // ok button
                AppManager.OnEventButtonUI(ButtonEvent.MENU_DATABACKUP.ToString());
                appManager.GoogleAchieveHandle();
            }
            OnGNBLayerBack();
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Captures the screen to a PNG file and announces it to the Android media scanner. It waits
    /// 0.1 s and then for the end of the frame, so the frame is fully rendered before ReadPixels
    /// copies it.
    /// </summary>
    IEnumerator TakeScreenShot()
    {
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();

        // The full-screen texture uses RGB24 with no mipmaps, and it is destroyed right after PNG
        // encoding.
        Texture2D tex_screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex_screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        tex_screen.Apply();

        byte[] bytes = tex_screen.EncodeToPNG();
        Destroy(tex_screen);

        // The file name is stamped with local time to the second in yyyyMMdd_HHmmss form. Two
        // captures within the same second get the same path, and the later one overwrites the
        // earlier.
        string file_name = string.Format("ScreenShot_{0}.png", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
        string save_path = System.IO.Path.Combine(Application.persistentDataPath, file_name);

        System.IO.File.WriteAllBytes(save_path, bytes);
        bytes = null;

        AndroidJavaClass classUri = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject objIntent = new AndroidJavaObject("android.content.Intent", "android.intent.action.MEDIA_SCANNER_SCAN_FILE", classUri.CallStatic<AndroidJavaObject>("parse", "file://" + save_path));
        nativeManager.MainActivity.Call("sendBroadcast", objIntent);
        // 저장되었습니다
        UIToastMessage.ShowMessage("Save ScreenShot", UIToastMessage.AlignMode.Top, 2f);
    }

}
