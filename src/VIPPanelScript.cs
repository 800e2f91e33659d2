using UnityEngine;

public class VIPPanelScript : MonoBehaviour {
	public void hide(){
		transform.gameObject.SetActive(false);
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideMask();
	}

	public void show(){
		transform.gameObject.SetActive(true);
	}
}
