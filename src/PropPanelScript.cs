/*
 * Purchase popup for one item. show(itemId) points the BuyItem child's icon at that item and skips
 * the work when the same id is shown again; hide closes the popup through the popup manager.
 */
using UnityEngine;

public class PropPanelScript : MonoBehaviour {

	int itemId = -1;
	
	public void hide(){
		GameObject goPopup = GameObject.Find("PopupPanel");
		PopUpPanelScript ppps = goPopup.GetComponent<PopUpPanelScript>();
		ppps.hideCurrent(null);
	}
	
	public void show(){
		this.transform.gameObject.SetActive(true);
	}
	
	public void show(int itemId){
		if(this.itemId==itemId) {
			return;
		}
		this.itemId = itemId;
		for(int i=0;i<this.transform.childCount;i++){
			Transform child = this.transform.GetChild(i);
			if(child.name.Equals("BuyItem")){
				child.GetComponent<ToolItem>().setIcon(itemId);
			}
		}
	}
}
