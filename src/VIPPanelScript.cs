/*
 * Popup panel that shows itself and asks PopupPanel to hide its current entry.
 */
using UnityEngine;

public class VIPPanelScript : MonoBehaviour {
	public void hide(){
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}

	public void show(){
		transform.gameObject.SetActive(true);
	}
}
