/// <summary>
/// Keys of the per-unit values kept with Unit.SetData / GetData.
/// </summary>
public class InGameData
{
	public enum Param
	{
		IB_ATTACK_DAMAGE,
	}
}
