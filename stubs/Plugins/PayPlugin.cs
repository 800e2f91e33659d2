// Stand-in for the channel's pay SDK (not the real SDK): no payment is taken here, so a purchase is never paid
// unless a test itself sets AnswerPaid; the channel's exit dialog is logged and answered as confirmed.
using System;
using UnityEngine;

public class PayPlugin
{
	/// <summary>The SIM's carrier as the SDK reads it: 1, 2, 3 the three carriers, anything else none (setting GAME_IMSI).</summary>
	public static int Imsi = int.TryParse(Environment.GetEnvironmentVariable("GAME_IMSI"), out int imsi) ? imsi : 0;

	/// <summary>Whether a purchase comes back paid: false, and only a test's own call sets it.</summary>
	public static bool AnswerPaid;

	public void Pay(string storeid, float price, Action<bool> onResult)
	{
		Debug.Log("pay SDK stand-in: pay " + price + " for " + storeid + ": " + (AnswerPaid ? "paid" : "not paid"));
		onResult(AnswerPaid);
	}

	public void ExitDialog(Action<bool> onResult)
	{
		Debug.Log("pay SDK stand-in: exit dialog shown, the player confirms");
		onResult(true);
	}
}
