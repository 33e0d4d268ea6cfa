using UnityEngine;

/// <summary>
/// One team page of the team screen: three tappable unit slots. A tap reports the slot index
/// through onClickUnit; a long tap opens the unit's detail.
/// </summary>
public class UITeamSet : MonoBehaviour
{
	private const int SlotCount = 3;

	public System.Action<UITeamSet, int> onClickUnit;

	UIUnitSlot[] arrUnitSlot;

	void Awake()
	{
		InitUI();
	}

	/// <summary>
	/// Safe to call more than once; the slots are looked up only once, whether from Awake or from
	/// SetTeamUnit.
	/// </summary>
	void InitUI()
	{
		if (arrUnitSlot != null)
		{
			return;
		}

		arrUnitSlot = new UIUnitSlot[SlotCount];
		Transform unitGrp = transform.FindChild("ui_unit_group");

		for (int i = 0; i < arrUnitSlot.Length; ++i)
		{
			string slotName = string.Format("ui_unit_slot_{0:00}", i);
			arrUnitSlot[i] = unitGrp.FindChild(slotName).GetComponent<UIUnitSlot>();
			arrUnitSlot[i].onClick = OnClickUnitIcon;
			arrUnitSlot[i].onLongClick = OnLongClickUnitIcon;
		}
	}

	/// <summary>
	/// Shows character in slot index (0 to 2); null empties the slot.
	/// </summary>
	public void SetTeamUnit(int index, UserCharacter character)
	{
		InitUI();
		arrUnitSlot[index].SetUserCharacter(character, true);
	}

	/// <summary>
	/// True when a slot already holds a unit of the same character (char_id), so the team would
	/// get the same character twice.
	/// </summary>
	public bool CheckSameUnit(UserCharacter character)
	{
		InitUI();
		for (int i = 0; i < arrUnitSlot.Length; ++i)
		{
			UserCharacter slotCharacter = arrUnitSlot[i].userCharacter;
			if (slotCharacter != null && slotCharacter.char_id == character.char_id)
			{
				return true;
			}
		}
		return false;
	}

	void OnClickUnitIcon(UIUnitSlot item)
	{
		for (int i = 0; i < arrUnitSlot.Length; ++i)
		{
			if (arrUnitSlot[i] == item)
			{
				if (onClickUnit != null)
				{
					onClickUnit(this, i);
				}
				return;
			}
		}
	}

	void OnLongClickUnitIcon(UIUnitSlot item)
	{
		if (item.userCharacter != null)
		{
			item.ShowUnitDetail(false);
		}
	}
}
