// Stand-in for IGAWorks Adbrix (IgaworksUnityPluginAOS), written from the project's callers.
using System;

namespace IgaworksUnityAOS
{
    /// <summary>Analytics plug-in: every call is a plain no-op and no deferred link ever arrives.</summary>
    public static class IgaworksUnityPluginAOS
    {
        /// <summary>Called with a deferred deep link; the stand-in never receives one.</summary>
        public static Action<string> OnReceiveDeferredLink;

        public static void InitPlugin()
        {
        }

        public static class Common
        {
            public static void startSession()
            {
            }

            public static void endSession()
            {
            }

            public static void setDeferredLinkListener()
            {
            }
        }

        public static class Adbrix
        {
            public enum Currency
            {
                KR_KRW,
            }

            public static void firstTimeExperience(string userActivity)
            {
            }

            public static void retention(string userActivity)
            {
            }

            public static void purchase(string orderId, string productId, string productName, double price, int quantity, Currency currency)
            {
            }
        }
    }
}
