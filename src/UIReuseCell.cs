using UnityEngine;

/// <summary>
/// Marks a cell of a UIGridReuse with the data index it shows now; the grid moves cells to other
/// indices as the list scrolls.
/// </summary>
public class UIReuseCell : MonoBehaviour
{
	public int Index;
}
