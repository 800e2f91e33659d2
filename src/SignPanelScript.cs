/*
 * Handles the daily sign-in. show flags it on MainScript and refreshes. sign turns qdjianli into
 * 11 numbers and credits gold, the first pop and the first tool. It then advances qdIndex, empties
 * qdjianli so the button turns off, saves, refreshes the map and shows the rewards in
 * TreasurePanel2.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignPanelScript : MonoBehaviour
{
	public void show()
	{
		MainScript.instance.isSignShow = true;
		reset();
	}

	void reset()
	{
		transform.FindChild("Day").GetComponent<Text>().text = "已连续签到" + Game.Instance.qdIndex + "天";
		// qdjianli holds today's reward until it is taken (gold, six pops, four tools); then the button is off.
		transform.FindChild("BtnSign").GetComponent<Button>().interactable = Game.Instance.qdjianli != null && !Game.Instance.qdjianli.Trim().Equals(string.Empty);
	}

	public void sign()
	{
		HnAudioPlayer.instance.playQianDao();
		int[] gives = new int[11];
		string[] datas = Game.Instance.qdjianli.Split(",".ToCharArray());
		// Missing or non-numeric entries stay 0 and entries past the eleventh are ignored: "100,2"
		// gives gold 100, gives[1] = 2 and gives[7] = 0.
		for (int i = 0; i < 11 && i < datas.Length; i++) {
			int.TryParse(datas[i], out gives[i]);
		}
		Game.Instance.gold.change(gives[0]);
		Game.Instance.changeLingZhu(gives[1]);
		// Index 7 is the first of the four tools (0 is gold, 1 to 6 the pops).
		Game.Instance.changeDJ(gives[7]);
		Game.Instance.qdIndex++;
		Game.Instance.qdjianli = string.Empty;
		Game.Instance.save();
		MainScript.instance.initUiData();
		reset();

		PopUpPanelScript popup = GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>();
		popup.showModal("TreasurePanel2");
		// qdIndex is already incremented, so the title shows the new day count.
		popup.getObjByName("TreasurePanel2").GetComponent<TreasurePanelScript2>().show(gives, "第" + Game.Instance.qdIndex + "天签到奖励", true);
	}

	public void hide()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}
}
