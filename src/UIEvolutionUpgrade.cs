/*
 * Drives the unit evolution screen: a chosen base unit, the evolution entry looked up for it, a
 * preview of the evolved unit, and up to AppManager.MaxMaterialUnitSlot material slots showing
 * owned versus needed counts. SetBaseUnit is the entry point; it resolves the evolution entry and
 * preview, then ApplyMaterialData rebuilds the slots, error_type, the price label and the button
 * state from scratch. A confirmed click sends the evolution request, and the reply handler plays
 * an animation or skips to the result illustration. The shared fields exportEvolution,
 * exCharacterData and error_type must be set by SetBaseUnit before ApplyMaterialData and the click
 * handler read them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class UIEvolutionUpgrade : UIGNBLayer
{
	/// <summary>
	/// Reasons the evolution cannot proceed, recomputed on every ApplyMaterialData call and read
	/// again by the click handler.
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
	private UISprite		btn_upgrade;		// 진화하기 버튼
	private UILabel			ui_upgrade_coin;	// 업그레이드 소모 코인
	/// <summary>
	/// The three material arrays are parallel: index i is one slot's icon, its count label and its
	/// empty marker.
	/// </summary>
	private UIUnitSlot[]	matUnit = new UIUnitSlot[AppManager.MaxMaterialUnitSlot];
	private UILabel[]		matUnitCount = new UILabel[AppManager.MaxMaterialUnitSlot];
	private GameObject[]	matEmpty = new GameObject[AppManager.MaxMaterialUnitSlot];

	[SerializeField]
	private List<UserCharacter>	matDeleteUnitList = new List<UserCharacter>();

	// current data
	private UIUnitSlot		baseUnit;
	private UIUnitInfo 		afterUnitInfo;
	private ExCharacterData exCharacterData;
	private int				unit_upgrade_price = 0;
	private ErrorType		error_type = ErrorType.None;
	private ExportUnitEvolution exportEvolution;
	/// <summary>
	/// Snapshot of the base unit taken before the request, so the animation can show the unit as it
	/// was before evolving.
	/// </summary>
	private UserCharacter	prevUserCharacter;
	private DataManager		dataManager;
	private Transform		trans;
	
	void Awake()
	{
		dataManager = DataManager.Instance;
		trans = transform;
		
		// Builds the base slot and every material slot from one shared slot prefab.
		prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		btn_upgrade = trans.transform.FindChild("btn_upgrade").GetComponent<UISprite>();
		ui_atk_type = trans.FindChild("ui_unit_base/ui_atk_type").GetComponent<UISprite>();
		
		GameObject childObject = trans.FindChild("ui_unit_base").gameObject;
		GameObject resultObject = NGUITools.AddChild(childObject, prefabSlot);
		baseUnit = resultObject.GetComponent<UIUnitSlot>();
		baseUnit.name = "baseUnit";
		baseUnit.infoType = UIUnitSlot.InfoType.Level;
		baseUnit.onClick = OnClickUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;
		
		UISprite uiInfoBar = baseUnit.transform.FindChild("ui_slot_frame/ui_info_bar").GetComponent<UISprite>();
		uiInfoBar.spriteName = "info-bar_g";
		
		afterUnitInfo = trans.FindChild("ui_unit_info_blue").GetComponent<UIUnitInfo>();
		
		for( int i=0; i<AppManager.MaxMaterialUnitSlot; i++ )
		{
			// Container paths are numbered from 1 (mat_amount_01) while the created icons are
			// named from 0 (mat_unit_icon_00).
			Transform materialSprite = trans.FindChild("ui_unit_base/mat_amount_0" + (i+1) );
			resultObject = NGUITools.AddChild(materialSprite.gameObject, prefabSlot);
			matUnit[i] = resultObject.GetComponent<UIUnitSlot>();
			matUnit[i].name = "mat_unit_icon_0" + i;
			matUnit[i].infoType = UIUnitSlot.InfoType.None;
			
			matUnitCount[i] = materialSprite.FindChild("ui_amount_info/value").GetComponent<UILabel>();
			matEmpty[i] = materialSprite.FindChild("empty").gameObject;
		}
		
		ui_upgrade_coin = trans.FindChild("ui_unit_base/ui_coin").GetComponent<UILabel>();

		// Starts blank: no base unit and every material slot cleared, until SetBaseUnit is called.
		baseUnit.SetUserCharacter(null, true);
		
		for( int i=0; i<matUnit.Length; i++ )
		{
			SetMaterialUnit(i, null, 0,0);
		}
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("evolution", GNBTitleType.SubTitle);
	}
	// 재료 및 기본 정보 셋팅하기
	private void ApplyMaterialData()
	{
		// Clears everything first, so slots left over from an earlier base unit never remain
		// visible.
		error_type = ErrorType.None;
		unit_upgrade_price = 0;
		matDeleteUnitList.Clear();
		
		for( int i=0; i<matUnit.Length; i++ )
		{
			SetMaterialUnit(i, null, 0,0);
		}

		if( baseUnit.userCharacter == null )
		{
			error_type = ErrorType.No_BaseUnit;
		}
		else
		{
			// Within this else the base unit is non-null, so exportEvolution here depends only on
			// the base unit's evolution_id lookup.
			if( exportEvolution == null )	{	error_type = ErrorType.No_Data;	}
			else
			{
				SetUpgradeInfo(exCharacterData);
				if( exCharacterData == null )	{	error_type = ErrorType.No_Data;	}
				else
				{
					// Upgrade 가격
					unit_upgrade_price = exportEvolution.price;
					
					// mat_unit_id and mat_unit_count are read as parallel arrays, and their length
					// must not exceed the slot count or matEmpty[i] goes out of range.
					for( int i=0; i<exportEvolution.mat_unit_id.Length; i++ )
					{
						int unit_id 	= exportEvolution.mat_unit_id[i];
						int need_count	= exportEvolution.mat_unit_count[i];
						
						// An id of 0 marks an unused slot, which shows the empty marker instead of
						// an icon.
						if( unit_id == 0 )
						{
							matEmpty[i].SetActive( true );
							matUnit[i].gameObject.SetActive( false );
						}
						else
						{
							matEmpty[i].SetActive( false );
							// This local shadows the field of the same name and holds the
							// material's data, not the evolved unit's.
							ExCharacterData exCharacterData = dataManager.GetExportCharacter(unit_id);
							// Stops at the first material with no data; later slots keep the
							// cleared state set above.
							if( exCharacterData == null )	{	error_type = ErrorType.No_Data;		break;	}
							
							// OID 리스트
							List<UserCharacter> hasUnitList = GetHasUnitList(exCharacterData.char_id);
							int hasCount = hasUnitList.Count;
							
							// The slot shows a new character built from the material's data, not
							// one of the owned copies; its label compares owned with needed.
							SetMaterialUnit(i, new UserCharacter(exCharacterData), hasCount, need_count);
							
							// 실제 진화에 사용될 리스트 입력
							matDeleteUnitList.AddRange( hasUnitList.Take(need_count) );
							
							if( hasCount < need_count )
							{
								error_type = ErrorType.No_Material;
							}
						}
					}
				}
			}
		}
		
		// 진화 가격
		if( unit_upgrade_price <= (long)AppManager.Instance.userInfo.game_money )
		{
			// Gold when affordable, orange-red otherwise; N0 adds group separators, so 12500 shows
			// as 12,500.
			ui_upgrade_coin.text = string.Format("[FFD700]{0:N0}", unit_upgrade_price);
		}
		else
		{
			ui_upgrade_coin.text = string.Format("[FF4200]{0:N0}", unit_upgrade_price);
		}
		
		// 진화 버튼 셋팅
		UILocaleText btn_lb = btn_upgrade.transform.FindChild("Label").GetComponent<UILocaleText>();
		// 베이스 유닛 없음
		if( error_type == ErrorType.No_BaseUnit )	
		{	
			btn_lb.findKey = "btn_evolution";
			btn_upgrade.color = Color.gray;
		}
		else if( error_type == ErrorType.No_Data )	
		{	
			btn_lb.findKey = "btn_evolution";
			btn_upgrade.color = Color.gray;
		}
		// 레벨 부족
		else if( !baseUnit.userCharacter.isMaxLevel() )	
		{
			btn_lb.findKey = "insufficient_level";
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
		else if( !baseUnit.userCharacter.IsTargetEvolution() )		
		{	
			btn_lb.findKey = "insufficient_level";
			btn_upgrade.color = Color.gray;
		}
		else
		{
			btn_lb.findKey = "btn_evolution";
			// 진화하기 버튼 이벤트 리스너
			FGEventListener.Get(btn_upgrade.gameObject).onClick = OnClickButtonUpgrade;
		}
		// Refreshes the label so the key chosen above takes effect.
		btn_lb.ApplyLableValue();
	}
	
	public void SetBaseUnit( UserCharacter baseUserCharacter )
	{
		baseUnit.SetUserCharacter(baseUserCharacter, true);
		baseUnit.CheckMaxLevel();
		
		// 진화 대상 유닛 갱신
		if (baseUserCharacter == null)
		{
			exportEvolution = null;
		}
		else
		{
			ui_atk_type.spriteName = baseUserCharacter.GetAttackTypeImgName();
			ui_atk_type.MakePixelPerfect();
			// A null base unit clears exportEvolution, so the block below only runs with a
			// non-null base unit.
			exportEvolution = dataManager.GetUnitEvolution(baseUserCharacter.Origin.evolution_id);
		}
		if (exportEvolution != null)
		{
			exCharacterData = dataManager.GetExportCharacter(exportEvolution.evo_unit_id);
			UserCharacter upgradeUnit = new UserCharacter(exCharacterData);
			// Builds the preview from a copy of the base unit's record with the evolved unit id,
			// zero experience and zero upgrade level, so afterUnitInfo shows the result at its
			// starting state.
			ApiUserUnit userUnit = baseUserCharacter.UserUnit.Clone();
			userUnit.unit_id = exportEvolution.evo_unit_id;
			userUnit.unit_total_exp = 0;
			userUnit.level_upgrade = 0;
			upgradeUnit.SetApiUserUnit(userUnit);
			afterUnitInfo.userCharacter = upgradeUnit;
		}
		
		ApplyMaterialData();
	}
	
	private void SetUpgradeInfo( ExCharacterData userCharacterData )
	{
		// Reads the evolved unit's base stats and adds the level 1 stats for its grade and job;
		// the level entry's distance is what gets added to speed.
		if(null == userCharacterData)	{	return;	}
		
		int attack = userCharacterData.characterStat.attack;
		int hp = userCharacterData.characterStat.hp;
		int speed = userCharacterData.characterStat.speed;
		ExportUnitLevelStat levelStatus = dataManager.GetUnitLevelStat(1, userCharacterData.grade, userCharacterData.job);
		if(null != levelStatus)
		{
			attack += levelStatus.attack;
			hp += levelStatus.hp;
			speed += levelStatus.distance;
		}
	}
	
	private void SetMaterialUnit( int index, UserCharacter matUserCharacter, int hasCount, int needCount )
	{
		// A null character clears the slot icon and hides the count label.
		matUnit[index].SetUserCharacter(matUserCharacter, true);
		matUnit[index].onLongClick = OnClickUnitDetail;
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
	
	// 메인 유닛 클릭 이벤트
	private void OnClickUnitIcon( UIUnitSlot item )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		// Tapping the base unit leaves this layer instead of opening a picker here.
		OnGNBLayerBack();
	}	
	
	void OnClickUnitDetail( UIUnitSlot item )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		if( item == null )		{	return;	}
		item.ShowUnitDetail(false);
	}

	private void SetMatUnitCount( int index, int hasCount, int needCount )
	{
		if( hasCount < needCount )
		{
			// NGUI colour tags: owned in orange-red when short, e.g. 1/2; [-] closes each colour.
			matUnitCount[index].text = string.Format("[FF4200]{0}[-][7E9860]/{1}[-]", hasCount, needCount);
		}
		else
		{
			matUnitCount[index].text = string.Format("{0}[7E9860]/{1}", hasCount, needCount);
		}
	}
	
	private void SetUnitOverLevel()
	{
		// Example: level_upgrade 2, max 3 and 5 icons gives icons 0 and 1 star_on, 2 to 4 star_g,
		// and only icons 0 to 2 visible.
		int curr_upgrade_level		= baseUnit.userCharacter.level_upgrade;
		int curr_upgrade_level_max	= baseUnit.userCharacter.GetUpgradeLevelCountMax();
		
		// The true argument also collects inactive icons, so ones hidden earlier can be shown
		// again.
		UISprite[] overLevelIcons = trans.FindChild("ui_unit_base/ui_over_level").GetComponentsInChildren<UISprite>(true);
		for( int i=0; i < overLevelIcons.Length; i++ )
		{
			if( i < curr_upgrade_level )	{	overLevelIcons[i].spriteName = "star_on";	}
			else							{	overLevelIcons[i].spriteName = "star_g";	}
			overLevelIcons[i].MakePixelPerfect();
			overLevelIcons[i].gameObject.SetActive(i < curr_upgrade_level_max);
		}
	}
	
	// 기본으로 선택된 유닛 이외의 유닛들을 리턴
	private List<UserCharacter> GetHasUnitList( int characterById )
	{
		List<UserCharacter> enchantUnitList = Singleton<DataManager>.Instance.GetUserCharacterListById(characterById);
		// Leaves out the base unit itself by uid, so it is never counted or consumed as its own
		// material.
		return enchantUnitList.Where(a=>a.uid != baseUnit.userCharacter.uid).ToList();
	}

	/////////////////////////////////////////////////////// event.
	
	private void OnClickButtonUpgrade()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// Each failure pushes an error popup with its own text key; the checks run in nearly the
		// same order as in ApplyMaterialData, but material comes before level here.
		if( error_type == ErrorType.No_BaseUnit )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = "no_target";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		else if( error_type == ErrorType.No_Data )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = "no_data";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		else if( error_type == ErrorType.No_Material  )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = "evolution_material_is_low";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		else if( !baseUnit.userCharacter.isMaxLevel() )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = "level_is_low";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		else if(	unit_upgrade_price > (long)AppManager.Instance.userInfo.game_money )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = "coin_is_low";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		else if(	!baseUnit.userCharacter.IsTargetEvolution() )
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.Ok);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr );
			errPopup.PopupTextKey = "bad_condition";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		else
		{
			UIPopupCommonWithIcon errPopup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			errPopup.SetButtonType(UIPopupButtonType.OkCancel);
			errPopup.SetIcon(UIPopupCommonWithIcon.IconType.Warning );
			errPopup.PopupTextKey = "evolution_upgrade_msg";
			errPopup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				// A message value of 0 from the OkCancel popup runs the upgrade; either way the
				// popup is then closed.
				if( (int) popupBase.popupParam.msg == 0 )
				{
					ExecuteUpgrade();
				}
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
	}

	// 유닛 진화 진행
	private void ExecuteUpgrade()
	{
		// Taken before the request, because the base unit is updated once the reply succeeds.
		prevUserCharacter = baseUnit.userCharacter.Clone();
		if (Singleton<DataManager>.Instance.IsTutorialMode)
		{
			ApiManager.Instance.ShowProgress = true;
			// Tutorial mode uses a separate call that also sends the next tutorial level.
			StartCoroutine(ApiManager.Instance.ApiUnitEvolutionTutorial(baseUnit.userCharacter.UserUnit.unit_oid, (int)AppManager.Instance.userInfo.tutorial_level + 1,
				delegate(ApiHttpResult result, ApiUserUnit unit) {
				ApiManager.Instance.ShowProgress = false;
				ExecuteUpgradeSuccess(result, unit);
			}));
		}
		else
		{
			ApiManager.Instance.ShowProgress = true;
			StartCoroutine(ApiManager.Instance.ApiUnitEvolution(baseUnit.userCharacter.UserUnit.unit_oid, delegate(ApiHttpResult result, ApiUserUnit unit) {
				ApiManager.Instance.ShowProgress = false;
				ExecuteUpgradeSuccess(result, unit);
			}));
		}
	}

	private void ExecuteUpgradeSuccess(ApiHttpResult result, ApiUserUnit unit)
	{
		// An HTTP status error retries at once in tutorial mode and otherwise returns with nothing
		// shown or refreshed.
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
			ApiManager.Instance.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase) {
				// 튜토리얼이면 다시 시도
				if (dataManager.IsTutorialMode)
				{
					ExecuteUpgrade();
				}
				else
				{
					// Outside the tutorial, an API error reloads the unit list and then leaves the
					// layer.
					dataManager.UnitListRefresh(delegate() {
						OnGNBLayerBack();
					});
				}
			});
		}
		// 성공
		else if( result.isSuccess )
		{
			// Updates the base slot from the reply before any popup reads it.
			baseUnit.ApplyUintData();
			if (AppManager.Instance.EvolutionSkip == true)
			{
				StartCoroutine(EvolutionResultPopup(null));
			}
			else
			{
				// Turns back-key handling off while the animation plays; EvolutionResultPopup
				// turns it on again.
				MainGNBScene.IsBackKeyCheck = false;
				UIPopupEnchantAni aniPopup = UIPopupBase.Push("ui_popup_enchant_ani") as UIPopupEnchantAni;
				aniPopup.EVOLUTION_ANI = true;
				List<UserCharacter> material = new List<UserCharacter>();
				// Materials passed to the animation are the slot icons, one per used slot, not the
				// consumed copies.
				for (int i = 0; i < matUnit.Length; ++ i)
				{
					if( matUnit[i].userCharacter != null )
					{
						material.Add(matUnit[i].userCharacter);
					}
				}
				aniPopup.SetEnchantUnit(prevUserCharacter, material,null);
				aniPopup.onPopupMessage = delegate(UIPopupBase popupAniBase) {
					if ((int)popupAniBase.popupParam.msg == 0)
					{
						StartCoroutine(EvolutionResultPopup(popupAniBase));
					}
				};
			}

			// 재료 셋팅 갱신하기
			ApplyMaterialData();
			UIGlobalNavigation.Instance.ReloadChangeData();
		}
	}

	private IEnumerator EvolutionResultPopup(UIPopupBase befoPopup = null)
	{
		MainGNBScene.IsBackKeyCheck = true;
		
		// Shows the preview unit built in SetBaseUnit as the result.
		UIPopupUnitEvolutionIllust	popupResult = UIPopupBase.Push("ui_popup_unit_evolutionillust") as UIPopupUnitEvolutionIllust;
		popupResult.popupTween		 = UIPopupTween.None;
		popupResult.BGAlpha			 = 1.0f;
		popupResult.SetUserCharacter( afterUnitInfo.userCharacter );
		popupResult.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			// Closing the result popup also leaves this layer.
			UIPopupBase.Pop(popupBase);
			
			// 진화결과 메세지를 보고나면 이전의 UI로 이동한다.
			OnGNBLayerBack();
		};

		// Waits briefly so the result popup is in place before the animation popup beneath it is
		// removed; with the skip option there is none to remove.
		yield return new WaitForSeconds(0.1f);
		
		if( befoPopup != null )		{	UIPopupBase.Pop(befoPopup);		}
	}
}
