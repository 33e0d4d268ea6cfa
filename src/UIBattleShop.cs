/*
 * Shows the battle shop: a reusable grid of purchasable characters priced in battle money, with
 * countdowns for timed event goods. On Start the list cached in appManager is shown if it is still
 * current; otherwise it is fetched from the server first. Either path ends with a minute-aligned
 * coroutine that refreshes the event countdowns and refetches once the list expires. The shop list
 * and characterList are parallel lists indexed the same way, rebuilt together in
 * LoadBattleShopListUI, and the grid's cell factory reads both by the same index. A purchase goes
 * through a local money check, a confirmation popup and a purchase call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIBattleShop : UIGNBLayer
{
	#region variable
    GameObject prefabShopItem;
	GameObject unitSlotObj;
	/// <summary>
	/// One level-1 character per shop entry, in the same order as battleShopList, so a grid index
	/// picks both the goods and the character that the cell's unit slot shows.
	/// </summary>
	List<UserCharacter> characterList = new List<UserCharacter>();

	UILabel battle_money;
    GameObject ui_no_item;
    UIGrid ui_contents_grid;
    UIGridReuse ui_contents;

	DataManager dataManager;
	AppManager appManager;

    /// <summary>
    /// Initially taken from appManager in Awake, and taken from appManager again after every
    /// successful shop fetch.
    /// </summary>
    List<ApiBattleShopGoods> battleShopList;
    #endregion

	#region uimonobehaviour
    void Awake ()
    {
        Transform trans_root = transform;

        prefabShopItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_battleshop_item");
        unitSlotObj = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

		ui_contents_grid = trans_root.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGrid>();
		ui_contents = trans_root.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
        ui_no_item = trans_root.FindChild("ui_list/ui_no_item").gameObject;

        battle_money = trans_root.FindChild("battle_money").GetComponent<UILabel>();

        ui_no_item.SetActive(false);

		dataManager = Singleton<DataManager>.Instance;
		appManager = Singleton<AppManager>.Instance;

        battleShopList = appManager.BattleShopList;
    }

	void Start ()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_battleshop", GNBTitleType.SubTitle);

        InitBattleMoney();

        // A null or empty cached list also counts as expired, so the first visit always fetches.
        // The minute check starts only after a list is on screen, either here or in the fetch
        // callback.
        if (IsBattleShopDataExpired()) {
            LoadBattleShopApiData();
        } else {
            LoadBattleShopListUI();
            StartCoroutine(BattleShopTimeCheck());
        }
	}
	#endregion

    #region init battleshop
    void InitBattleMoney()
    {
        battle_money.text = string.Format("{0:N0}", appManager.userInfo.battle_money);
    }

	/// <summary>
	/// Cell factory passed to UIGridReuse.InitGrid. A null reuseCell means a new cell is needed: it
	/// is instantiated and its click handlers are wired once. A recycled cell keeps its handlers
	/// and only has its goods and character swapped for the new index.
	/// </summary>
	GameObject OnMakeReuseCellGoods(GameObject reuseCell, int index)
	{
		UIUnitSlot unit_slot = null;
		UIBattleShopItem unit_slot_wrap = null;
        ApiBattleShopGoods goods = battleShopList[index];

		if(reuseCell == null)
		{
			reuseCell = Instantiate(prefabShopItem);
			unit_slot_wrap = reuseCell.AddComponent<UIBattleShopItem>();
			unit_slot_wrap.AddUnitSlotObject(unitSlotObj);
            unit_slot_wrap.onClickButton = OnClickPurchaseGoods;

			unit_slot = unit_slot_wrap.unitslot;
			// Handlers are attached only on creation, so a recycled cell must not run this again
			// or it would add a second unit slot.
			unit_slot.infoType = UIUnitSlot.InfoType.None;
			unit_slot.onClick = ShowDetail;
			unit_slot.onLongClick = ShowDetail;
		}
		else
		{
			unit_slot_wrap = reuseCell.GetComponent<UIBattleShopItem>();
			unit_slot = unit_slot_wrap.unitslot;
		}
		
        unit_slot_wrap.SetBattleShopGoods(goods);

        // Relies on characterList having been rebuilt in step with battleShopList before InitGrid
        // was called.
        unit_slot.SetUserCharacter(characterList[index], true);
        return reuseCell;
	}

	void ShowDetail(UIUnitSlot unitslot)
	{
		unitslot.ShowUnitDetail(false);
	}

    /// <summary>
    /// Runs until the shop data expires, then hands off to LoadBattleShopApiData and stops. A
    /// successful fetch starts a fresh copy of this loop, so only one loop runs per list.
    /// </summary>
    IEnumerator BattleShopTimeCheck()
    {
        //60초 주기로 체크하기위한 계산
        int diff_mod = 60 - TimeManager.Instance.Now.Second % 60;
        // Second is 0 to 59, so the wait is 1 to 60 seconds. At 12:00:45 it waits 15 seconds and
        // the loop then ticks on the minute. At exactly 12:00:00 it waits a full 60.
        yield return new WaitForSeconds(diff_mod);

        while(true){
            DateTime now = TimeManager.Instance.Now;
            // Only live reuse cells are visited. Cells scrolled out of the pool get fresh text
            // from SetBattleShopGoods when they are reused.
            for(int i = 0; i < ui_contents.reuseCellList.Count; i++)
            {
                UIBattleShopItem shop_item = ui_contents.reuseCellList[i].GetComponent<UIBattleShopItem>();
                if(shop_item.shop_goods != null && shop_item.shop_goods.is_event)
                {
                    shop_item.SetTimeText();
                }
            }
            if(IsBattleShopDataExpired())
            {
                LoadBattleShopApiData();
                break;
            }
            yield return new WaitForSeconds(60);
        }
    }

    /// <summary>
    /// Expired means the list is null or empty, the shop-wide next-update time has passed, or any
    /// event item's end time has passed. A single ended event item is enough to force a full
    /// refetch.
    /// </summary>
    bool IsBattleShopDataExpired()
    {
        if(battleShopList == null || battleShopList.Count == 0)
        {
            return true;
        }
        DateTime now = TimeManager.Instance.Now;
        if(appManager.BattleShopNextUpdate < now)
        {
            return true;
        }
        for(int i = 0; i < battleShopList.Count; i++)
        {
            ApiBattleShopGoods o = battleShopList[i];
            if(o.is_event && o.endtime < now)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Builds a character for each entry from its item_kind. The grid is then initialised with the
	/// entry count, which is 0 when the list is null, so the "no item" panel shows over an empty
	/// grid.
	/// </summary>
	void LoadBattleShopListUI()
	{
		characterList.Clear();
        if(battleShopList == null || battleShopList.Count == 0)
        {
            ui_no_item.SetActive(true);
        }
        else
        {
            ui_no_item.SetActive(false);

            for(int i = 0; i < battleShopList.Count; i++)
            {
                ExCharacterData charData = dataManager.GetExportCharacter(battleShopList[i].item_kind);
                UserCharacter userCharacter = new UserCharacter(charData);
                userCharacter.level = 1;
                characterList.Add(userCharacter);
            }
        }
        ui_contents.InitGrid(battleShopList == null ? 0 : battleShopList.Count, OnMakeReuseCellGoods);
    }

    /// <summary>
    /// Progress is shown during the call and cleared first in the callback. An HTTP failure leaves
    /// the layer straight away. An API error shows its popup and leaves when that popup is
    /// dismissed. Only success rereads the list from appManager, rebuilds the grid and restarts the
    /// minute check.
    /// </summary>
    void LoadBattleShopApiData()
    {
        ApiManager apiManager = Singleton<ApiManager>.Instance;
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiBattleShop(delegate(ApiHttpResult result)
        {
            apiManager.ShowProgress = false;
            if(result.isHttpStatusError)
            {
                OnGNBLayerBack();
                return;
            }

            if(result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, (UIPopupBase popupBase) => {
                    OnGNBLayerBack();
                });
                return;
            }

            if(result.isSuccess)
            {
                battleShopList = appManager.BattleShopList;
                LoadBattleShopListUI();
                StartCoroutine(BattleShopTimeCheck());
            }
        }));
    }
    #endregion

    #region event

    void OnClickPurchaseGoods(UIBattleShopItem shop_item){
        ApiBattleShopGoods goods = shop_item.shop_goods;
        // Checked against the client's cached balance before anything is sent, so a short balance
        // never reaches the server.
        if(appManager.userInfo.battle_money < goods.item_price)
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
            popup.PopupText = dataManager.GetGameText("text_lack_battle_money");
            popup.onPopupMessage = delegate(UIPopupBase popupBase) {
                UIPopupBase.Pop(popupBase);
            };

            return;
        }

		// A true result stops the purchase before the confirmation popup.
		if (appManager.UserInventoryMaxCheck ()) {
			return;
		}
		
        UIPopupBattleShopPurchase popup_purchase = UIPopupBase.Push("ui_popup_battleShop_Purchase") as UIPopupBattleShopPurchase;
        popup_purchase.SetGoodsInfo(goods);

        popup_purchase.onPopupMessage = delegate(UIPopupBase popupBase) {
            UIPopupBase.Pop(popupBase);
            // Only the Ok answer proceeds. Any other answer just closes the popup.
            if(popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                ApiManager.Instance.ShowProgress = true;
                StartCoroutine(ApiManager.Instance.ApiBattleShopPurchase(goods.no, delegate(ApiHttpResult result) {
                    ApiManager.Instance.ShowProgress = false;
                    if(result.isHttpStatusError)
                    {
                        // An HTTP failure is dropped without a message, and the shop stays as it
                        // was.
                        return;
                    }
                    if(result.isApiError)
                    {
                        Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (UIPopupBase popupError) => {
                            // After an API error the whole shop is refetched when the popup
                            // closes, which also rebuilds the grid.
                            LoadBattleShopApiData();
                        });
                        return;
                    }
                    if(result.isSuccess)
                    {
                        UIPopupBase noticePopup = UIPopupBase.Push("ui_popup_common_ok");
                        noticePopup.PopupText = dataManager.GetGameText("text_complete_exchange");
                        noticePopup.onPopupMessage = delegate(UIPopupBase noticeBase) {
                            // The money label is redrawn from appManager.userInfo only when the
                            // success notice is dismissed.
                            InitBattleMoney();
                            UIPopupBase.Pop(noticeBase);
                        };
                    }
                }));
            }
        };
    }
    #endregion

    #region subclass
    /// <summary>
    /// Per-cell view for one shop entry: a name label, a price label, an event countdown and a buy
    /// button that reports the cell itself to onClickButton.
    /// </summary>
    public class UIBattleShopItem : MonoBehaviour
    {
        Transform trans_root;
        UILabel ui_name;
        UILabel ui_battle_money;
        UILabel ui_time;

        public UIUnitSlot unitslot;
        public GameObject button;

        public ApiBattleShopGoods shop_goods;
        public Action<UIBattleShopItem> onClickButton;
        
        void Awake()
        {
            trans_root = transform;
            ui_name = trans_root.FindChild("name").GetComponent<UILabel>();
            ui_battle_money = trans_root.FindChild("value").GetComponent<UILabel>();
            ui_time = trans_root.FindChild("time").GetComponent<UILabel>();
            button = trans_root.FindChild("btn").gameObject;
            // UIDragScrollView on the button lets a drag that starts on the button still scroll
            // the list.
            button.AddComponent<UIDragScrollView>();
            FGEventListener.Get(button).onClick = OnClickButton;
        }

        /// <summary>
        /// Adds 59 seconds to time still remaining, so the minute count rounds up. With 30 seconds
        /// left it shows "00:01", and with 1h 2m 10s left it shows "01:03". Time already passed is
        /// clamped to zero and shows "00:00". From one day upward the day count is prefixed, as in
        /// "2d 03:04".
        /// </summary>
        public void SetTimeText()
        {
            TimeSpan time = shop_goods.endtime - TimeManager.Instance.Now;
            if(time.TotalSeconds > 0)
            {
                time = time.Add(new TimeSpan(0,0,59));
            }
            else
            {
                time = TimeSpan.Zero;
            }
            if(time.Days > 0)
            {
                ui_time.text = string.Format("{0}d {1:00}:{2:00}", time.Days, time.Hours, time.Minutes);
            }
            else
            {
                ui_time.text = string.Format("{0:00}:{1:00}", time.Hours, time.Minutes, time.Seconds);
            }

        }

        void OnClickButton()
        {
            Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1);
            if(onClickButton != null)
            {
                onClickButton(this);
            }
        }

        /// <summary>
        /// Instantiates the unit slot prefab under the "unit" child and keeps its UIUnitSlot. The
        /// factory calls this once per new cell.
        /// </summary>
        public void AddUnitSlotObject(GameObject unitslot_obj){
            GameObject unit = NGUITools.AddChild(trans_root.FindChild("unit").gameObject, unitslot_obj);
            unit.name = "ui_unit_slot";
            unitslot = unit.GetComponent<UIUnitSlot>();
        }

        public void SetBattleShopGoods(ApiBattleShopGoods goods)
        {
            shop_goods = goods;
            // A null goods clears shop_goods but leaves the labels as they were. The minute loop
            // then skips this cell because of its null check.
            if(shop_goods == null){
                return;
            }
            ExCharacterData charData = Singleton<DataManager>.Instance.GetExportCharacter(shop_goods.item_kind);
            if(charData != null)
            {
            ui_name.text = charData.Name;
            }
            else
            {
                // An item_kind with no character data leaves the name empty.
                ui_name.text = null;
            }
            ui_battle_money.text = string.Format("{0:N0}", shop_goods.item_price);
            
            // The countdown is visible only for event goods, which are also the only goods the
            // minute loop updates.
            if(goods.is_event){
                ui_time.gameObject.SetActive(true);
                SetTimeText();
            } else {
                ui_time.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
