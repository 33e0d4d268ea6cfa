using System;

/// <summary>
/// SP a user unit earns for each battle event. ComboBonus is paid per accumulated hit, and the
/// MultiKill values go to the whole team for 2 to 5 kills in one shot.
/// </summary>
[Serializable]
public class GameSkillPointSettings
{
	public int WeakAttack;			// hit from behind, per hit
	public int EnemyCollision;		// hit from the front, per hit
	public int UserCollision;		// bump into a team member
	public int WallCollision;		// bounce off a wall
	public int EnemyKill;
	public float ComboBonus;
	public int MultiKill_2;
	public int MultiKill_3;
	public int MultiKill_4;
	public int MultiKill_5;
}
