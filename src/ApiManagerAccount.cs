/*
 * Handles account lifecycle and profile requests. Creation, login, restore, sign-up and guest
 * transfer build on CreateDeviceParam. Creation, both logins, token refresh and guest transfer
 * store the returned account_tbl as appManager.userSession, which later CreateDefaultParam
 * requests carry. Profile requests send the session and either patch single fields of
 * appManager.userInfo or replace it. ApiGetTodaySay hashes the file at Application.dataPath into
 * appManager.TodayComment, and the creation, login and version requests send that value as hcode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.Storage;
using System.IO;
using UnityEngine;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// On success, the new session is stored, the current user id is set through PTSetConfigure,
    /// and the nickname flow event is sent, before the optional callback runs.
    /// </summary>
    public IEnumerator ApiAccountCreate(string nickName, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_CREATE");
        api_param.Add("nickname", nickName);
        api_param.Add("hcode", (string)appManager.TodayComment);
        // account_platform and account_platform_Id are set through ChangeValue only when the
        // native provider type or id is non-empty. For example, a provider type of abc becomes
        // account_abc.
        if (!string.IsNullOrEmpty(nativeManager.LantelioProviderType))
            api_param.ChangeValue("account_platform", string.Format("account_{0}", nativeManager.LantelioProviderType));

        if (!string.IsNullOrEmpty(nativeManager.LantelioID))
            api_param.ChangeValue("account_platform_Id", nativeManager.LantelioID);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                // Storing the session here lets later CreateDefaultParam requests carry user_oid,
                // sessionkey and device_id.
                appManager.userSession = (ApiSession) result.json["account_tbl"].ToObject<ApiSession>();
                Singleton<NativeManager>.Instance.PTSetConfigure("UserID", appManager.currentUserID.ToString());
                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Flow_05_Nickname);
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// Applies the same non-empty provider rules as account creation, plus the user oid, with hcode
    /// added after them. The callback is called without a null check, so it must be supplied.
    /// </summary>
    public IEnumerator ApiAccountLogin(long user_oid, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_LOGIN");
        api_param.Add("user_oid", user_oid);
        if (!string.IsNullOrEmpty(nativeManager.LantelioProviderType))
            api_param.ChangeValue("account_platform", string.Format("account_{0}", nativeManager.LantelioProviderType));

        if (!string.IsNullOrEmpty(nativeManager.LantelioID))
            api_param.ChangeValue("account_platform_Id", nativeManager.LantelioID);

        api_param.Add("hcode", (string)appManager.TodayComment);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userSession = (ApiSession) result.json["account_tbl"].ToObject<ApiSession>();
                Singleton<NativeManager>.Instance.PTSetConfigure("UserID", appManager.currentUserID.ToString());
                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Flow_04_Game_Login);
            }

            callback(result);
        }));
    }

    /// <summary>
    /// On success, the user is logged out locally. The callback must be supplied.
    /// </summary>
    public IEnumerator ApiAccountDelete(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("ACCOUNT_DELETE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.UserLogout();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// On success, only the local nickname field is set, to the value that was sent; user_tbl is
    /// not re-read.
    /// </summary>
    public IEnumerator ApiSetNickName(string nickname, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UPDATE_NICKNAME");
        api_param.Add("nickname", nickname);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userInfo.nickname = nickname;
            }

            callback(result);
        }));
    }

    /// <summary>
    /// On success, only userInfo.todaycomment is set, to the sent comment.
    /// </summary>
    public IEnumerator ApiSetTodayComment(string comment, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UPDATE_COMMENT");
        api_param.Add("today_comment", comment);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userInfo.todaycomment = comment;
            }

            callback(result);
        }));
    }

    /// <summary>
    /// On success, appManager.userInfo is replaced from user_tbl.
    /// </summary>
    public IEnumerator ApiGetUserInfo(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_USER_INFO");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// The hash is computed synchronously before the first yield, so TodayComment is set as soon as
    /// the coroutine starts. When Application.dataPath is not an existing file, the earlier value
    /// is kept.
    /// </summary>
    public IEnumerator ApiGetTodaySay(Action<ApiHttpResult> callback = null)
    {
        if (File.Exists(Application.dataPath))
        {
            using (FileStream fsRead = new FileStream(Application.dataPath, FileMode.Open, FileAccess.Read))
            {
                if (fsRead.CanRead == true)
                {
                    appManager.TodayComment = FGCrypt.GetMD5HashString(fsRead);
                }

                fsRead.Close();
            }
        }

        yield return null;
    }

    /// <summary>
    /// Stores the searched user's data in appManager.userSearchInfo, overwriting any earlier
    /// search.
    /// </summary>
    public IEnumerator ApiGetUserSearchInfo(long friend_oid, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SEARCH_USER_INFO");
        api_param.Add("search_user_oid", friend_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userSearchInfo = result.json["user_search_tbl"].ToObject<ApiUserSearchInfo>();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// The stored push flag is the server's echoed pushonoff value, not saveState.
    /// </summary>
    public IEnumerator ApiSavePushState(bool saveState, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_USER_PUSH_ONOFF");
        api_param.Add("pushonoff", saveState);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.push_on = result.json["pushonoff"].ToObject<bool>();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// Backup sends session fields and the platform enum as an integer. The result is passed
    /// through unchanged.
    /// </summary>
    public IEnumerator ApiAccountBackup(BackupPlatform platform, string account_restore_id, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("ACCOUNT_BACKUP");
        api_param.Add("backup_platform", (int)platform);
        api_param.Add("account_restore_id", account_restore_id);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            callback(result);
        }));
    }

    /// <summary>
    /// Restore is built on device fields instead of session fields. The result is passed through,
    /// and no session is stored here.
    /// </summary>
    public IEnumerator ApiAccountRestore(BackupPlatform platform, long user_oid, string account_restore_id, string restore_sub, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_RESTORE");
        api_param.Add("backup_platform", (int)platform);
        api_param.Add("user_oid", user_oid);
        api_param.Add("account_restore_id", account_restore_id);
        api_param.Add("account_restore_sub", restore_sub);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            callback(result);
        }));
    }

    /// <summary>
    /// Built on CreateCommandParam alone, so neither session nor device data is sent. The callback
    /// gets null user data unless the request succeeds.
    /// </summary>
    public IEnumerator ApiBackupUserSearch(BackupPlatform platform, long search_user_oid, string restore_id, string restore_sub, Action<ApiUserSearchInfo, ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateCommandParam("LANNOVIA_TESTSEARCHUSER");
        api_param.Add("backup_platform", (int)platform);
        api_param.Add("search_user_oid", search_user_oid);
        api_param.Add("account_restore_id", restore_id);
        api_param.Add("account_restore_sub", restore_sub);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            ApiUserSearchInfo userSearchInfo = null;
            if (result.isSuccess == true)
            {
                userSearchInfo = result.json["user_search_tbl"].ToObject<ApiUserSearchInfo>();
            }

            callback(userSearchInfo, result);
        }));
    }

    /// <summary>
    /// Also sends no session or device data. The account list passed on is null unless the request
    /// succeeds.
    /// </summary>
    public IEnumerator ApiBackupAccountList(BackupPlatform platform, string restore_id, string restore_sub, Action<List<ApiRestoreAccountInfo>, ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateCommandParam("ACCOUNT_RESTORE_DATA");
        api_param.Add("backup_platform", (int)platform);
        api_param.Add("account_restore_id", restore_id);
        api_param.Add("account_restore_sub", restore_sub);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            List<ApiRestoreAccountInfo> backupDataList = null;
            if (result.isSuccess == true)
            {
                backupDataList = result.json["account_backup_tbl"].ToObject<List<ApiRestoreAccountInfo>>();
            }

            callback(backupDataList, result);
        }));
    }

    /// <summary>
    /// On success, both branches set the local tutorial level to the sent value. Here the callback
    /// is optional.
    /// </summary>
    public IEnumerator ApiTutorialLevel(int tutorial_level, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UPDATE_TUTORIAL_LEVEL");
        api_param.Add("tutorial_level", tutorial_level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                if (tutorial_level > 0)
                {
                    ApiUserInfo userInfoClone = appManager.userInfo.Clone();
                    appManager.userInfo.tutorial_level = tutorial_level;
                }
                else
                {
                    appManager.userInfo.tutorial_level = tutorial_level;
                }
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// Sends the credentials and e-mail with the device data. The result is passed through and no
    /// session is stored.
    /// </summary>
    public IEnumerator ApiAuthSignUp(string auth_id, string auth_pw, string email, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_AUTH_SIGN_UP");
        api_param.Add("auth_id", auth_id);
        api_param.Add("auth_pwd", auth_pw);
        api_param.Add("account_email", email);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
            }

            if (callback != null)
            {
                callback(result);
            }
        }));
    }

    /// <summary>
    /// Uses the same ACCOUNT_LOGIN command as ApiAccountLogin, but identifies the user by auth_id
    /// and auth_pwd instead of user_oid. A success replaces the session.
    /// </summary>
    public IEnumerator ApiAuthSignIn(string auth_id, string auth_pw, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_LOGIN");
        api_param.Add("auth_id", auth_id);
        api_param.Add("auth_pwd", auth_pw);
        api_param.Add("hcode", (string)appManager.TodayComment);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userSession = (ApiSession) result.json["account_tbl"].ToObject<ApiSession>();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// Only the access token identifies the caller; no session or device fields are sent. A success
    /// replaces the stored session.
    /// </summary>
    public IEnumerator ApiAuthRefreshToken(string access_token, Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateCommandParam("ACCOUNT_AUTH_REFRESH");
        api_param.Add("access_token", access_token);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userSession = (ApiSession) result.json["account_tbl"].ToObject<ApiSession>();
            }

            callback(result);
        }));
    }

    /// <summary>
    /// user_oid comes from appManager.userInfo and is sent as a string. The provider values follow
    /// the same non-empty rule as login, and a success replaces the session.
    /// </summary>
    public IEnumerator ApiTransferGuestAcount(Action<ApiHttpResult> callback)
    {
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_AUTH_CHANGE");

        api_param.Add("user_oid", appManager.userInfo.user_oid.ToString());
        if (!string.IsNullOrEmpty(nativeManager.LantelioProviderType))
            api_param.ChangeValue("account_platform", string.Format("account_{0}", nativeManager.LantelioProviderType));

        if (!string.IsNullOrEmpty(nativeManager.LantelioID))
            api_param.ChangeValue("account_platform_Id", nativeManager.LantelioID);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.userSession = (ApiSession) result.json["account_tbl"].ToObject<ApiSession>();
            }

            callback(result);
        }));
    }

}
