/*
 * Shows one base unit's next over-level: its star row, the material units and coin price read from
 * the over-level table, and a preview of the unit one over-level higher. ApplyMaterialData
 * rebuilds all of it from the base unit and records the first failing check in error_type. Both
 * the button's look and OnClickButtonUpgrade read error_type, so ApplyMaterialData runs after
 * SetBaseUnit and after each successful upgrade. Confirming the upgrade sends the unit's id to the
 * server. The reply updates the base unit, plays the animation or skips to the result popup, and
 * moves the screen to the following over-level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// Over-level screen: one base unit, the material units and coins its next over-level
/// (level_upgrade + 1) takes from ExportUnitOverLevel, and the preview of the unit after it. The
/// upgrade button reflects the first failing check. The server picks and removes the materials.
/// </summary>
public class UIOverLevelUpgrade : UIGNBLayer
{
	/// <summary>
	/// Checks recorded by ApplyMaterialData, in the order the button and OnClickButtonUpgrade test
	/// them; a lack of coins has no value here and is tested separately against game_money each
	/// time.
	/// </summary>
	public enum ErrorType
	{
		None = 0,
		No_BaseUnit,
		No_Material,
		No_Data
	}
	private GameObject prefabSlot;
	private UISprite		ui_atk_type;		// unit base atk type
	private UISprite		btn_upgrade;		// 한계돌파 버튼
	private UILabel			ui_upgrade_coin;	// 소모 코인
	/// <summary>
	/// The three slot arrays run in parallel: index i holds the icon, the have/need label and the
	/// empty marker of material slot i, all found under "mat_amount_0" + (i+1).
	/// </summary>
	private UIUnitSlot[]	matUnit = new UIUnitSlot[AppManager.MaxMaterialUnitSlot];
	private UILabel[]		matUnitCount = new UILabel[AppManager.MaxMaterialUnitSlot];
	private GameObject[]	matEmpty = new GameObject[AppManager.MaxMaterialUnitSlot];

	// current data
	private UIUnitSlot		baseUnit;
	private UIUnitInfo 		afterUnitInfo;
	/// <summary>
	/// Stays 0 when there is no base unit or no table row, so the coin check passes and the button
	/// text then comes from error_type alone.
	/// </summary>
	private int				unit_upgrade_price = 0;
	private ErrorType		error_type = ErrorType.None;
	private UserCharacter	prevUserCharacter;
	private DataManager		dataManager;
	private Transform		trans;

	void Awake()
	{
		dataManager = DataManager.Instance;
		trans = transform;

		prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		btn_upgrade = trans.FindChild("btn_upgrade").GetComponent<UISprite>();
		ui_atk_type = trans.FindChild("ui_unit_base/ui_atk_type").GetComponent<UISprite>();

		GameObject childObject = trans.FindChild("ui_unit_base").gameObject;
		GameObject resultObject = NGUITools.AddChild(childObject, prefabSlot);
		baseUnit = resultObject.GetComponent<UIUnitSlot>();
		baseUnit.name = "baseUnit";
		baseUnit.infoType = UIUnitSlot.InfoType.Level;
		// Tapping the base unit leaves the layer through OnClickUnitIcon; a long press opens its
		// detail.
		baseUnit.onClick = OnClickUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;

		afterUnitInfo = trans.FindChild("ui_unit_info_blue").GetComponent<UIUnitInfo>();

		for( int i=0; i<AppManager.MaxMaterialUnitSlot; i++ )
		{
			Transform materialSprite = trans.FindChild("ui_unit_base/mat_amount_0" + (i+1) );
			resultObject = NGUITools.AddChild(materialSprite.gameObject, prefabSlot);
			matUnit[i] = resultObject.GetComponent<UIUnitSlot>();
			matUnit[i].name = "mat_unit_icon_0" + i;
			matUnit[i].infoType = UIUnitSlot.InfoType.None;

			matUnitCount[i] = materialSprite.FindChild("ui_amount_info/value").GetComponent<UILabel>();
			matEmpty[i] = materialSprite.FindChild("empty").gameObject;
		}

		ui_upgrade_coin = trans.FindChild("ui_unit_base/ui_coin").GetComponent<UILabel>();

		// The screen starts with no base unit and every material slot empty until SetBaseUnit is
		// called.
		baseUnit.SetUserCharacter(null, true);

		for( int i=0; i<matUnit.Length; i++ )
		{
			SetMaterialUnit(i, null, 0,0);
		}
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("overlevel", GNBTitleType.SubTitle);
	}

	public void SetBaseUnit( UserCharacter baseUserCharacter )
	{
		baseUnit.SetUserCharacter(baseUserCharacter, true);
		baseUnit.CheckMaxLevel();

		if (baseUserCharacter != null)
		{
			ui_atk_type.spriteName = baseUserCharacter.GetAttackTypeImgName();
			ui_atk_type.MakePixelPerfect();
		}

		// The base unit is set before this call, since ApplyMaterialData reads it from
		// baseUnit.userCharacter.
		ApplyMaterialData();
	}

	// 재료 및 기본 정보 셋팅하기
	private void ApplyMaterialData()
	{
		// Everything is rebuilt from the base unit on each call, so it can be rerun after a
		// successful over-level to show the next one.
		error_type = ErrorType.None;
		unit_upgrade_price = 0;
		ExportUnitOverLevel exportOverLevel = null;

		for( int i=0; i<matUnit.Length; i++ )
		{
			// Slots are cleared first so that none keeps the unit of the previously shown level.
			SetMaterialUnit(i, null, 0,0);
		}

		if( baseUnit.userCharacter == null )
		{
			error_type = ErrorType.No_BaseUnit;
		}
		else
		{
			UserCharacter baseUserCharacter = baseUnit.userCharacter;
			SetUnitOverLevel();

			// A unit at its maximum over-level has no row for the next level, so it ends up in
			// No_Data as well.
			if( baseUserCharacter.level_upgrade < baseUserCharacter.GetUpgradeLevelCountMax() )
			{
				// The row is looked up by the unit's over-level id and the target level, e.g.
				// level_upgrade 2 reads row 3.
				exportOverLevel = dataManager.GetUnitOverLevel(baseUserCharacter.Origin.overLevelId, baseUserCharacter.level_upgrade + 1);
			}

			if( exportOverLevel == null )	{	error_type = ErrorType.No_Data;	}
			else
			{
				// The preview keeps the player's own unit data with one more over-level.
				ApiUserUnit userUnit = baseUserCharacter.UserUnit.Clone();
				userUnit.level_upgrade = exportOverLevel.level_upgrade;
				UserCharacter upgradeUnit = new UserCharacter(userUnit);
				afterUnitInfo.userCharacter = upgradeUnit;

				unit_upgrade_price = exportOverLevel.price;

				// mat_unit_id and mat_unit_count are parallel, and entry i fills slot i, so a row
				// holds at most MaxMaterialUnitSlot entries; an id of 0 marks an unused slot.
				for( int i=0; i<exportOverLevel.mat_unit_id.Length; i++ )
				{
					int unit_id 	= exportOverLevel.mat_unit_id[i];
					int need_count	= exportOverLevel.mat_unit_count[i];

					if( unit_id == 0 )
					{
						matEmpty[i].SetActive( true );
						matUnit[i].gameObject.SetActive( false );
					}
					else
					{
						matEmpty[i].SetActive( false );
						matUnit[i].gameObject.SetActive( true );
						ExCharacterData exCharacterData = dataManager.GetExportCharacter(unit_id);
						// An unknown material id stops the loop, leaving the later slots cleared,
						// and No_Data replaces any No_Material set by an earlier slot.
						if( exCharacterData == null )	{	error_type = ErrorType.No_Data;		break;	}

						// Counts the player's copies of this unit other than the base unit itself,
						// so the base unit never counts as its own material.
						int hasCount = GetHasUnitList(exCharacterData.char_id).Count;

						SetMaterialUnit(i, new UserCharacter(exCharacterData), hasCount, need_count);

						// E.g. has 1 and needs 3: No_Material is set and the slot label shows 1/3
						// with the owned count in red.
						if( hasCount < need_count )
						{
							error_type = ErrorType.No_Material;
						}
					}
				}
			}
		}

		// 가격
		if( unit_upgrade_price <= (long)AppManager.Instance.userInfo.game_money )
		{
			// Gold when the player can pay, red otherwise; e.g. a price of 5000 with 4000 coins
			// shows red, with group separators from N0.
			ui_upgrade_coin.text = string.Format("[FFD700]{0:N0}", unit_upgrade_price);
		}
		else
		{
			ui_upgrade_coin.text = string.Format("[FF4200]{0:N0}", unit_upgrade_price);
		}

		// 버튼 셋팅
		UILocaleText btn_lb = btn_upgrade.transform.FindChild("Label").GetComponent<UILocaleText>();
		// The listener is set in every state, so a grayed button still answers a tap, with the
		// error popup from OnClickButtonUpgrade.
		FGEventListener.Get(btn_upgrade.gameObject).onClick = OnClickButtonUpgrade;
		// A missing base unit or missing data keeps the normal label and only grays the button.
		if( error_type == ErrorType.No_BaseUnit || error_type == ErrorType.No_Data )
		{
			btn_lb.findKey = "btn_overlevel";
			btn_upgrade.color = Color.gray;
		}
		else if( error_type == ErrorType.No_Material )
		{
			btn_lb.findKey = "insufficient_material";
			btn_upgrade.color = Color.gray;
		}
		else if( unit_upgrade_price > (long)AppManager.Instance.userInfo.game_money )
		{
			btn_lb.findKey = "insufficient_coin";
			btn_upgrade.color = Color.gray;
		}
		else
		{
			btn_lb.findKey = "btn_overlevel";
			btn_upgrade.color = Color.white;
		}
		btn_lb.ApplyLableValue();
	}

	private void SetMaterialUnit( int index, UserCharacter matUserCharacter, int hasCount, int needCount )
	{
		matUnit[index].SetUserCharacter(matUserCharacter, true);
		matUnit[index].onLongClick = OnClickUnitDetail;
		// A null unit hides the count label, so an empty slot shows no have/need text.
		if( matUserCharacter == null )
		{
			matUnitCount[index].gameObject.SetActive( false );
		}
		else
		{
			matUnitCount[index].gameObject.SetActive( true );
			SetMatUnitCount( index, hasCount, needCount );
		}
	}

	private void SetMatUnitCount( int index, int hasCount, int needCount )
	{
		if( hasCount < needCount )
		{
			// E.g. has 1, needs 3 gives "[FF4200]1[-][7E9860]/3[-]": only the owned count turns
			// red.
			matUnitCount[index].text = string.Format("[FF4200]{0}[-][7E9860]/{1}[-]", hasCount, needCount);
		}
		else
		{
			matUnitCount[index].text = string.Format("{0}[7E9860]/{1}", hasCount, needCount);
		}
	}

	private void SetUnitOverLevel()
	{
		int curr_upgrade_level		= baseUnit.userCharacter.level_upgrade;
		int curr_upgrade_level_max	= baseUnit.userCharacter.GetUpgradeLevelCountMax();

		// Inactive stars are included, so stars hidden for a unit with a lower maximum are found
		// and shown again.
		UISprite[] overLevelIcons = trans.FindChild("ui_unit_base/ui_over_level").GetComponentsInChildren<UISprite>(true);
		for( int i=0; i < overLevelIcons.Length; i++ )
		{
			// E.g. level_upgrade 2, maximum 3 and five stars: stars 0 and 1 are on, star 2 is
			// gray, and stars 3 and 4 are hidden.
			if( i < curr_upgrade_level )	{	overLevelIcons[i].spriteName = "star_on";	}
			else							{	overLevelIcons[i].spriteName = "star_g";	}
			overLevelIcons[i].MakePixelPerfect();
			overLevelIcons[i].gameObject.SetActive(i < curr_upgrade_level_max);
		}
	}

	// 기본으로 선택된 유닛 이외의 유닛들을 리턴
	private List<UserCharacter> GetHasUnitList( int characterById )
	{
		List<UserCharacter> unitList = dataManager.GetUserCharacterListById(characterById);
		return unitList.Where(a=>a.uid != baseUnit.userCharacter.uid).ToList();
	}

	/////////////////////////////////////////////////////// event.

	// 메인 유닛 클릭 이벤트
	private void OnClickUnitIcon( UIUnitSlot item )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		OnGNBLayerBack();
	}

	void OnClickUnitDetail( UIUnitSlot item )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		if( item == null )		{	return;	}
		item.ShowUnitDetail(false);
	}

	private void OnClickButtonUpgrade()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		string error_key = null;
		// Same order as the button states, so the popup gives the reason the button shows.
		if( error_type == ErrorType.No_BaseUnit )			{	error_key = "no_target";	}
		else if( error_type == ErrorType.No_Data )			{	error_key = "no_data";	}
		else if( error_type == ErrorType.No_Material )		{	error_key = "overlevel_material_is_low";	}
		else if( unit_upgrade_price > (long)AppManager.Instance.userInfo.game_money )	{	error_key = "coin_is_low";	}

		// A failed check shows an OK-only error popup and stops; the upgrade runs only after the
		// warning popup below is confirmed.
		if( error_key != null )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = error_key;
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}

		UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
		popup.SetButtonType(UIPopupButtonType.OkCancel);
		popup.SetIcon(UIPopupCommonWithIcon.IconType.Warning );
		popup.PopupTextKey = "overlevel_upgrade_msg";
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			if( popupBase.popupParam.msg == UIPopupMsg.Ok )
			{
				ExecuteUpgrade();
			}
			UIPopupBase.Pop(popupBase);
		};
	}

	// 유닛 한계돌파 진행
	private void ExecuteUpgrade()
	{
		// A copy taken before the call, so the animation can show the unit as it was.
		prevUserCharacter = baseUnit.userCharacter.Clone();
		// The progress indicator stays on until ExecuteUpgradeSuccess turns it off.
		ApiManager.Instance.ShowProgress = true;
		if (dataManager.IsTutorialMode)
		{
			// Tutorial mode uses its own request and passes the next tutorial level.
			StartCoroutine(ApiManager.Instance.ApiUnitOverLevelTutorial(baseUnit.userCharacter.UserUnit.unit_oid, (int)AppManager.Instance.userInfo.tutorial_level + 1, ExecuteUpgradeSuccess));
		}
		else
		{
			StartCoroutine(ApiManager.Instance.ApiUnitOverLevel(baseUnit.userCharacter.UserUnit.unit_oid, ExecuteUpgradeSuccess));
		}
	}

	private void ExecuteUpgradeSuccess(ApiHttpResult result, ApiUserUnit unit)
	{
		ApiManager.Instance.ShowProgress = false;
		// On an HTTP failure, tutorial mode retries at once; otherwise nothing is shown here.
		if (result.isHttpStatusError)
		{
			if (dataManager.IsTutorialMode)
			{
				ExecuteUpgrade();
			}
			return;
		}
		if(	result.isApiError )
		{
			// After an API error, the error popup's close decides: tutorial mode retries, other
			// modes reload and leave.
			ApiManager.Instance.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase) {
				if (dataManager.IsTutorialMode)
				{
					ExecuteUpgrade();
				}
				else
				{
					// The unit list is reloaded before leaving, so the previous screen sees server
					// state.
					dataManager.UnitListRefresh(delegate() {
						OnGNBLayerBack();
					});
				}
			});
		}
		// 성공
		else if( result.isSuccess )
		{
			// The over-level wrapper removes the used materials but leaves the base unit, so its
			// new data is applied here.
			dataManager.UpdateUserCharacterUnit(baseUnit.userCharacter, unit);
			baseUnit.ApplyUintData();

			if (AppManager.Instance.OverLevelSkip == true)
			{
				StartCoroutine(OverLevelResultPopup(null));
			}
			else
			{
				// Back key is disabled while the animation plays and re-enabled in
				// OverLevelResultPopup.
				MainGNBScene.IsBackKeyCheck = false;
				UIPopupEnchantAni aniPopup = UIPopupBase.Push("ui_popup_enchant_ani") as UIPopupEnchantAni;
				aniPopup.EVOLUTION_ANI = true;
				List<UserCharacter> material = new List<UserCharacter>();
				// The materials are read from the slots before ApplyMaterialData below clears them
				// for the next level; doing it after would hand the animation an empty list.
				for (int i = 0; i < matUnit.Length; ++ i)
				{
					if( matUnit[i].gameObject.activeSelf && matUnit[i].userCharacter != null )
					{
						material.Add(matUnit[i].userCharacter);
					}
				}
				// The animation gets the unit as it was before the upgrade and the used materials;
				// only an Ok message from it leads on to the result popup.
				aniPopup.SetEnchantUnit(prevUserCharacter, material, null);
				aniPopup.onPopupMessage = delegate(UIPopupBase popupAniBase) {
					if (popupAniBase.popupParam.msg == UIPopupMsg.Ok)
					{
						StartCoroutine(OverLevelResultPopup(popupAniBase));
					}
				};
			}

			// The screen moves on to the unit's next over-level.
			ApplyMaterialData();
			UIGlobalNavigation.Instance.ReloadChangeData();
		}
	}

	private IEnumerator OverLevelResultPopup(UIPopupBase befoPopup = null)
	{
		// Turns the back key back on; in the skip path it was never turned off.
		MainGNBScene.IsBackKeyCheck = true;

		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_OVERLEVEL_RESULT);

		// The result popup opens without a tween over a fully opaque background, and closes itself
		// on any message.
		UIPopupUnitOverLevelIllust popupResult = UIPopupBase.Push("ui_popup_unit_overlevelillust") as UIPopupUnitOverLevelIllust;
		popupResult.popupTween		 = UIPopupTween.None;
		popupResult.BGAlpha			 = 1.0f;
		popupResult.SetUsercharacter( baseUnit.userCharacter );
		popupResult.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
		};

		// The animation popup, when there is one, is closed a tenth of a second later, once the
		// result popup is in place above it.
		yield return new WaitForSeconds(0.1f);

		if( befoPopup != null )		{	UIPopupBase.Pop(befoPopup);		}
	}
}
