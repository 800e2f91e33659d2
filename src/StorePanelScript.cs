/*
 * Sells store products. show enables each Content child whose name is a storeItems key and writes
 * its value and price. buy remembers the key and pays by the item's storeid. The payment answer
 * credits that key and refreshes the map bar; the panel closes whether or not the payment
 * succeeded.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePanelScript : MonoBehaviour
{
	private string productid;

	public void show()
	{
		Transform content = transform.FindChild("Content");
		for (int i = content.childCount - 1; i >= 0; i--) {
			Transform item = content.GetChild(i);
			bool onSale = Game.Instance.storeItems.ContainsKey(item.name);
			item.GetComponent<Button>().interactable = onSale;
			if (onSale) {
				StoreItem storeItem = Game.Instance.storeItems[item.name];
				item.FindChild("Num").GetComponent<Text>().text = storeItem.value;
				item.FindChild("Cost").GetComponent<Text>().text = storeItem.price.ToString();
			}
		}
	}

	public void buy(string id)
	{
		HnAudioPlayer.instance.playSoundBtnClick();
		// Kept because the callback credits the product by this key, not by the item the payment
		// returns.
		productid = id;
		AndroidPluginManager.Instance.BuyProductId(Game.Instance.storeItems[id].storeid, AndroidPayCallback);
	}

	public void AndroidPayCallback(bool succ, StoreItem item)
	{
		// A failed payment credits nothing and only closes the panel.
		if (succ) {
			ProductItem.buyToUpdateClient(productid);
			// In a level the map's top bar is gone.
			if (MainScript.instance != null) {
				MainScript.instance.initUiData();
			}
		}
		hide();
	}

	public void hide()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}
}
