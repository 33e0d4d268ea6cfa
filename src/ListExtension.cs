using System.Collections.Generic;

/// <summary>
/// List helpers.
/// </summary>
public static class ListExtension
{
	/// <summary>
	/// Puts the items in random order in place (Fisher-Yates), drawing with UnityEngine.Random.
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
