/*
 * Cube screen with two tabs: pieces and owned cubes. IS_CATEGORY_CUBE picks the tab, and switching
 * tabs rebuilds the layout, the bottom panel and the grid in that order. UIGridReuse recycles
 * cells through OnMakeReuseCellCube or OnMakeReuseCellPiece. Picking a cube stores it in
 * SelectCubeData and fills the bottom panel, whose decomposition and upgrade buttons open popup
 * chains that end by reloading the list. saveListPosition and saveUnitListPosition carry scroll
 * offsets to the attach layer and back through SetCubeData, and OnStart reapplies a non-zero list
 * offset.
 */
using UnityEngine;
using System.Collections.Generic;

using GameDataContainer;
using GameDataContainer.Api;
using GameDataEnum;

using static SpriteNameHelper;
using LocaleHelper;

public class UIUnitCubeList : UIUnitList
{
	private GameObject pieceObj;
	private GameObject cubeObj;
	private List<ApiCubeData> cubeList;
	private List<ExCubePiece> pieceList;
	private ApiCubeData SelectCubeData;

    /// <summary>
    /// This is the cell currently highlighted, so the next click can clear its select icon.
    /// </summary>
    private UIUnitCubeItem befoClickCubeItem;
	private float saveListPosition = 0;
    private float saveUnitListPosition;

	private bool IS_CATEGORY_CUBE = false;

	private UIGridReuse contents;
	private GameObject ui_cube_bottom;
	private GameObject ui_decomposition;
	private GameObject ui_upgrade;

	private GameObject select_cube_text;
	private UILabel main_dec;
	private UIUnitCubeItem bottomCubeItem;

	/// <summary>
	/// Holds one sub-option row: a lock object and an open object whose stat and value labels sit
	/// under the open object.
	/// </summary>
	private class SubOption
	{
		public GameObject lock_obj;
		public GameObject open_obj;
		public UILabel stat;
		public UILabel value;
	}

	private List<SubOption> subList;

	/// <summary>
	/// Index 0 is the piece tab and index 1 is the cube tab, in both arrays.
	/// </summary>
	private UILabel[] btnsLabel=new UILabel[2];
	private UISprite[] btnsIcon = new UISprite[2];

	protected override void OnAwake()
	{
		base.OnAwake();

		pieceObj = ResourceHelper.LoadPrefab ("prefabs/Unit/ui_cube_piece");
		cubeObj = ResourceHelper.LoadPrefab ("prefabs/GNBUnit/cubeItem");

		ui_cube_bottom = trans_root.Find ("ui_cube_bottom").gameObject;
		ui_decomposition = ui_cube_bottom.transform.Find ("ui_decomposition").gameObject;
		ui_upgrade = ui_cube_bottom.transform.Find ("ui_upgrade").gameObject;
		UIEventListener.Get (ui_decomposition).onClick = OnClickBtnDecomposition;
		UIEventListener.Get (ui_upgrade).onClick = OnClickBtnUpgrade;

		select_cube_text = ui_cube_bottom.transform.Find ("select_cube").gameObject;
		main_dec = ui_cube_bottom.transform.Find ("main_dec").GetComponent<UILabel>();

		// A standalone cube cell under slot_position that mirrors the selected cube in the bottom
		// panel, with its highlight off.
		GameObject unitObj = GameObject.Instantiate(cubeObj);
		bottomCubeItem = unitObj.GetComponent<UIUnitCubeItem> ();
		bottomCubeItem.transform.parent = ui_cube_bottom.transform.FindChild ("slot_position");
		bottomCubeItem.transform.localPosition = Vector3.zero;
		bottomCubeItem.transform.localScale = Vector3.one;
		bottomCubeItem.ShowSelectIcon = false;

		subList = new List<SubOption> ();
		Transform sub_dec = ui_cube_bottom.transform.Find ("sub_dec");
		// Rows are found by zero-padded child names, so sub_dec's children must be named 00, 01
		// and so on in sequence. Example: i = 3 looks up "03/lock" and "03/open".
		for (int i = 0; i < sub_dec.childCount; i++)
		{
			SubOption op = new SubOption ();

			op.lock_obj = sub_dec.FindChild (string.Format ("{0:00}/lock", i)).gameObject;
			op.open_obj = sub_dec.FindChild (string.Format ("{0:00}/open", i)).gameObject;
			op.stat = op.open_obj.transform.FindChild ("stat").GetComponent<UILabel> ();
			op.value = op.open_obj.transform.FindChild ("value").GetComponent<UILabel> ();

			subList.Add (op);
		}

		contents = trans_root.FindChild ("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

		btnsLabel[0] = trans_root.FindChild("ui_category/piece").GetComponent<UILabel>();
		btnsLabel[1] = trans_root.FindChild("ui_category/cube").GetComponent<UILabel>();		

		btnsIcon[0] = btnsLabel [0].transform.FindChild ("btn_piece").GetComponent<UISprite> ();
		btnsIcon[1] = btnsLabel [1].transform.FindChild ("btn_cube").GetComponent<UISprite> ();

		UIEventListener.Get(btnsLabel[0].gameObject).onClick = OnClickListType;
		UIEventListener.Get(btnsLabel[1].gameObject).onClick = OnClickListType;

		// The piece list is fetched only once, so the piece grid size stays fixed for the life of
		// this layer.
		pieceList = Singleton<DataManager>.Instance.GetCubePieceDataList ();

		SetEnableAmount (false);

		InitGridList ();
	}

	/// <summary>
	/// Resets the scroll offset and clears the grid on every tab change.
	/// </summary>
	private void InitGridList()
	{
		saveListPosition = 0;
		ClearUnitList ();
		
		// The piece tab uses a 640x780 scroll area with 156x128 cells and drops any cube
		// selection. The cube tab uses 640x580 with 150x150 cells, and the bottom panel is shown
		// only on that tab.
		if (IS_CATEGORY_CUBE == false)
		{
			SetReSizeScroll (640, 780);
			SetReContentsSize (156, 128);
			SelectCubeData = null;
            befoClickCubeItem = null;
		}
		else
		{
			SetReSizeScroll (640, 580);
			SetReContentsSize (150, 150);			
		}
		ui_cube_bottom.SetActive (IS_CATEGORY_CUBE);
	}

	protected override void OnStart ()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("text_cube_list", GNBTitleType.SubTitle);
		LoadUnitList ();
		if (saveListPosition != 0)
		{
			SetScrollPosition (saveListPosition);
		}
	}

