/*
 * Shows a team's total HP and its attack summed per element, with animated counters. Awake finds
 * the HP label and the four attack icons, and sets their captions to the localized attack text.
 * SetTeamStats sums the team, fills icons in element order and hides the unused ones. It then
 * keeps the per-element sums so the next call animates from them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITeamStatInfo : MonoBehaviour {
	#region static
	static public GameObject LoadPrefab() {
		GameObject resPrefab = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_team_stats");
		resPrefab.name = "ui_team_stats";
		return resPrefab;
	}
	#endregion

	#region UNITY_EVENTS
	void Awake() {
		string attack_text = Singleton<DataManager>.Instance.GetGameText("text_attack");
		Transform root = this.transform;
		ui_total_hp = root.FindChild("ui_total_hp").GetComponent<UILabel>();
		ui_totalCounter = ui_total_hp.GetComponent<HOTweenLabelCounter>();
		
		for(int i = 0; i < ui_attak_icon.Length; ++i) {
            ui_attak_icon[i] = root.FindChild(string.Format("ui_attack{0:00}", i)).GetComponent<UISprite>();
			ui_attak_value[i] = ui_attak_icon[i].transform.FindChild("attack").GetComponent<UILabel>();
			ui_labelCounter[i] = ui_attak_value[i].GetComponent<HOTweenLabelCounter>();
			
			UILabel attack_attribute = ui_attak_icon[i].transform.FindChild("text").GetComponent<UILabel>();
			attack_attribute.text = attack_text;
		}
		
		for(int i = 0; i < Backup_Attack_Property.Length; ++i) {
			Backup_Attack_Property[i] = 0;
		}
	}
	#endregion
	
	#region SET_UP
	public void SetTeamStats(List<UserCharacter> teamList) {
		int totalHP = 0;
		int[] attackArray = new int[5];
		
		if(teamList != null) {
			for(int i = 0, count = teamList.Count; i < count; ++i) {
				UserCharacter character = teamList[i];
				// Only non-null characters with a positive index are counted.
				if(character != null && character.index > 0) {
					totalHP += character.hp;
					// A property value of 1 sums into slot 0, 2 into slot 1, and so on.
					int attIndex = (int)character.property - 1;
					attackArray[attIndex] += character.attack;
				}
			}
		}
		
		ui_total_hp.text = totalHP.ToString();
		// The HP counter starts from its last target, not from the label text just set.
		ui_totalCounter.from = ui_totalCounter.to;
		ui_totalCounter.to = totalHP;
		ui_totalCounter.Play();
		
		int index = 0;
		for(int i = 0; i < attackArray.Length; ++i) {
			// Elements with attack fill icons from the first one without gaps. With attack in
			// three elements, icons 0 to 2 show them and icon 3 is hidden; a fifth element beyond
			// the four icons is not shown.
			if(attackArray[i] > 0 && index < ui_attak_icon.Length) {
				ui_attak_icon[index].gameObject.SetActive(true);
				ui_attak_value[index].text = attackArray[i].ToString();
				
				if(i == (int)CharacterElement.FIRE - 1) {
                    ui_attak_icon[index].spriteName = "s_fire";
				}
				else if(i == (int)CharacterElement.WATER - 1) {
                    ui_attak_icon[index].spriteName = "s_water";
				}
				else if(i == (int)CharacterElement.TREE - 1) {
                    ui_attak_icon[index].spriteName = "s_wind";
				}	
				else if(i == (int)CharacterElement.LIGHT - 1) {
                    ui_attak_icon[index].spriteName = "s_light";
				}	
				else if(i == (int)CharacterElement.DARK - 1) {
                    ui_attak_icon[index].spriteName = "s_dark";
				}
				
				// The start value is looked up by element, not by icon, so an element that moves
				// to another icon still animates from its own last sum.
				ui_labelCounter[index].from = Backup_Attack_Property[i];
				ui_labelCounter[index].to = attackArray[i];
				ui_labelCounter[index].Play();
					
				++index;
			}
		}
		
		for(int i = index; i < ui_attak_icon.Length; ++i) {
			ui_attak_icon[i].gameObject.SetActive(false);
		}
		
		// The new array replaces the old one and gives the next call its starting values.
		Backup_Attack_Property = attackArray;
	}
	#endregion

	#region member
	UILabel ui_total_hp;
	HOTweenLabelCounter ui_totalCounter;
	
	UILabel[] ui_attak_value = new UILabel[4];
	HOTweenLabelCounter[] ui_labelCounter = new HOTweenLabelCounter[4];
	UISprite[] ui_attak_icon = new UISprite[4];
	
	[SerializeField]
	int[] Backup_Attack_Property = new int[5];
	#endregion
}
