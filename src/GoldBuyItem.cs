/// <summary>
/// Plain data record holding an id, count, price and description text.
/// </summary>
public class GoldBuyItem
{
	public string id;

	public int num;

	public int price;

	public string desc;
}
