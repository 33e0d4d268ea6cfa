/*
 * Drop-down for the app language: a label shows the current choice, and clicking it opens a grid
 * of options, one child per language in the same order as the AppManager.LanguageType values.
 * Picking an option stores its sibling index as the language, saves it, reloads the text data and
 * closes the grid.
 */
using UnityEngine;
using Holoville.HOTween;

public class UILanguageSelector : MonoBehaviour {
	UILabel ui_current_text;
	Transform trans_grid;

	GameObject go_grid;


	void Awake() {
		Transform trans = transform;
		ui_current_text = trans.FindChild("lang_current/text").GetComponent<UILabel>();
		trans_grid = trans.FindChild("ui_grid");
		go_grid = trans_grid.gameObject;
		go_grid.SetActive(false);

		FGEventListener.Get(trans.FindChild("lang_current").gameObject).onClick = OnClickLanguageCurrent;

		for (int i = 0; i < trans_grid.childCount; i++) {
			UIEventListener.Get(trans_grid.GetChild(i).gameObject).onClick = OnClickLanguage;
		}

		SetLanguageCurrentValue();
	}


	void SetLanguageCurrentValue() {
		// Negative language values fall back to the first option, and the label text is copied
		// from that option's first child.
		int languageType = Mathf.Max(0, AppManager.LanguageType);

		Transform trans = trans_grid.GetChild(languageType);
		ui_current_text.text = trans.GetChild(0).GetComponent<UILabel>().text;
	}

	void OnClickLanguageCurrent() {
		if (go_grid.activeSelf) {
			go_grid.SetActive(false);
			return;
		} else {
			go_grid.SetActive(true);
		}

		// Options animate open from the origin to rows 46 units apart; inactive options are
		// skipped and take no row, so the visible ones stay packed.
		int count = 0;
		for (int i = 0; i < trans_grid.childCount; i++) {
			Transform trans_child = trans_grid.GetChild(i);

			GameObject go_child = trans_child.gameObject;
			if (go_child.activeSelf == false) continue;

			trans_child.localPosition = Vector3.zero;
			Vector3 target_position = new Vector3(0f, 46f * -count);

			TweenParms parms = new TweenParms();
			parms.Prop("localPosition", target_position);

			HOTween.To(trans_child, 0.2f, parms);

			count++;
		}
	}

	void OnClickLanguage(GameObject go) {
		// The sibling index, not the visible row, picks the language, so hidden options don't
		// shift the mapping.
		int languageType = go.transform.GetSiblingIndex();
		AppManager.LanguageType = languageType;

		AppManager.Instance.SaveUserOption();
		AppManager.Instance.LoadSystemTextData();

		DataManager.Instance.LoadSystemServerTextData();

		SetLanguageCurrentValue();
		go_grid.SetActive(false);
	}
}