	protected override void OnDestroy ()
	{
	}

	private GameObject OnMakeReuseCellCube (GameObject reuseCell, int index)
	{
		// A new cell gets UIDragScrollView so that dragging on it scrolls the list. A recycled
		// cell is only rebound, and its highlight is cleared.
		if(reuseCell == null)
		{
			reuseCell = GameObject.Instantiate(cubeObj);
			reuseCell.AddComponent<UIDragScrollView>();
		}

		UIUnitCubeItem item = reuseCell.GetComponent<UIUnitCubeItem>();
		item.CubeData = cubeList[index];
		item.onClick = OnClickCubeItem;
		item.ShowSelectIcon = false;

		return reuseCell;
	}

	private GameObject OnMakeReuseCellPiece(GameObject reuseCell, int index)
	{
		if(reuseCell == null)
		{
			reuseCell = GameObject.Instantiate(pieceObj);
		}

		UIUnitPieceItem item = reuseCell.GetComponent<UIUnitPieceItem>();
		item.onClick = OnClickPieceItem;

		ApiPieceData pieceData = new ApiPieceData();
		// Indices map four grades per element. Example: index 6 gives element 6/4+1 = 2 and grade
		// 6%4+1 = 3.
		pieceData.element = (CubeElement)(index / 4 + 1);
		pieceData.grade = (CharacterGrade)(index % 4 + 1);
		pieceData.value = UnityEngine.Random.Range (0, 60);

		item.SetPieceData(pieceData, true);

		return reuseCell;
	}

	// 큐브 눌렀을때
	private void OnClickCubeItem(UIUnitCubeItem item)
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

		// Clicking the already highlighted cell keeps it lit, and a different cell takes the
		// highlight from the previous one.
		item.ShowSelectIcon = true;
		if (befoClickCubeItem != null)
		{
			if (befoClickCubeItem != item)
			{
				befoClickCubeItem.ShowSelectIcon = false;
			}
		}
		befoClickCubeItem = item;

		if (SelectCubeData != item.CubeData)
		{
			SelectCubeData = item.CubeData;
		}
		
