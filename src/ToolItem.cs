/*
 * Shows one purchasable tool slot and carries out its purchase with gold. setIcon must run first.
 * It stores the tool index that buy later uses, loads the icon asynchronously, and fills the count
 * and price labels from the gold-buy table. buy then either spends gold or opens the store.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolItem : MonoBehaviour {
    
    private int id;

    public int needNum = 5;
    public int getNum = 1;

    private Sprite icon;

	public void setIcon(int id)
    {
        this.id = id;

        // The resource path and the table key both use id + 1, so id 0 maps to tool01. The icon is
        // assigned only when the callback returns a non-null texture.
        ResourcesManager.Instance.LoadTextureFromResource("i18n", "i18n", "zh/Sprite/InGame/bottom/tool0" + (id + 1), (Texture2D texture) =>
        {
            if (texture != null)
            {
                icon = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                transform.FindChild("Panel/Icon").GetComponent<Image>().sprite = icon;
            }

        }, ".png");

        // With id 0 and getNum 1 the key is tool01_1. Without a matching entry the labels keep
        // their prefab text.
        var key = "tool0" + (id + 1) + "_" + getNum;

        if (Game.Instance.goldBuyItems.ContainsKey(key))
        {
            GoldBuyItem goldBuyItem = Game.Instance.goldBuyItems[key];
            transform.FindChild("Panel/Num").GetComponent<Text>().text = goldBuyItem.num.ToString();

            transform.FindChild("Buy/Num").GetComponent<Text>().text = goldBuyItem.price.ToString();
        }

    }

    public void buy()
    {
        if (Game.Instance.gold.value < needNum)
        {
            Debug.Log("gold is not enough!");

            GameObject popupPanel = GameObject.Find("PopupPanel");
            PopUpPanelScript popupPanelScript = popupPanel.GetComponent<PopUpPanelScript>();

            popupPanelScript.show("StorePanel");

        }
        else
        {
            Game.Instance.gold.change(-needNum);
            Item item = Game.Instance.items[id];
            item.number.change(getNum);

            foreach (var s in GameObject.FindObjectsOfType<GameToolsScript>() )
            {
                s.reset();
            }

            Game.Instance.save();

            GameObject popupPanel = GameObject.Find("PopupPanel");

            popupPanel.GetComponent<PopUpPanelScript>().hideCurrent(null);
        }

    
    }


    
}
