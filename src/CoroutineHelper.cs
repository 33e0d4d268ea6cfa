using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour (SkillManager, GameSaveManager,
/// UnitSaveData). They run on one hidden object that survives scene loads and is made on first
/// use.
/// </summary>
public class CoroutineHelper : MonoBehaviour
{
	private static CoroutineHelper instance;

	public static Coroutine DoCoroutine(IEnumerator routine)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("CoroutineHelper");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<CoroutineHelper>();
		}
		return instance.StartCoroutine(routine);
	}
}
