/*
 * Shows the four unit slots of a battle team or an out-cell team and reports which slot was
 * clicked. InitUI builds the slots once, taking each from the prefab or from the shared pool.
 * SetTeamUnit calls InitUI too, so it works whether or not Awake has run. A click goes to the
 * battle callback when a battle team was set, else to the out-cell callback; a long click opens
 * the unit's detail.
 */
using UnityEngine;

public class UITeamSetIcon : MonoBehaviour {
	void Awake() {
		InitUI();
	}

	void InitUI() {
		// Arrays that already exist mean setup is done, so later calls return without touching the
		// slots.
		if (arrUnitSlot != null) {
			return;
		}

		arrUnitSlot = new UIUnitSlot[4];
		arrPooled = new bool[arrUnitSlot.Length];
		Transform unitGrp = transform.FindChild("ui_unit_group");
		GameObject unitGrpObj = unitGrp.gameObject;

		for (int i = 0; i < arrUnitSlot.Length; ++i) {
			string slotName = string.Format("ui_unit_slot_{0:00}", i);
			Transform slot = unitGrp.FindChild(slotName);

			// When the prefab lacks a slot, one is taken from the shared pool and parented under
			// the group; OnDestroy releases those pooled slots back to the pool.
			if (slot == null) {
				arrUnitSlot[i] = UIUnitSlot.unitSlotPool.Get();
				arrPooled[i] = true;

				arrUnitSlot[i].transform.parent = unitGrpObj.transform;
				arrUnitSlot[i].transform.localScale = Vector3.one;
				NGUITools.MarkParentAsChanged(arrUnitSlot[i].gameObject);

				if (arrUnitSlot[i].GetComponent<UIDragScrollView>() == null)
					arrUnitSlot[i].gameObject.AddComponent<UIDragScrollView>();
			}
			else {
				arrUnitSlot[i] = slot.GetComponent<UIUnitSlot>();
			}

			arrUnitSlot[i].name = slotName;
			arrUnitSlot[i].onClick = OnClickUnitIcon;
			arrUnitSlot[i].onLongClick = OnLongClickUnitIcon;
			// Slots sit 145 apart starting from -220: at -220, -75, 70 and 215.
			arrUnitSlot[i].transform.localPosition = new Vector3(i * 145 - 220, 0);
		}
	}

	public void OnDestroy() {
		for (int i = 0; i < arrUnitSlot.Length; ++i) {
			if (!arrPooled[i] || arrUnitSlot[i] == null) {
				continue;
			}
			UIUnitSlot.unitSlotPool.Release(arrUnitSlot[i]);
		}
	}
	
	public void SetTeamUnit(BattleTeam battleTeam) {
		InitUI();
		this.battleTeam = battleTeam;
		// A null team is stored but leaves the slots showing the previous units.
		if (battleTeam != null) {
			for (int i = 0; i < arrUnitSlot.Length; ++i) {
				arrUnitSlot[i].SetUserCharacter(battleTeam.GetUserCharacter(i), true);
			}
		}
	}

	public void SetTeamUnit(OutCellTeam outCellTeam) {
		InitUI();
		this.outCellTeam = outCellTeam;
		if (outCellTeam != null) {
			for (int i = 0; i < arrUnitSlot.Length; ++i) {
				arrUnitSlot[i].SetUserCharacter(outCellTeam.GetUserCharacter(i), true);
			}
		}
	}

	public void SetTeamUnit(int index, UserCharacter character) {
		arrUnitSlot[index].SetUserCharacter(character, true);
	}

	void OnClickUnitIcon(UIUnitSlot item) {
		for (int i = 0; i < arrUnitSlot.Length; ++i) {
			// The index passed out is the slot's place in the array, found by comparing the
			// clicked slot reference.
			if (arrUnitSlot[i] == item) {
				if (battleTeam != null) {
					onClickUnitIcon(battleTeam, i);
				}
				else {
					onClickOutCellIcon(outCellTeam, i);
				}
				return;
			}
		}
	}

	void OnLongClickUnitIcon(UIUnitSlot item) {
		if (item.userCharacter != null) {
			item.ShowUnitDetail(false);
		}
	}

	UIUnitSlot[] arrUnitSlot;
	bool[] arrPooled;
	BattleTeam battleTeam;
	OutCellTeam outCellTeam;

	public System.Action<BattleTeam, int> onClickUnitIcon;
	public System.Action<OutCellTeam, int> onClickOutCellIcon;
}
