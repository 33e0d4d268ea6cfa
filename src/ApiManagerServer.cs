/*
 * Builds help, notice, invite, coupon and support URLs from the static HELPSERVERHOST and the
 * current user. The members are static and read AppManager.userInfo, so the user-specific ones
 * need a loaded user. All of them use whatever host InitType, SetServerHelpInfo or the version
 * reply set last.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class ApiManager : Singleton<ApiManager>
{
    public static string GetFriendInviteMessage(string platform)
    {
        StringBuilder content = new StringBuilder();
        // The invite text is the localized title on one line, followed by the invite URL.
        content.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_game_invite_title"));
        content.Append(GetFriendInviteURL(platform));
        return content.ToString();
    }

    public static string GetFriendInviteURL(string platform)
    {
        // For example, user_oid 42 and platform abc give host/Invitation/?i=42&f=abc. The
        // multiplay URL below follows the same pattern under /PlayGame/ with u in place of i.
        return string.Format("{0}/Invitation/?i={1}&f={2}",
                             HELPSERVERHOST,
                             Singleton<AppManager>.Instance.userInfo.user_oid,
                             platform);
    }

    public static string GetMultiPlayURL(string platform)
    {
        return string.Format("{0}/PlayGame/?u={1}&f={2}",
                             HELPSERVERHOST,
                             Singleton<AppManager>.Instance.userInfo.user_oid,
                             platform);
    }

    public static string GetNoticePageURL(string notice_id = null)
    {
        // The language prefix is uppercased into the path, so en becomes EN. A null notice_id
        // leaves n empty.
        string locale = AppManager.LanguagePrefix.ToUpper();
        return string.Format("{0}/Notice/{1}/?p=3&n={2}", HELPSERVERHOST, locale, notice_id);
    }

    public static string CustomerCenterURL
    {
        get
        {
            // The OS version and device model are URL-escaped, so spaces and symbols in them do
            // not break the query. The app version is fixed at 1.0.0.
            return string.Format("{0}/Inquiry/?u={1}&a=ver.{2}&o={3}&d={4}",
                                 HELPSERVERHOST,
                                 Singleton<AppManager>.Instance.userInfo.user_oid,
                                 "1.0.0",
                                 WWW.EscapeURL(Singleton<NativeManager>.Instance.GetOSVersion()),
                                 WWW.EscapeURL(Singleton<NativeManager>.Instance.GetDeviceModel()));
        }
    }

    public static string CouponURL
    {
        get
        {
            return string.Format("{0}/Coupon/?u={1}",
                                 HELPSERVERHOST,
                                 Singleton<AppManager>.Instance.userInfo.user_oid);
        }
    }

    public static string UrlHelpPage
    {
        get { return string.Format("{0}/Help", HELPSERVERHOST); }
    }

    public static string UrlCopyright
    {
        get { return string.Format("{0}/Help/Copyright", HELPSERVERHOST); }
    }

    public static string UrlAgreement
    {
        get { return string.Format("{0}/Help/Agreement", HELPSERVERHOST); }
    }

    public static string UrlPrivacy
    {
        get { return string.Format("{0}/Help/Privacy", HELPSERVERHOST); }
    }

    public static string UrlCommercial
    {
        get { return string.Format("{0}/Help/Commercial/?p=3", HELPSERVERHOST); }
    }

    public static string UrlSettlement
    {
        get { return string.Format("{0}/Help/Settlement", HELPSERVERHOST); }
    }

    public static string UrlDatabackup
    {
        get { return string.Format("{0}/Help/Databackup", HELPSERVERHOST); }
    }
}
