/*
 * Spawner contract with separate Ready and Spawn steps; implementations define both.
 */
using UnityEngine;

public interface ISpawner
{
	void Ready();
	void Spawn();
}
