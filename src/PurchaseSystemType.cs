/// <summary>
/// Store the purchase goes through, sent as the int purchase_system.
/// </summary>
public enum PurchaseSystemType
{
	Apple = 1,
	Google = 2,
}
