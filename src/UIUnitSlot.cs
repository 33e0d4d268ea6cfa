using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// A unit icon ("prefabs/Unit/ui_unit_slot"): the character icon in a frame of its grade over a
/// background of its element, with the grade badge, an info bar (level, a sorted stat or the book
/// number), the luck value and the marker icons (new, lock, team, ban, same, selection number).
/// A tap calls onClick, a press held for LongClickTime calls onLongClick instead. List screens take
/// slots from unitSlotPool, made again by Initialize for each main screen.
/// </summary>
public class UIUnitSlot : MonoBehaviour
{
	public enum InfoType
	{
		None,
		Level,
		No,
	}

	public const string UnitSlotPrefabPath = "prefabs/Unit/ui_unit_slot";

	private const int PoolCapacity = 10;
	private const int PoolIncreaseCount = 10;
	private const float LongClickTime = 0.5f;

	private static readonly Color ActiveColor = Color.white;
	private static readonly Color InactiveColor = new Color(0.5f, 0.5f, 0.5f);

	public static GameObjectPool<UIUnitSlot> unitSlotPool;

	public Action<UIUnitSlot> onClick;
	public Action<UIUnitSlot> onLongClick;

	public InfoType infoType = InfoType.Level;
	public UnitSortMode sortInfoType = UnitSortMode.Level;

	private UserCharacter unitData;

	private Transform trans_root;
	private UISprite ui_slot_frame;
	private UISprite ui_slot_bg;
	private UITexture ui_unit_icon;
	private UISprite ui_grade;
	private GameObject ui_info_bar;
	private UILabel ui_info_value;
	private UILabel ui_luck;
	private GameObject ui_new;
	private GameObject ui_lock;
	private GameObject ui_team;
	private GameObject ui_ban;
	private GameObject ui_same;
	private GameObject ui_select;
	private UILabel ui_number;

	private bool is_actived = true;
	private bool is_selected = false;
	private bool is_slot_enabled = true;
	private int icon_number = -1;

	private bool is_pressed = false;
	private bool is_long_clicked = false;

	#region Pool

	/// <summary>
	/// Makes the slot pool for a new main screen; its holder object belongs to the scene.
	/// </summary>
	public static void Initialize()
	{
		unitSlotPool = new GameObjectPool<UIUnitSlot>(CreateUnitSlot, ReleaseUnitSlot, PoolCapacity, PoolIncreaseCount);
	}

	private static UIUnitSlot CreateUnitSlot()
	{
		GameObject prefab = ResourceHelper.LoadPrefab(UnitSlotPrefabPath);
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		return go.GetComponent<UIUnitSlot>();
	}

	/// <summary>
	/// A slot back in the pool forgets its handlers, its unit and its markers.
	/// </summary>
	private static void ReleaseUnitSlot(UIUnitSlot slot)
	{
		slot.onClick = null;
		slot.onLongClick = null;
		slot.SetUserCharacter(null);
	}

	/// <summary>
	/// A new slot from the prefab, placed under parent.
	/// </summary>
	public static UIUnitSlot AddUnitSlot(Transform parent)
	{
		GameObject prefab = ResourceHelper.LoadPrefab(UnitSlotPrefabPath);
		GameObject go = NGUITools.AddChild(parent.gameObject, prefab);
		go.name = prefab.name;
		return go.GetComponent<UIUnitSlot>();
	}

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		Transform trans = transform;
		trans_root = trans.FindChild("ui_slot_frame");
		ui_slot_frame = trans_root.GetComponent<UISprite>();
		ui_slot_bg = trans_root.FindChild("ui_slot_bg").GetComponent<UISprite>();
		ui_unit_icon = trans_root.FindChild("ui_unit_icon").GetComponent<UITexture>();
		ui_grade = trans_root.FindChild("ui_grade").GetComponent<UISprite>();
		ui_info_bar = trans_root.FindChild("ui_info_bar").gameObject;
		ui_info_value = trans_root.FindChild("ui_info_bar/value").GetComponent<UILabel>();
		ui_luck = trans_root.FindChild("ui_luck").GetComponent<UILabel>();
		ui_new = trans_root.FindChild("ui_new").gameObject;
		ui_lock = trans_root.FindChild("ui_lock").gameObject;
		ui_team = trans_root.FindChild("ui_team").gameObject;
		ui_ban = trans_root.FindChild("ui_ban").gameObject;
		ui_same = trans_root.FindChild("ui_same").gameObject;
		ui_select = trans_root.FindChild("ui_select").gameObject;
		ui_number = trans_root.FindChild("ui_number").GetComponent<UILabel>();

