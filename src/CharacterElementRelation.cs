/// <summary>
/// How the attacker's element stands against the defender's, from GameUtil.GetElementRelation.
/// </summary>
public enum CharacterElementRelation
{
	PropertyRelationWin,
	PropertyRelationLose,
	PropertyRelationDraw,
}
