/*
 * Shows a pageable list of LINE friends who can be invited, with a row of rewards unlocked by
 * invite counts. GetLineInviteFriendList fetches one page of show_item_count entries, starting at
 * extend_page_count times that size. It appends the page to lineFriends and refreshes the reward
 * groups and the three counters. The reusable grid builds cells through OnMakeReuseCellUnitSlot,
 * which asks for the next page when a cell near the end is drawn, with ADD_LIST guarding against
 * repeat requests. An invite goes through a daily-limit check, a confirm popup and an API call,
 * and then the counters and reward markers are updated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIFriendInviteLine : UIGNBLayer
{
	private GameObject			friendItem;
	private GameObject			nomorefriend;
	
	private NativeManager		nativeManager;
	private ApiManager			apiManager;

	/// <summary>
	/// Holds the daily invite limit used by OnClickFriendInvite, and is replaced on each successful
	/// list fetch.
	/// </summary>
	private ApiLineInviteEventData lineInviteEventData;
	/// <summary>
	/// Rebuilt on each fetch from the four event groups in order. Its entries pair by index with
	/// rewards_obj.
	/// </summary>
	private List<ApiInviteEventGroup> reward_group;

	[SerializeField]
	private List<ApiLineFriendInvite>	lineFriends;
	/// <summary>
	/// Holds one entry per reward_N child, built in Awake. It needs at least as many entries as
	/// reward_group, because both reward loops index the two lists together.
	/// </summary>
	private List<reward_item> rewards_obj;


	private UIScrollView		scrollView;
	private UIGridReuse			contents;
	private UILabel				ui_line_invite_count;

	private string friend_point_string;
	private string line_invite_count_string;
	private string line_reward_count_string;

	/// <summary>
	/// Page size for list requests. AddFriendProfile also compares list_total_count against it.
	/// </summary>
	private int show_item_count = 50;

	/// <summary>
	/// Stays set while a next-page request is pending or after paging has stopped, so drawing more
	/// cells sends no duplicate requests.
	/// </summary>
	private bool ADD_LIST = false;
	/// <summary>
	/// Number of pages requested beyond the first. Page n starts at offset n * show_item_count.
	/// </summary>
	private int extend_page_count = 0;
	private int achieve_count = 0;
	private int list_total_count = 0;
	private int today_invite_count = 0;

	//return count 
	enum RETURN_COUNT
	{
		/// <summary>
		/// Index positions in the returnCount array given to the list callback: achieve count at 0,
		/// total list size at 1, today's invites at 2.
		/// </summary>
		achieve_count,
		list_total_count,
		today_invite_count,

	}

	void Awake()
	{
		nativeManager = Singleton<NativeManager>.Instance;
		apiManager = Singleton<ApiManager>.Instance;
		DataManager dataManager = Singleton<DataManager>.Instance;

		var trans = transform;

		// S 리스트 
		scrollView = trans.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		contents = scrollView.transform.FindChild("contents").GetComponent<UIGridReuse>();

		ui_line_invite_count = trans.FindChild("ui_count").GetComponent<UILabel>();

		friendItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem_line_invite");

		friend_point_string = dataManager.GetGameText("friend_point");
		line_invite_count_string = dataManager.GetGameText("text_line_invite");
		line_reward_count_string = dataManager.GetGameText("text_invite_count");
		ui_line_invite_count.text = line_invite_count_string;

		// S 리워드 리스트 

		var reward_group = trans.FindChild("reward_group");
		rewards_obj = new List<reward_item>();
		// Children are looked up as reward_0 up to reward_(childCount - 1), so they must be named
		// in that sequence.
		for (int i = 0; i < reward_group.childCount ; ++i )
		{
			var child = reward_group.FindChild(string.Format("reward_{0}",i));
			
			reward_item temp = new reward_item();
			
			temp.ui_reward = child.GetComponent<UISprite>();
			temp.ui_value = child.FindChild("value").GetComponent<UILabel>();
			temp.ui_get = child.FindChild("get").gameObject;
			temp.ui_invite_count =  child.FindChild("count").GetComponent<UILabel>();
			temp.ui_invite_count.text = string.Format("[00DEFF]{0}", line_reward_count_string);
			
			rewards_obj.Add(temp);
		}
		
		// This is the field, not the local Transform of the same name above. It stays empty until
		// the first fetch fills it.
		this.reward_group = new List<ApiInviteEventGroup>();

		nomorefriend = trans.FindChild("ui_bg/no_more_friend").gameObject;
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitle(Singleton<DataManager>.Instance.GetGameText("friend_invite"), GNBTitleType.SubTitle);

		AppManager manager = Singleton<AppManager>.Instance;
	}


	private void SetLineFriendCountLabel()
	{
		// achieve_count is the invite total reported by the server, raised locally after each
		// successful invite.
		ui_line_invite_count.text = string.Format ("{0} : {1}", line_invite_count_string, achieve_count);

		SetRewardItemGetSprite();
	}

	private void RewardItemSetting()
	{
		// Copies each group's reward amount and required invite count into the matching slot. Only
		// CRYSTAL rewards change the sprite.
		if (reward_group != null)
		{
			for(int i = 0; i < reward_group.Count ; ++i)
			{
				rewards_obj[i].ui_value.text = string.Format("x{0}", reward_group[i].reward_count);
				rewards_obj[i].ui_invite_count.text =  string.Format("[A8FF00]{0}[-][00DEFF]{1}", reward_group[i].achieve_count.ToString(), line_reward_count_string);

				switch(reward_group[i].reward_type)
				{
				case RewardType.CRYSTAL:
					rewards_obj[i].ui_reward.spriteName = "crystal";
					rewards_obj[i].ui_reward.MakePixelPerfect();
					break;
				}
			}
		}
	}

	private void SetRewardItemGetSprite()
	{
		for(int i = 0; i < reward_group.Count ; ++i)
		{

			// A popup appears only when a marker changes from hidden to shown, so running this
			// again after a goal is met shows nothing new. Groups whose target is still above the
			// count have their marker hidden.
			if (achieve_count >= reward_group[i].achieve_count)
			{
				if (!rewards_obj[i].ui_get.activeInHierarchy)
				{
					rewards_obj[i].ui_get.SetActive(true);
					
					UIPopupBase MessagePopup = UIPopupBase.Push (UIPopupPrefab.Ok);
					MessagePopup.PopupTextKey = "text_attendance";
					MessagePopup.onPopupMessage = ( popupBase ) =>
					{
						UIPopupBase.Pop(popupBase);
					};
				}
			}
			else
			{
				rewards_obj[i].ui_get.SetActive(false);
			}
		}
	}

	class reward_item 
	{
		public UILabel ui_invite_count;
		public UISprite ui_reward;
		public UILabel ui_value;
		public GameObject ui_get;
	}




	void LoadFriendList()
	{
		// A missing or empty list shows the no-more-friends panel and clears the grid.
		if (lineFriends != null && lineFriends.Count > 0)
		{
			contents.InitGrid(lineFriends.Count, OnMakeReuseCellUnitSlot);
			
			nomorefriend.SetActive(false);
		}
		else
		{
			nomorefriend.SetActive(true);
			contents.ClearGrid();
		}
	}
	
	GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		UIFriendProfile profileCell;
		
		// New cells get a UIFriendProfile added. Recycled cells already carry one from when they
		// were first built.
		if (reuseCell == null)
		{
			reuseCell = Instantiate(friendItem);
			profileCell = reuseCell.gameObject.AddComponent<UIFriendProfile>();
		}
		else
		{
			profileCell = reuseCell.GetComponent<UIFriendProfile>();
		}
		
		profileCell.SetTexture(lineFriends[index].pictureUrlLarge);
		
		UILabel nickName = reuseCell.transform.FindChild("nickname").GetComponent<UILabel>();
		nickName.text = lineFriends[index].lineName;
		
		UILabel friendPoint = reuseCell.transform.FindChild("friend_point").GetComponent<UILabel>();
		friendPoint.text = string.Format("{0}+[A8FF00]{1}[-][00DEFF]FP", friend_point_string, lineFriends[index].reward_fpoint);

		// Friends already invited get a gray button with no click handler. The else branch
		// restores both, because recycled cells may carry the disabled state.
		if(!lineFriends[index].is_possible)
		{
			UISprite inviteButton = reuseCell.transform.FindChild("btn").GetComponent<UISprite>();
			inviteButton.color = Color.gray;
			UIEventListener.Get(inviteButton.gameObject).onClick = null;
		}
		else
		{
			UISprite inviteButton = reuseCell.transform.FindChild("btn").GetComponent<UISprite>();
			inviteButton.color = Color.white;
			UIEventListener.Get(inviteButton.gameObject).onClick = OnClickFriendInvite;
		}

		// Drawing any of the last five cells requests the next page. For example, with 50 friends
		// loaded, drawing index 45 sets the latch, raises the page to 1 and asks for offset 50.
		if (!ADD_LIST)
		{
			if(index >= lineFriends.Count - 5)
			{
				ADD_LIST = true;
				extend_page_count++;
				AddFriendProfile();
			}
		}
		
		return reuseCell;
	}



	private void GetLineInviteFriendList(System.Action onComplete = null, bool progress = true)
	{
		// Background paging passes false here, so no progress overlay covers the list.
		if (progress)
		{
			apiManager.ShowProgress = true;
		}

		StartCoroutine(apiManager.ApiGetLineFriendInviteList(extend_page_count * show_item_count, show_item_count, (result, lineFriendInvite, lineEventData , returnCount) =>
		                                                     {
			if (progress)
			{
				apiManager.ShowProgress = false;
			}
			
			// Transport errors close the layer at once, and API errors close it after the error
			// popup. onComplete runs only on success.
			if (result.isHttpStatusError)
			{
				OnGNBLayerBack();
			}
			else if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, (popupBase) =>
				                             {
					OnGNBLayerBack();
				});
			}
			else if (result.isSuccess)
			{

				// The first page replaces the list and later pages are appended to it.
				if (lineFriends == null || lineFriends.Count == 0)
				{
					lineFriends  = lineFriendInvite;
				}
				else
				{
					lineFriends.AddRange(lineFriendInvite);
				}

				lineInviteEventData = lineEventData;

				reward_group.Clear();

				reward_group.Add(lineInviteEventData.group1);
				reward_group.Add(lineInviteEventData.group2);
				reward_group.Add(lineInviteEventData.group3);
				reward_group.Add(lineInviteEventData.group4);

				achieve_count = returnCount[(int)RETURN_COUNT.achieve_count];

				list_total_count  = returnCount[(int)RETURN_COUNT.list_total_count];
				today_invite_count = returnCount[(int)RETURN_COUNT.today_invite_count];
				
				if(onComplete != null)
				{
					onComplete();
				}
			}
		}
		                )
		        );

	}


	private void AddFriendProfile()
	{
		// When the total is at most one page, no request is sent and ADD_LIST stays set, so paging
		// stops.
		if (list_total_count > show_item_count)
		{

			GetLineInviteFriendList(  () =>
			                        {
				// The latch is released only while friends remain to be loaded, and stays set once
				// the list size equals the total. AddGrid then extends the grid to the new count.
				if (list_total_count != lineFriends.Count)
				{
					ADD_LIST = false; 
				}
				contents.AddGrid(lineFriends.Count);
			},false);
		}
	}




	private void OnClickFriendInvite(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// today_invite_count is compared with the limit from the last fetch. For example, with a
		// limit of 20 and 20 invites sent today, only the limit message appears.
		int invite_limit = lineInviteEventData.oneday_limit;

		if (today_invite_count < invite_limit)
		{
			UIPopupBase MessagePopup = UIPopupBase.Push (UIPopupPrefab.OkCancel);
			
			MessagePopup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_line_invite_check");
			
			MessagePopup.onPopupMessage = ( popupBase ) =>
			{
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					LineFriendRequestGame(go);
				}

				UIPopupBase.Pop(popupBase); 
			};
		}
		else
		{

			UIPopupBase MessagePopup = UIPopupBase.Push (UIPopupPrefab.Ok);
			MessagePopup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_invite_limit").Replace("#count#", invite_limit.ToString());

			MessagePopup.onPopupMessage = ( popupBase ) =>
			{
				UIPopupBase.Pop(popupBase); 
			};
		}
	}

	private void LineFriendRequestGame(GameObject go)
	{
		// The clicked button is a child of the cell, and the cell's UIReuseCell.Index points into
		// lineFriends.
		UIReuseCell reuseCell = go.transform.parent.GetComponent<UIReuseCell>();

		apiManager.ShowProgress = true;

		StartCoroutine(apiManager.ApiLineFriendRequestGame(lineFriends[reuseCell.Index].providerKey, (result, today_count) =>
		                                                   {
			apiManager.ShowProgress = false;
			
			// An HTTP status error leaves the button and the counters unchanged and shows no
			// popup.
			if (result.isHttpStatusError)
			{
			}
			else if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, null );
			}
			else if (result.isSuccess)
			{

				// The server's count replaces the local one. Clearing is_possible keeps the cell
				// disabled when the grid recycles it.
				today_invite_count = today_count;

				lineFriends[reuseCell.Index].is_possible = false;
				UISprite inviteButton = go.GetComponent<UISprite>();
				inviteButton.color = Color.gray;
				UIEventListener.Get(go).onClick = null;
				
				// The label and reward markers are refreshed only when the popup from PopupConfirm
				// is dismissed.
				achieve_count ++;
				
				// When the sync result flags the postbox, the post list is fetched again. Only an
				// API error from that fetch shows a popup.
				if (apiManager.SyncResult.is_sync_postbox)
				{
					PostReload();
				}

				PopupConfirm();


			}
		}
		                                         )
		        );
	}

	void PopupConfirm()
	{
		UIPopupBase MessagePopup = UIPopupBase.Push (UIPopupPrefab.Ok);
		
		MessagePopup.PopupTextKey = "text_friend_invite_ok";
		
		MessagePopup.onPopupMessage = ( popupBase ) =>
		{
			SetLineFriendCountLabel();
			UIPopupBase.Pop(popupBase); 
		};
	}


	private void PostReload()
	{
		StartCoroutine(apiManager.ApiPostBoxList((result) =>
		                                         {
			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, null);
			}
			else
				return;
		}
		                                 )
		        );
	}


}
