/*
 * Shows the crystal shop either as a pushed common popup or as a GNB layer. It builds one row per
 * product from the product data held by AppManager. A tapped row then passes through a guest
 * confirmation, a monthly spending-limit check based on the stored age group, the native in-app
 * purchase, server order completion and a follow-up data sync. Whether popupShopCrystal was set by
 * PushPopup decides how Start lays out the title and how OnGNBLayerBack closes the screen.
 * select_crystal_item carries the tapped row across these asynchronous steps, and every failure
 * branch ends in a popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIShopCrystal : UIGNBLayer
{
	/// <summary>
	/// Template row found in Awake and hidden; LoadCrystalList clones it once per product into the
	/// grid.
	/// </summary>
	GameObject prefab_crystal_item;
	/// <summary>
	/// Set only by PushPopup; a non-null value means the screen lives on the common popup stack
	/// instead of the GNB layer stack.
	/// </summary>
	private UIPopupBase popupShopCrystal = null;

	private Transform trans_top;
	private UILabel ui_event_noti;
	/// <summary>
	/// True when at least one product is a limited sale, which switches LoadCrystalList to the
	/// banner layout.
	/// </summary>
	private bool is_first_event;

	/// <summary>
	/// Copied from AppManager in Awake and read again on each LoadCrystalList, so a reload picks up
	/// refreshed server data.
	/// </summary>
	private ApiCrystalProduct crystalProduct;

	private AppManager appManager;
	private ApiManager apiManager;

	[SerializeField]
	private string current_order_no;

	/// <summary>
	/// Row chosen in OnClickBuyItem; CheckPurchaseOver, PurchaseProcess and the post-purchase sync
	/// all read it, so it must be set before CheckPurchaseOver runs.
	/// </summary>
	private UIShopCrystalItem select_crystal_item;

	/// <summary>
    /// 공통팝업인지 GNB 스택인지 판단하는 함수
    /// </summary>
    public bool isCurrentPopup
    {
        get { return popupShopCrystal != null; }
    }

	/// <summary>
    /// Push공통팝업 방식으로 호출
    /// </summary>
    /// <returns></returns>
    public static UIPopupBase PushPopup()
    {
        // The as-cast yields null if the loaded layer has no UIShopCrystal component, and then
        // nothing is pushed and null is returned.
        UIShopCrystal goBoard = UIGNBLayer.LayerLoad(GNBLayerMode.Shop_CrystalBuy) as UIShopCrystal;
        if (goBoard != null)
        {
            // Start reads isCurrentPopup to choose between its own title bar and the global
            // navigation title, so this assignment has to happen before Start runs.
            goBoard.popupShopCrystal = UIPopupBase.Push(goBoard.gameObject);
			return goBoard.popupShopCrystal;
        }

        return null;
    }

	void Awake()
	{
		// Caches the managers and wires the buttons; the title background and the back button both
		// route to OnClickBtnBack.
		appManager = Singleton<AppManager>.Instance;
		apiManager = Singleton<ApiManager>.Instance;
		crystalProduct = appManager.crystalProduct;

		Transform ui_main = transform;
		prefab_crystal_item = ui_main.FindChild("ui_crystal_item").gameObject;
		// Hidden so that only the clones made in LoadCrystalList are visible.
		prefab_crystal_item.SetActive(false);

		trans_top = ui_main.FindChild("ui_top");
		ui_event_noti = trans_top.FindChild("ui_event_noti").GetComponent<UILabel>();

		FGEventListener.Get(trans_top.FindChild("ui_title/ui_bg").gameObject).onClick = OnClickBtnBack;
		FGEventListener.Get(trans_top.FindChild("ui_title/btn_back").gameObject).onClick = OnClickBtnBack;

		FGEventListener.Get(ui_main.FindChild("btn_payment_law").gameObject).onClick = OnClickBtnPaymentLaw;
		FGEventListener.Get(ui_main.FindChild("btn_business_law").gameObject).onClick = OnClickBtnBusinessLaw;
    }

	void Start()
	{
        // Popup form shows its own top bar and title; layer form hides that bar and asks the
        // global navigation to show the title instead, anchored beside the event notice while an
        // event runs.
        if (isCurrentPopup)
        {
            trans_top.gameObject.SetActive(true);
            ui_event_noti.gameObject.SetActive(crystalProduct != null && crystalProduct.is_event);

            UILabel ui_title = trans_top.FindChild("ui_title").GetComponent<UILabel>();
            if (ui_title != null)
            {
                ui_title.text = Singleton<DataManager>.Instance.GetGameText("crystal_buy");
            }
        }
        else
        {
            trans_top.gameObject.SetActive(false);
            ui_event_noti.gameObject.SetActive(crystalProduct != null && crystalProduct.is_event);
            if (crystalProduct != null && crystalProduct.is_event)
            {
                UIGlobalNavigation.Instance.ShowGNBTitleKey("crystal_buy", GNBTitleType.SubTitle, ui_event_noti.transform, new Vector3(-230, 30));

            }
            else
            {
                UIGlobalNavigation.Instance.ShowGNBTitleKey("crystal_buy", GNBTitleType.SubTitle);
            }
        }
		
		LoadCrystalList();

		// When no age group has been stored yet, "20" is written, so CheckPurchaseOver later finds
		// a value to parse.
		string age_check = AppManager.GetPlayerPrefsCrypt("AgeCheck");
		if (string.IsNullOrEmpty(age_check))
		{
			AppManager.SetPlayerPrefsCrypt("AgeCheck", "20");
			return;
		}
	}

	/// <summary>
	/// Pushes the age selection popup. Cancel leads to DisAgreePopup, which closes the shop. A
	/// Custom message carries the chosen group in param: the two minor groups open a confirmation
	/// popup that stores the group only on Ok, while the adult group is stored at once. Nothing
	/// here resumes the purchase; the next tap rereads the stored group.
	/// </summary>
	void AgeCheck()
	{
		UIPopupPurchaseAgeCheck popupCheck = UIPopupBase.Push("ui_popup_purchase_age_check") as UIPopupPurchaseAgeCheck;
		popupCheck.popupTween = UIPopupTween.Tween;
		popupCheck.onPopupMessage = (popupbase) =>
		{
			if (popupCheck.popupParam.msg == UIPopupMsg.Cancel)
			{
				DisAgreePopup();
			}
			else if (popupCheck.popupParam.msg == UIPopupMsg.Custom)
			{
				switch (popupCheck.popupParam.param)
				{
					case (int)ResidenceGroup.Under16:
						Click16Low();
						break;
					case (int)ResidenceGroup.Under19:
						Click19Low();
						break;
					case (int)ResidenceGroup.Over20:
						AppManager.SetPlayerPrefsCrypt("AgeCheck", popupCheck.popupParam.param.ToString());
						break;
				}
			}

			UIPopupBase.Pop(popupbase);
		};
	}

    void OnDestroy()
    {
    }

    /// <summary>
    /// Remaining allowance is the limit minus this month's spending. Example: limit 50000 and spent
    /// 20000 gives 30000, shown with the shop_price format; spent 60000 gives -10000, shown as
    /// 10000 inside NGUI red color tags.
    /// </summary>
    string PurchaseLimitCheck(int limit_value)
    {
        int temp = limit_value - appManager.PurchaseMonthlyAmount;
        string limit;
        if (temp > 0)
        {
            limit = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"), temp);
        }
        else
        {
            limit = string.Format("[ff0000]{0}[-]", string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"), Mathf.Abs(temp)));
        }
        return limit;
    }

	/// <summary>
	/// 연력 16미만 구매동의 팝업
	/// </summary>
	void Click16Low()
	{
		// Shows the remaining minors16 allowance; Ok stores "16" as the age group, Cancel goes to
		// DisAgreePopup.
		UIPopupBase popupCheck = UIPopupBase.Push("ui_popup_OkCancel");
        string limitData = PurchaseLimitCheck(crystalProduct.minors16);
		popupCheck.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_purchase_agree"), limitData);
		popupCheck.PopupTitle = string.Format(Singleton<DataManager>.Instance.GetGameText("age_check_title"), Singleton<DataManager>.Instance.GetGameText("age_16_low"));

		// Relabels the generic OK and Cancel buttons to yes and no through locale keys;
		// ApplyLableValue refreshes the label text.
		UILocaleText locale_ok = popupCheck.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
		locale_ok.findKey = "btn_yes";
		locale_ok.ApplyLableValue();

		locale_ok = popupCheck.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
		locale_ok.findKey = "btn_no";
		locale_ok.ApplyLableValue();

		popupCheck.onPopupMessage = (popupBase) =>
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				AppManager.SetPlayerPrefsCrypt("AgeCheck", "16");
			else if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
				DisAgreePopup();
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// 연력 19미만 구매동의 팝업
	/// </summary>
	void Click19Low()
	{
		// Same flow as Click16Low, but it uses the minors19 limit and stores "19" on Ok.
		UIPopupBase popupCheck = UIPopupBase.Push("ui_popup_OkCancel");
        string limitData = PurchaseLimitCheck(crystalProduct.minors19);
		popupCheck.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_purchase_agree"), limitData);
		popupCheck.PopupTitle = string.Format(Singleton<DataManager>.Instance.GetGameText("age_check_title"), Singleton<DataManager>.Instance.GetGameText("age_16_over"));

		UILocaleText locale_ok = popupCheck.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
		locale_ok.findKey = "btn_yes";
		locale_ok.ApplyLableValue();

		locale_ok = popupCheck.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
		locale_ok.findKey = "btn_no";
		locale_ok.ApplyLableValue();

		popupCheck.onPopupMessage = (popupBase) =>
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				AppManager.SetPlayerPrefsCrypt("AgeCheck", "19");
			else if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
				DisAgreePopup();
			UIPopupBase.Pop(popupBase);
		};
	}

    void DisAgreePopup()
    {
        // After OK, OnGNBLayerBack closes the shop in whichever form it was opened.
        UIPopupBase popupCheck = UIPopupBase.Push("ui_popup_common_ok");
        popupCheck.PopupTextKey = "text_purchase_disagree";
        popupCheck.onPopupMessage = (popupBase) =>
        {
            OnGNBLayerBack();
            UIPopupBase.Pop(popupBase);
        };
    }

    void CheckPurchaseOver()
    {
        // TryParse leaves price at 0 when the price string is not a whole number, for example a
        // decimal price.
        int price = 0;
        int.TryParse(select_crystal_item.CrystalItem.price, out price);

        int limit_value = 0;
        // The stored age group selects the monthly limit, and the adult group gets int.MaxValue.
        // Any stored value that matches no group opens AgeCheck and stops here without buying.
        string age_check = AppManager.GetPlayerPrefsCrypt("AgeCheck");
        switch (int.Parse(age_check))
        {
            case (int)ResidenceGroup.Under16:
                limit_value = crystalProduct.minors16;
                break;

            case (int)ResidenceGroup.Under19:
                limit_value = crystalProduct.minors19;
                break;

            case (int)ResidenceGroup.Over20:
                limit_value = int.MaxValue;
                break;

            default:
                AgeCheck();
                return;
        }

		// Example with a minors16 limit of 50000 and 45000 already spent: a price of 10000 totals
		// 55000 and shows the over-limit popup, while 5000 totals exactly 50000 and proceeds.
		if (appManager.PurchaseMonthlyAmount + price > limit_value)
            {
                UIPopupBase popupCheck = UIPopupBase.Push("ui_popup_common_ok");
                popupCheck.PopupText = Singleton<DataManager>.Instance.GetGameText("text_purchase_over");
                popupCheck.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                };
            }
            else
            {
                PurchaseProcess();
            }
    }

	void ClearChildObject(Transform trans)
	{
		// Walks backwards so the remaining child indexes stay valid while rows are removed.
		for (int i = trans.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(trans.GetChild(i).gameObject);
		}
		// Destroyed objects stay attached until the end of the frame, so detaching them now keeps
		// the old rows out of the grid's Reposition.
		trans.DetachChildren();
	}

	/// <summary>
	/// Called from Start and again after a limited item is bought. It re-reads the product data,
	/// picks the banner or plain list, and rebuilds the grid from scratch.
	/// </summary>
	void LoadCrystalList()
	{
		Transform ui_main = transform;
		Transform ui_crystalList = null;
		Transform ui_list = ui_main.FindChild("ui_list");
		Transform ui_list_banner = ui_main.FindChild("ui_list_banner");
		crystalProduct = appManager.crystalProduct;

		// Without product data both lists are hidden and the no-products popup closes the screen.
		if (crystalProduct == null || crystalProduct.crystal_info == null)
		{
			ui_list.gameObject.SetActive(false);
			ui_list_banner.gameObject.SetActive(false);
			NoCrystalProductsPopup();
			return;
		}

		is_first_event = false;
		// The first limited item found ends the scan.
		for (int i = 0; i < crystalProduct.crystal_info.Count; i++)
        {
			if (crystalProduct.crystal_info[i].event_type == ApiCrystalItem.CrystalType.Limit)
            {
				is_first_event = true;
				break;
			}
		}

		if (is_first_event)
		{
			ui_crystalList = ui_list_banner;
			ui_list.gameObject.SetActive(false);
			ui_list_banner.gameObject.SetActive(true);

			// banner image load
			UITexture banner = ui_list_banner.FindChild("ui_banner").GetComponent<UITexture>();
			// Banner image name comes from the app config.
			banner.mainTexture = ResourceHelper.LoadUIImage(appManager.appConfig.banner_shop_crystal);
		}
		else
		{
			ui_crystalList = ui_list;
			ui_list.gameObject.SetActive(true);
			ui_list_banner.gameObject.SetActive(false);
		}

		UIScrollView scrollView = ui_crystalList.FindChild("ui_scroll").GetComponent<UIScrollView>();
		UIGrid grid = ui_crystalList.FindChild("ui_scroll/ui_grid").GetComponent<UIGrid>();

		ClearChildObject(grid.transform);

		ui_event_noti.gameObject.SetActive(crystalProduct.is_event);
		if (crystalProduct.is_event)
		{
			// Event notice shows the closing month and day through the shop_event_alram text
			// format.
			ui_event_noti.text = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_event_alram"),
				crystalProduct.close_date.Month, crystalProduct.close_date.Day);
		}

		if (crystalProduct.crystal_info.Count > 0)
		{
			for (int i = 0; i < crystalProduct.crystal_info.Count; i++)
			{
				// Each clone is activated, because the template is inactive, and is named item_00,
				// item_01 and so on.
				GameObject crystal_item = NGUITools.AddChild(grid.gameObject, prefab_crystal_item);
				crystal_item.SetActive(true);
				crystal_item.name = string.Format("item_{0:00}", i);
				UIShopCrystalItem uiCrystal = crystal_item.GetComponent<UIShopCrystalItem>();
				uiCrystal.SetCrystalItem(crystalProduct.crystal_info[i]);
				uiCrystal.onClick = OnClickBuyItem;
			}
		}
		else
		{
			// An empty product list gets the same closing popup as missing data.
			NoCrystalProductsPopup();
		}

		// Runs once after all rows are added so the grid lays them out and the scroll view returns
		// to its start.
		grid.Reposition();
		scrollView.ResetPosition();
	}

    /// <summary>
    /// Popup form cancels its own popup and returns null; layer form defers to the base GNB back
    /// handling.
    /// </summary>
    public override UIGNBLayer OnGNBLayerBack()
    {
        if (isCurrentPopup)
        {
            popupShopCrystal.OnPopupCancel();
            return null;
        }

        return base.OnGNBLayerBack();
    }

	void OnClickBtnBack()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		OnGNBLayerBack();

	}

	void OnClickBtnPaymentLaw()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		AppManager.WebViewSettting(ApiManager.UrlSettlement, Singleton<DataManager>.Instance.GetGameText("shop_payment_law"));
	}

	void OnClickBtnBusinessLaw()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		AppManager.WebViewSettting(ApiManager.UrlCommercial, Singleton<DataManager>.Instance.GetGameText("shop_business_law"));
	}

	void OnClickBuyItem(UIShopCrystalItem item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// A missing or "guest" provider type counts as a guest, who must confirm a warning first.
		// Only Ok continues, and both paths drop rows that have no product before storing the
		// selection.
		bool is_guest = string.IsNullOrEmpty(Singleton<NativeManager>.Instance.LantelioProviderType) || (Singleton<NativeManager>.Instance.LantelioProviderType == "guest");
		if (is_guest)
		{
			UIPopupBase popupCheck = UIPopupBase.Push(UIPopupPrefab.OkCancel);
			popupCheck.PopupText = Singleton<DataManager>.Instance.GetGameText("text_guest_payment_check");
			popupCheck.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);

				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					if (item == null || item.CrystalItem == null) return;

					select_crystal_item = item;
					CheckPurchaseOver();
				}
			};
		}
		else
		{
			if (item == null || item.CrystalItem == null) return;

			select_crystal_item = item;
			CheckPurchaseOver();
		}
	}

    void LineServiceCheck()
    {
    }

	void PurchaseProcess()
	{
		// Progress stays up through the native purchase; OnPurchaseResult sets allowResume back to
		// true.
		apiManager.ShowProgress = true;
		appManager.allowResume = false; //재개 막기
		IAPProductData productData = new IAPProductData(
			(int)select_crystal_item.CrystalItem.no,
			select_crystal_item.CrystalItem.item_code,
			select_crystal_item.CrystalItem.price);
		
		Singleton<NativeManager>.Instance.IAPBuyProcess(productData, OnPurchaseResult);
	}

	/// <summary>
	/// Success keeps the progress indicator and hands the result to server completion. OrderFail
	/// and Cancel show the cancel popup, and every other status shows the generic error popup.
	/// </summary>
	void OnPurchaseResult(IAPResult iap_result)
	{
		appManager.allowResume = true;

		if (iap_result.status ==  IAPResult.Status.Success)
		{
			PurchaseProssesComplete(iap_result);
			return;
		}
		else
		{
			apiManager.ShowProgress = false;

			if (iap_result.status == IAPResult.Status.OrderFail ||
				iap_result.status == IAPResult.Status.Cancel)
			{
				PurchaseCancelPopup(iap_result.error_code, iap_result.error_msg);				
			}
			else
			{
				PurchaseErrorPopup(iap_result.error_code, iap_result.error_msg);				
			}
		}
		
	}

	/// <summary>
	/// Counts API-error responses during order completion; reset to zero on success.
	/// </summary>
	int iap_fail_count;

	/// <summary>
	/// Reports the store result to the server. An HTTP status error resends it every time. An API
	/// error resends while the count stays below 3, so the first and second errors retry and the
	/// third shows the error popup. In layer form, is_crystal_increase stays set while the request
	/// is pending.
	/// </summary>
	void PurchaseProssesComplete(IAPResult iap_result)
	{
		apiManager.ShowProgress = true;
		if (!isCurrentPopup)
			UIGlobalNavigation.Instance.is_crystal_increase = true;

		ApiManager.PurchaseOrderCompleteCallback apiCallback = delegate(ApiHttpResult result,
				List<UserCharacter> unit_list, int vip_point_gacha, int vip_point_retake)
		{
			apiManager.ShowProgress = false;
			if (!isCurrentPopup)
				UIGlobalNavigation.Instance.is_crystal_increase = false;

			if (result.isHttpStatusError)
			{
				PurchaseProssesComplete(iap_result);
				return;
			}
			else if (result.isApiError)
			{
				iap_fail_count ++;
				if (iap_fail_count < 3)
				{
					PurchaseProssesComplete(iap_result);
					return;
				}
				PurchaseErrorPopup(result.errorCode, result.errorMsg);				
			}
			else
			{
                iap_fail_count = 0;

                // On OK the purchase data is synced, and the list is rebuilt afterwards only for a
                // limited item.
                UIPopupBase popupBase = UIPopupBase.Push("ui_popup_common_ok");
                popupBase.PopupText = Singleton<DataManager>.Instance.GetGameText("shop_payment_complete");
                popupBase.onPopupMessage = (popup) =>
                {
                    UIPopupBase.Pop(popup);
                    apiManager.ShowProgress = true;

                    StartCoroutine(ApiPurchaseDataSync(() =>
                    {
                    	apiManager.ShowProgress = false;

                    	//보석 일일 소량 구매는 구매 횟수 갱신 필요
                        if (select_crystal_item.CrystalItem.event_type == ApiCrystalItem.CrystalType.Limit) // 보석 한정 판매
                        {
                            LoadCrystalList();
                        }
                    }));
                };				
			}
		};
		
		StartCoroutine(apiManager.ApiPurchaseOrderComplete(iap_result.product_data, apiCallback));
	}


    /// <summary>
    /// Runs requests one after another: crystal info, then monthly amount, then achievements and
    /// post box only when the matching SyncResult flags are set. They share actionResult. An HTTP
    /// error retries on the next frame, an API error retries once its popup is closed, and success
    /// moves on. onComplete runs after the last step.
    /// </summary>
    IEnumerator ApiPurchaseDataSync(System.Action onComplete)
    {
        bool is_retry = false;
        bool is_complete = false;
    
        System.Action<ApiHttpResult> actionResult = (result) =>
        {
            if (result.isHttpStatusError)
            {
                is_retry = true;
                is_complete = true;
            }
            else if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, (popupBase) =>
                {
                    is_retry = true;
                    is_complete = true;
                });
            }
            else
            {
                is_retry = false;
                is_complete = true;
            }
        };
    
        apiManager.ShowProgress = true;
        // Starting with is_retry true makes the first pass send the request.
        is_retry = true;
        while (true)
        {
            if (is_retry)
            {
                is_retry = false;
                // Both flags are cleared before each send, so the previous step's completion
                // cannot end this loop early.
                is_complete = false;
    
                StartCoroutine(apiManager.ApiPurchaseCrystalInfo(actionResult));
            }
    
            if (is_complete && !is_retry)
                break;
    
            // Waits one frame between checks while the request coroutine runs.
            yield return null;
        }
    
        is_retry = true;
        while (true)
        {
            if (is_retry)
            {
                is_retry = false;
                is_complete = false;
    
                StartCoroutine(apiManager.ApiPurchaseMonthlyAmount(actionResult));
            }
    
            if (is_complete && !is_retry)
                break;
            yield return null;
        }
    
        // These flags decide whether achievements and the post box are refreshed too.
        if (apiManager.SyncResult.is_sync_achieve)
        {
            is_retry = true;
            while (true)
            {
                if (is_retry)
                {
                    is_retry = false;
                    is_complete = false;
    
                    StartCoroutine(apiManager.ApiAchievementList(actionResult));
                }
    
                if (is_complete && !is_retry)
                    break;
                yield return null;
            }
        }

        if (apiManager.SyncResult.is_sync_postbox)
        {
            is_retry = true;
            while (true)
            {
                if (is_retry)
                {
                    is_retry = false;
                    is_complete = false;

                    StartCoroutine(apiManager.ApiPostBoxList(actionResult));
                }

                if (is_complete && !is_retry)
                    break;
                yield return null;
            }
        }
    
        apiManager.ShowProgress = false;
    
        if (onComplete != null)
            onComplete();
    }


   void PurchaseCancelPopup(int error_code, string error_msg)
    {
        // Only error code 1009 appends the server text, in parentheses after a blank line.
        UIPopupBase popupBase = UIPopupBase.Push("ui_popup_common_ok");
        string error_text = Singleton<DataManager>.Instance.GetGameText("shop_payment_cancel");
        if (error_code == 1009)
        {
            error_text = string.Format("{0}\n\n({1})", error_text,
                 Singleton<DataManager>.Instance.GetServerText(error_code, error_msg));
        }
        popupBase.PopupText = error_text;
        popupBase.onPopupMessage = (popup) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    void PurchaseErrorPopup(int error_code, string error_msg)
    {
        // Shows only the generic error text; the code and message passed in are not displayed.
        UIPopupBase popupBase = UIPopupBase.Push("ui_popup_common_ok");
        string error_text = Singleton<DataManager>.Instance.GetGameText("text_purchase_error");
        popupBase.PopupText = error_text;
        popupBase.onPopupMessage = (popup) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

	void NoCrystalProductsPopup()
	{
		// After OK, the shop is closed through OnGNBLayerBack.
		UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.Ok);
		popupBase.PopupText = Singleton<DataManager>.Instance.GetGameText("text_shop_no_more_products");
		popupBase.onPopupMessage = (popup) =>
		{
			UIPopupBase.Pop(popupBase);
			OnGNBLayerBack();
		};
	}
}
