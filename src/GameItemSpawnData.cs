using System;

/// <summary>
/// The item planned for the next spawn: its item id and the index of its cell in the spawner's
/// position grid. It travels in room messages, so both sides spawn the same item in the same
/// place.
/// </summary>
[Serializable]
public class GameItemSpawnData
{
	public int itemId;
	public int spawnIndex;

	public GameItemSpawnData()
	{
	}
}
