/*
 * Runs the shop screen: it wires the crystal, inventory, stamina, battle-point and package
 * buttons, and builds a sideways-scrolling banner carousel from the app's crystal-product packages
 * and its shop banner list. Each purchase button checks the player's crystals and the relevant cap
 * locally, then shows a confirmation popup, and on Ok starts an ApiManager purchase coroutine
 * whose callback reloads shared data and shows a result popup. Banner textures download
 * asynchronously and are recorded so OnDestroy can free them. The carousel tracks a 1-based
 * pageNow that moves by an auto-scroll coroutine, by swipes on release and by the center-on-child
 * callback; pressing pauses auto-scroll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGNBShop : UIGNBLayer {

	/// <summary>
	/// Shown only when the current crystal product is flagged as an event.
	/// </summary>
	UISprite ui_event_noti;
	UIScrollView ui_banner_scroll;
	/// <summary>
	/// Container whose children are the banners; their sibling order defines the page numbers used
	/// by pageNow.
	/// </summary>
	Transform  ui_banner_trans;
	UIWrapContent ui_banner_wrap;
	UICenterOnChild ui_banner_center;

	/// <summary>
	/// Handle of the running auto-scroll coroutine, kept so RunBannerMove can stop it before
	/// starting another.
	/// </summary>
	Coroutine coroutineBannerProcess;
	/// <summary>
	/// Textures assigned from downloads; Unity keeps runtime textures alive until they are
	/// destroyed, so OnDestroy destroys each one.
	/// </summary>
	List<Texture> unloadTextureList = new List<Texture> ();

	/// <summary>
	/// Template that is hidden in Awake and cloned once per banner.
	/// </summary>
	GameObject prefab_banner;

	/// <summary>
	/// Action component of every created banner in creation order; its Count serves as the page
	/// count for wrapping.
	/// </summary>
	List<UIBannerAction> bannerList = new List<UIBannerAction>();

	/// <summary>
	/// 1-based index of the centered banner among ui_banner_trans children.
	/// </summary>
	[SerializeField]
	int pageNow = 1;


	void Awake() {
		AppManager App = Singleton<AppManager>.Instance;

		Transform thisTransform = this.transform;
		// FindChild returns null for a missing name, so a renamed child makes the chained member
		// access below throw here.
		Transform btnGroup = thisTransform.FindChild ("btn_group");
		FGEventListener.Get (btnGroup.FindChild ("btn_crystal").gameObject).onClick = OnClickCrystal;
		FGEventListener.Get (btnGroup.FindChild ("btn_inventory").gameObject).onClick = OnClickInventoryExpand;
		FGEventListener.Get (btnGroup.FindChild ("btn_stamina").gameObject).onClick = OnClickStaminaRecharge;
		FGEventListener.Get (btnGroup.FindChild ("btn_battlepoint").gameObject).onClick = OnClickBPRecharge;
		FGEventListener.Get (btnGroup.FindChild ("btn_package").gameObject).onClick = OnClickPackageShop;

		ui_event_noti = thisTransform.FindChild ("ui_event_noti").GetComponent<UISprite>();
		// With no crystal product loaded, the event marker stays hidden.
		if (App.crystalProduct != null) {
			ui_event_noti.gameObject.SetActive (App.crystalProduct.is_event);
		} else {
			ui_event_noti.gameObject.SetActive (false);
		}

		Transform eventBanner = thisTransform.FindChild ("ui_event_banner");
		prefab_banner = eventBanner.FindChild ("ui_banner_item").gameObject;
		// Only clones should be visible; LoadBannerList reactivates each clone.
		prefab_banner.SetActive (false);

		ui_banner_scroll = eventBanner.FindChild ("ui_scroll").GetComponent<UIScrollView>();
		ui_banner_trans = eventBanner.FindChild ("ui_scroll/ui_wrap");
		ui_banner_wrap = ui_banner_trans.GetComponent<UIWrapContent> ();
		ui_banner_center = eventBanner.FindChild ("ui_scroll/ui_wrap").GetComponent<UICenterOnChild> ();
		// Whenever the wrap centers a child, OnCenterBannerItem updates pageNow and restarts
		// auto-scroll.
		ui_banner_center.onCenter = OnCenterBannerItem;

		// The drag area shares OnPressBanner with the banners, so a swipe anywhere pages the
		// carousel.
		UIEventListener.Get (eventBanner.FindChild ("ui_scroll_drag").gameObject).onPress = OnPressBanner;
	}

	void Start() {
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("text_shop", GNBTitleType.RootTitle);
		// Needs ui_banner_trans, prefab_banner and ui_banner_wrap already cached by Awake.
		LoadBannerList ();
	}


	void LoadBannerList() {
		AppManager App = Singleton<AppManager>.Instance;

		// Old banners are removed before rebuilding.
		for (int i = ui_banner_trans.childCount - 1; i >= 0; i--) {
			NGUITools.Destroy (ui_banner_trans.GetChild (i).gameObject);
		}
		// Detaching drops childCount to zero now, even if destruction finishes later, so new
		// banners start at child index 0.
		ui_banner_trans.DetachChildren ();

		if (App.crystalProduct != null) {
			ApiCrystalProduct product = App.crystalProduct;
			// Only packages with a sub image become banners; entries with an empty image_sub are
			// skipped.
			if (product.package_info != null && product.package_info.Count > 0) {
				for (int i = 0; i < product.package_info.Count; i++) {
					ApiCrystalPackageItem pItem = product.package_info [i];
					if (string.IsNullOrEmpty (pItem.image_sub)) {
						continue;
					}

					GameObject item = NGUITools.AddChild (ui_banner_trans.gameObject, prefab_banner);
					item.SetActive (true);
					item.name = string.Format ("banner_package_{0}", i);
					// Packages sit left of the origin: with 3 packages and itemSize 400, i=0 lands
					// at -1200, i=1 at -800, i=2 at -400, while shop banners start at 0.
					item.transform.localPosition = new Vector3 (-(product.package_info.Count - i) * ui_banner_wrap.itemSize, 0f);

					UIBannerAction uiAction = item.AddComponent<UIBannerAction> ();
					uiAction.action = BannerAction.Scene;
					// Package banners open the package shop layer with the package number
					// appended, e.g. "Shop_PackageBuy/12".
					uiAction.action_uri = string.Format ("{0}/{1}", GNBLayerMode.Shop_PackageBuy.ToString (), pItem.no);
					bannerList.Add (uiAction);

					UIEventListener liteItem = UIEventListener.Get (item);
					liteItem.onClick = OnClickBannerItem;
					liteItem.onPress = OnPressBanner;

					App.LoadFromCacheOrDownload (pItem.image_sub, new System.Action<WWW> (
						(WWW _www) => {
							// Runs after the download; item != null uses Unity's destroyed-object
							// check, so a banner removed meanwhile is not touched, and only
							// successful textures are recorded for destruction.
							if (string.IsNullOrEmpty (_www.error) && item != null) {
								UITexture ui_banner = item.GetComponent<UITexture>();
								ui_banner.mainTexture = _www.texture;
								ui_banner.MakePixelPerfect();
								unloadTextureList.Add(ui_banner.mainTexture);
							}

							// The WWW is disposed whether or not the download succeeded.
							_www.Dispose ();
							_www = null;
						}
					));
				}
			}
		}

		if (App.bannerShopList != null) {
			for (int i = 0; i < App.bannerShopList.Count; i++) {
				ApiBannerData banner = App.bannerShopList [i];

				GameObject item = NGUITools.AddChild (ui_banner_trans.gameObject, prefab_banner);
				item.SetActive (true);
				item.name = string.Format ("banner_item{0}", i);
				// Shop banners run rightward from the origin: 0, itemSize, 2×itemSize and so on.
				item.transform.localPosition = new Vector3 (i * ui_banner_wrap.itemSize, 0f);

				UIBannerAction uiAction = item.AddComponent<UIBannerAction> ();
				// Type and URI come straight from server banner data; UIBannerAction executes them
				// on click.
				uiAction.action = banner.type_id;
				uiAction.action_uri = banner.action_uri;
				bannerList.Add (uiAction);

				UIEventListener liteItem = UIEventListener.Get (item);
				liteItem.onClick = OnClickBannerItem;
				liteItem.onPress = OnPressBanner;

				App.LoadFromCacheOrDownload (banner.resource_url, new System.Action<WWW> (
					(WWW _www) => {
						if (string.IsNullOrEmpty (_www.error) && item != null) {
							UITexture ui_banner = item.GetComponent<UITexture>();
							ui_banner.mainTexture = _www.texture;
							ui_banner.MakePixelPerfect();
							unloadTextureList.Add(ui_banner.mainTexture);
						}

						_www.Dispose ();
						_www = null;
					}
				));
			}
		}
	}


	/// <summary>
	/// Banners are children of this object and die with it, so a download finishing later finds
	/// item null and adds nothing to the list.
	/// </summary>
	void OnDestroy(){

		for (int i = 0; i < unloadTextureList.Count; i++) {
			Destroy (unloadTextureList [i]);
		}

		unloadTextureList.Clear ();
	}


	void OnClickCrystal() {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Shop_CrystalBuy);
	}


	/// <summary>
	/// Checks run in order: crystal cost, then cap, then confirmation; only Ok on the confirmation
	/// sends a request. With cash 40 and a cost of 50, the shortage popup appears even if the
	/// inventory is already at its cap.
	/// </summary>
	void OnClickInventoryExpand() {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		AppManager App = Singleton<AppManager>.Instance;
		DataManager Data = Singleton<DataManager>.Instance;

		if (App.userInfo.cash < App.appConfig.inventory_buy_crystal) {
			var popup_crystal_lack = UIPopupBase.Push ("ui_popup_common_OkCancel");
			popup_crystal_lack.PopupText = Data.GetGameText ("crystal_is_low");
			// The popup is popped first; Ok then jumps to the crystal purchase layer.
			popup_crystal_lack.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop (popupBase);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Shop_CrystalBuy);
				}
			};
			return;
		}

		if (App.userInfo.unit_inventory_max >= App.appConfig.inventory_max) {
			var popup_max = string.Format ("{0}", Data.GetGameText ("inventory_expand_max"));
			ShowSimplePopupText (popup_max);
			return;
		}

		var popup_inven_expand = (UIPopupCommonTitle)UIPopupBase.Push ("ui_popup_common_title");
		popup_inven_expand.PopupTitle = Data.GetGameText ("inventory_expand");
		// inventory_expand_desc is used as a format string, with inventory_max filling {0}.
		popup_inven_expand.PopupText = string.Format (Data.GetGameText ("inventory_expand_desc"), App.appConfig.inventory_max);
		popup_inven_expand.PopupDesc = string.Format ("{0}", Data.GetGameText ("inventory_expand_ask"));
		popup_inven_expand.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop (popupBase);

			if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
				ExecInventoryExpand ();
			}
		};
	}

	/// <summary>
	/// Same sequence as inventory expansion, using ap_buy_crystal for cost and last_energy against
	/// bc_max for the cap.
	/// </summary>
	void OnClickStaminaRecharge() {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		AppManager App = Singleton<AppManager>.Instance;
		DataManager Data = Singleton<DataManager>.Instance;

		if (App.userInfo.cash < App.appConfig.ap_buy_crystal) {
			var popup_crystal_lack = UIPopupBase.Push ("ui_popup_common_OkCancel");
			popup_crystal_lack.PopupText = Data.GetGameText ("crystal_is_low");
			popup_crystal_lack.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop (popupBase);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Shop_CrystalBuy);
				}
			};
			return;
		}

		if (App.userInfo.last_energy >= App.userInfo.bc_max) {
			var popup_max = UIPopupBase.Push ("ui_popup_common_ok");
			popup_max.PopupText = Data.GetGameText ("stamina_is_max");
			popup_max.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop (popupBase);
			};
			return;
		}

		var popup_expand_stamina = (UIPopupCommonTitle)UIPopupBase.Push ("ui_popup_common_title");
		popup_expand_stamina.PopupTitle = Data.GetGameText ("stamina_recharge");
		popup_expand_stamina.PopupText = string.Format ("{0}", Data.GetGameText ("stamina_recharge_desc"));
		popup_expand_stamina.PopupDesc = string.Format ("{0}", Data.GetGameText ("stamina_recharge_ask"));
		popup_expand_stamina.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop (popupBase);

			if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
				ExecStaminaRecharge ();
			}
		};
	}


	/// <summary>
	/// Same sequence again, with the battle pass cost and cap.
	/// </summary>
	void OnClickBPRecharge() {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		AppManager App = Singleton<AppManager>.Instance;
		DataManager Data = Singleton<DataManager>.Instance;

		if (App.userInfo.cash < App.appConfig.battle_pass_buy_crystal) {
			var popup_crystal_lack = UIPopupBase.Push ("ui_popup_common_OkCancel");
			popup_crystal_lack.PopupText = Data.GetGameText ("crystal_is_low");
			popup_crystal_lack.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop (popupBase);
				if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
					UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Shop_CrystalBuy);
				}
			};
			return;
		}

		if (App.userInfo.battle_pass >= App.appConfig.battle_pass_max) {
			var popup_max = UIPopupBase.Push ("ui_popup_common_ok");
			popup_max.PopupText = Data.GetGameText ("battle_pass_is_max");
			popup_max.onPopupMessage = (UIPopupBase popupBase) => {
				UIPopupBase.Pop (popupBase);
			};
			return;
		}

		var popup_expand_stamina = (UIPopupCommonTitle)UIPopupBase.Push ("ui_popup_common_title");
		popup_expand_stamina.PopupTitle = Data.GetGameText ("text_battle_pass_charge");
		popup_expand_stamina.PopupText = string.Format ("{0}", Data.GetGameText ("text_battle_pass_charge_desc"));
		popup_expand_stamina.PopupDesc = string.Format ("{0}", Data.GetGameText ("text_battle_pass_charge_ask"));
		popup_expand_stamina.onPopupMessage = (UIPopupBase popupBase) => {
			// Here the request starts before the popup is popped, the reverse of the other two
			// handlers.
			if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
				ExecBattlePointRecharge ();
			}

			UIPopupBase.Pop (popupBase);
		};
	}


	void OnClickPackageShop() {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Shop_PackageBuy);
	}


	/// <summary>
	/// Delegates to the UIBannerAction attached to the clicked banner in LoadBannerList.
	/// </summary>
	void OnClickBannerItem(GameObject go) {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		UIBannerAction uiAction = go.GetComponent<UIBannerAction> ();
		uiAction.OnActionExecute ();
	}


	/// <summary>
	/// The progress indicator is hidden first in the callback, so every outcome clears it. HTTP
	/// status errors return without a popup here, and API errors use ApiManager's popup. Otherwise
	/// the finish popup appears, and ReloadChangeData runs only when isSuccess is set.
	/// </summary>
	void ExecInventoryExpand() {
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;

		StartCoroutine (apiManager.ApiInventoryPurchase (
			(ApiHttpResult result) => {
				apiManager.ShowProgress = false;

				if (result.isHttpStatusError) {
					return;
				}

				if (result.isApiError) {
					apiManager.ShowApiErrorPopup (result, null);
					return;
				}

				if (result.isSuccess) {
					UIGlobalNavigation.Instance.ReloadChangeData ();
				}

				var popup_finish = string.Format ("{0}", Singleton<DataManager>.Instance.GetGameText ("inventory_expand_finish"));
				ShowSimplePopupText (popup_finish);
			}
		));
	}


	/// <summary>
	/// Same flow as ExecInventoryExpand, using the stamina purchase request and its finish text.
	/// </summary>
	void ExecStaminaRecharge() {
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;

		StartCoroutine (apiManager.ApiStaminaPurchase (
			(ApiHttpResult result) => {
				apiManager.ShowProgress = false;

				if (result.isHttpStatusError) {
					return;
				}

				if (result.isApiError) {
					apiManager.ShowApiErrorPopup (result, null);
					return;
				}

				if (result.isSuccess) {
					UIGlobalNavigation.Instance.ReloadChangeData ();
				}

				var popup_finish = string.Format ("{0}", Singleton<DataManager>.Instance.GetGameText ("stamina_recharge_finish"));
				ShowSimplePopupText (popup_finish);
			}
		));
	}


	/// <summary>
	/// Same flow as ExecInventoryExpand, using the battle pass purchase request and its finish
	/// text.
	/// </summary>
	void ExecBattlePointRecharge() {
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;

		StartCoroutine (apiManager.ApiBattlePassPurchase (
			(ApiHttpResult result) => {
				apiManager.ShowProgress = false;

				if (result.isHttpStatusError) {
					return;
				}

				if (result.isApiError) {
					apiManager.ShowApiErrorPopup (result, null);
					return;
				}

				if (result.isSuccess) {
					UIGlobalNavigation.Instance.ReloadChangeData ();
				}

				var popup_finish = string.Format ("{0}", Singleton<DataManager>.Instance.GetGameText ("text_battle_pass_charged"));
				ShowSimplePopupText (popup_finish);
			}
		));
	}


	/// <summary>
	/// Message popup that closes on any response.
	/// </summary>
	void ShowSimplePopupText(string popup_text) {
		var popup_simple = UIPopupBase.Push ("ui_popup_simplemessage");
		popup_simple.PopupText = popup_text;
		popup_simple.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop (popupBase);
		};
	}


	/// <summary>
	/// Maps the centered child to a 1-based page by sibling index and leaves pageNow unchanged if
	/// it is not found; restarting auto-scroll makes it wait the full start delay again.
	/// </summary>
	void OnCenterBannerItem(GameObject centeredObject) {
		Transform centerTransform = centeredObject.transform;

		for(int i = 0; i < ui_banner_trans.childCount; i++) {
			if (ui_banner_trans.GetChild (i) == centerTransform) {
				pageNow = i + 1;
				break;
			}
		}

		RunBannerMove (true);
	}


	/// <summary>
	/// Wraps backward: with 3 banners, page 1 gives 0, which becomes 3. With zero or one banner
	/// nothing happens.
	/// </summary>
	void OnClickBannerLeft() {
		if (bannerList.Count <= 1)
			return;

		int nextPage = pageNow - 1;
		if(nextPage < 1) {
			nextPage += bannerList.Count;
		}

		OnClickPageBanner (nextPage);
		pageNow = nextPage;
	}


	/// <summary>
	/// Wraps forward: with 3 banners, page 3 gives 4, which becomes 1.
	/// </summary>
	void OnClickBannerRight() {
		if (bannerList.Count <= 1)
			return;

		int nextPage = pageNow + 1;
		if(nextPage > bannerList.Count) {
			nextPage -= bannerList.Count;
		}

		OnClickPageBanner (nextPage);
		pageNow = nextPage;
	}


	void OnClickPageBanner(int page_num) {
		Singleton<FGSoundManager>.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// Converts the 1-based page into a child index.
		ui_banner_center.CenterOn (ui_banner_trans.GetChild (page_num - 1));
	}


	/// <summary>
	/// A press pauses auto-scroll. On release, totalDelta.x is the whole drag distance: below -15
	/// (dragged left) goes to the next page, above 15 to the previous one, and a smaller movement
	/// just resumes auto-scroll.
	/// </summary>
	void OnPressBanner(GameObject go, bool isPress) {
		if(isPress)
		{
			RunBannerMove (false);
		}
		else {
			Vector2 distance = UICamera.currentTouch.totalDelta;

			if(distance.x < -15f)
			{
				OnClickBannerRight ();
			}
			else if (distance.x > 15f)
			{
				OnClickBannerLeft ();
			}
			else {
				RunBannerMove (true);
			}
		}
	}


	/// <summary>
	/// Stopping any running auto-scroll first keeps at most one running; passing false only stops
	/// it.
	/// </summary>
	void RunBannerMove(bool isRun) {
		if (coroutineBannerProcess != null) {
			StopCoroutine (coroutineBannerProcess);
		}

		if(isRun)
		{
			// Waits 3.5 s before the first step, then 1.5 s between steps.
			coroutineBannerProcess = StartCoroutine (BannerMoveProcess (3.5f, 1.5f));
		}
	}


	IEnumerator BannerMoveProcess(float start_duration, float loop_duration) {
		// With zero or one banner it ends at once; otherwise it loops until RunBannerMove stops it
		// or this object is destroyed.
		if (ui_banner_trans.childCount > 1) {
			yield return new WaitForSeconds (start_duration);

			while (true) {
				int nextPage = pageNow + 1;
				// Same wrap as OnClickBannerRight: past the last page it returns to page 1.
				if(nextPage > bannerList.Count) {
					nextPage -= bannerList.Count;
				}

				ui_banner_center.CenterOn (ui_banner_trans.GetChild (nextPage - 1));
				pageNow = nextPage;

				yield return new WaitForSeconds (loop_duration);
			}
		}
		
		yield break;
	}
}
