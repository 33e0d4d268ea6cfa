/// <summary>
/// user_tbl.rankPkg_rank: the rank package on offer, NONE when there is none.
/// </summary>
public class RankPackageType
{
	public const int NONE = 0;
}
