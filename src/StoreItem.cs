/// <summary>
/// A store product as the store panels read it: store id, reward type and amount, price, and shown
/// value.
/// </summary>
public class StoreItem
{
	public enum StoreType
	{
		Gold = 1,
		MaxLife = 2
	}

	public string id;

	public string storeid;

	public StoreType type;

	public int num;

	public float price;

	public string value;

	public string desc;
}