		ResetMarker();
		ApplyUintData();
	}

	void OnPress(bool isPressed)
	{
		is_pressed = isPressed;

		if (isPressed)
		{
			is_long_clicked = false;
			StartCoroutine(CheckLongClick());
		}
	}

	/// <summary>
	/// NGUI sends OnClick after the release; a release that ends a long click is not a tap.
	/// </summary>
	void OnClick()
	{
		if (is_long_clicked)
		{
			is_long_clicked = false;
			return;
		}

		if (!is_slot_enabled)
		{
			return;
		}

		if (onClick != null)
		{
			onClick(this);
		}
	}

	/// <summary>
	/// Counts real time, so a long press works while the game is paused.
	/// </summary>
	IEnumerator CheckLongClick()
	{
		float pressTime = Time.realtimeSinceStartup;

		while (is_pressed)
		{
			if (Time.realtimeSinceStartup - pressTime >= LongClickTime)
			{
				if (is_slot_enabled && onLongClick != null)
				{
					is_long_clicked = true;
					onLongClick(this);
				}
				yield break;
			}
			yield return null;
		}
	}

	#endregion

	#region Unit

	public UserCharacter userCharacter
	{
		get { return unitData; }
	}

	/// <summary>
	/// Shows a unit, or an empty slot for null. Unless drawHideCheck is set, the marker icons (new,
	/// lock, team, ban, same, number, selection) are hidden and the slot made active first; list
	/// screens pass true to keep the markers they set.
	/// </summary>
	public void SetUserCharacter(UserCharacter userCharacter, bool drawHideCheck = false)
	{
		unitData = userCharacter;

		if (!drawHideCheck)
		{
			ResetMarker();
		}

		ApplyUintData();
	}

	/// <summary>
	/// Draws the slot again from its unit, e.g. after the unit's level or luck changed.
	/// </summary>
	public void ApplyUintData()
	{
		if (unitData == null)
		{
			ui_unit_icon.mainTexture = null;
			ui_unit_icon.enabled = false;
			ui_slot_bg.spriteName = null;
			ui_grade.spriteName = null;
			ui_grade.enabled = false;
			ui_info_bar.SetActive(false);
			ui_luck.gameObject.SetActive(false);
			return;
		}

		ui_unit_icon.enabled = true;
		ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(unitData.resIcon);

		ui_slot_frame.spriteName = SpriteNameHelper.GetSlotFlameName(unitData.grade);
		ui_slot_bg.spriteName = SpriteNameHelper.GetSlotBgName(unitData.property);

		ui_grade.enabled = true;
		ui_grade.spriteName = SpriteNameHelper.GetGradeNameEX(unitData.gradeEX);

		ApplyInfoText();

		if (unitData.luck_point > 0)
		{
			SetLuckPoint(unitData.luck_point);
		}
		else
		{
			ui_luck.gameObject.SetActive(false);
		}

		ApplyColor();
	}

	/// <summary>
	/// A unit at its level cap shows "Lv.MAX" in the info bar.
	/// </summary>
	public void CheckMaxLevel()
	{
		if (unitData == null || infoType == InfoType.None)
		{
			return;
		}

		if (unitData.isMaxLevel())
		{
			ui_info_value.text = "Lv.MAX";
		}
	}

	public void SetLuckPoint(int luckPoint)
	{
		ui_luck.gameObject.SetActive(true);
		ui_luck.text = string.Format("+{0}", luckPoint);
	}

	/// <summary>
	/// The info bar follows the sort: HP, attack, speed or luck show that value, No the book
	/// number; otherwise infoType picks the level or the number. InfoType.None hides it.
	/// </summary>
	private void ApplyInfoText()
	{
		if (infoType == InfoType.None)
		{
			ui_info_bar.SetActive(false);
			return;
		}

		ui_info_bar.SetActive(true);

		switch (sortInfoType)
		{
			case UnitSortMode.HP:
				ui_info_value.text = string.Format("{0:N0}", unitData.hp);
				break;
			case UnitSortMode.Attack:
				ui_info_value.text = string.Format("{0:N0}", unitData.attack);
				break;
			case UnitSortMode.Speed:
				ui_info_value.text = string.Format("{0:N0}", unitData.attackSpeed);
				break;
			case UnitSortMode.Lucky:
				ui_info_value.text = string.Format("{0}", unitData.luck_point);
				break;
			case UnitSortMode.No:
				ui_info_value.text = string.Format("No.{0}", unitData.index);
				break;
			default:
				if (infoType == InfoType.No)
				{
					ui_info_value.text = string.Format("No.{0}", unitData.index);
				}
				else
				{
					ui_info_value.text = string.Format("Lv.{0}", unitData.level);
				}
				break;
		}
	}

	/// <summary>
	/// Pushes the unit detail popup for this slot's unit, with the lock button when showBtnLock is
	/// set (the player's own units); it closes on any button.
	/// </summary>
	public void ShowUnitDetail(bool showBtnLock = false)
	{
		if (unitData == null)
		{
			return;
		}

		UIPopupUnitDetail popup = UIPopupBase.Push("ui_popup_unit_detail") as UIPopupUnitDetail;
		popup.SetButtonType(UIPopupButtonType.Ok);
		popup.userCharacter = unitData;
		popup.ShowBtnLock = showBtnLock;
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Call after moving the slot under another parent, so its widgets find their new panel.
	/// </summary>
	public void ParentHasChangedChild()
	{
		NGUITools.MarkParentAsChanged(gameObject);
	}

	public Transform transRoot
	{
		get { return trans_root; }
	}

	#endregion

	#region Markers

	public bool isActived
	{
		get { return is_actived; }
		set
		{
			is_actived = value;
			ApplyColor();
		}
	}

	public bool isSelected
	{
		get { return is_selected; }
		set
		{
			is_selected = value;
			ui_select.SetActive(value);
		}
	}

	/// <summary>
	/// A disabled slot is greyed and ignores taps and long presses.
	/// </summary>
	public bool isSlotEnabled
	{
		get { return is_slot_enabled; }
		set
		{
			is_slot_enabled = value;
			ApplyColor();
		}
	}

	public bool showNewIcon
	{
		get { return ui_new.activeSelf; }
		set { ui_new.SetActive(value); }
	}

	/// <summary>
	/// The lock icon of a unit held against selling and use as material.
	/// </summary>
	public bool showUnLockIcon
	{
		get { return ui_lock.activeSelf; }
		set { ui_lock.SetActive(value); }
	}

	public bool showTeamMember
	{
		get { return ui_team.activeSelf; }
		set { ui_team.SetActive(value); }
	}

	public bool showBanIcon
	{
		get { return ui_ban.activeSelf; }
		set { ui_ban.SetActive(value); }
	}

	public bool showSameIcon
	{
		get { return ui_same.activeSelf; }
		set { ui_same.SetActive(value); }
	}

	/// <summary>
	/// The selection number (1, 2, ...) shown on the slot; -1 hides it.
	/// </summary>
	public int showIconNumber
	{
		get { return icon_number; }
		set
		{
			icon_number = value;
			if (value >= 0)
			{
				ui_number.gameObject.SetActive(true);
				ui_number.text = string.Format("{0}", value);
			}
			else
			{
				ui_number.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sets the selection number; with playEffect a change of number pops the number icon.
	/// </summary>
	public void SetIconNumber(int number, bool playEffect = true)
	{
		bool changed = (number != icon_number);

		showIconNumber = number;

		if (playEffect && changed && number >= 0)
		{
			Transform numberTrans = ui_number.transform;
			HOTween.Kill(numberTrans);
			numberTrans.localScale = new Vector3(1.5f, 1.5f, 1f);
			HOTween.To(numberTrans, 0.2f, new TweenParms()
				.Prop("localScale", Vector3.one)
				.Ease(EaseType.EaseOutCubic)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
	}

	private void ResetMarker()
	{
		is_actived = true;
		is_selected = false;
		ui_select.SetActive(false);
		ui_new.SetActive(false);
		ui_lock.SetActive(false);
		ui_team.SetActive(false);
		ui_ban.SetActive(false);
		ui_same.SetActive(false);
		showIconNumber = -1;
		ApplyColor();
	}

	/// <summary>
	/// An inactive or disabled slot draws its icon grey.
	/// </summary>
	private void ApplyColor()
	{
		ui_unit_icon.color = (is_actived && is_slot_enabled) ? ActiveColor : InactiveColor;
	}

	#endregion
}
