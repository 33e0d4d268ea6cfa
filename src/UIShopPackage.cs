/*
 * Builds the shop's package screen with two tabs, one for Cash packages and one for Crystal
 * packages, and runs their purchase flows. LoadStartPackageData rebuilds the grid from the app's
 * crystal product data. When a package is outside its sale window, it first re-syncs purchase data
 * through ApiPurchaseDataSync and then rebuilds once more. Buying either spends crystals through
 * the server or goes through the native in-app purchase followed by a server completion call.
 * Successful purchases end in ShowPopupGacha, which shows any received units, re-syncs the data
 * and rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIShopPackage : UIGNBLayer
{
	/// <summary>
	/// Values map to tabs: SpecialPack is tab 0 and lists Cash packages, and CrystalPack is tab 1
	/// and lists Crystal packages. None only means nothing was chosen yet, and Start replaces it.
	/// </summary>
	public enum PackageCategory 
	{
		None = 0,
		SpecialPack = 1,
		CrystalPack = 2
	}
	
	/// <summary>
	/// Package number to scroll to on the next list build. A value below 1 skips scrolling, and
	/// LoadStartPackageData sets it to -1 once it has been used.
	/// </summary>
	public int SelectedPackageNo { get; set; }
	public PackageCategory SelectCategory { get; set; }



	/// <summary>
	/// Hidden template row cloned for each package; it is set inactive so it never shows itself.
	/// </summary>
	GameObject prefab_package_item;
	UIScrollView ui_scroll;
	UIGrid ui_grid;
	UIScrollBar ScrollBar;
	UILabel[] btn_tab_label = new UILabel[2];
	UISprite[] btn_tab_bg = new UISprite[2];
	Transform trans_category;
	string current_order_no;
	/// <summary>
	/// Row whose buy button was last confirmed. The later purchase steps read the package from here
	/// instead of taking it as an argument.
	/// </summary>
	UIShopPackageItem select_item;

	AppManager	appManager;
	ApiManager	apiManager;
	DataManager	dataManager;

	/// <summary>
	/// Packages of the current tab, refilled on every rebuild.
	/// </summary>
	List<ApiCrystalPackageItem> tabPackageList = null;
	/// <summary>
	/// Counts rebuilds triggered by packages outside their sale window. When it reaches 2, the
	/// retries stop and the no-packages popup is shown.
	/// </summary>
	int	refresh_count = 0;
	/// <summary>
	/// Counts API failures of the in-app purchase completion call. Reaching 3 stops the retries,
	/// and a success sets it back to 0.
	/// </summary>
	int iap_fail_count = 0;

	/// <summary>
	/// Resolves the managers and child widgets once. Both tab labels are wired to the same handler,
	/// which tells them apart by the clicked object.
	/// </summary>
	void Awake()
	{
		appManager = AppManager.Instance;
		apiManager = ApiManager.Instance;
		dataManager = DataManager.Instance;
		Transform t = transform;

		this.prefab_package_item = t.FindChild("ui_list/ui_package_item").gameObject;
		this.prefab_package_item.SetActive(false);
		this.ui_scroll = t.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		this.ui_grid = t.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGrid>();
		this.ScrollBar = t.FindChild("ui_list/ui_scroll_bar").GetComponent<UIScrollBar>();
		this.trans_category = t.FindChild("ui_category");

		this.btn_tab_label[0] = trans_category.FindChild("btn_tab00").GetComponent<UILabel>();
		this.btn_tab_label[1] = trans_category.FindChild("btn_tab01").GetComponent<UILabel>();
		this.btn_tab_bg[0] = trans_category.FindChild("btn_tab00/bg").GetComponent<UISprite>();
		this.btn_tab_bg[1] = trans_category.FindChild("btn_tab01/bg").GetComponent<UISprite>();

		UIEventListener.Get(this.btn_tab_label[0].gameObject).onClick = this.OnClickCategoryButton;
		UIEventListener.Get(this.btn_tab_label[1].gameObject).onClick = this.OnClickCategoryButton;
	}

	/// <summary>
	/// Shows the screen title and falls back to the special-pack tab when no category was set, then
	/// builds the list.
	/// </summary>
	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_shop_package", GNBTitleType.SubTitle);

		if (SelectCategory == PackageCategory.None)
		{
			SelectCategory = PackageCategory.SpecialPack;
		}

		LoadStartPackageData();
	}

	/// <summary>
	/// Passes the fade to the base layer and runs onFinished once the base reports that the fade
	/// has ended.
	/// </summary>
	public override void OnGNBFadeMode(GNBFadeMode fadeMode, float delay, System.Action onFinished)
	{
		base.OnGNBFadeMode(fadeMode, delay, () =>
			{
				if (onFinished != null)
				{
					onFinished();
				}
				
				if (fadeMode == GNBFadeMode.SlideInLeft || fadeMode == GNBFadeMode.SlideOutRight)
				{
				}
				else if (fadeMode == GNBFadeMode.SlideInRight || fadeMode == GNBFadeMode.SlideOutLeft)
				{
				}
			});
	}

	/// <summary>
	/// Highlights the tab for the given category: its label takes the dark colour and its
	/// background is shown, while the other tab's background is hidden. Any value other than
	/// SpecialPack, including None, highlights the crystal tab.
	/// </summary>
	void SetFocusCategory(PackageCategory category)
	{
        Color btn_select = new Color(25f / 255f, 32f / 255f, 42f / 255f);
        Color btn_normal = new Color(129f / 255f, 146f / 255f, 167f / 255f);

		if (category == PackageCategory.SpecialPack)
		{
			this.btn_tab_label[0].color = btn_select;
			this.btn_tab_bg[0].alpha = 1f;
			this.btn_tab_label[1].color = btn_normal;
			this.btn_tab_bg[1].alpha = 0f;
		}
		else
		{
			this.btn_tab_label[0].color = btn_normal;
			this.btn_tab_bg[0].alpha = 0f;
			this.btn_tab_label[1].color = btn_select;
			this.btn_tab_bg[1].alpha = 1f;
		}
	}

	/// <summary>
	/// Scrolls so the row with package number item_no is centred, using the spring variant when
	/// is_spring is set. Rows are taken from the active grid children and sorted with the grid's
	/// vertical ordering, so the search follows display order. Nothing happens when item_no is
	/// below 1 or no row matches.
	/// </summary>
	void SetFocusPackageItem(int item_no, bool is_spring = false)
	{
		if (item_no < 1)
		{
			return;
		}

		List<Transform> list = new List<Transform>();
		Transform t = this.ui_grid.transform;
		
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform tt = t.GetChild(i);
			if (!tt.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			list.Add(tt);
		}
		
		list.Sort(UIGrid.SortVertical);
		
		for (int i = 1; i < list.Count; ++i)
		{
			UIShopPackageItem ui = list[i].GetComponent<UIShopPackageItem>();
			var item = ui.CrystalPackageItem;
			if (item.no == item_no)
			{
				if (is_spring == true)
				{
					FGUtil.ScrollOnCenterSpring(this.ui_scroll, ui.transform);
				}
				else
				{
					FGUtil.ScrollOnCenter(this.ui_scroll, ui.transform);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Removes every row from the grid, walking backwards so that a removal cannot shift the
	/// indices still to visit. DetachChildren then unparents anything still attached, so the
	/// rebuild starts from an empty grid.
	/// </summary>
	void ClearPackageData()
	{
		Transform t = this.ui_grid.transform;

		for (int i = t.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(t.GetChild(i).gameObject);
		}
		
		t.DetachChildren();
	}

	/// <summary>
	/// Rebuilds the list for SelectCategory. Only packages with an image count, and if there are
	/// none it shows the no-packages popup and stops. Each such package is checked against the
	/// server time. If one is outside its sale window, the method syncs purchase data and calls
	/// itself again instead of building. Otherwise it fills the grid with the current tab's
	/// packages and scrolls to SelectedPackageNo.
	/// </summary>
	void LoadStartPackageData()
	{
		// 카테고리 포커스.
		this.SetFocusCategory(this.SelectCategory);

		// 기존 데이터 삭제.
		ClearPackageData();
		
		// 패키지 데이타 셋팅.
		List<ApiCrystalPackageItem> list = null;
		// When crystalProduct is absent, list stays null and is treated like an empty list below.
		if (appManager.crystalProduct != null)
		{
			list = appManager.crystalProduct.package_info.FindAll(a => string.IsNullOrEmpty(a.image) == false);
		}
		
		// 전시 가능한 패키지 아이템 없는 경우.
		if (list == null || list.Count == 0)
		{
			NoPackageItemPopup();
			return;
		}

		// 서버 시간.
		var now = Singleton<TimeManager>.Instance.Now;

		// A package that matches SelectedPackageNo overrides the tab. A Cash package selects
		// SpecialPack and any other type selects CrystalPack, so jumping to a package opens the
		// tab that holds it.
		for (int i = 0; i < list.Count; ++i)
		{
			var item = list[i];

			if (item.no == SelectedPackageNo)
			{
				if (item.ptype == ApiCrystalPackageItem.PackageType.Cash)
				{
					this.SelectCategory = PackageCategory.SpecialPack;
				}
				else
				{
					this.SelectCategory = PackageCategory.CrystalPack;
				}
				this.SetFocusCategory(this.SelectCategory);
			}

			// Packages of type None appear in neither tab, so their dates are not checked.
			if (item.ptype == ApiCrystalPackageItem.PackageType.None)
			{
				continue;
			}
			// Both bounds are exclusive: a package passes only while sdate < now < edate. One that
			// has not started yet, or is at or past edate, falls through and triggers a refresh.
			if (item.sdate < now && now < item.edate)
			{
				continue;
			}
			
			// The first stale package starts a data sync and a full rebuild. If the rebuilt data
			// still holds a stale package, refresh_count reaches 2 and the screen shows the
			// no-packages popup instead of looping. The return makes sure only one sync starts per
			// pass.
			++refresh_count;
			if (refresh_count > 1)
			{
				NoPackageItemPopup();
				return;
			}
			StartCoroutine(this.ApiPurchaseDataSync(() =>
				{
					LoadStartPackageData();
				}));
			return;
		}
		// Reached only when no package is outside its window, so the retry budget starts over.
		refresh_count = 0;

		if (SelectCategory == PackageCategory.SpecialPack)
		{
			tabPackageList = list.FindAll(a => a.ptype == ApiCrystalPackageItem.PackageType.Cash);
		}
		else
		{
			tabPackageList = list.FindAll(a => a.ptype == ApiCrystalPackageItem.PackageType.Crystal);
		}

		for (int i = 0; i < tabPackageList.Count; i++)
		{
			var item = tabPackageList[i];
			// Players at user level 51 or above don't see packages whose number has at least two
			// digits and a second digit of 5. For example, 153 is skipped, while 135 and 5 are
			// shown.
			if ((int)AppManager.Instance.userInfo.user_level >= 51 && item.no.ToString().Length > 1 && item.no.ToString().Substring(1, 1) == "5")
				continue;
			if (item == null)
			{
				continue;
			}
			// Each row is a clone of the hidden template under the grid. The UIShopPackageItem
			// component is added here, and both of its buttons route back to this screen.
			GameObject go_item = NGUITools.AddChild(this.ui_grid.gameObject, this.prefab_package_item);
			go_item.SetActive(true);
			UIShopPackageItem ui_item = go_item.AddComponent<UIShopPackageItem>();
			ui_item.SetCrystalPackageItem(item);
			ui_item.onClickView = this.OnClickPackageItemView;
			ui_item.onClickBuy = this.OnClickPackageItemBuy;
		}
		// Reposition lays out the new rows, and ResetPosition returns the scroll view to its start
		// before any jump to a selected package.
		this.ui_grid.Reposition();
		this.ui_scroll.ResetPosition();

		// 해당 패키지로 이동.
		this.SetFocusPackageItem(this.SelectedPackageNo, false);
		// Cleared so later rebuilds, such as tab switches or post-purchase refreshes, do not jump
		// to the package again.
		this.SelectedPackageNo = -1;
	}

	/// <summary>
	/// Maps the clicked object to a category: the second tab label is CrystalPack and anything else
	/// is SpecialPack. Clicking the tab already shown only plays the sound.
	/// </summary>
	void OnClickCategoryButton(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		PackageCategory category;

		if (this.btn_tab_label[1].gameObject == go)
		{
			category = PackageCategory.CrystalPack;
		}
		else
		{
			category = PackageCategory.SpecialPack;
		}

		if (this.SelectCategory != category)
		{
			this.SelectCategory = category;
			this.LoadStartPackageData();
		}
	}

	/// <summary>
	/// Shows the package description in an OK popup; rows without package data are ignored.
	/// </summary>
	void OnClickPackageItemView(UIShopPackageItem item)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		if (item.CrystalPackageItem == null)
		{
			return;
		}
		
		UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
		popup.PopupText = item.CrystalPackageItem.desc;
		popup.onPopupMessage = (popupbase) =>
		{
			UIPopupBase.Pop(popupbase);
		};
	}

	/// <summary>
	/// Guest accounts, or accounts with no provider, must first confirm a warning; on OK the same
	/// branch as for other accounts runs. Crystal packages are paid with in-game crystals after a
	/// cost popup, and every other type goes straight to the native in-app purchase.
	/// </summary>
	void OnClickPackageItemBuy(UIShopPackageItem item)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		var lantelio_provider = NativeManager.Instance.LantelioProviderType;
		if (string.IsNullOrEmpty(lantelio_provider) || lantelio_provider == "guest")
		{
			UIPopupBase pop = UIPopupBase.Push(UIPopupPrefab.OkCancel);
			pop.PopupText = Singleton<DataManager>.Instance.GetGameText("text_guest_payment_check");
			pop.onPopupMessage = (popupBase) => 
			{
				UIPopupBase.Pop(popupBase);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					if (item.CrystalPackageItem == null)
					{
						return;
					}
					select_item = item;

					if (select_item.CrystalPackageItem.ptype == ApiCrystalPackageItem.PackageType.Crystal)
					{
						BuyCrystalPackagePopup();
					}
					else
					{
						PurchaseProcess();
					}
				}
			};
			return;
		}

		if (item.CrystalPackageItem == null)
		{
			return;
		}

		this.select_item = item;

		if (select_item.CrystalPackageItem.ptype == ApiCrystalPackageItem.PackageType.Crystal)
		{
			BuyCrystalPackagePopup();
		}
		else
		{
			PurchaseProcess();
		}
	}

	void LineServiceCheck()
    {
	}

	/// <summary>
	/// Shows a message that no packages are available, and leaves the screen when the message is
	/// closed.
	/// </summary>
	void NoPackageItemPopup()
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		
		// 다른 팝업의 뎁스보다 높게 처리.
		int offset = 500 - popup.popupDepthBase;
		// The offset is taken from the popup's own base depth, so base plus offset is always 500.
		// For example, a base of 200 gets +300.
		popup.AddPopupBaseDepth(offset);
		
		popup.PopupText = dataManager.GetGameText("text_shop_no_more_packages");
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			OnGNBLayerBack();
		};
	}

	/// <summary>
	/// Asks the player to confirm a crystal purchase. The price string is parsed as a whole number
	/// of crystals and compared with the player's cash. With too little, the balance is shown with
	/// a charge prompt and OK opens the crystal shop. With enough, OK buys the package. Both values
	/// are captured when the popup opens, so the OK branch uses that balance.
	/// </summary>
	void BuyCrystalPackagePopup() 
	{
		int crystal_now = (int)AppManager.Instance.userInfo.cash;
		int crystal_cost = int.Parse(this.select_item.CrystalPackageItem.price);
		string package_text = dataManager.GetGameText("package_text");
		UIPopupBase popup = UIPopupBase.Push("ui_popup_primium");
		// Uses a fixed title when the text key has no entry.
		popup.PopupTitle = string.IsNullOrEmpty(package_text) ? "Package" : package_text;
		UILabel label_count = popup.transform.FindChild("value").GetComponent<UILabel>();
		UILabel label_count1 = popup.transform.FindChild("count").GetComponent<UILabel>();
		UILabel label_primium = popup.transform.FindChild("text").GetComponent<UILabel>();
        string crystal_count = string.Format("[A9FE02]{0}[-]", crystal_cost);
        label_count1.text = string.Format(dataManager.GetGameText("crystal_need_fmt"), crystal_count);
		if (crystal_now < crystal_cost)
		{
			label_count.text = string.Format ("[FE842A]{0:N0}", crystal_now);
			label_primium.text = string.Format ("{0}", dataManager.GetGameText ("want_charge"));
		}
		else
		{
			label_count.text = string.Format("[FFD700]{0:N0}", crystal_now);
			label_primium.text = string.Format ("{0}", dataManager.GetGameText("text_confirm"));
		}
		
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				if (crystal_now < crystal_cost)
                {
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
				}
				else 
				{
					PurchaseCrystalPackage();
				}
			}
		};
	}

	/// <summary>
	/// Buys the selected crystal package on the server. On an HTTP failure, or on an API error once
	/// its popup is closed, the method still calls ShowPopupGacha with no units, so the data is
	/// synced and the list rebuilt. On success it shows a completion popup first and then the
	/// received units.
	/// </summary>
	void PurchaseCrystalPackage()
	{
		this.apiManager.ShowProgress = true;
		
		ApiManager.PurchaseOrderCompleteCallback resultAction = delegate(
			ApiHttpResult result, List<UserCharacter> unit_list, int vip_point_gacha, int vip_point_retake)
			{
				this.apiManager.ShowProgress = false;
				
				if (result.isHttpStatusError == true)
				{
					this.ShowPopupGacha(null);
					return;
				}
				if (result.isApiError == true)
				{
					this.apiManager.ShowApiErrorPopup(result, delegate
					                                  {
						this.ShowPopupGacha(null);
					});
					return;
				}

				UIPopupBase successPopup = UIPopupBase.Push("ui_popup_common_ok");
				successPopup.PopupText = Singleton<DataManager>.Instance.GetGameText("buy_item_complete");
				successPopup.onPopupMessage = (_popupBase) =>
				{
					UIPopupBase.Pop(_popupBase);
					
					this.ShowPopupGacha(unit_list, vip_point_gacha, vip_point_retake);
				};
			};
		
		StartCoroutine(this.apiManager.ApiCrystalPackagePurchase(this.select_item.CrystalPackageItem.no, resultAction));
	}

	/// <summary>
	/// Passes the selected package to the native store. allowResume stays off until
	/// OnPurchaseResult turns it back on, whatever the outcome, and the progress indicator stays on
	/// into the server completion step.
	/// </summary>
	void PurchaseProcess()
	{
		this.apiManager.ShowProgress = true;
		this.appManager.allowResume = false;
		
		IAPProductData iapProductData = new IAPProductData(this.select_item.CrystalPackageItem.no,
			this.select_item.CrystalPackageItem.item_code, this.select_item.CrystalPackageItem.price);
		NativeManager.Instance.IAPBuyProcess(iapProductData, OnPurchaseResult);
	}

	/// <summary>
	/// Only Success continues to the server completion. OrderFail and Cancel show the cancel popup,
	/// and any other status shows the generic error popup. Every path other than Success turns off
	/// the progress indicator.
	/// </summary>
	void OnPurchaseResult(IAPResult iap_result)
	{
		this.appManager.allowResume = true;
		if (iap_result.status == IAPResult.Status.Success)
		{
			PurchaseProssesComplete(iap_result);
		}
		else
		{
			this.apiManager.ShowProgress = false;

			if (iap_result.status == IAPResult.Status.OrderFail || iap_result.status == IAPResult.Status.Cancel)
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
	/// Reports a successful store purchase to the server and retries with the same IAPResult on
	/// failure. HTTP errors retry without limit. API errors count toward iap_fail_count: the first
	/// and second errors retry, and the third shows the error popup. On success the count resets
	/// and the received units are shown.
	/// </summary>
	void PurchaseProssesComplete(IAPResult iap_result)
	{
		this.apiManager.ShowProgress = true;
		
		ApiManager.PurchaseOrderCompleteCallback resultAction = delegate(
			ApiHttpResult result, List<UserCharacter> unit_list, int vip_point_gacha, int vip_point_retake)
			{
				this.apiManager.ShowProgress = false;
				
				if (result.isHttpStatusError == true)
				{
					this.PurchaseProssesComplete(iap_result);
					return;
				}
				if (result.isApiError == true)
				{
					this.iap_fail_count++;
					if (iap_fail_count < 3)
					{
						this.PurchaseProssesComplete(iap_result);
						return;
					}
					this.PurchaseErrorPopup(result.errorCode, result.errorMsg);
					return;
				}

				this.iap_fail_count = 0;

				UIPopupBase successPopup = UIPopupBase.Push("ui_popup_common_ok");
				successPopup.PopupText = Singleton<DataManager>.Instance.GetGameText("shop_payment_complete");
				successPopup.onPopupMessage = (_popupBase) =>
				{
					UIPopupBase.Pop(_popupBase);

					this.ShowPopupGacha(unit_list, vip_point_gacha, vip_point_retake);
				};
			};

		StartCoroutine(this.apiManager.ApiPurchaseOrderComplete(iap_result.product_data, resultAction));
	}

	/// <summary>
	/// Shows the cancel message. For error code 1009, the server text for that code is added in
	/// parentheses after a blank line.
	/// </summary>
	void PurchaseCancelPopup(int error_code, string error_msg)
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
		string cancel_text = Singleton<DataManager>.Instance.GetGameText("shop_payment_cancel");
        if (error_code == 1009)
        {
            cancel_text = string.Format("{0}\n\n({1})", cancel_text, Singleton<DataManager>.Instance.GetServerText(error_code, error_msg));
        }
		popup.PopupText = cancel_text;
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Turns off the progress indicator and shows the generic purchase error text, whatever code
	/// and message are passed.
	/// </summary>
	void PurchaseErrorPopup(int error_code, string error_msg)
	{
		this.apiManager.ShowProgress = false;
		
		UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
		popup.PopupText = dataManager.GetGameText("text_purchase_error");
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}
	
	/// <summary>
	/// Refreshes purchase data from the server in order: crystal info, then monthly amount, then
	/// achievements and the post box when the sync result flags ask for them. Each step starts an
	/// API coroutine and polls every frame until the shared callback reports completion. An HTTP
	/// error restarts the step at once, and an API error restarts it once its popup is closed, so
	/// no step is passed until it succeeds.
	/// </summary>
	IEnumerator ApiPurchaseDataSync(System.Action onComplete)
	{
		bool is_retry = false;
		bool is_complete = false;
		
		// One callback serves every step and only sets the two flags the polling loops read, which
		// is why both flags are reset before each request.
		System.Action<ApiHttpResult> actionResult = delegate(ApiHttpResult result)
			{
				if (result.isHttpStatusError == true)
				{
					is_retry = true;
					is_complete = true;
					return;
				}
				if (result.isApiError == true)
				{
					this.apiManager.ShowApiErrorPopup(result, delegate
	                                                  {
	                                                      is_retry = true;
	                                                      is_complete = true;
	                                                  });
					return;
				}
				
				is_retry = false;
				is_complete = true;
			};
		
		this.apiManager.ShowProgress = true;
		
		// Setting is_retry first makes the loop send the initial request on its first pass; every
		// later step repeats this pattern.
		is_retry = true;
		while (true)
		{
			if (is_retry == true)
			{	
				is_retry = false;
				is_complete = false;
				StartCoroutine(this.apiManager.ApiPurchaseCrystalInfo(actionResult));
			}
			if (is_complete == true && is_retry == false)
			{
				break;
			}
			yield return null;
		}
		
		is_retry = true;
		while (true)
		{
			if (is_retry == true)
			{	
				is_retry = false;
				is_complete = false;
				StartCoroutine(this.apiManager.ApiPurchaseMonthlyAmount(actionResult));
			}
			if (is_complete == true && is_retry == false)
			{
				break;
			}
			yield return null;
		}
		
		if (this.apiManager.SyncResult.is_sync_achieve == true)
		{
			is_retry = true;
			while (true)
			{
				if (is_retry == true)
				{	
					is_retry = false;
					is_complete = false;
					StartCoroutine(this.apiManager.ApiAchievementList(actionResult));
				}
				if (is_complete == true && is_retry == false)
				{
					break;
				}
				yield return null;
			}
		}
		
		if (this.apiManager.SyncResult.is_sync_postbox == true)
		{
			is_retry = true;
			while (true)
			{
				if (is_retry == true)
				{	
					is_retry = false;
					is_complete = false;
					StartCoroutine(this.apiManager.ApiPostBoxList(actionResult));
				}
				if (is_complete == true && is_retry == false)
				{
					break;
				}
				yield return null;
			}
		}
		
		apiManager.ShowProgress = false;
		
		if (onComplete != null)
		{
			onComplete();
		}
	}
    
    /// <summary>
    /// Reloads changed data, then shows the received units in a gacha popup if there are any.
    /// Either way, purchase data is synced and the list rebuilt, after the popup closes when one is
    /// shown. Passing null or an empty list skips the popup.
    /// </summary>
    void ShowPopupGacha(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
    {
        StartCoroutine(UIGlobalNavigation.Instance.LoadChangeDataList(() =>
        {
            if (list != null && list.Count > 0)
            {
                UIPopupGacha popup = (UIPopupGacha)UIPopupBase.Push("ui_popup_gacha");
                popup.popupTween = UIPopupTween.None;
                popup.Primium = true;
                popup.SetGachaList(list, vpoint_gacha, vpoint_retake);
                popup.onPopupMessage = (popupBase) =>
                        {
                            UIPopupBase.Pop(popupBase);
                            StartCoroutine(ApiPurchaseDataSync(() =>
                            {
                                    LoadStartPackageData();
                            }));
                        };
            }
            else
            {
                StartCoroutine(ApiPurchaseDataSync(() =>
                        {
                            LoadStartPackageData();
                        }));
            }
        }));
    }


	/// <summary>
	/// Returns false when the owned unit count does not exceed the inventory limit. Otherwise it
	/// shows an overflow popup with the excess and returns true; for example, 105 units against a
	/// limit of 100 shows 5. In the popup, choice 1 opens unit upgrade, 2 opens unit selling and
	/// anything else returns to the shop.
	/// </summary>
	bool IsUnitOverflowInven()
	{
		int margin = this.dataManager.GetUserCharacterList().Count;
		int unit_inventory_max = (int)AppManager.Instance.userInfo.unit_inventory_max;
		if (margin <= unit_inventory_max)
		{
			return false;
		}
		
		string unit_overflow_msg = this.dataManager.GetGameText("unit_overflow_msg");
		// If the text entry is missing, the message stays null and the popup is still shown.
		if (unit_overflow_msg != null)
		{
			unit_overflow_msg = "[i]" + (string.Format(unit_overflow_msg, margin - unit_inventory_max));
		}

		UIPopupBase popup = UIPopupBase.Push("ui_popup_unit_overflow");
		popup.PopupText = unit_overflow_msg;
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			
			switch (popupBase.popupParam.param)
			{
			case 1:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);
				break;
			case 2:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);
				break;
			default:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Shop);
				break;
			}
		};

		return true;
	}
}
