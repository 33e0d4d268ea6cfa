/// <summary>
/// Sort direction read from UIPopupUnitSort.SortBy by value, so Ascending is 0 like
/// UnitSortBy.OrderBy.
/// </summary>
public enum DataAscend
{
	Ascending = 0,
}
