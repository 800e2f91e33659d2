/*
 * Keeps one persistent object that owns the pay, share and location plugins and relays their
 * results. Pay and exit answers reach the caller through a coroutine one frame later. A nearby
 * search waits one second, then copies the location plugin's last fix into Game.
 */
using UnityEngine;
using System;
using System.Collections;

public class AndroidPluginManager : MonoBehaviour
{
	public static int IMSI = PayPlugin.Imsi;

	private static AndroidPluginManager instance;

	public PayPlugin payPluginObj;
	public WeChatPlugin wxPluginObj;
	public LocationPlugin mapPluginObj;

	public static AndroidPluginManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AndroidPluginManager");
				// DontDestroyOnLoad keeps the plugins across scene loads; AddComponent runs Awake
				// at once, so the plugins exist before Instance returns.
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AndroidPluginManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		payPluginObj = new PayPlugin();
		wxPluginObj = new WeChatPlugin();
		mapPluginObj = new LocationPlugin();
	}

	public void BuyProductId(string storeid, Action<bool, StoreItem> callback)
	{
		StoreItem item = null;
		// The last item with a matching storeid wins. With no match the price is 0 and the
		// callback gets a null item.
		foreach (StoreItem si in Game.Instance.storeItems.Values)
		{
			if (si.storeid == storeid)
			{
				item = si;
			}
		}
		payPluginObj.Pay(storeid, item == null ? 0 : item.price, (bool paid) => {
			// answer skips one frame before calling back.
			StartCoroutine(answer(() => callback(paid, item)));
		});
	}

	public void ExitGame(Action<bool> callback)
	{
		payPluginObj.ExitDialog((bool confirmed) => {
			StartCoroutine(answer(() => callback(confirmed)));
		});
	}

	public void wxShareImage(bool timeline, string title, string desc, byte[] jpg)
	{
		wxPluginObj.ShareImage(timeline, title, desc, jpg);
	}

	public void wxShareUrl(bool timeline, string title, string desc, string url, byte[] thumb)
	{
		wxPluginObj.ShareUrl(timeline, title, desc, url, thumb);
	}

	public void searchNearBy()
	{
		StartCoroutine(locate());
	}

	private IEnumerator locate()
	{
		yield return new WaitForSeconds(1f);
		int[] fix = mapPluginObj.LastFix();
		// With no fix, jingdu and weidu keep their earlier values.
		if (fix != null)
		{
			Game.Instance.jingdu = fix[0];
			Game.Instance.weidu = fix[1];
		}
	}

	private IEnumerator answer(Action callback)
	{
		yield return null;
		callback();
	}
}
