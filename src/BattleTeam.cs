/*
 * Holds one numbered team: its server deck record and four character slots, where 0–2 are the
 * player's leader, unit1 and unit2 and 3 is a friend slot. SetUserCharacter keeps the player
 * slots, each character's attached team index and the record's oids in step. The copy constructor
 * clones each occupied slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class BattleTeam
{
	[SerializeField]
	private int teamIndex;
	public int TeamIndex { get { return teamIndex; } }

	// server data
	[SerializeField]
	private ApiUnitTeam unitTeamInfo;
	public ApiUnitTeam UnitTeamInfo { get { return unitTeamInfo; } }
	/// <summary>
	/// Each deck accessor returns 0 until SetUnitTeam supplies a record.
	/// </summary>
	public long DeckOid { get { return unitTeamInfo == null ? 0 : unitTeamInfo.deck_oid; } }
	public long DeckSlotNumber { get { return unitTeamInfo == null ? 0 : (long)unitTeamInfo.slotnum; } }
	public long DeckLeaderOid { get { return unitTeamInfo == null ? 0 : unitTeamInfo.leader; } }
	public long DeckUnitOid1 { get { return unitTeamInfo == null ? 0 : unitTeamInfo.unit1; } }
	public long DeckUnitOid2 { get { return unitTeamInfo == null ? 0 : unitTeamInfo.unit2; } }

	// cache data
	[SerializeField]
	private UserCharacter[] _userCharacters = new UserCharacter[4];
	public UserCharacter[] userCharacters { get { return _userCharacters; } }

	public BattleTeam(int teamIndex)
	{
		this.teamIndex = teamIndex;
	}

	/// <summary>
	/// Characters are cloned one by one, while the server record is assigned as is.
	/// </summary>
	public BattleTeam(BattleTeam other)
		: this (other.teamIndex)
	{
		for (int i = 0; i < _userCharacters.Length; i++)
		{
			if (other._userCharacters[i] == null)
				continue;

			_userCharacters[i] = other._userCharacters[i].Clone();
		}
		this.unitTeamInfo = other.unitTeamInfo;
	}

	public UserCharacter GetUserCharacter(int index)
	{
		return _userCharacters[index];
	}

	/// <summary>
	/// Returns true only when a slot holds the same char_id with a different uid; a matching uid or
	/// no match gives false, and the first match decides. The loop stops before index 3, so the
	/// friend slot is never checked. Example: if slot 1 holds char_id 7 with uid 20, then char_id 7
	/// with uid 21 gives true.
	/// </summary>
	public bool CheckSameUnit(int selectTeamPosition, UserCharacter character)
	{
		if(_userCharacters[selectTeamPosition] == null)
		{
			for (int i = 0; i < _userCharacters.Length - 1; i++)
			{
				if (_userCharacters[i] != null && _userCharacters[i].char_id == character.char_id)
				{
					// 같은 유닛이더라도 다른 오브젝트면 팀 추가 가능!
					if(_userCharacters[i].uid == character.uid)
						return false;
					else
						return true;
				}
			}
			return false;
		}
		else
		{
			// An occupied chosen slot that already has the same char_id rejects at once.
			if(_userCharacters[selectTeamPosition].char_id == character.char_id)
				return false;
			
			for (int i = 0; i < _userCharacters.Length - 1; i++)
			{
				if (_userCharacters[i] != null && _userCharacters[i].char_id == character.char_id)
				{
					// 같은 유닛이더라도 다른 오브젝트면 팀 추가 가능!
					if(_userCharacters[i].uid == character.uid)
						return false;
					else
						return true;
				}
			}
			return false;
		}
	}

	// 팀 내에 있는 UserCharacter ref의 위치를 리턴
	// ex) userster.GetTeamPosition(myTeam.userCharacters[0]) == 0
	// returns : -1 ~ 3
	public int GetTeamPosition(UserCharacter userCharacter)
	{
		for(int i=0; i<_userCharacters.Length; i++)
		{
			if(_userCharacters[i] == userCharacter)
				return i;
		}
		return -1;
	}

	public void SetUnitTeam(ApiUnitTeam team)
	{
		this.unitTeamInfo = team;
	}

	public void SetUnitTeamUsed(bool isUsed)
	{
		if (unitTeamInfo == null)
			return;

		unitTeamInfo.is_use = isUsed;
	}

	/// <summary>
	/// Only indexes 0–2 detach the old occupant, attach the new one to TeamIndex and write its
	/// unit_oid, or 0 for null, into leader, unit1 or unit2. Index 3 only stores uc, as
	/// SetFriendCharacter does.
	/// </summary>
	public void SetUserCharacter(int index, UserCharacter uc)
	{
		if(index >= 0 && index < 3)
		{
			if (_userCharacters[index] != null)
				_userCharacters[index].DettachBattleTeamIndex(TeamIndex);

			long oid = 0;
			if(uc != null)
			{
				oid = uc.UserUnit.unit_oid;
				uc.AttachBattleTeamIndex(TeamIndex);
			}			

			if(unitTeamInfo != null)
			{
				if(index == 0)
					unitTeamInfo.leader = oid;
				else if(index == 1)
					unitTeamInfo.unit1 = oid;
				else if(index == 2)
					unitTeamInfo.unit2 = oid;
			}
		}
		_userCharacters[index] = uc;
	}

	public UserCharacter GetFriendCharacter()
	{
		return _userCharacters[3];
	}

	public void SetFriendCharacter(UserCharacter uc)
	{
		_userCharacters[3] = uc;
	}

	public List<UserCharacter> ToUserCharacterList()
	{
		// Includes the friend slot, in slot order with empty slots dropped.
		var list = _userCharacters.Where(c => c != null).ToList();
		return list;
	}

	/// <summary>
	/// Leaves out the friend slot at index 3.
	/// </summary>
	public List<UserCharacter> GetMyUserCharacterList()
	{
		List<UserCharacter> userCharacterList = new List<UserCharacter>();
		for (int i = 0; i < 3; i++)
		{
			if(_userCharacters[i] != null)
				userCharacterList.Add(_userCharacters[i]);
		}

		return userCharacterList;
	}
}
