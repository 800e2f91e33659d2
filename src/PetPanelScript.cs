using UnityEngine;
using UnityEngine.UI;

public class PetPanelScript : MonoBehaviour {
	private PetPanelScript.Call callBack = null;
	
	public void registeClosedCallback(PetPanelScript.Call callback){
		callBack = callback;
	}

	public void hide() {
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
		Pet[] tmpPS = new Pet[8];
		tmpPS[0] = new Pet(0,true, 0, 1, 0,new int[]{10,16,9,12,8,5});
		tmpPS[1] = new Pet(1,true, 1, 1, 0,new int[]{11,13,12,11,7,6});
		tmpPS[2] = new Pet(2,true, 2, 1, 0,new int[]{35,28,40,32,25,20});
		tmpPS[3] = new Pet(3,true, 3, 1, 0,new int[]{32,42,34,30,26,16});
		tmpPS[4] = new Pet(4,true, 4, 1, 0,new int[]{47,60,46,54,53,40});
		tmpPS[5] = new Pet(5,true, 5, 1, 0,new int[]{54,51,53,52,47,43});
		tmpPS[6] = new Pet(6,true, 6, 1, 0,new int[]{78,75,72,80,50,65});
		tmpPS[7] = new Pet(7,true, 7, 1, 0,new int[]{72,72,75,76,65,60});
		
		Game.Instance.pets = new Pet[tmpPS.Length];
		//调换0，1位置的精灵，第一只精灵必须是队员选择的
		if (selectedPet == 0) {
			Game.Instance.pets[0] = tmpPS[0];
			Game.Instance.pets[1] = tmpPS[1];
		} else {
			Game.Instance.pets[0] = tmpPS[1];
			Game.Instance.pets[1] = tmpPS[0];
		}
		for (int i = 2; i < tmpPS.Length; i++) {
			Game.Instance.pets[i] = tmpPS[i];
		}
		
		Game.Instance.pets[0].locked.value = 0;
		Game.Instance.phead = selectedPet.ToString ();
		Game.Instance.recountPetAttByStar ();
		Game.Instance.save();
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