		SetCubeBottomInfo ();
		// The scroll offset is saved on each selection so it can be handed to the attach layer.
		saveListPosition = GetScrollPosition();
	}

	private void SetCubeBottomInfo()
	{
		if (IS_CATEGORY_CUBE)
		{
			// With a selection, the action buttons, description and mirror cell are shown and
			// every sub-option row shows as locked. Without one, only the select prompt shows and
			// the rows are fully hidden.
			bool show = SelectCubeData != null;

			ui_decomposition.SetActive (show);
			ui_upgrade.SetActive (show);
			select_cube_text.SetActive (!show);
			main_dec.gameObject.SetActive (show);
			bottomCubeItem.gameObject.SetActive (show);

			if (show)
			{
				bottomCubeItem.CubeData = SelectCubeData;
				for (int i = 0; i < subList.Count; i++)
				{
					subList [i].lock_obj.SetActive (true);
					subList [i].open_obj.SetActive (false);
				}
			}
			else
			{
				for (int i = 0; i < subList.Count; i++)
				{
					subList [i].lock_obj.SetActive (false);
					subList [i].open_obj.SetActive (false);
				}
			}
		}
		else
		{
			ui_cube_bottom.SetActive (false);
		}
	}

	protected override void LoadUnitList ()
	{
		if (IS_CATEGORY_CUBE)
		{
			cubeList = Singleton<DataManager>.Instance.GetCubeDataList ();
			// A null cube list clears the grid instead of initialising it.
			if (cubeList != null)
			{
				contents.InitGrid (cubeList.Count, OnMakeReuseCellCube);
			}
			else
			{
				ClearUnitList();
			}
		}
		else
		{
			contents.InitGrid (pieceList.Count, OnMakeReuseCellPiece);
		}
	}

	// 분해
	private void OnClickBtnDecomposition(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

		UIPopupCubeDecomposition popup = UIPopupBase.Push("ui_popup_cube_decomposition") as UIPopupCubeDecomposition;

		ApiCubeData cubeData = new ApiCubeData();
		popup.SetCubeData(cubeData);
		// The popup closes on either answer, and only OK opens the result popup.
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				ApiPieceData pieceData = new ApiPieceData ();
				DecompositionResultPopup(pieceData);
			}
			UIPopupBase.Pop (popupBase);
		};
	}
	
	private void DecompositionResultPopup(ApiPieceData _pieceData)
	{
		UIPopupBase resultPop = UIPopupBase.Push("ui_popup_cube_decomposition_result");
		resultPop.PopupText = string.Format ("{0:N0}",UnityEngine.Random.Range (1, 99999999));

		GameObject pieceObj = GameObject.Instantiate (this.pieceObj);
		// Setting the parent keeps the world transform, so position and scale are reset to sit at
		// the anchor at unit scale.
		pieceObj.transform.parent = resultPop.transform.FindChild ("piece_position");
		pieceObj.transform.localPosition = Vector3.zero;
		pieceObj.transform.localScale = Vector3.one;

		UIUnitPieceItem pieceItem = pieceObj.GetComponent<UIUnitPieceItem> ();
		pieceItem.SetPieceData (_pieceData, false);

		// Any close reloads the list so the grid reflects the change.
		resultPop.onPopupMessage = delegate(UIPopupBase popupBase) {
			LoadUnitList();
			UIPopupBase.Pop(popupBase);
		};
	}

	// 강화
	private void OnClickBtnUpgrade(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

		UIPopupCubeEnchant popup = UIPopupBase.Push("ui_popup_cube_enchant") as UIPopupCubeEnchant;
		popup.SetCubeData(SelectCubeData, 999999);
		// Only OK continues to the result popup, and the enchant popup closes either way.
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				EnchantResultPopup();
			}
			UIPopupBase.Pop (popupBase);
		};
	}

	private void EnchantResultPopup()
	{
		UIPopupCubeEnchantResult popup = UIPopupBase.Push("ui_popup_cube_enchant_result") as UIPopupCubeEnchantResult;
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			LoadUnitList();
			UIPopupBase.Pop (popupBase);
		};
	}

	// 큐브 획득
	private void ExcuteRewardCube()
	{
		ApiManager.Instance.ShowProgress = true;
		StartCoroutine (ApiManager.Instance.ApiRewardCube (SelectCubeData.cube_id, 
			delegate(ApiHttpResult result, List<ApiUserUnit> rewardUnit) {
				ApiManager.Instance.ShowProgress = false;
				// The selection is cleared and the list reloaded before the popup, whatever the
				// result.
				SelectCubeData = null;
				LoadUnitList ();
				RewardCubePopupSetting (result, rewardUnit);
			}));
	}

	private void RewardCubePopupSetting(ApiHttpResult result, List<ApiUserUnit> rewardUnit)
	{
		if (result.isHttpStatusError) return;

		if (result.isApiError)
		{
			ApiManager.Instance.ShowApiErrorPopup (result, new PopupMessage ((UIPopupBase popupBase) => {
				// After the error popup closes, the cube list is refreshed from the server before
				// the selection is cleared and the grid reloaded.
				Singleton<DataManager>.Instance.CubeListRefresh (delegate {
					SelectCubeData = null;
					LoadUnitList ();
				});
			}));
		}
		else if (result.isSuccess)
		{
			UIPopupBase popup = UIPopupBase.Push ("ui_popup_common_ok");
			string name;
			// Success expects at least one reward unit, because the name comes from the first
			// entry. Example: three units show "Name x 3".
			UserCharacter unit = new UserCharacter (rewardUnit [0]);
			
			if (rewardUnit.Count > 1)
				name = string.Format ("{0} x {1}", unit.Name, rewardUnit.Count);
			else
				name = string.Format ("{0}", unit.Name);

			popup.PopupText = string.Format (Singleton<DataManager>.Instance.GetGameText ("Text_Instead_Item"), name);
			
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop (popupBase);
			};
		}
	}

	private void OnClickBtnAttach()
	{
		// Does nothing without a selection. Otherwise it passes the cube and both scroll offsets
		// to the attach layer, which can return them through SetCubeData.
		if (SelectCubeData != null)
		{
			FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
			UIUnitSelectAttachCube attach = (UIUnitSelectAttachCube)UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Unit_SelectAttachCube);
			attach.SetCubeData (SelectCubeData, saveListPosition, saveUnitListPosition);
		}
	}

	public void SetCubeData(ApiCubeData _cubedata, float _cubeListPosition, float _unitListPosition)
	{
		SelectCubeData = _cubedata;
		saveListPosition = _cubeListPosition;
        saveUnitListPosition = _unitListPosition;
	}

	private void OnClickListType(GameObject obj)
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

		// Holds the tab in effect before this click, so the rebuild runs only when the tab
		// actually changes.
		bool cubeEffect = IS_CATEGORY_CUBE;
        
		obj.GetComponent<UILabel> ().color = new Color (25f / 255f, 32f / 255f, 42f / 255f, 1f);
		// This assumes the tab's icon sprite is the label's first child.
		obj.transform.GetChild (0).GetComponent<UISprite> ().alpha = 1;

		if (obj == btnsLabel [0].gameObject)
		{
			btnsLabel [1].color = new Color (129f / 255f, 146f / 255f, 167f / 255f, 1f);
			btnsIcon [1].alpha = 0;
			IS_CATEGORY_CUBE = false;

			// The sort button is hidden on both tabs.
			if (btn_sort != null)
			{
				btn_sort.gameObject.SetActive (false);
			}
        }
		else
		{
			btnsLabel [0].color = new Color (129f / 255f, 146f / 255f, 167f / 255f, 1f);
			btnsIcon [0].alpha = 0;
			IS_CATEGORY_CUBE = true;

			if (btn_sort != null)
			{
				btn_sort.gameObject.SetActive (false);
			}
		}

		if (cubeEffect != IS_CATEGORY_CUBE)
		{
			// SetCubeBottomInfo runs before InitGridList, which then sets the bottom panel's
			// visibility for the new tab and, on the piece tab, clears the selection.
			SetCubeBottomInfo ();
			InitGridList ();
			LoadUnitList ();
		}
	}

	// 조각 다이얼로그
	private void OnClickPieceItem(UIUnitPieceItem item)
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

		// Only pieces that report IsPossibleCubeChange open the make popup, and other clicks only
		// play the sound.
		if (item.IsPossibleCubeChange)
		{
			UIPopupCubeMake popup = UIPopupBase.Push("ui_popup_cube_make") as UIPopupCubeMake;
			popup.SetPieceItem(item);
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
				if(popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					ApiCubeData cubeData = new ApiCubeData();
					MakeCubeResultPopup (cubeData);
				}
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	private void MakeCubeResultPopup(ApiCubeData _cubeData)
	{
		UIPopupCubeMakeResult popup = UIPopupBase.Push("ui_popup_cube_make_result") as UIPopupCubeMakeResult;
		popup.SetCubeData(_cubeData);
		// Closing the result popup reloads the list.
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			LoadUnitList();
			UIPopupBase.Pop(popupBase);
		};
	}
}
