/*
 * Life bar and reward for a sprite piece. The life values drive a slider, and the first update
 * that finds life at 0 or below grants the reward once. The reward adds 100 gold for the Gold type
 * and saves for every type.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteControl : MonoBehaviour {

	public enum SpriteType {
		None,
		Ball,
		Exp,
		Gold,
	};
	public SpriteType type;
	public EncryptValue maxLife = new EncryptValue(default(int));
	public EncryptValue curLife = new EncryptValue(default(int));
	
	Slider lifebar;
	bool deadReward;
	
	public bool checkedThisRound;
	
	// Use this for initialization
	void Awake () {		
		lifebar = this.transform.FindChild("Life").GetComponent<Slider>();
	}
	
	void Start () {	
		// Counter-scales the bar by the inverse of the object's x scale so it keeps its size; a
		// scale of 2 gives the bar 0.5.
		float scale = 1.0f/this.transform.localScale.x;
		this.lifebar.transform.localScale = new Vector3(scale,scale,1);
		updateLife();
	}
	
	public void updateLife() {
		// maxLife must be set above 0 first; the slider receives the ratio of current to maximum
		// life.
		this.lifebar.value = (float)curLife.value/(float)maxLife.value;		
		if(isDead()&&!deadReward) {
			deadReward = true;
			reward();
		}
	}
	
	public bool isDead() {
		return curLife.value<=0;
	}
	
	private void reward(){
		switch(type){
		case SpriteType.Gold:
			Game.Instance.gold.change(100);
		break;
		case SpriteType.Exp:
		break;
		case SpriteType.Ball:
		break;
		default:
		break;
		}
		Game.Instance.save();		
	}
}
