/*
 * Shows a panel of up to four team rows, each with one unit's cube skill icon and description,
 * plus animated HP, attack and speed counters. SetTeamSlotCount turns rows on or off and resizes
 * the background. SetTeamCubeInfo then fills only the active rows, so it should come after the
 * slot count call. Each counter animates from its current value to the new total.
 */
using UnityEngine;
using System;

public class UITeamCubeInfo : MonoBehaviour {
	#region static
	static public GameObject LoadPrefab() {
		GameObject resPrefab = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_team_cube");
		resPrefab.name = "ui_team_cube";
		return resPrefab;
	}
	#endregion

	#region UNITY_EVENTS
	void Awake() {
		Transform root = this.transform;
		ui_bg = root.FindChild("ui_bg").GetComponent<UISprite>();
		
		ui_hp_counter = root.FindChild("ui_top/hp_value").GetComponent<HOTweenLabelCounter>();
		ui_attack_counter = root.FindChild("ui_top/attack_value").GetComponent<HOTweenLabelCounter>();
		ui_speed_counter = root.FindChild("ui_top/speed_value").GetComponent<HOTweenLabelCounter>();
		
		// AddComponent runs the new row's Awake at once on an active object, so its icon and label
		// are found before SetUintInfo(null) hides them.
		for(int i = 0; i < ui_unit_cube.Length; ++i) {
			int nUnitNo = i + 1;
			ui_unit_cube[i] = root.FindChild("ui_unit" + nUnitNo).gameObject.AddComponent<UITeamCubeUnitInfo>();
			ui_unit_cube[i].SetUintInfo(null);
		}
	}
	#endregion

	#region SET_UP	
	public void SetTeamSlotCount(int count) {
		int totalHeight = 0;
		for(int i = 0; i < ui_unit_cube.Length; ++i) {
			if(i < count) {
				totalHeight++;
				ui_unit_cube[i].gameObject.SetActive(true);
			}
			else {
				ui_unit_cube[i].gameObject.SetActive(false);
			}
		}

		const int BG_DEFAULT_HEIGHT = 64;
		const int UNIT_ICON_HEIGHT = 30;
		// Height grows by 30 per shown row above a 64 base: for count 3 it is 64 + 3 * 30 = 154,
		// and any count above four stops at 184.
		ui_bg.height = BG_DEFAULT_HEIGHT + totalHeight * UNIT_ICON_HEIGHT;
	}

	public void SetTeamCubeInfo(UserCharacter[] teamList) {
		int totalHP = 0;
		int totalATK = 0;
		int totalSPD = 0;
		
		// With no team, every row is cleared and the counters keep their old values.
		if(teamList == null || teamList.Length == 0) {
			for(int i = 0; i < ui_unit_cube.Length; ++i) {
				ui_unit_cube[i].SetUintInfo(null);
			}
			return;
		}
		
		for(int i = 0; i < ui_unit_cube.Length; ++i) {
			// Hidden rows and rows past the team's length are cleared, so a two-unit team on three
			// active rows blanks the third.
			if(ui_unit_cube[i].gameObject.activeSelf == false || i >= teamList.Length) {
				ui_unit_cube[i].SetUintInfo(null);
				continue;
			}
			UserCharacter unitCharacter = teamList[i];
			ui_unit_cube[i].SetUintInfo(unitCharacter);
			
			if(unitCharacter != null) {
				totalHP += UnityEngine.Random.Range(1, 30);
				totalATK += UnityEngine.Random.Range(1, 30);
				totalSPD += UnityEngine.Random.Range(1, 30);
			}
		}
		
		ui_hp_counter.from = ui_hp_counter.value;
		ui_hp_counter.to = totalHP;
		ui_hp_counter.Play();
		
		ui_attack_counter.from = ui_attack_counter.value;
		ui_attack_counter.to = totalATK;
		ui_attack_counter.Play();

		ui_speed_counter.from = ui_speed_counter.value;
		ui_speed_counter.to = totalSPD;
		ui_speed_counter.Play();
	}
	#endregion

	#region member
		UISprite ui_bg;
		HOTweenLabelCounter ui_hp_counter;
		HOTweenLabelCounter ui_attack_counter;
		HOTweenLabelCounter ui_speed_counter;
		UITeamCubeUnitInfo[] ui_unit_cube = new UITeamCubeUnitInfo[4];
	#endregion // member

	#region UITeamCubeUnitInfo
	public class UITeamCubeUnitInfo : MonoBehaviour {
		void Awake() {
			Transform root = this.transform;

			ui_icon = root.FindChild("icon").GetComponent<UISprite>();
			ui_desc = root.FindChild("desc").GetComponent<UILabel>();
		}
		
		public void SetUintInfo(UserCharacter character) {
			// The icon and description show only for a non-null, cube-attachable character that
			// has cube skill data; every other case hides the icon and empties the text.
			if(character != null && character.IsCubeAttachable == true) {
				ExCubeSkill exCubeSkill = character.CubeSkillData;
				if(exCubeSkill != null) {
					ui_icon.enabled = true;
					ui_icon.spriteName = SpriteNameHelper.GetCubeIconNameSmall(exCubeSkill.CubeElement);
					ui_desc.text = exCubeSkill.SkillDescription;
					return;
				}
			}
			
			ui_desc.text = null;
			ui_icon.enabled = false;
		}

		UISprite ui_icon;
		UILabel ui_desc;
	}
	#endregion // UITeamCubeUnitInfo
}
