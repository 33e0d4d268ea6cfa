/*
 * Runs the unit upgrade screen, with one base unit slot and a fixed row of material slots, plus
 * previews of experience, stats, price and luck. Whenever the slots change (in Awake,
 * SetUpgradeUnit and after an upgrade succeeds), ApplyMaterialData totals the materials and builds
 * a cloned after-upgrade character. ApplyBaseData then draws the bars and the stat gauge from
 * those totals, so the two must run in that order. The upgrade button checks the material count
 * and coins, warns about boosts or luck going over their caps, and on confirmation sends the
 * enchant request. A successful response replaces the base unit's data and leads through
 * animation, result, luck and evolution popups, while moving to the material list or back passes
 * the slot contents along.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class UIUpgradeUnit : UIGNBLayer
{
	Transform trans;
	Transform transUnitBase;
	Transform trans_mat_info;
	UISprite attack_type;
	UILabel ui_coin;
	UILabel ui_exp;
	/// <summary>
	/// Widgets for the normal level block and the ultimate level block, filled by ExpInfoInit in
	/// Awake and redrawn by ExpInfoSetting, which tells the two apart by reference.
	/// </summary>
	ExpInfo unitExp = new ExpInfo();
	ExpInfo ultimateExp = new ExpInfo();
	/// <summary>
	/// Totals rebuilt from zero by ApplyMaterialData on every slot change; ExpInfoSetting reads the
	/// two exp totals to draw the preview bars.
	/// </summary>
	int unit_upgrade_price;
	int unit_upgrade_add_exp;
	int unit_upgrade_add_ulti_exp;
	/// <summary>
	/// Reset by InitBoostData; each filled slot it counts adds one, and ApplyMaterialData passes
	/// the count to the price calculation.
	/// </summary>
	int matUnitCount;
	int boostAtt;
	int boostDistance;
	int boostHp;
	/// <summary>
	/// Luck added by lucky gem materials and by materials that share the base unit's personId.
	/// </summary>
	int addLuckPoint;
	/// <summary>
	/// Set only by tapping the base unit icon; when true, going back hands the current materials to
	/// the previous list layer.
	/// </summary>
	bool matUnitReturn = false;

	private class ExpInfo
	{
		public UILabel currentLevel;
		public UILabel nextLevel;
		public UILabel remainExp;
		public UILabel getExp;
		public UIProgressBar exp;
		public UIProgressBar add_exp;
	}

	UIUnitSlot baseUnit;
	/// <summary>
	/// One slot per allowed material, created in Awake; an empty slot holds a null character.
	/// </summary>
	UIUnitSlot[] matUnit = new UIUnitSlot[AppManager.MaxUpgradeMaterialUnitSlot];

	/// <summary>
	/// Position received through SetUpgradeUnit and handed on to the material list when it opens.
	/// </summary>
	float savePosition;

	/// <summary>
	/// Clone of the base unit with material exp applied, used only for previews; built in
	/// ApplyMaterialData and left unchanged when no base unit is set.
	/// </summary>
	UserCharacter afterUserCharacter;
	UIMainStatGage statGage;

	/// <summary>
	/// Builds the base slot and every material slot from one prefab and wires input; the closing
	/// recalculation runs with all slots empty, so the price and exp labels start at zero.
	/// </summary>
	void Awake()
	{
		trans = transform;
		transUnitBase = trans.FindChild("ui_unit_base");
		trans_mat_info = trans.FindChild("ui_material_unit");

		GameObject btnUpgrade = trans_mat_info.FindChild("btn_upgrade").gameObject;
		FGEventListener.Get(btnUpgrade).onClick = OnClickButtonUpgrade;

		ui_coin = trans_mat_info.FindChild("ui_coin").GetComponent<UILabel>();
		ui_exp = trans_mat_info.FindChild("ui_exp").GetComponent<UILabel>();

		ExpInfoInit(transUnitBase.FindChild("unit_info/remain_lv_exp"), unitExp);
		ExpInfoInit(transUnitBase.FindChild("unit_info/remain_ultimate_exp"), ultimateExp);

		GameObject uiUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

		//upgrade base unit
		baseUnit = NGUITools.AddChild(transUnitBase.gameObject, uiUnitSlot).GetComponent<UIUnitSlot>();
		baseUnit.name = uiUnitSlot.name;
		baseUnit.infoType = UIUnitSlot.InfoType.None;
		baseUnit.SetUserCharacter(null, true);
		baseUnit.onClick = OnClickBaseUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;

		attack_type = transUnitBase.FindChild("attack_type").GetComponent<UISprite>();

		//upgrade material
		Transform mat_slot_position;
		for(int i = 0; i < AppManager.MaxUpgradeMaterialUnitSlot; i++)
		{
			// Slot anchors use two-digit names: i = 0 finds mat_amount_01, i = 8 finds
			// mat_amount_09 and i = 9 finds mat_amount_10.
			if(i < 9)
			{
				mat_slot_position = trans_mat_info.FindChild("mat_amount_0" + (i + 1));
			}
			else
			{
				mat_slot_position = trans_mat_info.FindChild("mat_amount_" + (i + 1));
			}

			matUnit[i] = NGUITools.AddChild(mat_slot_position.gameObject, uiUnitSlot).GetComponent<UIUnitSlot>();

			matUnit[i].name = "mat_slot_" + i.ToString();
			matUnit[i].infoType = UIUnitSlot.InfoType.None;
			matUnit[i].onClick = OnClickUnitIcon;
			matUnit[i].SetUserCharacter(null, true);
		}

		// stat gage
		statGage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

		// Material totals come first because ApplyBaseData reads the exp totals and the preview
		// clone that ApplyMaterialData leaves behind.
		ApplyMaterialData();
		ApplyBaseData();
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("upgrade", GNBTitleType.SubTitle);
	}

	/// <summary>
	/// For a Normal unit, lights the first level_upgrade stars and hides those whose index is above
	/// grade - 2, so grade - 1 stars remain; with grade 4 and level_upgrade 1, star 0 is on, stars
	/// 1 and 2 show the default sprite and star 3 onward is hidden. Any other character type hides
	/// every star.
	/// </summary>
	void SetUnitOverLevel(int level_upgrade)
	{
		UISprite[] over_level = transUnitBase.FindChild("ui_over_level").GetComponentsInChildren<UISprite>();

		if(baseUnit.userCharacter.char_type == CharacterType.Normal)
		{
			for(int i = 0; i < over_level.Length; i++)
			{
				if(i < level_upgrade)
				{
					over_level[i].spriteName = "star_on";
					over_level[i].MakePixelPerfect();
				}
				else if((int)baseUnit.userCharacter.grade - 2 < i)
				{
					over_level[i].gameObject.SetActive(false);
				}
				else
				{
					over_level[i].spriteName = "star_default";
					over_level[i].MakePixelPerfect();
				}
			}
		}
		else
		{
			for(int i = 0; i < over_level.Length; i++)
			{
				over_level[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Looks up the labels and bars under one exp block; the add bar is taken as the first child of
	/// the exp bar, so that child order in the hierarchy must hold.
	/// </summary>
	void ExpInfoInit(Transform _path, ExpInfo _expinfo)
	{
		_expinfo.currentLevel = _path.FindChild("levelInfo/currentLevel").GetComponent<UILabel>();

		_expinfo.nextLevel = _path.FindChild("levelInfo/nextLevel").GetComponent<UILabel>();

		_expinfo.remainExp = _path.GetComponent<UILabel>();

		_expinfo.getExp = _path.FindChild("expLabel/get_exp").GetComponent<UILabel>();
		_expinfo.exp = _path.FindChild("exp").GetComponent<UIProgressBar>();
		_expinfo.add_exp = _expinfo.exp.transform.GetChild(0).GetComponent<UIProgressBar>();
	}

	/// <summary>
	/// Bars show progress inside the current level: with min 100, max 300 and now 150, the bar is
	/// at 0.25 and the label shows 150 remaining. A 100 exp preview puts the add bar at 0.5 and
	/// moves the +100 label to x = 259, which is 518 times the bar value.
	/// </summary>
	void ExpInfoSetting(ExpInfo _expInfo, int _exp_max_total, int _exp_min_total, int _exp_now_total)
	{
		float exp_total = _exp_max_total - _exp_min_total;
		float exp_now = _exp_now_total - _exp_min_total;

		_expInfo.exp.value = exp_now / exp_total;

		bool is_max_level = false;

		// The block is chosen by comparing references with unitExp; any other block is treated as
		// the ultimate one.
		if(_expInfo == unitExp)
		{
			if(baseUnit.userCharacter.isMaxLevel())
			{
				is_max_level = true;
			}

			_expInfo.currentLevel.text = baseUnit.userCharacter.level.ToString();
			_expInfo.nextLevel.text = baseUnit.userCharacter.level.ToString();
		}
		else
		{
			if(baseUnit.userCharacter.IsMaxUltimateLevel())
			{
				is_max_level = true;
			}
			_expInfo.currentLevel.text = baseUnit.userCharacter.ultimate_level.ToString();
			_expInfo.nextLevel.text = baseUnit.userCharacter.ultimate_level.ToString();
		}

		// At max level the bar is forced full, the preview parts are hidden, and the method
		// returns before any add exp is drawn.
		if(is_max_level)
		{
			_expInfo.exp.gameObject.SetActive(true);
			_expInfo.exp.value = 1.0f;
			_expInfo.getExp.gameObject.SetActive(false);
			_expInfo.add_exp.gameObject.SetActive(false);
			_expInfo.remainExp.text = "MAX";
			return;
		}
		else
		{
			_expInfo.remainExp.text = string.Format("{0:N0}", _exp_max_total - _exp_now_total);
		}

		int temp_add_exp = 0;
		if(_expInfo == unitExp)
		{
			temp_add_exp = unit_upgrade_add_exp;
		}
		else
		{
			temp_add_exp = unit_upgrade_add_ulti_exp;
		}

		if(temp_add_exp > 0)
		{
			exp_now += temp_add_exp;

			_expInfo.getExp.gameObject.SetActive(true);
			_expInfo.add_exp.gameObject.SetActive(true);
			_expInfo.getExp.text = string.Format("+{0:N0}", temp_add_exp);
			_expInfo.add_exp.value = exp_now / exp_total;
			_expInfo.getExp.transform.localPosition = new Vector2(518 * _expInfo.add_exp.value, 0);

			// Only when there is a preview does the next level label switch to afterUserCharacter;
			// otherwise both labels show the current level.
			if(_expInfo == unitExp)
			{
				_expInfo.currentLevel.text = baseUnit.userCharacter.level.ToString();
				_expInfo.nextLevel.text = afterUserCharacter.level.ToString();
			}
			else
			{
				_expInfo.currentLevel.text = baseUnit.userCharacter.ultimate_level.ToString();
				_expInfo.nextLevel.text = afterUserCharacter.ultimate_level.ToString();
			}
		}
		else
		{
			_expInfo.getExp.gameObject.SetActive(false);
			_expInfo.add_exp.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing without a base unit. Reads the add exp totals, the boost totals and
	/// afterUserCharacter, so ApplyMaterialData must have run first.
	/// </summary>
	void ApplyBaseData()
	{
		if(baseUnit.userCharacter != null)
		{
			// update exp
			ExpInfoSetting(unitExp,
				baseUnit.userCharacter.exp_max_total,
				baseUnit.userCharacter.exp_min_total,
				baseUnit.userCharacter.exp_now_total);

			// update ultimate exp
			if(baseUnit.userCharacter.skillUltimate != 0)
			{
				// A skillUltimate of zero means the else branch runs instead, which shows a dash
				// and level 1 and hides the bars.
				ExpInfoSetting(ultimateExp,
					baseUnit.userCharacter.exp_max_total_ultimate,
					baseUnit.userCharacter.exp_min_total_ultimate,
					baseUnit.userCharacter.exp_now_total_ultimate);
			}
			else
			{
				// no ultimate
				ultimateExp.remainExp.text = "-";
				ultimateExp.exp.gameObject.SetActive(false);
				ultimateExp.add_exp.gameObject.SetActive(false);
				ultimateExp.getExp.text = string.Empty;
				ultimateExp.nextLevel.text = 1.ToString();
				ultimateExp.currentLevel.text = 1.ToString();
			}

			// attack_type
			attack_type.spriteName = baseUnit.userCharacter.GetAttackTypeImgName();

			attack_type.MakePixelPerfect();
			GameObject t_shot = attack_type.transform.FindChild("timing_shot").gameObject;

			// The timing shot mark under the attack type icon appears only when timing_tick is
			// positive.
			if(baseUnit.userCharacter.timing_tick > 0)
			{
				t_shot.SetActive(true);
			}
			else
			{
				t_shot.SetActive(false);
			}

			// With a preview clone, the gauge shows before and after values plus the boost totals
			// and blinks; otherwise it shows only the current stats.
			if(afterUserCharacter != null)
			{
				statGage.SetUserCharacterUpgrade(baseUnit.userCharacter,
					afterUserCharacter,
					boostAtt,
					boostHp,
					boostDistance);

				statGage.IsVisibleGageAfter = true;
				statGage.IsColorBlink = true;
			}
			else
			{
				statGage.SetUserCharacter(baseUnit.userCharacter);
				statGage.IsVisibleGageAfter = false;
				statGage.IsColorBlink = false;
			}

			statGage.IsVisibleGageMax = true;
		}
	}

	/// <summary>
	/// InitBoostData clears the count and boost sums first, so repeated calls don't pile up. Every
	/// filled slot adds exp from GetUpgradeMatExp against the base unit and adds its ultimateExp,
	/// whatever its type. Boost types add table stats looked up by char_id, LuckyGem adds luck, and
	/// a unit with the base unit's personId adds both its luck and its own boost stats.
	/// </summary>
	void ApplyMaterialData()
	{
		InitBoostData();

		unit_upgrade_price = 0;
		unit_upgrade_add_exp = 0;
		unit_upgrade_add_ulti_exp = 0;

		addLuckPoint = 0;

		if(baseUnit.userCharacter != null)
		{
			for(int i = 0; i < matUnit.Length; i++)
			{
				if(matUnit[i].userCharacter != null)
				{
					unit_upgrade_add_exp += matUnit[i].userCharacter.GetUpgradeMatExp(baseUnit.userCharacter);
					unit_upgrade_add_ulti_exp += matUnit[i].userCharacter.ultimateExp;

					matUnitCount++;
					if(matUnit[i].userCharacter.char_type == CharacterType.Boost)
					{
						// 강화소재
						ExBoostStatData boostData = Singleton<DataManager>.Instance.GetBoostStatDataByCharacterId(matUnit[i].userCharacter.char_id);

						boostAtt += boostData.attack;
						boostDistance += boostData.distance;
						boostHp += boostData.hp;
					}
					else if(matUnit[i].userCharacter.char_type == CharacterType.LuckyGem)
					{
						addLuckPoint += matUnit[i].userCharacter.luck_point;
					}
					else if(matUnit[i].userCharacter.personId == baseUnit.userCharacter.personId)
					{
						// 같은 캐릭터
						addLuckPoint += matUnit[i].userCharacter.luck_point;
						boostAtt += (matUnit[i].userCharacter.boost_attack);
						boostDistance += (matUnit[i].userCharacter.boost_distance);
						boostHp += (matUnit[i].userCharacter.boost_hp);
					}
				}
			}

			if(addLuckPoint > 0)
			{
				baseUnit.SetLuckPoint(addLuckPoint);
			}
			// The price call receives only the material count.
			unit_upgrade_price = baseUnit.userCharacter.GetUpgradePrice(matUnitCount);

			// Working on a clone leaves the base unit untouched; material exp and ultimate exp go
			// onto the copy, and its stats are recomputed for the preview.
			afterUserCharacter = baseUnit.userCharacter.Clone();
			afterUserCharacter.SetMaterialExp(unit_upgrade_add_exp);
			afterUserCharacter.SetMaterialSkillExp(unit_upgrade_add_ulti_exp);
			afterUserCharacter.SetCurrentUnitStat();
		}

		// With no base unit the price stays 0. A price above the user's game money, compared as a
		// long, is wrapped in an NGUI colour tag to mark it as unaffordable.
		if(unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
		{
			ui_coin.text = string.Format("[FF2814]{0:N0}", unit_upgrade_price);
		}
		else
		{
			ui_coin.text = string.Format("{0:N0}", unit_upgrade_price);
		}

		ui_exp.text = string.Format("+{0:N0}", unit_upgrade_add_exp);
	}

	/// <summary>
	/// Every slot is cleared first. Entries equal to the base unit are dropped and later ones shift
	/// left, so [A, base, B] puts A and B in slots 0 and 1. Null entries are skipped without
	/// shifting, so [A, null, B] leaves slot 1 empty. Entries whose index is at or past the slot
	/// count are ignored.
	/// </summary>
	public void SetUpgradeUnit(UserCharacter baseUnit, UserCharacter[] matUnitList = null, float returnPosition = 0)
	{
		this.baseUnit.SetUserCharacter(baseUnit, true);

		for(int i = 0; i < matUnit.Length; i++)
		{
			matUnit[i].SetUserCharacter(null, true);
		}

		if(matUnitList != null)
		{
			int gap = 0;
			for(int i = 0; i < matUnitList.Length; i++)
			{
				if(i >= matUnit.Length)
				{
					break;
				}
				if(matUnitList[i] == null)
				{
					continue;
				}

				if(matUnitList[i] == baseUnit)
				{
					gap += 1;
				}
				else
				{
					matUnit[i - gap].SetUserCharacter(matUnitList[i], true);
					// Long click for details is wired only on the slots filled here.
					matUnit[i - gap].onLongClick = OnClickUnitDetail;
				}
			}
		}

		savePosition = returnPosition;

		ApplyMaterialData();
		ApplyBaseData();
	}

	/// <summary>
	/// Tapping any material slot opens the material list. The array holds the current materials by
	/// slot index, with nulls for empty slots, so that list can exclude them.
	/// </summary>
	void OnClickUnitIcon(UIUnitSlot item)
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UserCharacter[] ignoreUnit = new UserCharacter[AppManager.MaxUpgradeMaterialUnitSlot];

		for(int i = 0; i < matUnit.Length; i++)
		{
			if(matUnit[i].userCharacter != null)
			{
				ignoreUnit[i] = matUnit[i].userCharacter;
			}
		}

		UIUpgradeMatList uc = (UIUpgradeMatList)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_ListUpgradeMat);
		uc.SetSelectUnit(baseUnit.userCharacter, ignoreUnit, savePosition);
	}

	/// <summary>
	/// Going back from the base unit icon also returns the chosen materials to the previous layer.
	/// </summary>
	void OnClickBaseUnitIcon(UIUnitSlot item)
	{
		matUnitReturn = true;
		OnGNBLayerBack();
	}

	/// <summary>
	/// Casts the previous layer to UIUpgradeList, so this screen expects to have been opened from
	/// it. When matUnitReturn is set, every slot is sent in order, nulls included.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UIUpgradeList layer = (UIUpgradeList)base.OnGNBLayerBack();

		if(matUnitReturn)
		{
			List<UserCharacter> datas = new List<UserCharacter>();
			for(int i = 0; i < matUnit.Length; i++)
			{
				datas.Add(matUnit[i].userCharacter);
			}
			layer.SetMaterialUnit(datas.ToArray());
		}

		return layer;
	}

	void OnClickUnitDetail(UIUnitSlot item)
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		item.ShowUnitDetail(false);
	}

	/// <summary>
	/// Checks run in order: no base unit does nothing, no filled slot shows select_material, a
	/// price above game money shows coin_is_low, and only then comes the confirmation.
	/// </summary>
	void OnClickButtonUpgrade()
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        if (baseUnit.userCharacter == null)
			return;

		// check count
		for(int i = 0; i < matUnit.Length; i++)
		{
			if(matUnit[i].userCharacter != null)
			{
				matUnitCount++;
			}
		}

		if(matUnitCount == 0)
		{
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
			popup.PopupText = Singleton<DataManager>.Instance.GetGameText("select_material");
			popup.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
			};
		}
		else
		{
			if(unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
			{
				UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
				popup.PopupText = Singleton<DataManager>.Instance.GetGameText("coin_is_low");
				popup.onPopupMessage = delegate(UIPopupBase popupBase) {
					UIPopupBase.Pop(popupBase);
				};
			}
			else
			{
				// UPGRADE !!
				// popup
				StringBuilder msg = new StringBuilder();

				// The warning starts with text_boost_over on its own line, then names each stat
				// whose current value plus the material boost would pass its cap, with later names
				// joined by commas; for example, attack and hp over their caps give the header and
				// then attack, hp.
				if((baseUnit.userCharacter.boostAttackValue + boostAtt) > baseUnit.userCharacter.Origin.max_boost_attack)
				{
					msg.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
					msg.Append(Singleton<DataManager>.Instance.GetGameText("text_attack"));
				}

				if((baseUnit.userCharacter.boostDistanceValue + boostDistance) > baseUnit.userCharacter.Origin.max_boost_distance)
				{
					if(msg.Length > 0)
					{
						msg.Append(string.Format(", {0}", Singleton<DataManager>.Instance.GetGameText("text_speed")));
					}
					else
					{
						msg.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
						msg.Append(Singleton<DataManager>.Instance.GetGameText("text_speed"));
					}
				}

				if((baseUnit.userCharacter.boostHpValue + boostHp) > baseUnit.userCharacter.Origin.max_boost_hp)
				{
					if(msg.Length > 0)
					{
						msg.Append(string.Format(", {0}", Singleton<DataManager>.Instance.GetGameText("text_hp")));
					}
					else
					{
						msg.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
						msg.Append(Singleton<DataManager>.Instance.GetGameText("text_hp"));
					}
				}

				// Luck follows the same pattern against max_luck_point, except that when luck is
				// the first warning its name ends with a line break.
				if((baseUnit.userCharacter.luck_point + addLuckPoint) > baseUnit.userCharacter.max_luck_point)
				{
					if(msg.Length > 0)
					{
						msg.Append(string.Format(", {0}", Singleton<DataManager>.Instance.GetGameText("text_lucky")));
					}
					else
					{
						msg.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
						msg.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_lucky"));
					}
				}

				UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);

				// The closing question follows the warnings on a new line, or stands alone when
				// nothing is over its cap.
				if(msg.Length == 0)
				{
					msg.Append(Singleton<DataManager>.Instance.GetGameText("want_upgrade"));
				}
				else
				{
					msg.AppendLine();
					msg.Append(Singleton<DataManager>.Instance.GetGameText("want_upgrade"));
				}

				popup.PopupText = msg.ToString();
				popup.onPopupMessage = delegate(UIPopupBase popupBase) {

					// Only Ok sends the request; both answers close the popup.
					if(popupBase.popupParam.msg == UIPopupMsg.Ok)
					{
						ExecuteUpgrade();
					}

					UIPopupBase.Pop(popupBase);
				};
			}
		}
	}

	/// <summary>
	/// Sends the base unit's oid and the oids of the filled slots in slot order. Tutorial mode uses
	/// the tutorial endpoint with the next tutorial level. Both paths show the progress indicator
	/// until the callback turns it off and passes the result on.
	/// </summary>
	void ExecuteUpgrade()
	{
		long[] uint32Materials = (from u in matUnit where u.userCharacter != null select u.userCharacter.UserUnit.unit_oid).ToArray();
		ApiManager manager = Singleton<ApiManager>.Instance;

		if(Singleton<DataManager>.Instance.IsTutorialMode)
		{
			manager.ShowProgress = true;

			// 강화와 동일하다.
			StartCoroutine(manager.ApiUnitEnchantTutorial(baseUnit.userCharacter.UserUnit.unit_oid, uint32Materials, (int)(Singleton<AppManager>.Instance.userInfo.tutorial_level + 1),
				delegate(ApiHttpResult result, ApiUserUnit unit, ApiEnchant enchant) {
					Singleton<ApiManager>.Instance.ShowProgress = false;
					ExecuteUpgradeSuccess(result, unit, enchant);
				}));
		}
		else
		{
			manager.ShowProgress = true;
			StartCoroutine(manager.ApiUnitEnchant(baseUnit.userCharacter.UserUnit.unit_oid, uint32Materials,
				delegate(ApiHttpResult result, ApiUserUnit unit, ApiEnchant enchant) {
					manager.ShowProgress = false;
					ExecuteUpgradeSuccess(result, unit, enchant);
				}));
		}
	}

	/// <summary>
	/// On success the base unit is cloned before its data is replaced by the server's unit, so the
	/// popups can compare before and after. The animation's material list is built synchronously,
	/// before the slots are cleared at the end.
	/// </summary>
	void ExecuteUpgradeSuccess(ApiHttpResult result, ApiUserUnit unit, ApiEnchant enchantData)
	{
		if(result.isSuccess)
		{
			UserCharacter backupUserCharacter = baseUnit.userCharacter.Clone();
			baseUnit.userCharacter.UserUnit = unit;
			baseUnit.userCharacter.SetCurrentUnitStat();
			baseUnit.ApplyUintData();

			// 강화 연속 스킵 검사
			if(Singleton<AppManager>.Instance.UpgradeSkip)
			{
				UpgradeResultPopup(backupUserCharacter, enchantData);
			}
			else
			{
				// ------------------------
				// 강화 연출
				// ------------------------
				MainGNBScene.IsBackKeyCheck = false;
				UIPopupEnchantAni popup = (UIPopupEnchantAni)UIPopupBase.Push("ui_popup_enchant_ani");

				List<UserCharacter> characterList = new List<UserCharacter>();
				for(int i = 0; i < matUnit.Length; i++)
				{
					if(matUnit[i].userCharacter != null)
					{
						characterList.Add(matUnit[i].userCharacter);
					}
				}
				popup.SetEnchantUnit(backupUserCharacter, characterList, enchantData.result);
				popup.onPopupMessage = delegate(UIPopupBase popupBase) {
					UIPopupBase.Pop(popupBase);
					// 결과 팝업
					UpgradeResultPopup(backupUserCharacter, enchantData);
				};
			}

			// Runs right after the popups are pushed, not after they close; clearing the slots
			// recomputes the totals with no materials.
			UIGlobalNavigation.Instance.ReloadChangeData();
			OnClickButtonClear();
		}
		else
		{
			// An HTTP status error retries only in tutorial mode and otherwise does nothing here.
			// Other failures show the API error popup, after which tutorial mode retries and
			// normal mode refreshes the unit list and goes back.
			if(result.isHttpStatusError)
			{
				if(Singleton<DataManager>.Instance.IsTutorialMode)
				{
					ExecuteUpgrade();
				}
			}
			else
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup(result,
					delegate(UIPopupBase popupBase) {
						if(Singleton<DataManager>.Instance.IsTutorialMode)
						{
							ExecuteUpgrade();
						}
						else
						{
							Singleton<DataManager>.Instance.UnitListRefresh(
								delegate() {
									OnGNBLayerBack();
								});
						}});
			}
		}
	}

	/// <summary>
	/// Re-enables the back key and shows the before and after comparison. Closing it shows a luck
	/// popup when luck_point changed, adding unlock lines when the ultimate max level also changed.
	/// It then hands off to EvolutionConnect with a separate clone of the pre-upgrade unit.
	/// </summary>
	void UpgradeResultPopup(UserCharacter backupUserCharacter, ApiEnchant enchantData)
	{
		MainGNBScene.IsBackKeyCheck = true;

		Singleton<AppManager>.Instance.NoticeAchievementComplete();

		UserCharacter backup_dd = backupUserCharacter.Clone();
		UIPopupUnitUpgrade popup = (UIPopupUnitUpgrade)UIPopupBase.Push("ui_popup_unit_upgrade");
		popup.TitleText = "upgrade_result";
		popup.SetBaseUnit(backupUserCharacter, baseUnit.userCharacter, enchantData.result);
		popup.onPopupMessage = delegate(UIPopupBase popupResultBase) {
			UIPopupBase.Pop(popupResultBase);

			bool is_show_evolution_hint = false;
			is_show_evolution_hint = baseUnit.userCharacter.IsTargetEvolution();
			is_show_evolution_hint |= baseUnit.userCharacter.IsTargetMutation();

			if(baseUnit.userCharacter.luck_point != backup_dd.luck_point)
			{
				// luck_point팝업
				UIPopupBase popupluckpoint = UIPopupBase.Push("ui_popup_common_ok");

				DataManager dataMgr = Singleton<DataManager>.Instance;
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(dataMgr.GetGameText("text_increase_satk"));
				if(baseUnit.userCharacter.UltimateSkillMaxLevel != backup_dd.UltimateSkillMaxLevel)
				{
					sb.AppendLine(string.Empty);
					sb.AppendLine(string.Format(dataMgr.GetGameText("text_unlock_ultimate"), baseUnit.userCharacter.UltimateSkillMaxLevel));
					if(baseUnit.userCharacter.IsDualAciveAble)
					{
						sb.Append(dataMgr.GetGameText("text_unlock_2nd_active"));
					}
				}
				popupluckpoint.PopupText = sb.ToString();

				popupluckpoint.onPopupMessage = delegate(UIPopupBase popupBase) {
					UIPopupBase.Pop(popupBase);
					EvolutionConnect(backup_dd);
				};
			}
			else
			{
				EvolutionConnect(backup_dd);
			}
		};
	}

	/// <summary>
	/// Offers the mutation screen only outside the tutorial, when the unit is an evolution or
	/// mutation target, and when this upgrade took it to max level; a unit that was already at max
	/// before gets no popup.
	/// </summary>
	void EvolutionConnect(UserCharacter backupUserCharacter)
	{
		bool is_show_evolution_hint = false;
		is_show_evolution_hint = baseUnit.userCharacter.IsTargetEvolution();
		is_show_evolution_hint |= baseUnit.userCharacter.IsTargetMutation();

		// 튜토리얼 모드에서는 진화 팝업을 띄우지 않는다.
		if(Singleton<DataManager>.Instance.IsTutorialMode)
		{
			return;
		}

		// 진화 팝업인지 확인
		if(!is_show_evolution_hint)
		{
			return;
		}

		// 강화 후에 MAX 인것만 비교 처리
		if(!baseUnit.userCharacter.isMaxLevel())
		{
			return;
		}

		// 강화 전에 MAX 였다면, 스킵 처리
		if(backupUserCharacter.isMaxLevel())
		{
			return;
		}

		// evolution popup
		UIPopupBase evolve = UIPopupBase.Push("ui_popup_common_OkCancel");
		evolve.PopupTextKey = "text_unit_max_level_next_step";

		// font change
		UILocaleText ok = evolve.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
		ok.findKey = "btn_yes";
		ok.ApplyLableValue();
		UILocaleText no = evolve.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
		no.findKey = "btn_no";
		no.ApplyLableValue();

		evolve.onPopupMessage = delegate(UIPopupBase popupEvolve) {
			if(popupEvolve.popupParam.msg == UIPopupMsg.Ok)
			{
				// evolution
				UIMutationUpgrade gnbLayer = (UIMutationUpgrade)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MutationUpgrade);
				gnbLayer.SetBaseUnit(baseUnit.userCharacter);
			}

			UIPopupBase.Pop(popupEvolve);
		};
	}

	/// <summary>
	/// Empties every material slot and recomputes, so the previews and price fall back to the base
	/// unit alone.
	/// </summary>
	void OnClickButtonClear()
	{
		for(int i = 0; i < matUnit.Length; i++)
		{
			matUnit[i].SetUserCharacter(null, true);
		}

		ApplyMaterialData();
		ApplyBaseData();
	}

	/// <summary>
	/// Luck is not reset here; ApplyMaterialData zeroes it separately.
	/// </summary>
	void InitBoostData()
	{
		matUnitCount = 0;
		boostAtt = 0;
		boostDistance = 0;
		boostHp = 0;
	}
}
