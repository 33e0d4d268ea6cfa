/*
 * Shows the unlocked stages of the selected chapter, and starts play or a stamina flow when one is
 * tapped. Awake reads the chapter and its stages by SelectedChapterId and picks the special or
 * standard item prefab by SelectedMode. In Special mode it also resizes the scroll area and adds a
 * boss info panel. Start fills the grid, and the back action routes by mode. A tap saves the stage
 * to prefs, then compares the user's energy with the event-adjusted cost to go on, warn, or offer
 * a recharge.
 */
using SmileLab;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;
using DragonDynasty.Layer;

public class UIQuestStage : UIGNBLayer {

    private GameObject prefab_stage_item;
    private Transform trans;
		private UIGrid ui_stage_grid;
		private UIScrollView ui_stage_scroll;

		private DataManager dataManager;

		private ExChapterData chapterData;
		/// <summary>
		/// Item names use the index in this full list, so locked stages leave gaps such as item_00,
		/// item_02.
		/// </summary>
		private List<ExStageData> stageDataList;

	private void Awake()
	{
		InitUI();
		InitData();
    }

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Quest;
	}

	private void Start()
	{
		LoadStageData();
		// Relies on chapterData loaded by InitData during Awake.
		UIGlobalNavigation.Instance.ShowGNBTitle(this.chapterData.Name, GNBTitleType.SubTitle);
    }

	public override UIGNBLayer OnGNBLayerBack()
	{		
		// Special goes back to Quest_Special and Standard to Quest_Act; any other mode goes to
		// GamePlay_Mode_Select.
		if (dataManager.SelectedMode == SingleModeType.Special)
		{
			return UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Special);
		}
		else if (dataManager.SelectedMode == SingleModeType.Standard)
		{
			return UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Act);
		}

		return UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.GamePlay_Mode_Select);
	}

	private void InitUI()
	{
		trans = this.transform;
		this.ui_stage_scroll = trans.FindChild("ui_stage/ui_scroll").GetComponent<UIScrollView>();
		this.ui_stage_grid = trans.FindChild("ui_stage/ui_scroll/ui_grid").GetComponent<UIGrid>();
    }

	private void InitData()
	{
		this.dataManager = Singleton<DataManager>.Instance;
		this.chapterData = dataManager.GetChapterDataById(dataManager.SelectedChapterId);
		this.stageDataList = dataManager.GetStageDataListByChaperId(dataManager.SelectedChapterId);
		if (dataManager.SelectedMode == SingleModeType.Special)
		{
			this.prefab_stage_item = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_stage_special_item");
			// The special layout uses a 640 x 600 clip region, applied by SetReSizeScroll.
			SetReSizeScroll(640, 600);

			EventStageInfo();
        }
		else
		{
			this.prefab_stage_item = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_stage_standard_item");
		}
	}

	private void EventStageInfo()
	{
		var bossInfo = dataManager.GetChapterBossInfoByID(dataManager.SelectedChapterId);
		// Without boss info, no bottom panel is created at all.
		if (bossInfo == null)
		{
			return;
		}

		GameObject stateInfo = UnityEngine.Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_stage_info_bottom"));
		Transform trans_info = stateInfo.transform;

		// Parented to the layer root with position and scale reset, so the prefab's own layout
		// applies.
		trans_info.parent = trans;
		trans_info.localPosition = Vector3.zero;
		trans_info.localScale = Vector3.one;

		UIButton btn_more = trans_info.FindChild("btn_more").GetComponent<UIButton>();
		btn_more.onClick.Add(new EventDelegate(delegate() { OnClickMoreInfoPopup(bossInfo); }));

		UILabel ui_name = trans_info.FindChild("name").GetComponent<UILabel>();
		UILabel ui_element = trans_info.FindChild("element").GetComponent<UILabel>();
		UILabel ui_specificity = trans_info.FindChild("specificity").GetComponent<UILabel>();
		UISprite ui_property = trans_info.FindChild("ui_unit/ui_property").GetComponent<UISprite>();
		UITexture ui_unit_icon = trans_info.FindChild("ui_unit/ui_unit_icon").GetComponent<UITexture>();

		ExCharacterData boss = dataManager.GetExportCharacter(bossInfo.boss_unit_id);
		// If the boss unit is missing, the panel already created is hidden instead of left half
		// filled.
		if (boss == null)
		{
			stateInfo.SetActive(false);
			return;
		}

		// Bosses not of Normal type show the chapter name and "?" fields, with no property sprite
		// and no icon.
		if (boss.char_type != CharacterType.Normal)
		{
			ui_name.text = chapterData.Name;
			ui_element.text = "?";
			ui_specificity.text = "?";
			ui_property.gameObject.SetActive(false);
			ui_unit_icon.mainTexture = null;
			return;
		}

		ui_name.text = boss.Name;
		// The element name is lowercased into a text key: an element named Water gives
		// "text_water".
		ui_element.text = dataManager.GetGameText(string.Format("text_{0}", boss.element.ToString().ToLower()));

		// gimmickList needs at least one entry. The first non-"none" gimmick is shown and the rest
		// are counted: ["poison","none","stun","sleep"] gives "poison " plus "text_another"
		// formatted with 2.
		if (bossInfo.gimmickList.First() != "none")
		{
			StringBuilder gimmickText = new StringBuilder();
			int anotherCount = 0;
			for (int i = 0; i < bossInfo.gimmickList.Count; i++)
			{
				if (bossInfo.gimmickList[i] == "none")
				{
					continue;
				}

				if (gimmickText.ToString() == string.Empty)
				{
					gimmickText.Append(bossInfo.gimmickList[i]);
				}
				else
				{
					anotherCount++;
				}
			}

			if (anotherCount > 0)
			{
				gimmickText.Append(" ");
				gimmickText.Append(string.Format(dataManager.GetGameText("text_another"), anotherCount));
			}

			if (gimmickText.ToString() == string.Empty)
			{
				ui_specificity.text = dataManager.GetGameText("text_none");
			}
			else
			{
				ui_specificity.text = gimmickText.ToString();
			}
		}
		else
		{
			ui_specificity.text = dataManager.GetGameText("text_none");
		}

		ui_property.spriteName = SpriteNameHelper.GetElementName(boss.element);
		ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(boss.resourceData.resIcon);
		trans_info.FindChild("ui_unit/bg_icon").gameObject.SetActive(false);
	}

	private void OnClickMoreInfoPopup(ExportChapterBossInfoData _bossInfo)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// The large popup is used when the boss unit appears as material in any mutation entry;
		// otherwise the small one.
		string popupUiPath = (dataManager.GetUnitMutationByMaterialID(_bossInfo.boss_unit_id).Count > 0) ? "ui_popup_special_info" : "ui_popup_special_info_small";

		UIPopupSpecialInfo popup = UIPopupBase.Push(popupUiPath) as UIPopupSpecialInfo;
		popup.SetSpecialInfo(_bossInfo, chapterData);

		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	private void LoadStageData()
	{
		// Existing items are removed first, so a reload does not add duplicates.
		CelarAreaData();

		for (int i = 0; i < stageDataList.Count; i++)
		{
			if (stageDataList[i].IsUnlock == false)
			{
				continue;
			}

			GameObject item = NGUITools.AddChild(this.ui_stage_grid.gameObject, this.prefab_stage_item);
			item.name = string.Format("item_{0:00}", i);
			UIStageItem comp = item.GetComponent<UIStageItem>();
			comp.StageInfo = stageDataList[i];
			comp.onClickItem = OnClickStageItem;
		}

		// The grid is laid out once, after all items are added, and then the scroll returns to its
		// start.
		this.ui_stage_grid.Reposition();
		this.ui_stage_scroll.ResetPosition();
	}

	private void CelarAreaData()
	{
		Transform grid = this.ui_stage_grid.transform;
		// Children are removed from last to first, so the indexes still to visit stay valid.
		for (int i = grid.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(grid.GetChild(i).gameObject);
		}
	}

	private void OnClickStageItem(UIStageItem item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		AppManager appManager = Singleton<AppManager>.Instance;
		dataManager.SelectedStageId = item.StageInfo.id;
		// The stage is saved before the cost check, so it stays remembered even when play does not
		// start.
		dataManager.PrefsStageDataSave();

		// The event-adjusted cost is compared with last_energy truncated to int.
		int needBC = dataManager.NowEventAP(item.StageInfo.bc_cost);
		if ((int)appManager.userInfo.last_energy < needBC)
		{
			// A cost above bc_max can never be met by recharging, so only a notice is shown;
			// otherwise an Ok on the stamina-lack popup starts StaminaRecharge.
			if (appManager.userInfo.bc_max < needBC)
			{
				UIPopupBase ok = UIPopupBase.Push("ui_popup_common_ok");
				ok.PopupTextKey = "stamina_max_over_stage";
				ok.onPopupMessage = delegate(UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					return;
				};
			}
			else
			{
				UIPopupBase purchase = UIPopupBase.Push("ui_popup_stamina_lack");
				purchase.onPopupMessage = delegate(UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);

					if (popupBase.popupParam.msg == UIPopupMsg.Ok)
					{
						StaminaRecharge();
					}
				};
			}
		}
		else
		{
			if (dataManager.SelectedPlayMode == GamePlayMode.MultiMode)
			{
				UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_SelectTeam);
			}
			else
			{
				UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Helper);
			}
		}
	}

	private void StaminaRecharge()
	{
		AppManager appManager = Singleton<AppManager>.Instance;
		// With too few crystals (cash truncated to int), Ok opens the crystal shop; otherwise the
		// stamina purchase API is called.
		if ((int)appManager.userInfo.cash < appManager.appConfig.ap_buy_crystal)
		{
			UIPopupBase purchase = UIPopupBase.Push("ui_popup_common_OkCancel");
			purchase.PopupText = dataManager.GetGameText("crystal_is_low");
			purchase.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
				}
				UIPopupBase.Pop(popupBase);
				return;
			};
		}
		else
		{
			var api = Singleton<ApiManager>.Instance;
			api.ShowProgress = true;
			StartCoroutine(api.ApiStaminaPurchase(result =>
			{
				api.ShowProgress = false;
				// An HTTP error returns silently and an API error shows a popup; otherwise data
				// reloads on success and the finish message is shown.
				if (result.isHttpStatusError)
					return;

				if (result.isApiError)
				{
					api.ShowApiErrorPopup(result);
					return;
				}

				if (result.isSuccess)
				{
					UIGlobalNavigation.Instance.ReloadChangeData();
				}

				UIPopupBase complete = UIPopupBase.Push("ui_popup_simplemessage");
				complete.PopupText = string.Format("{0}", Singleton<DataManager>.Instance.GetGameText("stamina_recharge_finish"));
				complete.onPopupMessage = delegate(UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					return;
				};
			}));
		}
	}

	private void SetReSizeScroll(int width, int height)
	{
		UIPanel uiPanel = this.ui_stage_scroll.GetComponent<UIPanel>();
		Vector4 clipSize = uiPanel.baseClipRegion;

		// Example: a 800 x 700 clip resized to 640 x 600 gives dWidth 160 and dHeight 100, so
		// ui_stage moves by (+80, +50) and the grid inside it by (-80, -50), the opposite shift.
		float dWidth = clipSize.z - width;
		float dHeight = clipSize.w - height;
		clipSize.z = width;
		clipSize.w = height;

		uiPanel.baseClipRegion = clipSize;

		this.trans.FindChild("ui_stage").localPosition += new Vector3(dWidth * 0.5f, dHeight * 0.5f);
		ui_stage_grid.transform.localPosition -= new Vector3(dWidth * 0.5f, dHeight * 0.5f);
		var collider = this.trans.FindChild("ui_stage/ui_scroll_drag").GetComponent<BoxCollider2D>();
		// The drag collider is matched to the new clip centre and size, so drags work across the
		// whole visible area.
		collider.offset = new Vector2(clipSize.x, clipSize.y);
		collider.size = new Vector2(clipSize.z, clipSize.w);

		if (this.ui_stage_scroll.verticalScrollBar != null)
		{
			var scroll_bar = trans.FindChild("ui_stage/ui_scroll_bar");
			scroll_bar.localPosition = new Vector3(scroll_bar.localPosition.x, 0);

			// The bar is recentred vertically, and its background and foreground widths are set to
			// the new clip height.
			this.ui_stage_scroll.verticalScrollBar.backgroundWidget.width = height;
			this.ui_stage_scroll.verticalScrollBar.foregroundWidget.width = height;
		}
	}
}
