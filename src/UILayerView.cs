/*
 * Finds the object's UIRect once and caches it, adding a UIWidget when none exists.
 */
using UnityEngine;

public class UILayerView : MonoBehaviour {

	UIRect	ui_rect;

	UIRect GetLayerWidget(){
		if(ui_rect != null){
			return ui_rect;
		}

		ui_rect = GetComponent<UIRect>();
		if(null == ui_rect){
			ui_rect = gameObject.AddComponent<UIWidget>();
		}
		return ui_rect;
	}
}
