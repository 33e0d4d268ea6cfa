/*
 * Builds the user-info menu layer in one of four layouts chosen by the serialized UserInfo_State:
 * a button hub, a profile view, a crystal balance view or a battle record view. Awake wires the
 * layout's child objects by name, and the purchase and record layouts fill their labels from API
 * callbacks. Start then sets the navigation bar title for the same state. The profile layout also
 * offers nickname and greeting edits, each checked by a regex and then by a confirm popup before
 * the API call. The hub's fourth button either transfers a guest account or signs the user out.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using SimpleJSON;

public class UIMenuUserInfo : UIGNBLayer {

	public enum UserInfo : int
	{
		USERINFO = 0,
		PROFILE,
		PURCHASE_INFO,
		BATTLE_RECODE
	}

	/// <summary>
	/// Read in Awake and Start, so it must be set before the object wakes; each value needs
	/// matching child objects under this transform.
	/// </summary>
	public UserInfo UserInfo_State;

	private Transform trans;
	private UILabel nickname;
	private UIInput greetings;

#region default functions
	private void Awake()
	{
		trans = transform;

		switch(UserInfo_State)
		{
		case UserInfo.USERINFO:
			// Buttons are found by two-digit names and bound to handlers by string, so child i
			// needs an object "btn_0i" and a method "OnClickButton0i". For example, i = 3 gives
			// "btn_03" and OnClickButton03.
			Transform trans_child = trans.FindChild("btn_group");
			for(int i=0;i<trans_child.childCount;++i)
			{
				string btn_no = string.Format("{0:00}", i);
				UIEventTrigger CloseEventTrigger = trans_child.FindChild("btn_"+btn_no).gameObject.AddComponent<UIEventTrigger>();
				CloseEventTrigger.onClick.Add(new EventDelegate(this, "OnClickButton"+btn_no));
				if(3 == i)
				{//로그아웃
					NativeManager nativeManager = Singleton<NativeManager>.Instance; 
					UILocaleText la_cord = CloseEventTrigger.transform.FindChild("Label").GetComponent<UILocaleText>();
					// An empty provider type counts as a guest, the same test OnClickButton03
					// uses, so the label and the click behaviour agree.
					if(string.IsNullOrEmpty(nativeManager.LantelioProviderType) || nativeManager.LantelioProviderType.ToUpper().ToString() == LANTELIO_LOGIN_PROVIDER_TYPE.GUEST.ToString())
					{//게스트
						la_cord.SYSTEM_TEXT = false;
						la_cord.findKey     = "text_transfer_acount";
					}
					else
					{//구글
						la_cord.SYSTEM_TEXT = true;
						la_cord.findKey     = "btn_signout";
					}
					// The key and flag are changed after the component exists, so the label text
					// must be applied again here.
					la_cord.ApplyLableValue();
				}
			}
			break;
		case UserInfo.PROFILE:
			trans.FindChild("btn_nickname").gameObject.SetActive(false);
			// trans_child below is the variable declared in the USERINFO case; switch sections
			// share one scope, and it is assigned before use here.
			trans.FindChild("btn_greetings").transform.localPosition = new Vector3(0,-182,0);

			FGEventListener.Get(trans.FindChild("btn_nickname").gameObject).onClick = NickNameSetting;
			
			trans_child = trans.FindChild("btn_greetings");
			FGEventListener.Get(trans_child.gameObject).onClick = ClickSound;
			// greetings is only assigned in this case, and Change_greetings uses it, so that
			// method depends on the PROFILE layout.
			greetings = trans_child.GetComponent<UIInput>();

			Transform userinfo = trans.FindChild("userinfo");
			Transform statinfo = trans.FindChild("statinfo");
			Transform unitslot = trans.FindChild("unitslot");
			ApiUserInfo api_userinfo = Singleton<AppManager>.Instance.userInfo;

			nickname = userinfo.FindChild("nickname").GetComponent<UILabel>();
			nickname.text = api_userinfo.nickname;

			UILabel label = null;
			label = userinfo.FindChild("rank").GetComponent<UILabel>();
			label.text = string.Format("{0}",api_userinfo.user_level);

			label = statinfo.FindChild("game_id").GetComponent<UILabel>();
			label.text = string.Format("{0}",api_userinfo.user_oid);

			label = userinfo.FindChild("greetings").GetComponent<UILabel>();
			if(string.IsNullOrEmpty(api_userinfo.todaycomment))
			{
				label.text = Singleton<AppManager>.Instance.GetSystemText("comment_default");
			}
			else
			{
				label.text = api_userinfo.todaycomment;
			}


			label = statinfo.FindChild("user_id").GetComponent<UILabel>();
			// Hiding the user_id row leaves a gap until the grid is re-laid out with the new cell
			// height.
			label.gameObject.SetActive(false);

			UIGrid grid = statinfo.GetComponent<UIGrid>();
			grid.cellHeight = 45;
			grid.Reposition();

			// The slot shows the first character of the current battle team; a null character
			// still gets a slot but shows "-" stats.
			UserCharacter userCharacter = Singleton<DataManager>.Instance.GetCurrentBattleTeam().GetUserCharacter(0);

			GameObject unit_slot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
			UIUnitSlot ui_unit_slot = NGUITools.AddChild(unitslot.gameObject, unit_slot).GetComponent<UIUnitSlot>();
			ui_unit_slot.SetUserCharacter(userCharacter,true);
			// Click and long click both open the unit detail, and OnClickUnitSlot ignores empty
			// slots.
			ui_unit_slot.onClick = OnClickUnitSlot;
			ui_unit_slot.onLongClick = OnClickUnitSlot;
			if(userCharacter != null)
			{
				int attack = userCharacter.Origin.characterStat.attack;
				int hp = userCharacter.Origin.characterStat.hp;
				int speed = userCharacter.Origin.characterStat.distance;

				// Shown stats are the base stat plus the level-table bonus when one exists. For
				// example, base attack 100 plus a bonus of 25 shows "125". The speed label is fed
				// from the distance field.
				ExportUnitLevelStat exportUnitLevelStat = Singleton<DataManager>.Instance.GetUnitLevelStat(userCharacter.level, userCharacter.grade, userCharacter.job);
				if(exportUnitLevelStat != null)
				{
					attack += exportUnitLevelStat.attack;
					hp += exportUnitLevelStat.hp;
					speed += exportUnitLevelStat.distance;
				}

				label = statinfo.FindChild("attack").GetComponent<UILabel>();
				label.text = string.Format("{0:N0}", attack);

				label = statinfo.FindChild("hp").GetComponent<UILabel>();
				label.text = string.Format("{0:N0}", hp);

				label = statinfo.FindChild("speed").GetComponent<UILabel>();
				label.text = string.Format("{0:N0}", speed);
			}
			else
			{
				label = statinfo.FindChild("attack").GetComponent<UILabel>();
				label.text = "-";

				label = statinfo.FindChild("hp").GetComponent<UILabel>();
				label.text = "-";

				label = statinfo.FindChild("speed").GetComponent<UILabel>();
				label.text = "-";
			}
			break;

		case UserInfo.PURCHASE_INFO:
			
			ApiManager api_purchase_info = Singleton<ApiManager>.Instance;
			// The progress flag is cleared first in the callback, before any early return, so no
			// outcome leaves it showing.
			api_purchase_info.ShowProgress = true;
			StartCoroutine(
				api_purchase_info.ApiGetCrystalLog(new VoidHttpResult((ApiHttpResult result)=>
				{
					api_purchase_info.ShowProgress = false;
					
					if(result.isHttpStatusError) 
					{ OnGNBLayerBack(); return; }

					if(result.isApiError)
					{
						api_purchase_info.ShowApiErrorPopup(result, (popupBase)=>{  OnGNBLayerBack();  });
						return;
					}

					ApiCrystalLog curApiCrystalLog = result.json["crystal_log_tbl"].ToObject<ApiCrystalLog>();
					
					UILabel value_label = null;
					value_label = trans.FindChild("value1").GetComponent<UILabel>();
					value_label.text = string.Format("{0:N0}", curApiCrystalLog.RemainGoods);
					
					value_label = trans.FindChild("value2").GetComponent<UILabel>();
					value_label.text = string.Format("{0:N0}", curApiCrystalLog.RemainFreeGoods);
					
					value_label = trans.FindChild("value3").GetComponent<UILabel>();
					// The total is the sum of paid and free balances. For example, 300 + 50 is
					// shown as "350", and N0 adds group separators such as "1,234".
					value_label.text = string.Format("{0:N0}", (curApiCrystalLog.RemainFreeGoods + curApiCrystalLog.RemainGoods));
					
				}))
			);

			// The OK button is wired right away, not in the callback, so the user can leave while
			// the request is still pending.
			FGEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickBtnOk;
			break;
		case UserInfo.BATTLE_RECODE:
			Transform recode = trans.FindChild("info");

			ApiManager api_recode = Singleton<ApiManager>.Instance;
			api_recode.ShowProgress = true;
			StartCoroutine(
				api_recode.ApiGetGameRecord(new VoidHttpResult((ApiHttpResult result)=>
				{
					api_recode.ShowProgress = false; 
					
					if(result.isHttpStatusError) 
					{ OnGNBLayerBack(); return; }

					if(result.isApiError)
					{
						api_recode.ShowApiErrorPopup(result, (popupBase)=>{  OnGNBLayerBack();  });
						return;
					}

					// Labels are filled by child order, so "info" needs at least six children and
					// "tier" at least four, arranged in the order the record fields are written.
					UILabel[] labels = new UILabel[recode.childCount];
					for(int i=0;i<recode.childCount;++i)
					{
						labels[i] = recode.GetChild(i).GetComponent<UILabel>();
					}

					var curApiRecordLog = result.json["record_log_tbl"].ToObject<ApiRecordLog>();
					labels[0].text = string.Format("{0:N0}", curApiRecordLog.user_rank);
					labels[1].text = string.Format("{0:N0}", curApiRecordLog.nonstop_login_count);
					labels[2].text = string.Format("{0:N0}", curApiRecordLog.total_login_count);
					labels[3].text = string.Format("{0:N0}", curApiRecordLog.total_fspoint_amount);
					labels[4].text = string.Format("{0:N0}", curApiRecordLog.total_gold_amount);
					labels[5].text = string.Format("{0:N0}", curApiRecordLog.user_exp);


					var tier = trans.FindChild("tier");

					UILabel[] tier_labels = new UILabel[tier.childCount];
					for(int i=0;i<tier.childCount;++i)
					{
						tier_labels[i] = tier.GetChild(i).GetComponent<UILabel>();
					}

					tier_labels[0].text = string.Format("{0:N0}", curApiRecordLog.ovobattle_rank2_count); 
					tier_labels[1].text = string.Format("{0:N0}", curApiRecordLog.ovobattle_rank3_count); 
					tier_labels[2].text = string.Format("{0:N0}", curApiRecordLog.ovobattle_rank4_count);
					tier_labels[3].text = string.Format("{0:N0}", curApiRecordLog.ovobattle_rank5_count);
					
				}))
			);

			FGEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickBtnOk;
			break;
		}
	}

	private void Start()
	{
		string message = string.Empty;
		
		switch(UserInfo_State)
		{
		case UserInfo.BATTLE_RECODE:
			// Every enum value has a case; message stays empty only if the field holds a value
			// outside the enum.
			message = Singleton<DataManager>.Instance.GetGameText("text_battle_record");	
			break;
		case UserInfo.USERINFO:
			message = Singleton<DataManager>.Instance.GetGameText("text_userinfo");	
			break;
		case UserInfo.PROFILE:
			message = Singleton<DataManager>.Instance.GetGameText("text_profile");	
			break;
		case UserInfo.PURCHASE_INFO:
			message = Singleton<DataManager>.Instance.GetGameText("text_purchase_information");	
			break;
		}
		
		// Start runs after Awake, so the title appears after the layout has been wired.
		UIGlobalNavigation.Instance.ShowGNBTitle(message, GNBTitleType.SubTitle);
	}
#endregion

	[Beebyte.Obfuscator.SkipRename]
	private	void OnClickButton00()
	{
		ClickSound();
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.UserInfo_Profile);
	}
	
	[Beebyte.Obfuscator.SkipRename]
	private	void OnClickButton01()
	{
		ClickSound();
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.UserInfo_Purchase_Info);
	}
	
	[Beebyte.Obfuscator.SkipRename]
	private	void OnClickButton02()
	{
		ClickSound();
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.UserInfo_Battle_Record);
	}

	[Beebyte.Obfuscator.SkipRename]
	private void OnClickButton03()
	{
		ClickSound();

		NativeManager nativeManager = Singleton<NativeManager>.Instance;
		if(string.IsNullOrEmpty(nativeManager.LantelioProviderType) || nativeManager.LantelioProviderType.ToUpper().ToString() == LANTELIO_LOGIN_PROVIDER_TYPE.GUEST.ToString())
		{//게스트
			// The guest option is hidden because the user already plays as a guest, and the Google
			// button is moved up into the freed space.
			UIPopupBase base_choice = UIPopupBase.Push("ui_popup_login_choice");
			base_choice.PopupTitle = Singleton<AppManager>.Instance.GetSystemText("select_login_platform");
			base_choice.transform.FindChild("btn_google").transform.localPosition = new Vector3(0, -30f, 0);
			base_choice.transform.FindChild("btn_guest").gameObject.SetActive(false);
			base_choice.transform.FindChild("btn_cancel").gameObject.SetActive(true);
			base_choice.onPopupMessage = (popupBase)=>{
				UIPopupBase.Pop(popupBase);
				if(UIPopupMsg.Custom == popupBase.popupParam.msg)
				{
					// Popup param 1 maps to GOOGLE and 2 maps to LANTELIO. Any other value leaves
					// the type as GUEST.
					LANTELIO_LOGIN_PROVIDER_TYPE type = LANTELIO_LOGIN_PROVIDER_TYPE.GUEST;
					if(popupBase.popupParam.param == 1)
					{
						type = LANTELIO_LOGIN_PROVIDER_TYPE.GOOGLE;
					}
					else if(popupBase.popupParam.param == 2)
					{
						type = LANTELIO_LOGIN_PROVIDER_TYPE.LANTELIO;
					}
					// On success the session is dropped and the intro scene reloads, so login
					// starts over with the transferred account. Of the failures, only one whose
					// data contains "transfer_unavailable" shows a popup here.
					nativeManager.LantelioTransferAcount(type, (result)=>{
						if(result.IsSuccess)
						{//성공
							Singleton<AppManager>.Instance.UserLogout();
							SceneHelper.LoadScene(SceneMode.Intro);
						}
						else if(result.data.IndexOf("transfer_unavailable") >= 0 )
						{
							UIPopupBase base_error = UIPopupBase.Push(UIPopupPrefab.Ok);
							base_error.PopupText = Singleton<DataManager>.Instance.GetGameText("transfer_unavailable");
							base_error.onPopupMessage = (errBase)=>{
								UIPopupBase.Pop(errBase);	};
						}
					});
				}
			};
		}
		else
		{
			// The saved user id is reset before logout, so the next launch does not reuse it.
			Singleton<AppManager>.Instance.saveUserID = 0;
			Singleton<FGSoundManager>.Instance.StopAll();
			Singleton<AppManager>.Instance.UserLogout();
			SceneHelper.LoadScene(SceneMode.Intro);
		}
	}

	/// <summary>
	/// Public, with no caller in this class; it compares the new text to the stored comment as an
	/// ObscuredString, and unchanged text does nothing.
	/// </summary>
	public void Change_greetings(string _greetings)
	{
		if((CodeStage.AntiCheat.ObscuredTypes.ObscuredString)_greetings != Singleton<AppManager>.Instance.userInfo.todaycomment)
		{
			// Accepts 2 to 25 characters with none of ' " ; : ( ) / - + @ < >. Spaces are allowed,
			// unlike in nicknames. For example, "hi" passes and "a" fails.
			if(!Regex.IsMatch(_greetings, @"^[^'"";:()/\-+@<>]{2,25}$"))
			{
				string msg = Singleton<AppManager>.Instance.GetSystemText("comment_rule_text2");
				UIToastMessage.ShowMessage(msg, UIToastMessage.AlignMode.Bottom, 2);
				// Rejected text is replaced by the stored comment, so the field never keeps an
				// invalid value.
				greetings.value = Singleton<AppManager>.Instance.userInfo.todaycomment;
				return;
			}
			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_nickname_change"), _greetings);
			popup.onPopupMessage = (popupTextBase) =>
			{
				if(UIPopupMsg.Ok == popupTextBase.popupParam.msg)
				{
					Singleton<ApiManager>.Instance.ShowProgress = true;
					StartCoroutine(
						Singleton<ApiManager>.Instance.ApiSetTodayComment(_greetings, (ApiHttpResult result)=>
						{
							// The confirm popup stays open until the server answers, then closes
							// whatever the result.
							UIPopupBase.Pop(popupTextBase);	
							Singleton<ApiManager>.Instance.ShowProgress = false;
							if(result.isHttpStatusError) 
							{
								// Both error paths restore the stored comment; on success the
								// field keeps the typed text.
								greetings.value = Singleton<AppManager>.Instance.userInfo.todaycomment;
								return; 
							}
							
							if(result.isApiError)
							{
								greetings.value = Singleton<AppManager>.Instance.userInfo.todaycomment;
								Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
								return;
							}
						})
					);
				}
				else
				{
					// Cancelling also reverts the field, so it only differs from the stored
					// comment while a request is pending.
					greetings.value = Singleton<AppManager>.Instance.userInfo.todaycomment;
					UIPopupBase.Pop(popupTextBase);
				}
			};
		}
	}
	
	/// <summary>
	/// Builds the nickname popup by hand: it hides the restore button, adds a cancel button from a
	/// prefab on the left and moves OK to the right so the two sit symmetrically at y = -117.
	/// </summary>
	private void NickNameSetting()
	{
		ClickSound();

		UIPopupBase nickname_popup = UIPopupBase.Push("ui_popup_nickname");
		
		nickname_popup.transform.FindChild("btn_restore").gameObject.SetActive(false);
		
		var no_button = ResourceHelper.LoadPrefab("prefabs/Common/Button/btn_pop2_no");
		var no_temp = NGUITools.AddChild(nickname_popup.gameObject, no_button);
		no_temp.transform.localPosition=new Vector3(-115,-117,0);
		var NoEventTrigger = no_temp.AddComponent<UIEventTrigger>();
		NoEventTrigger.onClick.Add(new EventDelegate(nickname_popup.OnPopupCancel));
		NoEventTrigger.onClick.Add(new EventDelegate(ClickSound));
		nickname_popup.transform.FindChild("btn_ok").transform.localPosition = new Vector3(115,-117,0);
		
		UILabel name_label = no_temp.transform.GetChild(0).GetComponent<UILabel>();
		name_label.text = string.Format("{0}", Singleton<DataManager>.Instance.GetGameText("btn_cancel"));
		
		name_label = nickname_popup.transform.FindChild("text").GetComponent<UILabel>();
		// The 8 passed to the info text matches the upper length limit of the regex below.
		name_label.text = string.Format(Singleton<AppManager>.Instance.GetSystemText("nickname_info"), 8);

		nickname_popup.popupTween = UIPopupTween.None;
		nickname_popup.onPopupMessage = (popupBase) => {
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupBase.Pop(popupBase);
				return;
			}

			string nickName = popupBase.PopupText;
			// Nicknames must be 2 to 8 characters with no whitespace and none of the punctuation
			// banned for greetings. For example, "Bob" passes and "Bob Lee" fails on the space.
			if(!Regex.IsMatch(nickName, @"^[^'"";:()/\-+@<>\s]{2,8}$"))
			{
				string msg = Singleton<AppManager>.Instance.GetSystemText("nickname_rule_text2");
				UIToastMessage.ShowMessage(msg, UIToastMessage.AlignMode.Bottom, 2);
				// Returning without popping keeps the nickname popup open so the user can correct
				// the name.
				return;
			}

			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_nickname_change"), nickName);
			popup.onPopupMessage = (popupTextBase) =>
			{
				if(UIPopupMsg.Ok == popupTextBase.popupParam.msg)
				{
					StartCoroutine(
						Singleton<ApiManager>.Instance.ApiSetNickName(nickName, (ApiHttpResult result)=>
						{
							// Only the confirm popup closes on every result; the nickname popup
							// closes only after success, so after an error the user can try again.
							UIPopupBase.Pop(popupTextBase);	
							
							if(result.isHttpStatusError) { return; }
							
							if(result.isApiError)
							{
								Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
								return;
							}
							
							NickNameInit();
							
							UIPopupBase.Pop(popupBase);
						})
					);
				}
				else
				{
					UIPopupBase.Pop(popupTextBase);
				}
			};
		};
	}
	
	/// <summary>
	/// Reads the nickname from the shared user info, so it shows the new name only if that value
	/// already holds it when the API callback runs. Both the profile label and the navigation bar
	/// are updated.
	/// </summary>
	private void NickNameInit()
	{
		nickname.text = string.Format("{0}", Singleton<AppManager>.Instance.userInfo.nickname);
		UIGlobalNavigation.Instance.NickName = Singleton<AppManager>.Instance.userInfo.nickname;
	}

	private void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
	}

	private void OnClickBtnOk()
	{
		ClickSound();
		OnGNBLayerBack();
	}

	private void OnClickUnitSlot(UIUnitSlot item)
	{
		// Empty slots have no character to detail, so clicks on them are ignored.
		if(item.userCharacter == null) return;

		item.ShowUnitDetail(false);
	}
}
