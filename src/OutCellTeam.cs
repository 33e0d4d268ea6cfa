/*
 * Holds one numbered team with its server record and four character slots, all of them player
 * units (leader, unit1, unit2, unit3) with no friend slot. SetUserCharacter keeps slot contents,
 * each character's attached team index and the record's oids in step. The copy constructor clones
 * every occupied slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class OutCellTeam
{
	[SerializeField]
	private int teamIndex;
	public int TeamIndex { get { return teamIndex; } }

	// server data
	[SerializeField]
	private ApiOutCellTeam outCellTeamInfo;
	public ApiOutCellTeam OutCellTeamInfo { get { return outCellTeamInfo; } }
	/// <summary>
	/// Every deck accessor returns 0 until SetOutCellTeam supplies a record.
	/// </summary>
	public long DeckOid { get { return outCellTeamInfo == null ? 0 : outCellTeamInfo.deck_oid; } }
	public long DeckSlotNumber { get { return outCellTeamInfo == null ? 0 : (long)outCellTeamInfo.slotnum; } }
	public long DeckLeaderOid { get { return outCellTeamInfo == null ? 0 : outCellTeamInfo.leader; } }
	public long DeckUnitOid1 { get { return outCellTeamInfo == null ? 0 : outCellTeamInfo.unit1; } }
	public long DeckUnitOid2 { get { return outCellTeamInfo == null ? 0 : outCellTeamInfo.unit2; } }
	public long DeckUnitOid3 { get { return outCellTeamInfo == null ? 0 : outCellTeamInfo.unit3; } }
	
	// cache data
	[SerializeField]
	private UserCharacter[] _userCharacters = new UserCharacter[4];
	public UserCharacter[] userCharacters { get { return _userCharacters; } }

	public OutCellTeam(int teamIndex)
	{
		this.teamIndex = teamIndex;
	}

	/// <summary>
	/// Characters are cloned one by one, while the server record is assigned as is.
	/// </summary>
	public OutCellTeam(OutCellTeam other)
		: this (other.teamIndex)
	{
		for (int i = 0; i < _userCharacters.Length; i++)
		{
			if (other._userCharacters[i] == null)
				continue;

			_userCharacters[i] = other._userCharacters[i].Clone();
		}
		this.outCellTeamInfo = other.outCellTeamInfo;
	}

	public UserCharacter GetUserCharacter(int index)
	{
		return _userCharacters[index];
	}

	/// <summary>
	/// The scan covers all four slots, so a duplicate in any slot is detected.
	/// </summary>
	public bool CheckSameUnit(int selectTeamPosition, UserCharacter character)
	{
		// Returns true only when a slot holds the same char_id with a different uid; a matching
		// uid or no match gives false, and the first matching slot decides. Example: if slot 3
		// holds char_id 7 with uid 20, then char_id 7 with uid 21 gives true.
		if(_userCharacters[selectTeamPosition] == null)
		{
			for (int i = 0; i < _userCharacters.Length; i++)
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
			
			for (int i = 0; i < _userCharacters.Length; i++)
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

	public void SetOutCellTeam(ApiOutCellTeam team)
	{
		this.outCellTeamInfo = team;
	}

	public void SetOutCellTeamUsed(bool isUsed)
	{
		// Nothing is marked until a record exists.
		if (outCellTeamInfo == null)
			return;

		outCellTeamInfo.is_use = isUsed;
	}

	/// <summary>
	/// For indexes 0–3, detaches the old occupant, attaches the new one to TeamIndex and writes its
	/// unit_oid, or 0 for null, into the matching record field. A negative index skips that
	/// bookkeeping and reaches the array write at the end, which throws.
	/// </summary>
	public void SetUserCharacter(int index, UserCharacter uc)
	{
		if(index >= 0)
		{
			if (_userCharacters[index] != null)
				_userCharacters[index].DettachOutCellTeamIndex(TeamIndex);

			long oid = 0;
			if(uc != null)
			{
				oid = uc.UserUnit.unit_oid;
				uc.AttachOutCellTeamIndex(TeamIndex);
			}			
			
			if(outCellTeamInfo != null)
			{
				if(index == 0)
					outCellTeamInfo.leader = oid;
				else if(index == 1)
					outCellTeamInfo.unit1 = oid;
				else if(index == 2)
					outCellTeamInfo.unit2 = oid;
				else if(index == 3)
					outCellTeamInfo.unit3 = oid;
			}
		}
		_userCharacters[index] = uc;
	}

	public List<UserCharacter> ToUserCharacterList()
	{
		// Keeps slot order and drops empty slots.
		var list = _userCharacters.Where(c => c != null).ToList();
		return list;
	}
}
