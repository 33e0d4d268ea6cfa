/*
 * Shows one unit's luck and gold cost for turning it into a cube, and runs that exchange with the
 * server after a confirm popup. Awake wires the UI and reads the minimum luck, a caller passes the
 * unit through SetBaseSphere, and Start fills the labels from the cost data fetched there, so
 * SetBaseSphere has to run before Start. The OK button gets a click handler only when both the
 * luck and gold checks pass. That click leads through a confirm popup and the API request to a
 * result or error popup that navigates back out of the layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameDataEnum;
using GameDataContainer;
using GameDataContainer.Api;

using LocaleHelper;
using static SpriteNameHelper;

public class UIUnitCubeChange : UIGNBLayer
{
	private DataManager dataManager;
	private ExportCubeCostData cubeCostData;

	private GameObject prefabSlot;

	private UIUnitSlot baseUnit;

	private Transform trans;

	private UILabel luck_point;
	private UILabel gold;

	private UISprite btn_ok;
	private UILabel btn_label;

	/// <summary>
	/// Read once in Awake; it is the denominator in the luck label and fills {0} in the guide text.
	/// </summary>
	private int needMinLucky;
	private UILabel ui_guide_text;
	private Transform trans_guide;

	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		trans = transform;

		prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

		luck_point = trans.FindChild ("luck_point").GetComponent<UILabel> ();
		gold = trans.FindChild ("gold").GetComponent<UILabel> ();
		btn_ok = trans.FindChild ("btn_ok").GetComponent<UISprite> ();
		btn_label = btn_ok.transform.FindChild ("Label").GetComponent<UILabel> ();

		// The slot starts with no character and no info overlay until SetBaseSphere fills it.
		baseUnit = NGUITools.AddChild (trans.FindChild("ui_base_unit").gameObject, prefabSlot).GetComponent<UIUnitSlot>();
		baseUnit.name = prefabSlot.name;

		baseUnit.infoType = UIUnitSlot.InfoType.None;
		baseUnit.SetUserCharacter(null);

		baseUnit.onLongClick = OnClickUnitDetail;

		needMinLucky = dataManager.GetNeedCubeMinLucky ();

		trans_guide = trans.FindChild ("ui_guide/ui_guide_text");
		ui_guide_text = trans_guide.GetComponent<UILabel> ();
		ui_guide_text.text = string.Format (Singleton<DataManager>.Instance.GetGameText ("Text_HigherLuck_HigherCube"), needMinLucky);
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("Text_Change_Info", GNBTitleType.SubTitle);
		InitUIInfo();

		StartCoroutine (TweenGuideText ());
	}

	public void SetBaseSphere(UserCharacter _baseUnit)
	{
		baseUnit.SetUserCharacter (_baseUnit);
		// The cost row is keyed by the unit's property as an int and its current luck. A null row
		// hides the OK button and makes InitUIInfo skip the labels.
		cubeCostData = dataManager.GetCubeCostData ((int)_baseUnit.property, _baseUnit.luck_point);
		if (cubeCostData == null)
			btn_ok.gameObject.SetActive (false);
	}

	private void InitUIInfo()
	{
		// Called only from Start, so later SetBaseSphere calls do not refresh these labels.
		if (cubeCostData == null)
			return;

		bool isPossibleUpgrade = false;

		// usedby false means the luck check failed, so the luck value is wrapped in NGUI color
		// tags. isPossibleUpgrade set to true here marks that a failure message already sits on
		// the button, which the gold branch then keeps.
		if (cubeCostData.usedby == false)
		{
			luck_point.text = string.Format ("[ff0000]{0}[-][A8FF00FF]/{1}", baseUnit.userCharacter.luck_point, needMinLucky);
			btn_label.text = dataManager.GetGameText ("Text_insufficient_Lucky");
			btn_ok.color = Color.gray;
			isPossibleUpgrade = true;
		}
		else
			luck_point.text = string.Format ("{0}[A8FF00FF]/{1}", baseUnit.userCharacter.luck_point, needMinLucky);


		long gameMoney = AppManager.Instance.userInfo.game_money;

		gold.text = string.Format ("{0:N0}", cubeCostData.price);
		// Example: a price of 5000 with 3000 gold and enough luck turns the gold label red and the
		// button text to insufficient coin.
		if (gameMoney < cubeCostData.price)
		{
			gold.color = Color.red;
			if (isPossibleUpgrade == false)
			{
				btn_label.text = dataManager.GetGameText ("insufficient_coin");
				btn_ok.color = Color.gray;
				isPossibleUpgrade = true;
			}
		}
		else
			gold.color = Color.yellow;

		// The click handler is attached only when neither check set the flag, so a greyed button
		// has no handler.
		if (isPossibleUpgrade == false)
		{
			btn_label.text = dataManager.GetGameText ("Text_change_accept");
			FGEventListener.Get(btn_ok.gameObject).onClick = OnClickBtnOk;
		}
	}

	private void OnClickUnitDetail(UIUnitSlot item)
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
		item.ShowUnitDetail (false);
	}

	private void OnClickBtnOk()
	{
		FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
		UIPopupBase popup = UIPopupBase.Push("ui_popup_OkCancel");
		popup.PopupTitleKey = "Text_Change_Cube";
		popup.PopupTextKey = "Text_Cube_Confirm";

		UILocaleText locale = popup.transform.FindChild ("btn_cancel/Label").GetComponent<UILocaleText> ();
		locale.findKey = "btn_no";
		locale.ApplyLableValue ();

		locale = popup.transform.FindChild ("btn_ok/Label").GetComponent<UILocaleText> ();
		locale.findKey = "btn_yes";
		locale.ApplyLableValue ();

		// The popup is popped on either answer, and only OK starts the exchange.
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				ExecuteCubeChange();
			}

			UIPopupBase.Pop(popupBase);
		};
	}

	private void ExecuteCubeChange() {
		ApiManager.Instance.ShowProgress = true;
		StartCoroutine(ApiManager.Instance.ApiPickUpCube(baseUnit.userCharacter.UserUnit.unit_oid, 
			delegate(ApiHttpResult result, ApiCubeData addCubeData) {
				ApiManager.Instance.ShowProgress = false;
				GetCube(result, addCubeData);
			}));
	}

	private void GetCube(ApiHttpResult result, ApiCubeData addCubeData) {
		// HTTP status failures return without showing anything from this layer.
		if (result.isHttpStatusError) return;

		if (result.isApiError) {
			ApiManager.Instance.ShowApiErrorPopup(result, new PopupMessage((UIPopupBase popupBase) => {
				// The calls are nested so the unit list and then the cube list finish refreshing
				// before the layer navigates back.
				dataManager.UnitListRefresh(delegate {
					dataManager.CubeListRefresh(delegate() {
						OnGNBLayerBack();
					});
				});
			}));
		} else if (result.isSuccess) {
			UIPopupCubeChange popup = UIPopupBase.Push("ui_popup_cube_change") as UIPopupCubeChange;
			popup.BGAlpha = 0.8f;
			popup.popupTween = UIPopupTween.None;
			popup.PopupTitleKey = "Text_Received_Lucksphere";
			popup.SetPickUpCube(baseUnit.userCharacter, addCubeData);
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
				if(popupBase.popupParam.msg == UIPopupMsg.Ok) {
					OnGNBLayerBack();
				}
				UIPopupBase.Pop(popupBase);
			};
		}
	}


	private IEnumerator TweenGuideText()
	{
		yield return new WaitForSeconds (3f);

		while(true)
		{
			float delta_speed = 130f;
			Vector3 cur_pos = trans_guide.localPosition;
			// This is the right edge of the text plus a 50-unit gap, and once it passes -320 the
			// text jumps to x = 320. Example: width 400 at x = -771 gives -321, so the text wraps.
			float pos_right = cur_pos.x + ui_guide_text.width + 50;

			if (pos_right < -320f)
			{
				cur_pos.x = 320f;
				trans_guide.localPosition = cur_pos;
			}
			else
			{
				// The text moves 130 units per second whatever the frame rate, which is about 2.2
				// units per frame at 60 fps.
				cur_pos.x -= Time.deltaTime * delta_speed;
				trans_guide.localPosition = cur_pos;
			}

			yield return null;
		}
	}
}
