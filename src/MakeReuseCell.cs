using UnityEngine;

/// <summary>
/// Fills a UIGridReuse cell for a data index. cell is null when the grid needs a new cell (return
/// the object made), or the cell being reused for another index (refill and return it).
/// </summary>
public delegate GameObject MakeReuseCell(GameObject cell, int index);
