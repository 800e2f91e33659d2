/*
 * Runs the first-pet picker. Clicking a head marks it and records its type. selectPet builds the
 * eight starting pets with the chosen one first, saves them and sends the head choice to the
 * server. hide then closes the popup and runs the callback MainScript registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetPanelScript : MonoBehaviour {
	private PetPanelScript.Call callBack = null;
	
	public void registeClosedCallback(PetPanelScript.Call callback){
		callBack = callback;
	}

	public void hide() {
		// The panel cannot close while the player has no pets, so the choice cannot be skipped.
		if (Game.Instance.pets == null || Game.Instance.pets.Length == 0) {
			return;
		}
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
		if (callBack != null) {
			callBack ();
		}
	}

	public void show() {
	}

	private int selectedPet;

	public void checkPet(Transform trans) {
		// Reads the pet type from the clicked head's Type label, then shows the Check mark only on
		// UserHead children whose label matches.
		selectedPet = int.Parse(trans.FindChild("Type").GetComponent<Text>().text);
		for (int i = 0; i < this.transform.childCount; i++) {
			Transform child = this.transform.GetChild (i);
			if(child.name.Equals("UserHead")){
				int curtype = int.Parse(child.FindChild("Type").GetComponent<Text>().text);
				child.FindChild("Check").gameObject.SetActive(child!=null && curtype == selectedPet);
			}
		}
	}

	public void selectPet() {
		Debug.Log ("+++++++++++++++++++++++++++");
		Pet[] defaultPets = new Pet[8];
		defaultPets[0] = new Pet(0,true, 0, 1, 0,new int[]{10,16,9,12,8,5});
		defaultPets[1] = new Pet(1,true, 1, 1, 0,new int[]{11,13,12,11,7,6});
		defaultPets[2] = new Pet(2,true, 2, 1, 0,new int[]{35,28,40,32,25,20});
		defaultPets[3] = new Pet(3,true, 3, 1, 0,new int[]{32,42,34,30,26,16});
		defaultPets[4] = new Pet(4,true, 4, 1, 0,new int[]{47,60,46,54,53,40});
		defaultPets[5] = new Pet(5,true, 5, 1, 0,new int[]{54,51,53,52,47,43});
		defaultPets[6] = new Pet(6,true, 6, 1, 0,new int[]{78,75,72,80,50,65});
		defaultPets[7] = new Pet(7,true, 7, 1, 0,new int[]{72,72,75,76,65,60});
		
		Game.Instance.pets = new Pet[defaultPets.Length];
		//调换0，1位置的精灵，第一只精灵必须是队员选择的
		if (selectedPet == 0) {
			Game.Instance.pets[0] = defaultPets[0];
			Game.Instance.pets[1] = defaultPets[1];
		} else {
			Game.Instance.pets[0] = defaultPets[1];
			Game.Instance.pets[1] = defaultPets[0];
		}
		for (int i = 2; i < defaultPets.Length; i++) {
			Game.Instance.pets[i] = defaultPets[i];
		}
		
		Game.Instance.pets[0].locked.value = 0;
		Game.Instance.phead = selectedPet.ToString ();
		Game.Instance.recountPetAttByStar ();
		Game.Instance.save();
		// The server reply is only logged; hide runs without waiting for it.
		ServerDataManager.s204_savePlayerInfo (string.Empty, string.Empty,string.Empty, Game.Instance.phead, delegate(bool succ, string info) {
			if(succ){
				Debug.Log("头像提交成功！");
			}else{
				Debug.Log("头像提交失败！");
			}
		});
		hide();
	}

	public delegate void Call();
}
