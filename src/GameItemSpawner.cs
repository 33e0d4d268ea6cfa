/*
 * Every fourth turn of a round, picks one game item from the stage's weighted item table and a
 * random cell on a 5 by 5 grid, and places it when Spawn runs. Ready stores the choice in the
 * shared SpawnData holder. It also stamps the turn, so repeated calls for the same turn do not
 * choose again. Spawn creates the item from that record and clears it. The public properties
 * expose the pending record and the last choice turn for other code to read or restore. Awake
 * creates the holder before Start fills its cells and table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GameManager))]
public class GameItemSpawner : MonoBehaviour, ISpawner
{
	/// <summary>
	/// Bundles the pending spawn record, the last turn a choice was made, the candidate cells and
	/// the weighted picker.
	/// </summary>
	private class SpawnData<T>
	{
		public GameItemSpawnData spawnData;

		public int spawnTurn = -1;

		public List<Vector2> spawnPositionList = new List<Vector2>();

		public RandomSelect<T> randomSelect = new RandomSelect<T>();
	}

	private GameManager gm;

	private GameObject goEntities;

	private GameItemSpawner.SpawnData<ExGameItemData> gameItemSpawnData
	{
		get;
		set;
	}
    
	public int SpawnTurnGameItem
	{
		get
		{
			return this.gameItemSpawnData.spawnTurn;
		}
		set
		{
			this.gameItemSpawnData.spawnTurn = value;
		}
	}

	public GameItemSpawnData SpawnDatGameItem
	{
		get
		{
			return this.gameItemSpawnData.spawnData;
		}
		set
		{
			this.gameItemSpawnData.spawnData = value;
		}
	}

	private void Awake()
	{
		this.gameItemSpawnData = new GameItemSpawner.SpawnData<ExGameItemData>();
	}

	private void Start()
	{
		this.gm = base.GetComponent<GameManager>();
		this.goEntities = GameObject.Find("Entities");
		this.MakeSpawnPositionList();
		this.MakeRandomSelectGameItemDataList(Singleton<GameDataBase>.Instance.Setting.stageData);
	}

	private void MakeSpawnPositionList()
	{
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				// Columns step 1.24 and rows step 1.4 from (-2.48, -2.8). Index 4 is (2.48, -2.8),
				// index 5 is (-2.48, -1.4) and index 24 is (2.48, 2.8).
				Vector2 position = new Vector2(-2.48f + (float)j * 1.24f, -2.8f + (float)i * 1.4f);
				this.gameItemSpawnData.spawnPositionList.Add(position);
			}
		}
	}

	private void MakeRandomSelectGameItemDataList(ExStageData stageData)
	{
		List<ExGameItemInfoData> gameItemInfoDataListById = Singleton<DataManager>.Instance.GetGameItemInfoDataListById(stageData.gameItemInfoId);
		for (int i = 0; i < gameItemInfoDataListById.Count; i++)
		{
			this.gameItemSpawnData.randomSelect.Add((float)gameItemInfoDataListById[i].prob, Singleton<DataManager>.Instance.GetGameItemDataById(gameItemInfoDataListById[i].itemId));
		}
	}

	public void Ready()
	{
		int currentTurn = (int)Singleton<GameDataBase>.Instance.Record.currentTurnInRound;
		if (currentTurn == 0)
		{
			// Resetting to -1 lets turn 0 pass the spawnTurn < currentTurn check.
			this.gameItemSpawnData.spawnTurn = -1;
		}
		// Turns 0, 4, 8 and so on qualify. At turn 4 with spawnTurn 0 the check passes; a second
		// call at turn 4 fails because spawnTurn is then 4.
		if (this.gameItemSpawnData.spawnTurn < currentTurn && currentTurn >= 0 && currentTurn % 4 == 0)
		{
			ExGameItemData exGameItemData = this.gameItemSpawnData.randomSelect.GetItem();
			if (exGameItemData != null)
			{
				this.gameItemSpawnData.spawnData = new GameItemSpawnData();
				this.gameItemSpawnData.spawnData.itemId = exGameItemData.id;
				// The cell index is kept instead of a position; Spawn resolves it against the same
				// list.
				this.gameItemSpawnData.spawnData.spawnIndex = UnityEngine.Random.Range(0, this.gameItemSpawnData.spawnPositionList.Count);
			}
			else
			{
				// A null pick clears any pending record, so Spawn does nothing this turn.
				this.gameItemSpawnData.spawnData = null;
			}
			this.gameItemSpawnData.spawnTurn = currentTurn;
		}
	}

	public void Spawn()
	{
		// A record whose itemId is 0 is skipped. A record that passes is cleared after use, so
		// each choice spawns at most once.
		if (this.gameItemSpawnData.spawnData != null && this.gameItemSpawnData.spawnData.itemId != 0)
		{
			GameItemSpawnData spawnData = this.gameItemSpawnData.spawnData;
			ExGameItemData gameItemDataById = Singleton<DataManager>.Instance.GetGameItemDataById(spawnData.itemId);
			if (gameItemDataById != null)
			{
				GameItem gameItem = EntityManager.CreateGameItem(gameItemDataById);
				gameItem.transform.position = this.gameItemSpawnData.spawnPositionList[spawnData.spawnIndex];
				gameItem.transform.parent = this.goEntities.transform;
			}
			this.gameItemSpawnData.spawnData = null;
		}
	}
}
