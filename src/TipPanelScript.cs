/*
 * Shows a tip text in the popup and closes it through PopupPanel with no follow-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipPanelScript : MonoBehaviour
{
	public void show(string tip)
	{
		transform.FindChild("Text").GetComponent<Text>().text = tip;
	}

	public void hide()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}
}
