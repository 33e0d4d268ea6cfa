/*
 * Shows the joinable multiplayer rooms and joins the one the user taps. On start it requests the
 * room list with the password number from the current room settings and keeps the returned list.
 * The reusable grid then builds one cell per entry, and each cell reads its row from that list by
 * index. Tapping a room looks up its stage, sets the mode from the stage's area and calls the join
 * API; on success it opens the room waiting layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// ゲーム内リスト取得する
/// </summary>
public class UIMultiRoomList : UIGNBLayer
{
	//UIReference
	private GameObject prefab_item = null;
	private UIScrollView ui_scroll = null;
	private UIGridReuse ui_grid = null;
	private Transform btn_search = null;	//リスト更新ボタン

	//参照
	private ApiManager apiManager;
	private DataManager dataManager;
	/// <summary>
	/// Platform from the room settings, read once in Awake; any value other than None makes leaving
	/// this layer ask for confirmation.
	/// </summary>
	private GamePlatform currentGamePlatform;

	//マルチルームのリスト情報
	List<ApiMultiRoomListInfo> mutilRoomListInfo;

	void Awake()
	{
		// プレハブ
		prefab_item = ResourceHelper.LoadPrefab("prefabs/GNBMulti/ui_roomlist_item");
		apiManager = Singleton<ApiManager>.Instance;
		dataManager= Singleton<DataManager>.Instance;
		currentGamePlatform	= dataManager.multiRoomSetting.platform_type;
		
		// UI初期化
		Transform ui_root = this.transform;
		ui_scroll = ui_root.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		ui_grid = ui_root.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGridReuse>();
		btn_search = ui_root.FindChild("btn_search");
		FGEventListener.Get(btn_search.gameObject).onClick = OnClickButtonSearch;
		// The refresh button is wired but hidden; Start hands it to the title bar.
		btn_search.gameObject.SetActive(false);	//リスト更新ボタンは非表示にしておく

		// Keeps the grid empty until the API answer arrives.
		this.ClearRoomList();	//開始時に暫定で空にしておきます。
	}

	void Start()
	{
		// タイトル変更
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_multi_gamelist", GNBTitleType.SubTitle, btn_search, new Vector3(-90, 0), -1);

		//=============================================================
		//ゲーム内リスト取得API
		//=============================================================
		this.LoadApiDataList();
	}

	public override void OnGNBLayerChange(System.Action<bool> onComplete)
	{
		// In the confirmation popup, Ok lets the layer change go ahead, and anything else cancels
		// it.
		if ( currentGamePlatform != GamePlatform.None ) {
			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupText = dataManager.GetGameText("multi_line_status_out");
			popup.onPopupMessage = ( (UIPopupBase popupBase) => {
				UIPopupBase.Pop(popup);
				if ( popupBase.popupParam.msg == UIPopupMsg.Ok ) { //OKだったら行く
					onComplete(true);				
				} else {					//NOだったら行かない
					onComplete(false);
				}
				} );
			return;
		}
		onComplete( true );
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		//バトルセットアップから入ってきた場合はセットアップに戻る
		if ( dataManager.SelectedPlayMode == GamePlayMode.MultiBattleMode ) {
			// Coming from battle setup (multi battle mode) returns to the team selection layer
			// instead of the default back step.
			UIMultiSelectTeam teamSet = (UIMultiSelectTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Battle_SelectTeam);
			return teamSet;
		}
		return base.OnGNBLayerBack();
	}

	// ルームリストの削除
	private void ClearRoomList()
	{
		ui_grid.ClearGrid();
	}

	/// <summary>
	/// APIからのデータをゲットしてルームリストにする
	/// </summary>
	void LoadApiDataList()
	{

		int password_num = dataManager.multiRoomSetting.GetPasswordNumber();

		apiManager.ShowProgress = true;

		// Progress shows until the answer arrives. Only a success stores the list and rebuilds the
		// grid; an API error shows a popup and leaves the old list.
		StartCoroutine( apiManager.ApiMultiRoomList ( password_num,
			delegate (ApiHttpResult result, List<ApiMultiRoomListInfo> dataList) {
				apiManager.ShowProgress = false;
				if (result.isApiError)
				{
					apiManager.ShowApiErrorPopup(result);
				}
				else
				{
					if (result.isSuccess)
					{
						mutilRoomListInfo = dataList;
						LoadRoomList ( );
					}
				}
			}
		) );


	}

	/// <summary>
	/// ルーム情報を取ってくる
	/// </summary>
	void LoadRoomList()
	{
		// The grid is cleared first, so a refresh replaces the cells; a null list leaves it empty.
		ClearRoomList();

		// カウント
		if (mutilRoomListInfo != null)
		{
			ui_grid.InitGrid(mutilRoomListInfo.Count, OnMakeReuseCell);
		}
	}

	/// <summary>
	/// リスト項目の生成
	/// </summary>
	protected virtual GameObject OnMakeReuseCell(GameObject reuseCell, int index)
	{
		// Cells handed back by the grid are reused; only new ones are instantiated from the prefab
		// and made to drag the scroll view.
		if (reuseCell == null)
		{
			reuseCell = UnityEngine.GameObject.Instantiate(prefab_item) as GameObject;
			reuseCell.AddComponent<UIDragScrollView>();
		}
		UIRoomListItem roomListItem = reuseCell.GetComponent<UIRoomListItem>();
		roomListItem.onClick = OnClickRoomListItem;
		roomListItem.SetApiMultiRoomListInfo(mutilRoomListInfo[index]);
		return reuseCell;
	}

	/// <summary>
	/// クリック：ルームボタン
	/// </summary>
	void OnClickRoomListItem(UIRoomListItem item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		ExStageData chooseStage = dataManager.GetStageDataById( item.multiRoomListInfo.stage_id );
		
		// A room whose stage is unknown gets an error popup with code -1 and is not joined.
		if ( chooseStage == null )
		{
			Singleton<ApiManager>.Instance.ShowApiErrorPopup(-1, dataManager.GetGameText("error_data_msg"),
			delegate(UIPopupBase popupBase) {
			}
			);
			return;
		}
		
		// The selected mode comes from the area of the room's stage.
		dataManager.SelectedMode = dataManager.GetAreaDataById( chooseStage.AreaID ).mode;
		
		apiManager.ShowProgress = true;
		// The stage id is stored only after the join succeeds, just before switching to the
		// waiting layer.
		StartCoroutine( apiManager.ApiMultiRoomJoin ( item.multiRoomListInfo.room_keyid, item.multiRoomListInfo.roompasswd,
			delegate (ApiHttpResult result) {
				apiManager.ShowProgress = false;
				if (result.isApiError) {
					apiManager.ShowApiErrorPopup(result);
				} else {
					if (result.isSuccess) {
						dataManager.SelectedStageId = item.multiRoomListInfo.stage_id;
						// 待機画面へ
						UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_RoomWaiting);
					}
				}
			}
		) );
		
	}

	/// <summary>
	/// クリック：リスト更新
	/// </summary>
	void OnClickButtonSearch()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		//=============================================================
		//ゲーム内リスト取得API
		//=============================================================
		this.LoadApiDataList();

	}

}
