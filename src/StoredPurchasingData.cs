/// <summary>
/// A purchase receipt waiting to be posted to the game server (StoredUserData2.TempPurchasing).
/// </summary>
public class StoredPurchasingData
{
	public string ServerReceiptID = string.Empty;
	public string ReceiptBody = string.Empty;
	public double Amount;

	public StoredPurchasingData () {}
}
