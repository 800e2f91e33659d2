/*
 * Sends every store id Game knows to the App Store plugin; with a null storeItems the list is
 * empty. The plugin's answer is stored in isInitFinish and raises InitFinish or InitFail with a
 * null sender.
 */
using System;
using System.Collections.Generic;

public class ProductIOSInAppPurchase
{
	public static bool isInitFinish;

	public static event EventHandler InitFinish;

	public static event EventHandler InitFail;

	public static event Action<bool, string, string> iapfinish;

	public static void init()
	{
		List<string> ids = new List<string>();
		if (Game.Instance.storeItems != null)
		{
			foreach (StoreItem item in Game.Instance.storeItems.Values)
			{
				ids.Add(item.storeid);
			}
		}
		AppStorePlugin.RequestProducts(ids.ToArray(), (bool ok) => {
			isInitFinish = ok;
			EventHandler handler = ok ? InitFinish : InitFail;
			if (handler != null)
			{
				handler(null, EventArgs.Empty);
			}
		});
	}
}
