/*
 * Fills the out-cell item with stage, boss and reward data. While alive, it also polls the Escape
 * key and forwards back presses to whichever popup is on top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupNextTowerInfo : UIPopupBase {
	UIOutCellItem outCellItem;

	void Awake() {
		Transform trans = this.transform;
		outCellItem = trans.FindChild("ui_outcell_item").GetComponent<UIOutCellItem>();
	}

	void Start() {
		StartCoroutine(CheckInput());
	}

	public void SetOutCellData(ExOutCellStage _outCellStage, UserCharacter _boss, UserCharacter _reward) {
		outCellItem.SetOutCellItem(_outCellStage, _boss, _reward);
	}
	
	IEnumerator CheckInput() {
		// Polling runs only on Android or in the Windows editor; elsewhere the coroutine ends at
		// once. The loop stops only when the coroutine is stopped with the object.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
			while(true) {
				if (Input.GetKeyUp(KeyCode.Escape)) {
					// The top popup, not necessarily this one, receives the back press.
					UIPopupBase popup = UIPopupBase.CurrentPopup();
					if(popup != null)
						popup.OnKeyBack();
				}
				yield return null;
			}
		}
	}
}
