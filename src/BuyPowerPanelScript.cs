/*
 * Drives a stamina (life) purchase panel: it shows current life against the maximum, a countdown
 * to the next refill or a VIP end time, and two gold-priced offers, one to fill life and one to
 * add a single point. reload fills the labels from Game.Instance and the "life_full" and "life_1"
 * entries in goldBuyItems, picks the online or offline look, and turns on per-frame polling.
 * Update then calls showLifeTimeTip, which switches to a "full" view and stops polling once life
 * reaches the maximum. Purchases read the price back from the button label and change gold and
 * life only after the server save callback reports success.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BuyPowerPanelScript : MonoBehaviour {

	private string score;
	/// <summary>
	/// Records which look (online or offline) was last drawn, so showLifeTimeTip redraws only when
	/// the connection state changes.
	/// </summary>
	private bool curIsOnline; //当前状态是否是线上

	private Transform topPanelTrans;
	private Transform lifeTipTrans;

	/// <summary>
	/// Set by reload and cleared when life is full; while it is true, Update runs showLifeTimeTip
	/// every frame.
	/// </summary>
	private bool startUpdateLeftTime = false;

	[HideInInspector]public bool InGame = false;
	private 	Vector3 tipPos = new Vector3();

	// Use this for initialization
	public  void Start () {
		// The tip starts invisible, with zero alpha and zero scale, and its starting position is
		// cached so ShowTip can reset it after each upward move.
		Transform tipTran = this.transform.FindChild("Tips");
		this.tipPos = tipTran.position ;

		tipTran.GetComponent < Text >().color = new Color(0,0,0,0);
		tipTran.transform.localScale = new Vector3(0,0,1);
	}

	// Update is called once per frame
	void Update () {

		if( startUpdateLeftTime){
			showLifeTimeTip();
		}

	}

	public void ShowTip(string content , float time , Color color){

		Text txtTip = this.transform.FindChild ("Tips").GetComponent< Text >();
		// Cancelling the tweens still running lets a new tip restart cleanly instead of finishing
		// the previous animation.
		LeanTween.cancel( txtTip.gameObject );
		txtTip.text = content;
		txtTip.color =  color;
		txtTip.transform.position = this.tipPos;
		txtTip.CrossFadeAlpha(1.0f ,0.2f, true );
		LeanTween.scale( txtTip.gameObject , new Vector3(1.0f , 1.0f , 1) , 0.2f);
		// Fades in and grows to full size over 0.2 s, rises to local Y 60 over `time` seconds,
		// then fades out and shrinks back to zero.
		LeanTween.moveLocalY( txtTip.gameObject , 60  , time).setOnComplete(  ()=>{
			txtTip.CrossFadeAlpha(0.0f,0.2f, true );
			LeanTween.scale( txtTip.gameObject , new Vector3(0 , 0 , 1) , 0.2f);
		});
	}
	
	void showLifeTimeTip(){

		// At full life the countdown and buy panels are hidden, the full text is shown, and
		// polling stops until reload runs again.
		if(Game.Instance.life.value == Game.Instance.maxlife.value){ // 体力已经满了


			startUpdateLeftTime = false;
			this.transform.FindChild ("TopPanel/Panel").gameObject.SetActive(false);
			this.transform.FindChild ("FullText").gameObject.SetActive(true);
			this.transform.FindChild ("BuyPanel").gameObject.SetActive(false);




		}else{

			this.transform.FindChild ("TopPanel/Panel").gameObject.SetActive(true);
			this.transform.FindChild ("FullText").gameObject.SetActive(false);
			this.transform.FindChild ("BuyPanel").gameObject.SetActive(true);


			if( Game.Instance.isonline){
				// The countdown replaces the label only once server time has passed the VIP end
				// time, so the VIP end time text from showOnline stays up while VIP lasts.
				if(Game.Instance.serverTime > Game.Instance.vipPowerEndTime) lifeTipTrans.GetComponent < Text >().text = getTimeTip();
				if(! curIsOnline){ //上次是离线 这次是在线 need to change 
					showOnline();
				}
			}else{
				if(curIsOnline){
					showOffLine();
				}
			}


		}

	}

	string getTimeTip(){

		float totalLeftTime = MainScript.updateLifeLeftTime;

		// Above 58 seconds left, the life/max label is rewritten, which updates it after the timer
		// has wrapped around following a refill.
		if(totalLeftTime > 58){
			this.transform.FindChild ("TopPanel").FindChild("Power/Text").GetComponent < Text >().text = Game.Instance.life.value.ToString() + "/" + Game.Instance.maxlife.value;
		}

		// Formats as mm:ss with zero padding. For example, 125.7 gives min 2 and sec 5, so the
		// result is "02:05".
		int min = Mathf.FloorToInt( totalLeftTime / 60);
		int sec = Mathf.FloorToInt(totalLeftTime - min * 60);

		string  tip = string.Empty;
		if(min < 10){ tip = "0";}
		tip = tip + min + ":";
		if(sec < 10){ tip = tip + "0" ;}
		tip = tip + sec ;

		return tip;
	}




	//显示playpanel
	public void loadLevel ()
	{			
		GameObject go = GameObject.Find ("PopupPanel");
		go.GetComponent< PopUpPanelScript >().show("PlayPanel");
	}

	// hide
	public void hide(){

		GameObject.Find("PopupPanel").GetComponent< PopUpPanelScript>().hideCurrent ( ()=>{

			// Runs after the popup has closed. Outside the "main" scene with the game over, it
			// loads "main"; otherwise, if the panel was opened from a game, that game continues.
			if((Application.loadedLevelName != "main") && (JMFUtils.gm.gameState == GameState.GameOver)){
				Application.LoadLevel ("main");
			}else if( this.InGame ){ // 游戏结过过来的
				JMFUtils.wc.game_continue();
			}

		});
	}

	public void show( bool ingame = false){
		this.InGame = ingame;
		reload();

	}

	// buy power
	public void buyFullPower(Transform BuyPanelTrans){

		if (  Game.Instance.life.value >= Game.Instance.maxlife.value ) {
			return ;
		}

		//金币不足 弹框 to store 
		int needGold = int.Parse(BuyPanelTrans.FindChild ("Coin/Num").GetComponent< Text >().text);
		if(Game.Instance.gold.value < needGold){

			GameObject go = GameObject.Find ("PopupPanel");
			go.GetComponent< PopUpPanelScript >().show("StorePanel");

			return ;
		}


		//同步到服务端
		ServerDataManager.s204_savePlayerInfo( string.Empty , string.Empty ,string.Empty , string.Empty , (bool succ , string info )=>{

			if(succ){
				Game.Instance.gold.change(-needGold);
				Game.Instance.life.value = Game.Instance.maxlife.value;
				reload();
				Game.Instance.save();
				ShowTip("成功补满体力" , 1.0f , Color.red );
			}else{
				ShowTip("补充体力失败" , 1.0f , Color.red );
			}

		} );


	}


	// buy level power
	public void buyPower(Transform BuyPanelTrans){

		if (  Game.Instance.life.value >= Game.Instance.maxlife.value ) {
			return ;
		}

		//金币不足 弹框 to store 
		int needGold = int.Parse(BuyPanelTrans.FindChild ("Coin/Num").GetComponent< Text >().text);
		if(Game.Instance.gold.value < needGold){

			GameObject go = GameObject.Find ("PopupPanel");
			go.GetComponent< PopUpPanelScript >().show("StorePanel");

			return ;
		}


		//同步到服务端
		ServerDataManager.s204_savePlayerInfo( string.Empty , string.Empty ,string.Empty ,string.Empty,(bool succ , string info )=>{
			
			if(succ){
				Game.Instance.gold.change(-needGold);
				// Same flow as buyFullPower, but it adds one life point instead of filling to the
				// maximum.
				Game.Instance.life.change(1);
				reload();
				Game.Instance.save();
				ShowTip("成功恢复1点体力" , 1.0f , Color.red );
			}else{
				ShowTip("补充体力失败" , 1.0f , Color.red );
			}
			
		} );



	}

	// reload game data
	public void reload(){

		// Transforms are found and cached on the first call; showOnline and the countdown rely on
		// lifeTipTrans being set here.
		if(topPanelTrans == null){ // 初始化变量
			topPanelTrans = this.transform.FindChild("TopPanel");
			lifeTipTrans = topPanelTrans.FindChild ("Panel/Tip");				
		}
		topPanelTrans.FindChild("Power/Text").GetComponent< Text >().text = Game.Instance.life.value.ToString() + "/" + Game.Instance.maxlife.value;
		lifeTipTrans.GetComponent< Text >().text = string.Empty ;

		Transform buyPanelTrans = this.transform.FindChild("BuyPanel");

		// Below 5 life both offers are shown; otherwise the PlayPanel popup is opened instead.
		if(Game.Instance.life.value < 5){
			buyPanelTrans.FindChild("Panel1").gameObject.SetActive(true);
			buyPanelTrans.FindChild("Panel2").gameObject.SetActive(true);

		}else{
			// 体力已满 返回
			this.loadLevel();
		}

		if(Game.Instance.isonline){
			showOnline();
		}else{
			showOffLine();
		}

		startUpdateLeftTime =true;


		MainScript.instance.initUiData();
		initPurchaseInfo();
	}

	private void initPurchaseInfo(){
		string key = "life_full";
		// Each offer's description and price are taken from goldBuyItems when the key is present;
		// otherwise the labels keep their existing text.
		if(Game.Instance.goldBuyItems.ContainsKey(key)){
			GoldBuyItem item = Game.Instance.goldBuyItems[key];
			this.transform.FindChild("BuyPanel/Panel1/Tip").GetComponent< Text>().text =item.desc.ToString();
			this.transform.FindChild("BuyPanel/Panel1/PowerButton/Coin/Num").GetComponent< Text>().text =item.price.ToString();

		}

		key = "life_1";
		if(Game.Instance.goldBuyItems.ContainsKey(key)){
			GoldBuyItem item = Game.Instance.goldBuyItems[key];
			this.transform.FindChild("BuyPanel/Panel2/Tip").GetComponent< Text>().text =item.desc.ToString();
			this.transform.FindChild("BuyPanel/Panel2/PowerButton/Coin/Num").GetComponent< Text>().text =item.price.ToString();
			
		}
	}

	void showOnline(){

		Sprite spr = null;

		if(Game.Instance.isVipStatus()){

			// Builds the displayed VIP end time as a DateTime in ticks from vipPowerEndTime.
			System.DateTime endDT = new DateTime((Game.Instance.vipPowerEndTime + 62135625600000) * 10000L);
			lifeTipTrans.GetComponent< Text >().text = "无限体力截止时间：" + endDT.ToString() ;
			lifeTipTrans.GetComponent< Text>().fontSize = 23;

			topPanelTrans.FindChild("Panel").GetComponent< Image >().color = new Color(115f ,77f , 41f ,0f);
			// A VIP shows the "power2" sprite and a non-VIP shows "power"; offline mode uses
			// "power1".
			spr =  ResourcesManager.Instance.loadFromCache("power2") as Sprite;
		}else{
			spr =  ResourcesManager.Instance.loadFromCache("power") as Sprite;
		}

		topPanelTrans.FindChild("Power/Image").GetComponent < Image >().sprite = spr ;
		curIsOnline = true;
	}

	void showOffLine(){

		if(lifeTipTrans != null){
			lifeTipTrans.GetComponent< Text >().text = "无网络，无法恢复体力";
		}
		if(topPanelTrans  != null){
			topPanelTrans.FindChild("Panel").GetComponent< Image >().color = new Color(115f ,77f , 41f ,0f);
		}
		Sprite spr =  ResourcesManager.Instance.loadFromCache("power1") as Sprite;
		topPanelTrans.FindChild("Power/Image").GetComponent < Image >().sprite = spr ;
		curIsOnline = false;

	}

}
