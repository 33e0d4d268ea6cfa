/*
 * Handles in-app purchase, crystal shop and spending requests. A store purchase starts with
 * ApiPurchaseOrderCreate, which returns an order number. That order then goes either to
 * ApiPurchaseOrderCancel or, with the receipt, to ApiPurchaseOrderComplete;
 * ApiPurchaseOrderCompleteProvide completes an order by number alone after a one-second wait.
 * Requests that grant units add them through AddUserCharacter and report them with VIP points
 * through PurchaseOrderCompleteCallback. The remaining requests buy stamina, slots, the battle
 * pass, revival and battle-shop goods, and refresh userInfo from the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// Callback shape for purchase results. unit_list is null when no units were granted, and both
    /// VIP point values are 0 unless the reply carries them.
    /// </summary>
    public delegate void PurchaseOrderCompleteCallback(ApiHttpResult result, List<UserCharacter> unit_list, int vip_point_gacha, int vip_point_retake);

    /// <summary>
    /// 크리스탈 상품정보 조회
    /// </summary>
    public IEnumerator ApiPurchaseCrystalInfo(Action<ApiHttpResult> callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_CRYSTAL_INFO");

        // push_apple selects PurchaseSystemType.Apple, and any other push platform selects
        // PurchaseSystemType.Google. The enum is sent as its integer value.
        PushPlatformType platformType = Singleton<NativeManager>.Instance.GetPushPlatform();
        if (platformType == PushPlatformType.push_apple)
        {
            api_param.Add("purchase_system", (int)PurchaseSystemType.Apple);
        }
        else
        {
            api_param.Add("purchase_system", (int)PurchaseSystemType.Google);
        }

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                appManager.crystalProduct = result.json["crystal_tbl"].ToObject<ApiCrystalProduct>();
            }

            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }

    /// <summary>
    /// 크리스탈 패키지 결제
    /// </summary>
    public IEnumerator ApiCrystalPackagePurchase(int crystal_no, PurchaseOrderCompleteCallback callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_CRYTAL_PKG_PURCHASE");

        PushPlatformType platformType = Singleton<NativeManager>.Instance.GetPushPlatform();
        if (platformType == PushPlatformType.push_apple)
        {
            api_param.Add("purchase_system", (int)PurchaseSystemType.Apple);
        }
        else
        {
            api_param.Add("purchase_system", (int)PurchaseSystemType.Google);
        }
        // no picks the crystal package. On success, user info, optional units and VIP points are
        // read the same way as in the other purchase replies.
        api_param.Add("no", crystal_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> unit_list = null;

            if (result.isSuccess == true)
            {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> user_unit_list = null;

                if (result.json["unit_tbl"] != null)
                {
                    user_unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                }

                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                if (user_unit_list != null)
                {
                    unit_list = new List<UserCharacter>();

                    for (int i = 0; i < user_unit_list.Count; i++)
                    {
                        UserCharacter character = dataManager.AddUserCharacter(user_unit_list[i]);
                        unit_list.Add(character);
                    }
                }
            }

            if (callBack != null)
            {
                callBack(result, unit_list, vipPointGacha, vipPointRetake);
            }
        }));
    }

    /// <summary>
    /// 크리스탈 구매요청
    /// </summary>
    public IEnumerator ApiPurchaseOrderCreate(int crystal_no, Action<string, ApiHttpResult> callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_CRYSTAL_PREORDER");

        PushPlatformType platformType = Singleton<NativeManager>.Instance.GetPushPlatform();
        if (platformType == PushPlatformType.push_apple)
        {
            api_param.Add("purchase_system", (int)PurchaseSystemType.Apple);
        }
        else
        {
            api_param.Add("purchase_system", (int)PurchaseSystemType.Google);
        }
        api_param.Add("no", crystal_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            // order_no stays null unless the preorder succeeds. It is the value that cancel and
            // completion later send.
            string order_no = null;

            if (result.isSuccess == true)
            {
                order_no = result.json["order_no"].ToObject<string>();
            }

            if (callBack != null)
            {
                callBack(order_no, result);
            }
        }));
    }

    /// <summary>
    /// 크리스탈 구매 취소
    /// </summary>
    public IEnumerator ApiPurchaseOrderCancel(string order_no, Action<ApiHttpResult> callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_CRYSTAL_CANCEL");
        // Cancels by order number and only passes the result on.
        api_param.Add("order_no", order_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }

    /// <summary>
    /// 구매 완료
    /// </summary>
    public IEnumerator ApiPurchaseOrderComplete(IAPProductData product, PurchaseOrderCompleteCallback callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_CRYSTAL_ORDER");
        // The order number and the store receipt data are sent to complete the order.
        api_param.Add("order_no", product.order_no);
        api_param.Add("receipt_data", product.receipt_data);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> unit_list = null;

            if (result.isSuccess == true)
            {
                // The payment tracking call is sent first, with the product number and the price
                // string.
                Singleton<NativeManager>.Instance.PTSendPayment(product.no.ToString(), product.price);

                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> user_unit_list = null;

                if (result.json["unit_tbl"] != null)
                {
                    user_unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                }

                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                if (user_unit_list != null)
                {
                    unit_list = new List<UserCharacter>();

                    for (int i = 0; i < user_unit_list.Count; i++)
                    {
                        UserCharacter character = dataManager.AddUserCharacter(user_unit_list[i]);
                        unit_list.Add(character);
                    }
                }

                // The item code comes from the crystal item with this product number. When there
                // is none, it comes from the crystal package item, which must then exist. price
                // must parse as a double under the current culture.
                ApiCrystalItem crystalItemInfo = appManager.GetCrystalItemByNo(product.no);
                if (crystalItemInfo != null)
                {
                    nativeManager.ADBrixInAppPurchasing(product.order_no, product.product_id, (string)crystalItemInfo.item_code, double.Parse(product.price), 1);
                }
                else
                {
                    ApiCrystalPackageItem crystalPackageItemInfo = appManager.GetCrystalPackageItemByNo(product.no);
                    nativeManager.ADBrixInAppPurchasing(product.order_no, product.product_id, crystalPackageItemInfo.item_code, double.Parse(product.price), 1);
                }

                // A purchase-complete retention event follows every successful completion.
                nativeManager.ADBrixRetention(ADBrixEvent.PURCHASE_COMPLETE);
            }

            if (callBack != null)
            {
                callBack(result, unit_list, vipPointGacha, vipPointRetake);
            }
        }));
    }

    /// <summary>
    /// 크리스탈 라인 지급
    /// </summary>
    public IEnumerator ApiPurchaseOrderCompleteProvide(string order_no, PurchaseOrderCompleteCallback callBack)
    {
        // Waits one second before building and sending the request.
        yield return(new WaitForSeconds(1.0f));

        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_LINE_PURCHASE_COMPLETE");
        api_param.Add("order_no", order_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            int vipPointGacha = 0;
            int vipPointRetake = 0;
            List<UserCharacter> unit_list = null;

            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> user_unit_list = null;

                if (result.json["unit_tbl"] != null)
                {
                    user_unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                }

                if (result.json["vpoint_gacha"] != null)
                {
                    vipPointGacha = result.json["vpoint_gacha"].ToObject<int>();
                }

                if (result.json["vpoint_retake"] != null)
                {
                    vipPointRetake = result.json["vpoint_retake"].ToObject<int>();
                }

                if (user_unit_list != null)
                {
                    unit_list = new List<UserCharacter>();

                    for (int i = 0; i < user_unit_list.Count; i++)
                    {
                        UserCharacter character = dataManager.AddUserCharacter(user_unit_list[i]);
                        unit_list.Add(character);
                    }
                }
            }

            if (callBack != null)
            {
                callBack(result, unit_list, vipPointGacha, vipPointRetake);
            }
        }));
    }

    /// <summary>
    /// 이번달 구매 금액
    /// </summary>
    public IEnumerator ApiPurchaseMonthlyAmount(Action<ApiHttpResult> callBack)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_MONTHLY_AMOUNT");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if(result.isSuccess == true)
            {
                // Stores this month's purchase amount from the reply.
                appManager.PurchaseMonthlyAmount = result.json["purchase_amount"].ToObject<int>();
            }

            if (callBack != null)
            {
                callBack(result);
            }
        }));
    }

    /// <summary>
    /// 스테미너 구매
    /// </summary>
    public IEnumerator ApiStaminaPurchase(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_BATTLECOST_PURCHASE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // Stamina, slot and pass purchases all refresh userInfo from user_tbl and then
                // send their own tracking event.
                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.AP_Charge);
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 캐릭터 보유슬롯 구매
    /// </summary>
    public IEnumerator ApiInventoryPurchase(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_UNITSLOT_PURCHASE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Inventory);
            }


            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 배틀패스 구매
    /// </summary>
    public IEnumerator ApiBattlePassPurchase(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_BATTLEPASS_PURCHASE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                Singleton<NativeManager>.Instance.PTSendEventType(PartyTrackEvent.Battle_Ticket);
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 게임부활
    /// </summary>
    public IEnumerator ApiGameResurrection(bool singlePlay, Action<ApiHttpResult> action)
    {
        // singlePlay picks the single-player or the multiplayer revival command. Either one
        // refreshes userInfo on success.
        var cmd = singlePlay ? ("CLOSERS_EX_GAME_RESURRECTION") : ("CLOSERS_EX_MULTI_GAME_RESURRECTION");
        FGJsonObject api_param = CreateDefaultParam(cmd);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 배틀상점 리스트
    /// </summary>
    public IEnumerator ApiBattleShop(Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_BATTLESHOP_GOODS");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            List<ApiBattleShopGoods> battleShopList = null;
            if (result.isSuccess == true)
            {
                battleShopList = result.json["battle_shop_tbl"].ToObject<List<ApiBattleShopGoods>>();

                DateTime now = Singleton<TimeManager>.Instance.Now;

                if (battleShopList != null)
                {
                    // Keeps non-event goods and event goods whose endtime is later than now, so an
                    // event good that ended at now or earlier is dropped. Event goods are then
                    // sorted ahead of the rest. List.Sort is not stable, so the order inside each
                    // group can change.
                    battleShopList = battleShopList.Where(a => false == (bool)a.is_event || ((bool)a.is_event && a.endtime > now)).ToList();

                    battleShopList.Sort((a, b) => b.is_event.CompareTo(a.is_event));
                }

                // The next refresh time is ten minutes after now, so 12:00 gives 12:10, and it is
                // set only on success. The list itself is assigned after this block in every case,
                // so a failed request leaves BattleShopList null.
                DateTime nextUpdate = now.AddMinutes(10);
                appManager.BattleShopNextUpdate = nextUpdate;
            }

            // 수동 갱신시 변경사항이 없을때를 위해 리스트를 무조건 갱신
            appManager.BattleShopList = battleShopList;

            if (action != null)
            {
                action(result);
            }
        }));
    }

    /// <summary>
    /// 배틀상점 상품 구매
    /// </summary>
    public IEnumerator ApiBattleShopPurchase(int goods_no, Action<ApiHttpResult> action)
    {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_BATTLESHOP_PURCHASE");
        api_param.Add("goods_no", goods_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), (result) =>
        {
            if (result.isSuccess == true)
            {
                ApiUserInfo prevUserInfo = appManager.userInfo.Clone();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                // unit_tbl must be a list in this reply, because its Count is read directly. Each
                // unit is added through AddUserCharacter.
                List<ApiUserUnit> user_unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();

                for (int i = 0; i < user_unit_list.Count; i++)
                {
                    dataManager.AddUserCharacter(user_unit_list[i]);
                }
            }

            if (action != null)
            {
                action(result);
            }
        }));
    }
}
