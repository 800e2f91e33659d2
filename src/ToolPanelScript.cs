/*
 * Sets up the in-game tool panel and plays the start sequence. Start shows the current pet's head
 * and fills one icon and count per entry in Game.Instance.pops; slots the pet marks -1 are greyed
 * out and left blank. It then chains coroutines. The ready image scales and rises, then go follows
 * and ready is destroyed. After a half-second pause startThisGame is called, and go fades and is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ToolPanelScript : MonoBehaviour {

	/// <summary>
	/// Filled by Start; popNums holds null for the slots the pet lacks.
	/// </summary>
	[HideInInspector]
	public Image[] popIcon;
	[HideInInspector]
	public Text[] popNums;
		
	void Start(){
		Pet pet = Game.Instance.pets[Game.Instance.curpet_index];
		if(pet != null){
			Sprite sprite = ResourcesManager.Instance.loadFromCache("pet"+pet.type.value) as Sprite;
			if(null != sprite) {
				Image head = this.transform.FindChild("head").GetComponent<Image>();
				head.sprite = sprite;
			}
			
			// Both arrays take their size from the pops count, so the pet's adds needs at least as
			// many entries.
			popIcon = new Image[Game.Instance.pops.Length];
			popNums = new Text[Game.Instance.pops.Length];
			
			for(int i=0;i<popIcon.Length;i++) {
				Image icon = this.transform.FindChild("powerbar/"+i).GetComponent<Image>();
				popIcon[i] = icon;
				
				Text txt = icon.transform.parent.FindChild("num/"+i).GetComponent<Text>();
				
				if(pet.adds[i].value!=-1){
					txt.text = Game.Instance.pops[i].value.ToString();
					popNums[i] = txt;
				}else {
					//change to darkgray color
					icon.color = Color.gray;
					txt.text = string.Empty;
					popNums[i] = null;
				}
			}
		}
		
		//delay show ready animation
		StartCoroutine(showReady());
	}
	
	//rise animation	
	IEnumerator showReady() {
		
		yield return new WaitForSeconds(0.3f);
		GameObject ready = this.transform.FindChild("MiddlePanel/ready").gameObject;

		JMFUtils.gm.audioScript.readyGoFx.play();
		LeanTween.scale(ready, Vector3.one, 0.4f).setDelay(0.0f).setEase (LeanTweenType.easeOutBack);
		// The next stage starts from the tween's completion callback, so each stage waits for the
		// previous animation.
		LeanTween.moveLocalY(ready, 170.0f, 0.35f).setDelay(0.05f).setOnComplete(()=>{
			StartCoroutine(showGo());			
		});       
	}
	
	IEnumerator showGo() {
		yield return new WaitForSeconds(0.35f);
		GameObject ready = this.transform.FindChild("MiddlePanel/ready").gameObject;
		GameObject go = this.transform.FindChild("MiddlePanel/go").gameObject;

		Image readyImage = ready.GetComponent<Image>();
		readyImage.CrossFadeAlpha(0,0.2f,false);

		LeanTween.scale(go, Vector3.one, 0.4f).setDelay(0.0f).setEase (LeanTweenType.easeOutBack);
		LeanTween.moveLocalY(go, 190.0f, 0.35f).setDelay(0.05f).setOnComplete(()=>{
			GameObject.Destroy(ready);
			StartCoroutine(hide());
		});       
	}
	 
	IEnumerator hide() {
		yield return new WaitForSeconds(0.5f);
		//start game
		JMFUtils.wc.startThisGame();

		GameObject go = this.transform.FindChild("MiddlePanel/go").gameObject;		
		Image goImage = go.GetComponent<Image>();
		goImage.CrossFadeAlpha(0,0.2f,false);		
		// Waits out the 0.2 second fade before destroying go.
		yield return new WaitForSeconds(0.2f);
		GameObject.Destroy(go);
	} 
}
