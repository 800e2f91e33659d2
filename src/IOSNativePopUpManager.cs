/// <summary>
/// Shows a native alert with a title and a message through AppStorePlugin.
/// </summary>
public class IOSNativePopUpManager
{
	public static void showMessage(string title, string message)
	{
		AppStorePlugin.ShowAlert(title, message);
	}
}
