/*
 * Manages the fixed array of UIUserStatus slots and the HP widget for the user's units. Awake
 * numbers each slot and routes its click and press callbacks through this component's onClickItem
 * and onPressItem, so outside code hooks in at one place. Slots can be looked up by unit, by index
 * or by user id. Helpers update SP, highlight the active unit's slot and handle the multiplayer
 * count label. The gm field is filled in Start, so methods that read it need Start to have run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class UIUserUnit : MonoBehaviour 
{
	[SerializeField]
	private UIUserStatus[] uiUserStatusList = null;
	
	[SerializeField]
	private UIUserHp uiUserHp = null;
	
	public UIUserStatus.OnClickItem onClickItem;
	public UIUserStatus.OnPressItem onPressItem;

	private GameManager gm;

	void Awake() {
		int count = uiUserStatusList.Length;
		
		for(int i = 0; i < count; ++i) {
			UIUserStatus uiUserStatus = uiUserStatusList[i];
			uiUserStatus.index = i;
			uiUserStatus.onClickItem = OnClickUIUserStatus;
			uiUserStatus.onPressItem = OnPressUIUserStatus;
		}
	}

	void Start() {
		gm = GameManager.Instance;
	}
	
	public UIUserHp GetUIUserHP() {
		return uiUserHp;
	}
	
	public void SetUserName(int index, string name) {
		uiUserStatusList[index].SetActiveNameWindow(true);
		uiUserStatusList[index].SetName(name);
	}
	
	/// <summary>
	/// This is a linear search by reference, and the first matching slot wins. It returns false
	/// with a null slot when no slot matches.
	/// </summary>
	public bool GetUIUserStatus(Unit unit, out UIUserStatus uiUserStatus) {
		uiUserStatus = null;
		
		
		for(int i = 0; i < uiUserStatusList.Length; ++i) {
			if(uiUserStatusList[i].Owner == unit) {
				uiUserStatus = uiUserStatusList[i];
				return true;
			}
		}
		
		return false;
		
	}
	
	public bool GetUIUserStatus(int index, out UIUserStatus uiUserStatus) {
		uiUserStatus = null;
		
		if( index < 0 || index >= uiUserStatusList.Length ) {
			return false;
		}

		uiUserStatus = uiUserStatusList[index];
		return true;
	}
	
	/// <summary>
	/// Every slot checked before a match must have an Owner, because Owner.UserOid is read on each
	/// one.
	/// </summary>
	public bool GetUIUserStatusByUid(long userOid, out UIUserStatus uiUserStatus) {
		uiUserStatus = null;

		for(int i = 0; i < uiUserStatusList.Length; ++i) {
			if(uiUserStatusList[i].Owner.UserOid == userOid) {
				uiUserStatus = uiUserStatusList[i];
				return true;
			}
		}
		
		return false;
		
	}

	/// <summary>
	/// SP is pushed to every slot right away, null units are skipped, and then the coroutine yields
	/// once.
	/// </summary>
	public IEnumerator UIUpdateSP() {

        List<Unit> userUnitList = EntityManager.UserUnitList;

		for (int i = 0; i < userUnitList.Count; i++) {

			Unit unit = userUnitList[i];

			if (unit != null) {
				SetUserSP(unit, unit.User.SP);
			}
		}

		yield return null;
	}
	
	/// <summary>
	/// Only the first slot owned by the unit is updated, and if no slot matches nothing happens.
	/// </summary>
	public void SetUserSP(Unit unit, int value) {

		for(int i = 0; i < uiUserStatusList.Length; ++i) {
			if(uiUserStatusList[i].Owner == unit) {
				uiUserStatusList[i].SetSpValue(value);
				break;
			}
		}
	}

	/// <summary>
	/// Glow is cleared only on slots whose owners appear in EntityManager.UserUnitList.
	/// </summary>
	public void UIResetUserStatus() {

		Unit unit = null;

        UIUserStatus uiUserStatus;

        List<Unit> userUnitList = EntityManager.UserUnitList;

        for (int i = 0; i < userUnitList.Count; i++)
        {
            unit = userUnitList[i];
			
            if (GetUIUserStatus(unit, out uiUserStatus)) {

                uiUserStatus.SetActiveFlameGlow(false);
			}
		}
	}

	/// <summary>
	/// Resetting first keeps the highlight on one slot only.
	/// </summary>
	public void UIActiveUserStatusFlameGlow(Unit target) {
		UIResetUserStatus();
		
		UIUserStatus uiUserStatus;
		
		if (GetUIUserStatus(target, out uiUserStatus)) {
			
			uiUserStatus.SetActiveFlameGlow(true);
		}
	}

	/// <summary>
	/// This runs only in multiplayer. The active unit's slot shows a count of 0 when more than one
	/// user is connected and that unit belongs to the local user.
	/// </summary>
	public void ShowUILabelCount() {

		if( Singleton<GameDataBase>.Instance.IsMultiPlay == false ) {
			return;
		}

		HideUILabelCount();

		UIUserStatus uiUserStatus;

		if (gm.ConnectedUserCount > 1 && 
		    gm.ActiveUnit.OwnerUserOid == Singleton<GameDataBase>.Instance.MyUserOid && 
			GetUIUserStatus(gm.ActiveUnit, out uiUserStatus))
		{
			uiUserStatus.SetActiveLabelCount(true);
			uiUserStatus.SetLabelCountValue(0);
		}
	}

	public void HideUILabelCount() {

		if( Singleton<GameDataBase>.Instance.IsMultiPlay == false ) {
			return;
		}

		UIUserStatus uiUserStatus;
		// The loop checks four indices, and GetUIUserStatus rejects any index past the array
		// length.
		for (int i = 0, count = 4; i < count; i++) {
			
			if (GetUIUserStatus(i, out uiUserStatus)) {
				
				uiUserStatus.SetLabelCountValue(0);
				uiUserStatus.SetActiveLabelCount(false);
			}
		}
	}

	/// <summary>
	/// The callback receives true only when every check passes, and the coroutine then yields one
	/// frame. The SP threshold of 100 matches the point where a slot shows its ultimate effect.
	/// </summary>
	IEnumerator CheckUserStatus(Unit unit, Action<bool> callback) {

		// Condition
		// 1.내 턴인가 (내가 누구인지 판단)
		// 2.ActiveUnit과 UserStatus.OwnerUnit이 같은지 (다른UI가 들어와 있을수도 있으니...)
		// 3.현 다른 UISkillList가 사용 중인가 (일반 공격과 스킬 중에)

		if (unit != gm.ActiveUnit ||
			!UIGame.IsTouchUI ||
			unit.User.SP < 100 ||
			(GameManager.GameState)gm.CurrentState != GameManager.GameState.UserTurnState ||
			unit.state3.GetCondition(UnitState.Condition.Slience) ||
			unit.state3.GetCondition(UnitState.Condition.Chicken)) {

			callback(false);
		}
		else {
			callback(true);
		}

		yield return null;
	}

	/// <summary>
	/// Each forwarding coroutine starts the outer delegate as its own coroutine on this component
	/// and ends at once, so the slot's coroutine does not wait for it.
	/// </summary>
	IEnumerator OnClickUIUserStatus(UIUserStatus item) {

		if(onClickItem != null) {
			StartCoroutine(onClickItem(item));
		}

		yield break;
	}

	IEnumerator OnPressUIUserStatus(UIUserStatus item, bool isPressed) {

		if (onPressItem != null) {
			StartCoroutine(onPressItem(item, isPressed));
		}

		yield break;
	}
}
