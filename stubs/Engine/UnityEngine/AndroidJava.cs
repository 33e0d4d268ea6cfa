// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable), written from the project's callers.
//
// There is no Java VM: a Java object is only its class name. The game's Android plugin answers some
// calls later through UnitySendMessage(object name, method, "type#param1#param2#data") (the string
// NativeMessage parses). Those calls are answered the same way here: on the next frame (after the
// frame's Updates), GameObject.Find(name).SendMessage(method, message). The answers:
//
//   call                                              answer (to NativeManager)
//   UnityPlayer.GetStatic<AndroidJavaObject>          the activity object
//     ("currentActivity")
//   activity.lantelioOAuthLogin(provider)             OnLantelioMessage "200#1#0#{json}": signed in
//                                                     with the stand-in account of this device and
//                                                     provider (access_token, provider_type,
//                                                     user_id, nickname)
//   activity.lantelioTokenCheck(provider, token)      OnLantelioMessage "202#1#0#<user_id>" for a
//                                                     token given out here, else "202#0#0#"
//   activity.LantelioTransferGuestAcount              OnLantelioMessage "201#1#0#{json}": the
//     (provider, user_oid)                            provider's stand-in account (provider_type,
//                                                     transfer_token, user_id, nickname)
//   activity.LantelioTransferCompleteAcount()         OnLantelioMessage "203#1#0#"
//   activity.AndroidBuyItem(product_id, payload)      OnPurchaseMessage "1000#1#0#{receipt}" when
//                                                     EngineHost.BillingPaid is set, else
//                                                     "1000#0#0#" (not paid: the buyer cancelled)
//   activity.runOnUiThread(runnable)                  the runnable runs at once
//
// Every other call does nothing; Call<T>, CallStatic<T>, Get<T> and GetStatic<T> give default(T)
// (no caller reads a string result without a null check). Push, contacts, alarms, ads, analytics
// and the media scanner are such no-ops.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            JavaSide.Call(m_ClassName, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            JavaSide.Call(m_ClassName, methodName, args);
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            JavaSide.Call(m_ClassName, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            JavaSide.Call(m_ClassName, methodName, args);
            return default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value = JavaSide.GetStatic(m_ClassName, fieldName);
            return value is FieldType ? (FieldType)value : default(FieldType);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }

    // A C# object that implements a Java interface; Java never calls it here.
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }

    public delegate void AndroidJavaRunnable();

    // The answer table above, and the UnitySendMessage queue.
    internal static class JavaSide
    {
        private const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        private const string Activity = "com.unity3d.player.UnityPlayerActivity";
        private const string Receiver = "NativeManager";
        private const string TokenPrefix = "standin-token:";

        private struct Message
        {
            internal int frame;
            internal string target;
            internal string method;
            internal string argument;
        }

        private static readonly List<Message> queue = new List<Message>();

        static JavaSide()
        {
            EngineHost.OnFrameUpdate += Deliver;
            EngineHost.OnReset += queue.Clear;
        }

        internal static object GetStatic(string className, string fieldName)
        {
            if (className == UnityPlayer && fieldName == "currentActivity")
            {
                return new AndroidJavaObject(Activity);
            }
            return null;
        }

        internal static void Call(string className, string method, object[] args)
        {
            if (className != Activity)
            {
                return;
            }
            switch (method)
            {
                case "lantelioOAuthLogin":
                {
                    string provider = Arg(args, 0).ToLowerInvariant();
                    string userId = AccountId(provider);
                    JsonObject json = new JsonObject();
                    json["access_token"] = TokenPrefix + userId;
                    json["provider_type"] = provider;
                    json["user_id"] = userId;
                    json["nickname"] = "Player";
                    Send("OnLantelioMessage", 200, true, json.ToJsonString());
                    break;
                }
                case "lantelioTokenCheck":
                {
                    string token = Arg(args, 1);
                    bool known = token.StartsWith(TokenPrefix, StringComparison.Ordinal) && token.Length > TokenPrefix.Length;
                    Send("OnLantelioMessage", 202, known, known ? token.Substring(TokenPrefix.Length) : "");
                    break;
                }
                case "LantelioTransferGuestAcount":
                {
                    string provider = Arg(args, 0).ToLowerInvariant();
                    string userId = AccountId(provider);
                    JsonObject json = new JsonObject();
                    json["provider_type"] = provider;
                    json["transfer_token"] = TokenPrefix + userId;
                    json["user_id"] = userId;
                    json["nickname"] = "Player";
                    Send("OnLantelioMessage", 201, true, json.ToJsonString());
                    break;
                }
                case "LantelioTransferCompleteAcount":
                    Send("OnLantelioMessage", 203, true, "");
                    break;
                case "AndroidBuyItem":
                {
                    if (!EngineHost.BillingPaid)
                    {
                        Send("OnPurchaseMessage", 1000, false, "");
                        break;
                    }
                    string productId = Arg(args, 0);
                    string payload = Arg(args, 1);
                    JsonObject receipt = new JsonObject();
                    receipt["orderId"] = "standin-order-" + payload;
                    receipt["productId"] = productId;
                    receipt["developerPayload"] = payload;
                    receipt["purchaseToken"] = "standin-purchase-" + payload;
                    Send("OnPurchaseMessage", 1000, true, receipt.ToJsonString());
                    break;
                }
                case "runOnUiThread":
                {
                    AndroidJavaRunnable runnable = args != null && args.Length > 0 ? args[0] as AndroidJavaRunnable : null;
                    if (runnable != null)
                    {
                        runnable();
                    }
                    break;
                }
            }
        }

        // The device's account with the provider: the same data folder gives the same account.
        private static string AccountId(string provider)
        {
            return provider + "_" + SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
        }

        private static string Arg(object[] args, int index)
        {
            if (args == null || index >= args.Length || args[index] == null)
            {
                return "";
            }
            return args[index].ToString();
        }

        private static void Send(string method, int type, bool success, string data)
        {
            Message message = new Message();
            message.frame = Time.frameCount;
            message.target = Receiver;
            message.method = method;
            message.argument = type + "#" + (success ? 1 : 0) + "#0#" + data;
            queue.Add(message);
        }

        // Messages queued in an earlier frame go out now, in order.
        private static void Deliver()
        {
            int frame = Time.frameCount;
            List<Message> due = queue.FindAll(m => m.frame < frame);
            if (due.Count == 0)
            {
                return;
            }
            queue.RemoveAll(m => m.frame < frame);
            foreach (Message message in due)
            {
                GameObject target = GameObject.Find(message.target);
                if (target != null)
                {
                    target.SendMessage(message.method, message.argument);
                }
            }
        }
    }
}
