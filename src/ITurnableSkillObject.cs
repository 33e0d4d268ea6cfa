using UnityEngine;

/// <summary>
/// Skill object exposing CurrentTurn plus SetTurn and UpdateTurn turn-count operations.
/// </summary>
internal interface ITurnableSkillObject
{
	int CurrentTurn { get; set; }

	void SetTurn( int turn );
	void UpdateTurn();
}
