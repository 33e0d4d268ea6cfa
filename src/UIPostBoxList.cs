using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Post box screen: the mail list, newest first. Tapping a mail opens UIPopupPostBox, which
/// receives, locks or deletes that one mail. Mails can also be checked in the list for the bulk
/// actions: lock switches each checked mail's lock, delete removes the checked mails that are read
/// and not locked, and delete all lets the server remove every such mail.
/// </summary>
public class UIPostBoxList : UIGNBLayer
{
	private AppManager appManager;
	private ApiManager apiManager;
	private DataManager dataManager;

	private GameObject postBoxItem;
	private UIGridReuse gridContents;
	private GameObject ui_empty;

	/// <summary>
	/// The mails as shown; cells read it by index, so the grid is rebuilt whenever it changes.
	/// </summary>
	private List<ApiPostBoxData> postBoxList = new List<ApiPostBoxData>();
	private HashSet<long> checkedList = new HashSet<long>();

	#region initialize
	void Awake()
	{
		appManager = AppManager.Instance;
		apiManager = ApiManager.Instance;
		dataManager = DataManager.Instance;

		Transform trans = transform;

		gridContents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		postBoxItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/postBoxItem");
		ui_empty = trans.FindChild("ui_list/ui_empty").gameObject;

		FGEventListener.Get(trans.FindChild("btn_lock").gameObject).onClick = OnClickLock;
		FGEventListener.Get(trans.FindChild("btn_delete").gameObject).onClick = OnClickDelete;
		FGEventListener.Get(trans.FindChild("btn_delete_all").gameObject).onClick = OnClickDeleteAll;
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_postbox", GNBTitleType.SubTitle);
		LoadPostBoxList();
	}

