/*
 * Decides at each turn whether battle items may appear, then places one to three of them on random
 * corners of the field. Ready sets a pending flag from the turn counter and from whether a battle
 * item already exists. Spawn is called after it and consumes that flag. It rolls a percentage
 * chance looked up by the id from GameBattleController.GetSuperiorityId and creates the items
 * under the Entities object. Start must have run first, so the probability table and count weights
 * are filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GameManager))]
public class GameBattleItemSpawner : MonoBehaviour, ISpawner
{
	private GameManager gm;
	private GameObject goEntities;
	private bool doSpawn;
	public List<Vector2> spawnPositionList = new List<Vector2>();
	public RandomSelect<int> spawnItemCountRandomSelect = new RandomSelect<int>();
	public int spawnTurn = -1;
	/// <summary>
	/// Maps each bomb info id to its spawn chance out of 100. Dictionary.Add throws if the data
	/// holds the same id twice.
	/// </summary>
	private Dictionary<int, int> spawnProbabilityDic = new Dictionary<int, int>();

	private void Start()
	{
		this.gm = base.GetComponent<GameManager>();
		this.goEntities = GameObject.Find("Entities");
		this.MakeSpawnPositionList();
		this.MakeRandomSelectGameBattleItemDataList();
		List<ExGameItemBombInfoData> gameItemBombInfoDataList = Singleton<DataManager>.Instance.GetGameItemBombInfoDataList();
		for (int i = 0; i < gameItemBombInfoDataList.Count; i++)
		{
			this.spawnProbabilityDic.Add(gameItemBombInfoDataList[i].id, gameItemBombInfoDataList[i].prob);
		}
	}

	private void MakeSpawnPositionList()
	{
		this.spawnPositionList.Add(new Vector2(-2.48f, -2.8f));
		this.spawnPositionList.Add(new Vector2(2.48f, -2.8f));
		this.spawnPositionList.Add(new Vector2(-2.48f, 2.8f));
		this.spawnPositionList.Add(new Vector2(2.48f, 2.8f));
	}

	private void MakeRandomSelectGameBattleItemDataList()
	{
		int[] countWeights = new int[]
		{
			60,
			30,
			10
		};
		for (int i = 0; i < 3; i++)
		{
			// Weights 60, 30 and 10 are paired with item counts 1, 2 and 3.
			this.spawnItemCountRandomSelect.Add((float)countWeights[i], i + 1);
		}
	}

	public void Ready()
	{
		List<GameItemObject> gameItemList = EntityManager.GameItemList;
		for (int i = 0; i < gameItemList.Count; i++)
		{
			// A battle item still on the field blocks spawning for this turn and leaves spawnTurn
			// unchanged.
			if (gameItemList[i] is GameBattleItem)
			{
				this.doSpawn = false;
				return;
			}
		}
		int currentTurn = (int)Singleton<GameDataBase>.Instance.Record.currentTurnInRound;
		if (currentTurn == 0)
		{
			this.doSpawn = true;
			this.spawnTurn = 2;
		}
		else if (--this.spawnTurn <= 0)
		{
			// Countdown after a reset to 2: the next turn drops it to 1 and the one after to 0.
			// While the field stays clear, a spawn is allowed every second turn.
			this.doSpawn = true;
			this.spawnTurn = 2;
		}
	}

	public void Spawn()
	{
		if (this.doSpawn)
		{
			GameBattleController component = base.GetComponent<GameBattleController>();
			int superiorityId = component.GetSuperiorityId();
			int spawnProbability;
			// An id missing from the table means no spawn. Range(0, 100) yields 0 to 99, so a prob
			// of 30 passes on 30 of 100 rolls.
			if (this.spawnProbabilityDic.TryGetValue(superiorityId, out spawnProbability) && UnityEngine.Random.Range(0, 100) < spawnProbability)
			{
				int item = this.spawnItemCountRandomSelect.GetItem();
				for (int i = 0; i < item; i++)
				{
					GameBattleItem gameBattleItem = EntityManager.CreateGameBattleItem();
					// Each position is drawn on its own, so two items can land on the same corner.
					gameBattleItem.transform.position = this.GetSpawnPosition();
					gameBattleItem.transform.parent = this.goEntities.transform;
				}
			}
			// Cleared whether the roll succeeded or not, so one Ready allows at most one attempt.
			this.doSpawn = false;
		}
	}

	private Vector2 GetSpawnPosition()
	{
		return this.spawnPositionList[UnityEngine.Random.Range(0, this.spawnPositionList.Count)];
	}
}
