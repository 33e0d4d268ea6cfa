/*
 * Shows the three units of a battle team in slots taken from the prefab or the shared pool. A
 * click passes the team and the clicked slot's index to onClickUnitIcon. A long click plays a
 * touch sound and opens the unit's detail.
 */
using UnityEngine;

public class UITeamSlotIcon : MonoBehaviour {
	void Awake() {
		Transform unitGrp = transform.FindChild("ui_unit_group");
		GameObject unitGrpObj = unitGrp.gameObject;

		for (int i = 0; i < arrUnitSlot.Length; ++i) {
			string slotName = string.Format("ui_unit_slot_{0:00}", i);
			Transform slot = unitGrp.FindChild(slotName);

			if (slot == null) {
				arrUnitSlot[i] = UIUnitSlot.unitSlotPool.Get();
				arrPooled[i] = true;

				// Passing false keeps the slot's local transform values rather than its world
				// position under the new parent.
				arrUnitSlot[i].transform.SetParent(unitGrpObj.transform, false);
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
			// Three slots sit 170 apart, centred on zero: at -170, 0 and 170.
			arrUnitSlot[i].transform.localPosition = new Vector3(i * 170 - 170, 0);
		}
	}

	/// <summary>
	/// Returns the slots taken from the shared pool to it; slots found in the prefab stay.
	/// </summary>
	public void OnDestroy() {
		for (int i = 0; i < arrUnitSlot.Length; ++i) {
			if (!arrPooled[i] || arrUnitSlot[i] == null) {
				continue;
			}
			UIUnitSlot.unitSlotPool.Release(arrUnitSlot[i]);
		}
	}

	public void SetTeamUnit(BattleTeam battleTeam) {
		this.battleTeam = battleTeam;
		// A null team is stored but the slots keep their previous units.
		if (battleTeam != null) {
			for (int i = 0; i < arrUnitSlot.Length; ++i) {
				arrUnitSlot[i].SetUserCharacter(battleTeam.GetUserCharacter(i), true);
			}
		}
	}

	void OnClickUnitIcon(UIUnitSlot item) {
		// Without a listener the click is ignored before any search for the slot.
		if (onClickUnitIcon == null) {
			return;
		}
		for (int i = 0; i < arrUnitSlot.Length; ++i) {
			if (arrUnitSlot[i] == item) {
				onClickUnitIcon(battleTeam, i);
				return;
			}
		}
	}

	void OnLongClickUnitIcon(UIUnitSlot item) {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		if (item.userCharacter != null) {
			item.ShowUnitDetail(false);
		}
	}

	UIUnitSlot[] arrUnitSlot = new UIUnitSlot[3];
	bool[] arrPooled = new bool[3];
	BattleTeam battleTeam;

	public System.Action<BattleTeam, int> onClickUnitIcon;
}