	/// <summary>
	/// Fetches the mail list from the server; on an error the list loaded before is shown.
	/// </summary>
	void LoadPostBoxList()
	{
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiPostBoxList(delegate(ApiHttpResult result) {
			apiManager.ShowProgress = false;
			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result);
			}
			RefreshList();
		}));
	}

	void RefreshList()
	{
		List<ApiPostBoxData> list = appManager.postBoxDataList;
		if (list == null)
		{
			list = new List<ApiPostBoxData>();
		}
		postBoxList = list.OrderByDescending(a => a.receive_date).ToList();

		// Checks on mails that are gone are dropped.
		checkedList.RemoveWhere(oid => !postBoxList.Any(a => a.postbox_oid == oid));

		gridContents.InitGrid(postBoxList.Count, OnMakeReuseCellPostBox);
		ui_empty.SetActive(postBoxList.Count == 0);
	}
	#endregion

	#region grid event function
	GameObject OnMakeReuseCellPostBox(GameObject reuseCell, int index)
	{
		// The grid passes null when it has no spare cell; otherwise every field of a recycled cell
		// is overwritten below.
		if (reuseCell == null)
		{
			reuseCell = Instantiate(postBoxItem);
		}

		ApiPostBoxData postData = postBoxList[index];
		Transform goTrans = reuseCell.transform;

		goTrans.FindChild("title").GetComponent<UILabel>().text = postData.subject;
		goTrans.FindChild("date").GetComponent<UILabel>().text = postData.receive_date.ToString("yyyy.MM.dd HH:mm");
		goTrans.FindChild("new").gameObject.SetActive(!postData.is_read);
		goTrans.FindChild("lock").gameObject.SetActive(postData.is_hold);

		GameObject check = goTrans.FindChild("btn_check").gameObject;
		check.transform.FindChild("check").gameObject.SetActive(checkedList.Contains(postData.postbox_oid));
		UIEventListener.Get(check).onClick = OnClickCheck;

		SetAttachItem(postData, goTrans.FindChild("reward"));

		UIEventListener.Get(reuseCell).onClick = OnClickListItem;

		return reuseCell;
	}

	/// <summary>
	/// The attachment icon and count; a mail with no attachment hides them.
	/// </summary>
	void SetAttachItem(ApiPostBoxData postData, Transform reward)
	{
		ApiPostBoxData.AttachItem attachItem = postData.AttachItemType();
		reward.gameObject.SetActive(attachItem != ApiPostBoxData.AttachItem.None);
		if (attachItem == ApiPostBoxData.AttachItem.None)
		{
			return;
		}

		UISprite icon = reward.GetComponent<UISprite>();
		UILabel count = reward.FindChild("count").GetComponent<UILabel>();
		count.text = string.Format("x{0}", postData.attach_value);

		switch (attachItem)
		{
			case ApiPostBoxData.AttachItem.Crystal:
				icon.spriteName = "crystal";
				break;
			case ApiPostBoxData.AttachItem.Gold:
				icon.spriteName = "icon_gold_l";
				break;
			case ApiPostBoxData.AttachItem.FriendPoint:
				icon.spriteName = "icon_f-point";
				break;
			case ApiPostBoxData.AttachItem.AP:
				icon.spriteName = "icon_f_ap";
				break;
			case ApiPostBoxData.AttachItem.Unit:
				icon.spriteName = "icon_unit";
				break;
			case ApiPostBoxData.AttachItem.UnitTag:
				// The second and third decimal digits of attach_oid are the grade range, as in
				// UIPopupPostBox; a 0 digit means the other digit alone.
				int minGrade = int.Parse(postData.attach_oid.ToString().Substring(1, 1));
				int maxGrade = int.Parse(postData.attach_oid.ToString().Substring(2, 1));
				if (minGrade == 0 || maxGrade == 0)
				{
					icon.spriteName = SpriteNameHelper.GetUnitTagNameSingle((CharacterGrade)(minGrade == 0 ? maxGrade : minGrade));
				}
				else
				{
					icon.spriteName = SpriteNameHelper.GetUnitTagNameRange((CharacterGrade)minGrade, (CharacterGrade)maxGrade);
				}
				break;
		}
		icon.MakePixelPerfect();
	}
	#endregion

	#region event function
	void OnClickListItem(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		int index = obj.GetComponent<UIReuseCell>().Index;
		ApiPostBoxData postData = postBoxList[index];

		UIPopupPostBox popup = UIPopupBase.Push("ui_popup_postbox") as UIPopupPostBox;
		popup.PostBoxData = postData;
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
			// Ok (received or lock changed), Custom 0 (deleted) and Custom 1 (reloaded after an
			// error) all changed the list; Cancel only closed the popup. A receive may have made a
			// mission, so the changed data is read again, as the shop does.
			if (popupBase.popupParam.msg != UIPopupMsg.Cancel)
			{
				RefreshList();
				UIGlobalNavigation.Instance.ReloadChangeData();
			}
		};
	}

	void OnClickCheck(GameObject obj)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// The check button is a direct child of the cell.
		int index = obj.transform.parent.GetComponent<UIReuseCell>().Index;
		long postbox_oid = postBoxList[index].postbox_oid;

		if (!checkedList.Remove(postbox_oid))
		{
			checkedList.Add(postbox_oid);
		}
		obj.transform.FindChild("check").gameObject.SetActive(checkedList.Contains(postbox_oid));
	}

	List<ApiPostBoxData> GetCheckedList()
	{
		return postBoxList.Where(a => checkedList.Contains(a.postbox_oid)).ToList();
	}

	/// <summary>
	/// Switches the lock of every checked mail in one request: unlocked ones are locked and locked
	/// ones unlocked.
	/// </summary>
	void OnClickLock()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		List<ApiPostBoxData> checkedPosts = GetCheckedList();
		if (checkedPosts.Count == 0)
		{
			return;
		}

		long[] hold_postbox_oid = checkedPosts.Where(a => !a.is_hold).Select(a => a.postbox_oid).ToArray();
		long[] open_postbox_oid = checkedPosts.Where(a => a.is_hold).Select(a => a.postbox_oid).ToArray();

		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiPostBoxHoldList(hold_postbox_oid, open_postbox_oid, appManager.postBoxDataList, OnBulkResult));
	}

	/// <summary>
	/// Deletes the checked mails that are read and not locked, the same rule as the popup's delete,
	/// after a confirmation.
	/// </summary>
	void OnClickDelete()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		long[] arr_postbox_oid = GetCheckedList().Where(a => a.is_read && !a.is_hold).Select(a => a.postbox_oid).ToArray();
		if (arr_postbox_oid.Length == 0)
		{
			return;
		}

		ConfirmDelete("postbox_delete_msg", delegate() {
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiPostBoxRemoveList(arr_postbox_oid, OnBulkResult));
		});
	}

	/// <summary>
	/// Lets the server delete every read, unlocked mail, after a confirmation.
	/// </summary>
	void OnClickDeleteAll()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		ConfirmDelete("postbox_delete_all_msg", delegate() {
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiPostBoxRemoveAll(OnBulkResult));
		});
	}

	void ConfirmDelete(string text_key, System.Action onOk)
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
		popup.PopupText = dataManager.GetGameText(text_key);
		// The shared OK/Cancel popup gets its OK label changed to "delete", as the mail popup does.
		UILocaleText okbtn_label = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
		if (okbtn_label != null)
		{
			okbtn_label.findKey = "delete";
			okbtn_label.ApplyLableValue();
		}

		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				onOk();
			}
		};
	}

	/// <summary>
	/// The bulk requests answer with the whole new list, which the wrappers store; the checks are
	/// cleared and the list redrawn.
	/// </summary>
	void OnBulkResult(ApiHttpResult result)
	{
		apiManager.ShowProgress = false;
		if (result.isApiError)
		{
			apiManager.ShowApiErrorPopup(result);
			return;
		}

		if (result.isSuccess)
		{
			checkedList.Clear();
			RefreshList();
		}
	}
	#endregion
}
