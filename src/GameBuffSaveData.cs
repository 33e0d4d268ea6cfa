/*
 * Flattens a GameBuff into ids and numbers for saving. The owner, target and skill are reduced to
 * their ids, with 0 when absent. The short numeric-string JSON keys are the names saved data is
 * written under, so renaming one stops old data from mapping.
 */
using UnityEngine;
using SkillEffect;

[System.Serializable]
public class GameBuffSaveData
{
	[Newtonsoft.Json.JsonProperty("01")]
	public GameStatusEffectType type;
	[Newtonsoft.Json.JsonProperty("02")]
	public long ownerId;
	[Newtonsoft.Json.JsonProperty("03")]
	public long targetId;
	[Newtonsoft.Json.JsonProperty("04")]
	public int skillId;
	[Newtonsoft.Json.JsonProperty("05")]
	public int turn;
	[Newtonsoft.Json.JsonProperty("101")]
	public int statusValue;
	[Newtonsoft.Json.JsonProperty("102")]
	public int targetValue;

	public GameBuffSaveData()
	{

	}
	public GameBuffSaveData(GameBuff buff)
	{
		type = buff.Type;
		// The conditional relies on the reference's bool conversion, so a false result stores 0
		// without reading Uid.
		ownerId = buff.Owner ? buff.Owner.Uid : 0;
		targetId = buff.Target ? buff.Target.Uid : 0;
		skillId = buff.OwnerSkill ? buff.OwnerSkill.Id : 0;
		turn = buff.turn;
		statusValue = buff.statusValue;
		targetValue = buff.targetValue;
	}
}
