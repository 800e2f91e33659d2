/*
 * Fills the player info popup with Game's pid, pname and current version, and closes it through
 * the shared PopupPanel with no follow-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoPanelScript : MonoBehaviour
{
	public void show()
	{
		transform.FindChild("ID/Text").GetComponent<Text>().text = Game.Instance.pid;
		transform.FindChild("Name/Text").GetComponent<Text>().text = Game.Instance.pname;
		transform.FindChild("Version/Text").GetComponent<Text>().text = Game.Instance.curVersion;
	}

	public void hide()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}
}
