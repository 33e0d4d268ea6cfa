/*
 * Drives a friend-invite screen whose layout and handlers are chosen by Invite_State when the
 * component wakes. The default state shows a row of channel buttons and an event banner. The EMAIL
 * and SMS states show an editable contact list instead. Contacts arrive asynchronously as
 * NativeManager messages in name/contact form, are kept in ContactsList and drawn through a
 * reusable grid. The send button joins them with semicolons and passes them to the native layer
 * with the invite text from ApiManager. OnDestroy removes the native listener and destroys the
 * banner texture.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIFriendInvite : UIGNBLayer
{
	private Transform				trans;
	
	/// <summary>
	/// Entries are kept unique by Name, because OnNativeMessage ignores any name already present
	/// and DeleteContants removes by name.
	/// </summary>
	private List<ContactInfo>		ContactsList = new List<ContactInfo>();
	/// <summary>
	/// Awake and Start both read this, so it must be set before the component wakes. The FACEBOOK
	/// and LINE states wire nothing in Awake.
	/// </summary>
	public Invite					Invite_State;
	private UIGridReuse				gridReuse;
	
	private UITexture				ui_event_banner;
	
	public enum Invite {
		Default = 0,
		LINE,
		FACEBOOK,
		SMS,
		EMAIL,
	};

	/// <summary>
	/// Row prefab for the contact grid, loaded only in the EMAIL and SMS states.
	/// </summary>
	private GameObject				ui_contants;
	
	void Awake()
	{
		trans = transform;
		
		switch(Invite_State)
		{
		case Invite.Default:
			// Each child of btn_group must be named btn_00, btn_01 and so on, in order. Each one
			// gets an EventDelegate that finds its method by name, so child 1 calls
			// OnClickButton01.
			Transform group_root = trans.FindChild("btn_group");
			for (int i=0; i<group_root.childCount; ++i)
			{
				string num = string.Format("{0:00}", i);
				UIEventTrigger _trigger = group_root.FindChild("btn_" + num).gameObject.AddComponent<UIEventTrigger>();
				_trigger.onClick.Add (new EventDelegate(this, "OnClickButton" + num));
			}

			ui_event_banner = trans.FindChild("ui_event_banner").GetComponent<UITexture>();
			FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;
			
			// The first friend banner supplies the image, and OnClickEventBanner uses the second
			// entry for the click action.
			AppManager appManager = Singleton<AppManager>.Instance;
			if (appManager.bannerFriendList.Count == 0)
			{
				ui_event_banner.gameObject.SetActive(false);
			}
			else
			{
				ApiBannerData bannerData = appManager.bannerFriendList[0];
				if (bannerData != null)
				{
					ui_event_banner.gameObject.SetActive(true);
					
					Singleton<AppManager> .Instance.LoadFromCacheOrDownload(bannerData.resource_url, (_www)=>
					                                                        {
						// The download can finish after this layer is gone, so the texture is only
						// assigned while the component still exists. The WWW is disposed either
						// way.
						if (string.IsNullOrEmpty(_www.error) && ui_event_banner != null)
						{
							ui_event_banner.mainTexture = _www.texture;
						}
						
						_www.Dispose();
						_www = null;
					});
				}
				else
				{
					ui_event_banner.gameObject.SetActive(false);
				}
			}
			break;
		// EMAIL and SMS build the same list UI and differ only in their send and add handlers.
		// Both subscribe to the native messages that deliver picked contacts.
		case Invite.EMAIL:
			gridReuse = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
			ui_contants = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_contants");
			
			UIEventTrigger sendTrigger = trans.FindChild("btn_send").gameObject.AddComponent<UIEventTrigger>();
			sendTrigger.onClick.Add (new EventDelegate(SendEmail));
			
			UIEventTrigger addTrigger = trans.FindChild("btn_add").gameObject.AddComponent<UIEventTrigger>();
			addTrigger.onClick.Add (new EventDelegate(GetContactEmail));
			
			Singleton<NativeManager>.Instance.AddEventListener(OnNativeMessage);
			break;
		case Invite.FACEBOOK:
			break;
		case Invite.LINE:
			break;
		case Invite.SMS:
			gridReuse = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
			ui_contants = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_contants");
			
			UIEventTrigger sendSMSTrigger = trans.FindChild("btn_send").gameObject.AddComponent<UIEventTrigger>();
			sendSMSTrigger.onClick.Add (new EventDelegate(SendSMS));
			
			UIEventTrigger addSMSTrigger = trans.FindChild("btn_add").gameObject.AddComponent<UIEventTrigger>();
			addSMSTrigger.onClick.Add (new EventDelegate(GetPhoneNumber));
			
			Singleton<NativeManager>.Instance.AddEventListener(OnNativeMessage);
			break;
		}
	}

	void Start()
	{
		string title = string.Empty;
		
		// Default uses its own text key. Every other state puts the channel name in front of the
		// select_from text.
		switch(Invite_State)
		{
		case Invite.Default:
			title = Singleton<DataManager>.Instance.GetGameText("select_invite");
			break;
		case Invite.SMS:
			title = string.Format("SMS{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));
			break;
		case Invite.EMAIL:
			title = string.Format("EMAIL{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));
			break;
		case Invite.LINE:
			title = string.Format("LINE{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));
			break;
		case Invite.FACEBOOK:
			title = string.Format("FACEBOOK{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));
			break;
		}
		
		UIGlobalNavigation.Instance.ShowGNBTitle(title, GNBTitleType.SubTitle);
	}

	void OnDestroy()
	{
		NativeManager manager = Singleton<NativeManager>.Instance;
		
		if (manager != null)
		{
			// Removal runs in every state, including the states that never subscribed.
			Singleton<NativeManager>.Instance.RemoveEventListener(OnNativeMessage);
		}
		
		// The downloaded banner texture is destroyed here so it does not outlive the layer.
		if (ui_event_banner != null && ui_event_banner.mainTexture != null)
		{
			Destroy(ui_event_banner.mainTexture);
		}
	}
	
	void LoadContantsList()
	{
		// Rebuilds the grid for the current list size and is called after every add and delete.
		gridReuse.InitGrid(ContactsList.Count, OnMakeReuseCellUnitSlot);
	}
	
	GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		// The grid passes null when it needs a new cell and passes an existing cell when recycling
		// one. Because of that, both labels and the delete handler are rewritten on every call.
		if (reuseCell == null)
		{
			reuseCell = Instantiate(ui_contants);
			reuseCell.name = "ui_contants";
		}
		
		UIEventListener.Get(reuseCell.transform.FindChild("btn_del").gameObject).onClick = DeleteContants;
		
		UILabel nameLabel = reuseCell.transform.FindChild("name").GetComponent<UILabel>();
		nameLabel.text = ContactsList[index].Name;
		
		nameLabel = reuseCell.transform.FindChild("phonenumber").GetComponent<UILabel>();
		nameLabel.text = ContactsList[index].Contact;
		
		return reuseCell;
	}
	
	void DeleteContants(GameObject obj)
	{
		ClickSound();
		
		Transform parentTr = obj.transform.parent;
		// The row is found by its displayed name, which matches ContactInfo.Name because names in
		// the list are unique.
		string name = parentTr.FindChild("name").GetComponent<UILabel>().text;
		
		for (int i=0; i<ContactsList.Count; ++i)
		{
			if (ContactsList[i].Name == name)
				ContactsList.Remove(ContactsList[i]);
		}

		LoadContantsList();
		
		UIPopupBase messagePopup = UIPopupBase.Push("ui_popup_simplemessage");
		messagePopup.PopupText = Singleton<DataManager>.Instance.GetGameText("text_friend_cancel");
		messagePopup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}
	
	void GetPhoneNumber()
	{
		ClickSound ();
		Singleton<NativeManager>.Instance.CallPhoneNumber();
	}
	
	void GetContactEmail()
	{
		ClickSound ();
		Singleton<NativeManager>.Instance.CallContactEmail();
	}
	
	void SendSMS()
	{
		ClickSound();
		
		string allNumber = string.Empty;
		
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		// When the list is empty, nothing is sent.
		if (ContactsList.Count > 0)
		{
			for (int i=0; i<ContactsList.Count; ++i)
			{
				if (i > 0)
					builder.Append(";");

				// Display dashes are stripped, so 010-1234-5678 and 010-9999-0000 become
				// 01012345678;01099990000.
				builder.Append(ContactsList[i].Contact.Replace("-", string.Empty));
			}
			
			allNumber = builder.ToString();

			Singleton<NativeManager>.Instance.CallSendSMS(allNumber, ApiManager.GetFriendInviteMessage("SMS"));
		}
	}
	
	void SendEmail()
	{
		ClickSound();
		
		string allEmail = string.Empty;
		
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		
		if (ContactsList.Count > 0)
		{
			for (int i=0; i<ContactsList.Count; ++i)
			{
				if (i > 0)
					builder.Append(";");
				
				// Addresses are sent exactly as received, joined with semicolons.
				builder.Append(ContactsList[i].Contact);
			}
			
			allEmail = builder.ToString();
			
			Singleton<NativeManager>.Instance.CallSendEmail(allEmail, ApiManager.GetFriendInviteMessage("Email"));
		}
	}
	
	[Beebyte.Obfuscator.SkipRenameAttribute]
	void OnClickButton00()
	{
		ClickSound ();

		// The invite text is URL-escaped and opened as a LINE message link.
		string url = string.Format("http://line.me/R/msg/text/?{0}", WWW.EscapeURL(ApiManager.GetFriendInviteMessage("Line")));
		AppManager.OpenURL(url);
	}
	
	[Beebyte.Obfuscator.SkipRenameAttribute]
	void OnClickButton01()
	{
		ClickSound ();
	}
	
	[Beebyte.Obfuscator.SkipRenameAttribute]
	void OnClickButton02()
	{
		ClickSound ();
	}
	
	void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
	}

	public void OnNativeMessage(NativeMessage messageParam)
	{
		if (messageParam.type == NativeMessageType.InviteEmail)
		{
			// data is split on '/', with part 0 used as the name and part 1 as the contact.
			string[] _contant = messageParam.data.Split('/');
			
			ContactInfo contactInfo = new ContactInfo();
			contactInfo.Name = _contant[0];
			
			// A contact whose name is already listed is ignored, which keeps names unique.
			ContactInfo findData = ContactsList.Where(a=>a.Name == _contant[0]).SingleOrDefault();

			if (findData == null)
			{
				contactInfo.Contact = _contant[1];
				
				ContactsList.Add(contactInfo);
				
				LoadContantsList();
			}

		}
		else if (messageParam.type == NativeMessageType.InvitePhoneNumber)
		{
			string[] _contant = messageParam.data.Split('/');
			
			ContactInfo contactInfo = new ContactInfo();
			contactInfo.Name = _contant[0];
			
			ContactInfo findData = ContactsList.Where(a=>a.Name == _contant[0]).SingleOrDefault();

			if (findData == null)
			{
				string m_CellNumber = _contant[1].Replace("-", string.Empty);

				// The digits are regrouped for display. 11 digits become 3-4-4, so 01012345678
				// becomes 010-1234-5678. 10 digits become 3-3-4, so 0212345678 becomes
				// 021-234-5678. Any other length is kept with no dashes.
				if (m_CellNumber.Length == 11)
				{
					contactInfo.Contact = m_CellNumber.Substring(0, 3) + "-" + m_CellNumber.Substring(3, 4)+ "-" + m_CellNumber.Substring(7, 4);
				}
				else if (m_CellNumber.Length == 10)
				{
					contactInfo.Contact = m_CellNumber.Substring(0, 3) + "-" + m_CellNumber.Substring(3, 3)+ "-" + m_CellNumber.Substring(6, 4);
				}
				else
				{
					contactInfo.Contact = m_CellNumber;
				}
				
				ContactsList.Add(contactInfo);
				
				LoadContantsList();
			}
		}
		else if (messageParam.type == NativeMessageType.LayerBackAction)
		{
			// A back action from the native side closes this layer too.
			OnGNBLayerBack();
		}
	}
	
	void OnClickEventBanner()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		
		AppManager appManager = Singleton<AppManager>.Instance;
		// The action needs at least two banners, so with one or none the click only plays the
		// sound.
		if (appManager.bannerFriendList != null && appManager.bannerFriendList.Count > 1)
		{
			ApiBannerData bannerData = appManager.bannerFriendList[1];
			AppManager.BannerActionHandle(bannerData.type_id, bannerData.action_uri);
		}
	}
	
	/// <summary>
	/// One picked contact. Contact holds a dash-formatted phone number in the SMS state or an email
	/// address in the EMAIL state.
	/// </summary>
	private class ContactInfo
	{
		public string Name;
		public string Contact;
		
		public ContactInfo(){}
	}
}
