using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extra moves offered when a level's moves run out. Bought with gold (the price on the buy button), they take the
/// moves off those used; closed without buying during a game, play resumes out of moves and the level is lost.
/// </summary>
public class SupplyPanelScript : MonoBehaviour
{
	private int moves;
	private bool inGame;

	public void show(int moves, bool inGame)
	{
		this.moves = moves;
		this.inGame = inGame;
		transform.FindChild("Moves").GetComponent<Text>().text = "+" + moves;
		transform.FindChild("Sale").GetComponent<Image>().sprite = ResourcesManager.Instance.loadFromCache("supply_sale") as Sprite;
	}

	public void buy(Transform buyButton)
	{
		int price = int.Parse(buyButton.FindChild("Num").GetComponent<Text>().text);
		if (Game.Instance.gold.value < price) {
			GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("StorePanel");
			return;
		}
		Game.Instance.gold.change(-price);
		Game.Instance.save();
		JMFUtils.wc.supplyUsed++;
		JMFUtils.gm.moves -= moves;
		hide();
	}

	public void hide()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(() => {
			if (inGame) {
				JMFUtils.wc.game_continue();
			}
		});
	}
}
