/*
 * Save forms for an item (its data id and center position) and for a skill object (an int type and
 * a free-form etc string). Both keep parameterless constructors so deserialization can build empty
 * instances.
 */
using UnityEngine;

[System.Serializable]
public class GameItemSaveData
{
	[Newtonsoft.Json.JsonProperty("00")]
	public int id;
	[Newtonsoft.Json.JsonProperty("01")]
	public Vector3Serialize position;

	public GameItemSaveData()
	{

	}

	public GameItemSaveData(GameItem gameItem)
	{
		id = gameItem.ItemData.id;
		position = gameItem.CenterPosition;
	}
}
[System.Serializable]
public class GameSkillObjectSaveData
{

	[Newtonsoft.Json.JsonProperty("00")]
	public int type;
	[Newtonsoft.Json.JsonProperty("01")]
	public string etc;

	public GameSkillObjectSaveData()
	{

	}
}
