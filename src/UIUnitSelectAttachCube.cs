/*
 * Lists the units that can take a cube and attaches the cube the player chose earlier to the unit
 * they tap. Before any slot is clicked, SetCubeData must have supplied the selected cube and both
 * scroll positions, because the click and equip paths read selectCubeData. A tap opens a
 * comparison popup. Ok then asks for a yes/no confirmation if the unit already carries a cube, and
 * then runs the equip API call in a coroutine. The result opens either an equip popup or an error
 * popup, and each of these leads back to the cube list layer. Going back hands the cube and the
 * scroll positions to the cube list so it can restore its view.
 */
using UnityEngine;

/// <summary>
/// 큐브 장착 유닛 선택
/// </summary>
public class UIUnitSelectAttachCube : UIUnitList 
{
	//큐브 목록에서 선택한 큐브의 정보
	ApiCubeData selectCubeData;

	//선택한 큐브와 유닛 리스트의 이전 스크롤 위치
	private float saveCubeListPosition = 0;
	/// <summary>
	/// A value of 0 means no position was saved, so LoadUnitList keeps the scroll position the base
	/// class sets.
	/// </summary>
	private float saveUnitListPosition = 0;

	protected override void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
		OnlyCubeAbleUnit();
	}

	protected override void LoadUnitList()
	{
		base.LoadUnitList();
		// A saved position of exactly 0 cannot be told apart from no saved position, so in that
		// case no scroll is applied.
		if( saveUnitListPosition != 0)
			SetScrollPosition(saveUnitListPosition);
	}

	protected override GameObject OnMakeReuseCellUnitSlot( GameObject reuseCell, int index)
	{
		UIUnitSlot unitslot = GetUnitSlot(reuseCell);

		unitslot.onClick = OnClickUnitSlot;

		unitslot.onLongClick = OnLongClickUnitSlot;

		unitslot.sortInfoType = UIPopupUnitSort.SortMode;
		// Cells are reused, so each call rebinds the click handlers and the data for the row at
		// index.
		unitslot.SetUserCharacter(UnitListData[index]);

		return unitslot.gameObject;
	}

	protected override void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		UIPopupCubeCompare popupCube = UIPopupBase.Push("ui_popup_cube_compare") as UIPopupCubeCompare;
		popupCube.BGAlpha = 0.9f;
		popupCube.popupTween = UIPopupTween.Tween;
		// Compares the unit's current cube skill with the selected cube's skill. CubeSkillData can
		// be null when the unit has no cube.
		popupCube.SetCubeSlot(item.userCharacter.CubeSkillData, selectCubeData.CubeSkill);
		// The popup is popped whatever the message is; only Ok goes on to CheckChangeCube.
		popupCube.onPopupMessage = (popupBase) => 
		{
			if(popupCube.popupParam.msg == UIPopupMsg.Ok)
			{
				CheckChangeCube(item);
			}
			UIPopupBase.Pop(popupBase);
		};
	}

	private void CheckChangeCube(UIUnitSlot item)
	{
		// A unit counts as already holding a cube only if it has a nonzero cube id and also has
		// skill data. Otherwise the equip call runs at once, with no confirmation.
		if(item.userCharacter.skillCube != 0 && item.userCharacter.CubeSkillData != null)
		{
			UIPopupBase popupCation = UIPopupBase.Push("ui_popup_OkCancel");
			popupCation.popupTween = UIPopupTween.Tween;
			popupCation.PopupTitleKey = "Text_Attach_Cube";
			popupCation.PopupTextKey = "Text_ReattachCube_Confirm";

			// Relabels the buttons of the generic OkCancel popup to yes/no. The child paths must
			// match that prefab or FindChild returns null.
			UILocaleText okText = popupCation.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
			okText.findKey = "btn_yes";
			okText.ApplyLableValue();

			UILocaleText cancelText = popupCation.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
			cancelText.findKey = "btn_no";
			cancelText.ApplyLableValue();

			popupCation.onPopupMessage = (popupBase) => 
			{
				if(popupCation.popupParam.msg == UIPopupMsg.Ok)
				{
					ExcuteCubeEquip(item);
				}
				UIPopupBase.Pop(popupBase);
			};
		}
		else
		{
			ExcuteCubeEquip(item);
		}
	}

	void ExcuteCubeEquip(UIUnitSlot baseUnit)
	{
		// The progress indicator stays up until the API callback hides it, and the callback hides
		// it before looking at the result.
		Singleton<ApiManager>.Instance.ShowProgress = true;
		// Sends the selected cube's id together with the tapped unit's oid.
		StartCoroutine(Singleton<ApiManager>.Instance.ApiCubeEquip(this.selectCubeData.cube_id, baseUnit.userCharacter.UserUnit.unit_oid,(result) => 
                                                                {
															Singleton<ApiManager>.Instance.ShowProgress = false;
															SetCubeItem(result, baseUnit.userCharacter);
			                                                    }));
	}
		 
	void SetCubeItem(ApiHttpResult result, UserCharacter baseUsercharacter)
	{
		// An HTTP status error ends here with no further UI; the progress indicator is already
		// hidden.
		if (result.isHttpStatusError)
		{
			return;
		}
		
		if (result.isApiError)
		{
			// After the error popup closes, the unit list is refreshed first and the cube list
			// only in its callback, so they run in that order. Then the view returns to the cube
			// list layer.
			Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
                                                             {
				                                                                    Singleton<DataManager>.Instance.UnitListRefresh(()=> {
					                                                                                                   Singleton<DataManager>.Instance.CubeListRefresh(()=>{
						                                                                                                                                UIUnitCubeList cubeListScene = (UIUnitCubeList)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_CubeList);
                                                                         });
                                                                });
			});
			return;
		}
		
		// On success an equip popup opens. Ok returns to the cube list; any other message just
		// closes the popup and stays on this list.
		if (result.isSuccess) 
		{
			UIPopupCubeEquip equip = UIPopupBase.Push("ui_popup_cube_equip") as UIPopupCubeEquip;
			equip.BGAlpha = 0;
			equip.SetCubeEquip(baseUsercharacter, this.selectCubeData.CubeSkill);
			equip.popupTween = UIPopupTween.None;
			equip.PopupTitleKey = "Text_Received_Lucksphere";
			equip.onPopupMessage = (popupBase) =>
            {
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					UIUnitCubeList cubeListScene = (UIUnitCubeList)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_CubeList);
				}
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	public void SetCubeData(ApiCubeData _cubeData, float _cubeListPosition, float _unitListPosition)
	{
		selectCubeData = _cubeData;
		saveCubeListPosition = _cubeListPosition;
		saveUnitListPosition = _unitListPosition;
	}

	/// <summary>
	/// The previous layer is cast to UIUnitCubeList, so this screen must be reached from the cube
	/// list. The live scroll position is passed rather than the saved one, so the list reopens
	/// where the player left it.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UIUnitCubeList cubeListScene = (UIUnitCubeList)base.OnGNBLayerBack();
		cubeListScene.SetCubeData(selectCubeData, saveCubeListPosition, GetScrollPosition());
		return cubeListScene;
	}
}
