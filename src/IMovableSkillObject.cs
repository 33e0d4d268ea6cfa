/*
 * Skill object with settable direction and speed, advanced by UpdateMove(deltaTime).
 */
using UnityEngine;

internal interface IMovableSkillObject
{
	Vector3 Direction { get; set; }
	float Speed { get; set; }

	void UpdateMove( float deltaTime );
}
