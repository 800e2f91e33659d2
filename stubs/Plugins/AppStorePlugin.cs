// Stand-in for the iOS App Store and the iOS native alert (not the real services): there is no App Store on this
// machine, so the product request fails and nothing is ever bought; an alert is logged.
using System;
using UnityEngine;

public static class AppStorePlugin
{
	public static void RequestProducts(string[] productIds, Action<bool> onResult)
	{
		Debug.Log("App Store stand-in: product request for " + string.Join(",", productIds) + ": no store reachable");
		onResult(false);
	}

	public static void ShowAlert(string title, string message)
	{
		Debug.Log("native alert stand-in: " + title + ": " + message);
	}
}
