using System;
using System.Collections.Generic;

/// <summary>
/// Weighted random pick: an item added with weight 60 comes up twice as often as one with 30.
/// Weights need not sum to any total. Draws use UnityEngine.Random.
/// </summary>
[Serializable]
public class RandomSelect<T>
{
	private class Entry
	{
		public float weight;
		public T item;
	}

	private List<Entry> entryList = new List<Entry>();
	private float totalWeight;

	/// <summary>
	/// Items with a weight of zero or less are never picked.
	/// </summary>
	public void Add(float weight, T item)
	{
		if (weight <= 0f)
		{
			return;
		}

		Entry entry = new Entry();
		entry.weight = weight;
		entry.item = item;
		entryList.Add(entry);
		totalWeight += weight;
	}

	/// <summary>
	/// Returns default(T) when nothing has been added.
	/// </summary>
	public T GetItem()
	{
		if (entryList.Count == 0)
		{
			return default(T);
		}

		float point = UnityEngine.Random.Range(0f, totalWeight);
		for (int i = 0; i < entryList.Count; i++)
		{
			if (point < entryList[i].weight)
			{
				return entryList[i].item;
			}
			point -= entryList[i].weight;
		}

		// Random.Range includes its upper end, so a draw of exactly totalWeight lands here.
		return entryList[entryList.Count - 1].item;
	}
}
