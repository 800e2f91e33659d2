public class ProductItem
{
	public static void buyToUpdateClient(string productId)
	{
		throw new System.NotImplementedException();
	}
}
