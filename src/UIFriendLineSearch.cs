/*
 * Shows a paged, recycled list of friend players, each with a button to send a friend request.
 * GetLineFriendGamePlayerList fetches one page into userFriendList. The grid calls
 * OnMakeReuseCellUnitSlot to fill a cell for each index. When a cell near the end is bound, it
 * sets ADD_LIST, advances extend_page_count and has AddFriendList fetch and append the next page.
 * OnClickFriendRequest finds its row through the cell's index and records successful requests in
 * requestedOidSet, which later cell binding reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIFriendLineSearch : UIGNBLayer
{
	private NativeManager nativeManager;
	private ApiManager apiManager;
	private Transform trans;
	[SerializeField] private List<ApiLineFriendGamePlayer> userFriendList;
	/// <summary>
	/// Holds the user_oid values already sent a request, because grid cells are recycled and the
	/// button state must be restored from data rather than from the cell.
	/// </summary>
	private HashSet<long> requestedOidSet = new HashSet<long>();

	UIGridReuse contents;
	GameObject friendItem;
	Transform btn_search;

	/// <summary>
	/// Stays true while a next-page fetch is pending or no more pages remain, so the near-end cells
	/// that bind in turn do not start repeated fetches.
	/// </summary>
	bool ADD_LIST;
	/// <summary>
	/// Zero-based page index. The fetch offset is this times show_item_count, so page 2 at 50 per
	/// page starts at 100.
	/// </summary>
	int extend_page_count;
	int list_total_count;
	int show_item_count = 50;

	void Awake()
	{
		trans = transform;
		nativeManager	= Singleton<NativeManager>.Instance;
		apiManager		= Singleton<ApiManager>.Instance;

		contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		friendItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem_line");
 
		btn_search = trans.FindChild("btn_search");
		FGEventListener.Get(btn_search.gameObject).onClick = OnClickButtonSearch;
		
		btn_search.gameObject.SetActive(false);
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_search",GNBTitleType.SubTitle,btn_search, new Vector3(-90f, 0), -1);
    }

	void AddFriendList()
	{
		// Fetches only when the server total exceeds one page; otherwise ADD_LIST stays true and
		// paging stops. Passing false hides the progress overlay while scrolling.
		if (list_total_count > show_item_count)
		{
			GetLineFriendGamePlayerList(()=>
            {
                // Reopens paging only while fewer rows are held than the server total. For
                // example, 100 of 120 allows a third page; once the counts are equal, ADD_LIST
                // stays true.
                if (list_total_count != userFriendList.Count)
                {
                    ADD_LIST = false;
                }
                
                contents.AddGrid(userFriendList.Count);
            },false);
		}
	}
	
	GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		// A null cell is a new one, so it is built from the prefab, given a unit slot and has its
		// button wired once; reused cells skip this.
		if (reuseCell == null)
		{
			reuseCell = GameObject.Instantiate(friendItem);
			GameObject obj = NGUITools.AddChild (reuseCell.transform.FindChild ("ui_unit_slot").gameObject, ResourceHelper.LoadPrefab ("prefabs/Unit/ui_unit_slot"));
			obj.name = "ui_unit_slot";
			UIEventListener.Get(reuseCell.transform.FindChild("btn").gameObject).onClick = OnClickFriendRequest;
		}
		
		GameObject btnReq = reuseCell.transform.FindChild("btn").gameObject;
		bool requested = requestedOidSet.Contains(userFriendList[index].user_oid);
		// Colour and handler are set on every bind because a recycled cell may still carry a
		// greyed button from another row.
		btnReq.GetComponent<UISprite>().color = requested ? Color.gray : Color.white;
		UIEventListener.Get(btnReq).onClick = requested ? null : (UIEventListener.VoidDelegate)OnClickFriendRequest;
		
		UISlider slider = reuseCell.transform.FindChild("friendpoint").GetComponent<UISlider>();
		// rspoint is scaled to the slider's range, so 75 gives 0.75.
		slider.value = userFriendList[index].rspoint / 100f;
		
		UILabel lb = reuseCell.transform.FindChild("rank").GetComponent<UILabel>();
		lb.text = string.Format("{0}", userFriendList[index].user_level.ToString());
		
		lb = reuseCell.transform.FindChild("nickname").GetComponent<UILabel>();
		lb.text = userFriendList[index].displayName;

		lb = reuseCell.transform.FindChild("login_time").GetComponent<UILabel>();
	
		// Only the largest whole unit is shown: days if any, else hours, else minutes.
		TimeSpan span = Singleton<TimeManager>.Instance.Now - userFriendList[index].user_login_time;
		
		if (span.Days > 0 )
		{
			lb.text = string.Format("[2B97F2]{0}[-][CDD3D9]{1}[-]",span.Days,Singleton<DataManager>.Instance.GetGameText("text_day"));
		}
		else if (span.Hours > 0)
        {
			lb.text = string.Format("[2B97F2]{0}[-][CDD3D9]{1}[-]", span.Hours, Singleton<DataManager>.Instance.GetGameText("text_hour"));
		}
		else
        {
			// Less than a minute shows as 1 rather than 0, since a minimum of 1 is applied.
			lb.text = string.Format("[2B97F2]{0}[-][CDD3D9]{1}[-]", Mathf.Clamp(span.Minutes, 1, span.Minutes), Singleton<DataManager>.Instance.GetGameText("text_minute"));
		}
		
		UIUnitSlot unitslot = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
		unitslot.sortInfoType = UnitSortMode.Level;
		unitslot.showNewIcon = Singleton<DataManager>.Instance.IsNewFriendDicData(userFriendList[index].user_oid);
		// Copies the owner's id onto the unit before the slot reads it.
		userFriendList[index].userCharacter.UserUnit.user_oid = userFriendList[index].user_oid;
		unitslot.SetUserCharacter(userFriendList[index].userCharacter, true);
		unitslot.onLongClick = OnClickUnitDetail;
		
		// Fires once per page, when a row within five of the end binds; with 50 rows this is index
		// 45.
		if (!ADD_LIST && index >= userFriendList.Count - 5) // ラストから5個目で追加リスト表示
		{
			ADD_LIST = true;
			extend_page_count ++;
			AddFriendList();
		}
		
		return reuseCell;
	}

	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		item.ShowUnitDetail(false);
	}
	
	private void OnClickFriendRequest(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		// The row index comes from the cell component on the button's parent, so the button must
		// stay a direct child of the cell.
		UIReuseCell rc = go.transform.parent.GetComponent<UIReuseCell>();
		
		apiManager.ShowProgress = true;
		
		StartCoroutine(apiManager.ApiSetFriendRequest(
			userFriendList[rc.Index].user_oid,
			(result) => {
				apiManager.ShowProgress = false;
				
				if (result.isApiError)
				{
					apiManager.ShowApiErrorPopup(result, null);
					return;
				}
				
				// HTTP status errors return without a popup, and the button stays active.
				if (result.isHttpStatusError) {
					return;
				}
				
				if(result.isSuccess)
				{
					// After a successful request the button is greyed and its handler removed, and
					// the friend is remembered so a reused cell shows it the same way.
					requestedOidSet.Add(userFriendList[rc.Index].user_oid);
					go.GetComponent<UISprite>().color = Color.gray;
					UIEventListener.Get(go).onClick = null;
					
					UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
					popup.SetButtonType(UIPopupButtonType.Ok);
					popup.SetIcon(UIPopupCommonWithIcon.IconType.Friend);
					popup.PopupTextKey = "game_friend_request";
					popup.onPopupMessage = delegate(UIPopupBase popupBase) {
						UIPopupBase.Pop(popupBase);
					};
				}
			}));
	}

	private void OnClickButtonSearch()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Search);
	}

	private void LoadFriendList()
	{
		if (userFriendList != null)
		{
			// A null list clears the grid. Otherwise the grid is rebuilt with one cell per entry,
			// each bound through OnMakeReuseCellUnitSlot.
			contents.InitGrid(userFriendList.Count,OnMakeReuseCellUnitSlot);
		}
		else
		{
			contents.ClearGrid();
		}
	}
	void GetLineFriendGamePlayerList(Action onComplete = null,bool progress = true)
	{
		if(progress)
			apiManager.ShowProgress = true;

		// Requests show_item_count entries, starting at extend_page_count times show_item_count.
		StartCoroutine(apiManager.ApiGetLineFriendGamePlayerList(
			extend_page_count * show_item_count, show_item_count, (result, friendPlayer, total_count) =>
            {
                if(progress)
                    apiManager.ShowProgress = false;
                
                if (result.isHttpStatusError)
                {
                    return;
                }
				
                if (result.isApiError)
                {
                    // On an API error, closing the popup leaves this layer.
                    apiManager.ShowApiErrorPopup(result, (popupBase) =>
                    {
                        OnGNBLayerBack();
                    });
                    return;
                }
                
                if (result.isSuccess)
                {
					
					// A missing or empty list takes the page as it is; otherwise the page is
					// appended.
					if(userFriendList == null || userFriendList.Count == 0)
                    	userFriendList = friendPlayer;
                    else
						userFriendList.AddRange(friendPlayer);
					
					// Entries with user_oid 0 are dropped, so the held count can be lower than the
					// number of rows fetched.
					userFriendList = userFriendList.Where(a=>a.user_oid != 0).ToList();
					
					// Stores the server total that AddFriendList and its callback compare against.
					list_total_count = total_count;
					
					if(onComplete != null)
						onComplete();
                }
            }));
	}
}
