/*
 * Drives the stamina (life) panel: it shows current and maximum life, a recovery countdown or VIP
 * end time, online or offline state, and buttons that spend gold on life refills or VIP time.
 * reload() is the central refresh; it snapshots life into lastLife, rebuilds the purchase buttons
 * and sets startUpdateLeftTime, after which Update polls showLifeTimeTip every frame until life
 * reaches the maximum. Purchases enter through recharge(), which routes by product id to buyLife
 * or buyVIP. Both check gold locally, call ServerDataManager.s204_savePlayerInfo, and change gold,
 * life or VIP time only in its success callback before saving and reloading. ShowTip is the shared
 * floating message used to report results.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

public class PowerPanelScript : MonoBehaviour {
	private string score;
	
	/// <summary>
	/// Records which visual state, online or offline, was last applied, so showLifeTimeTip calls
	/// showOnline or showOffLine only when Game.Instance.isonline changes.
	/// </summary>
	private bool curIsOnline;//当前是否获取在线时间
	/// <summary>
	/// Set by reload and cleared once life is full; while true, Update calls showLifeTimeTip every
	/// frame.
	/// </summary>
	private bool startUpdateLeftTime;
	
	private string productid;
	private string receipt;
	
	private Transform topPanelTrans;
	private Transform lifeTipTrans;
	
	/// <summary>
	/// World position of the Tips text captured in Start; ShowTip moves the tip back here before
	/// each animation so every message starts from the same spot.
	/// </summary>
	private Vector3 tipPos;
	
	/// <summary>
	/// Life value seen at the last reload; showLifeTimeTip triggers another reload when the current
	/// value differs.
	/// </summary>
	private int lastLife;
	// Use this for initialization
	void Start () {
		Transform txtTipTrans = transform.FindChild("Tips");
		tipPos = txtTipTrans.position;
		// The tip starts invisible, fully transparent and scaled to zero in x and y, until ShowTip
		// animates it in.
		txtTipTrans.GetComponent<Text>().color = new Color(0,0,0,0);
		txtTipTrans.transform.localScale = new Vector3(0,0,1);
		
		topPanelTrans = transform.FindChild("TopPanel");
		lifeTipTrans = topPanelTrans.FindChild("Panel/Tip");
		
		initPurchaseInfo();
	}
	public void ShowTip(string content,float time,Color color){
		Text txtTip = transform.FindChild("Tips").GetComponent<Text>();
		// Cancels any tween still running on the tip, so a new message restarts the animation
		// instead of being faded out by the previous completion callback.
		LeanTween.cancel(txtTip.gameObject);
		txtTip.text = content;
		txtTip.color = color;
		txtTip.transform.position = tipPos;
		txtTip.CrossFadeAlpha(1f,0.2f,true);
		
		LeanTween.scale(txtTip.gameObject,new Vector3(1,1,1),0.2f);
		// The tip rises to local Y 60 over the given time, then fades out and shrinks back to zero
		// in 0.2 s.
		LeanTween.moveLocalY(txtTip.gameObject,60,time).setOnComplete(()=>{
			txtTip.CrossFadeAlpha(0f,0.2f,true);
			LeanTween.scale(txtTip.gameObject,new Vector3(0,0,1),0.2f);
		});
	}
	/// <summary>
	/// 刷新消费界面信息
	/// </summary>
	void initPurchaseInfo(){
		
		
		// Each child of the list is matched by its GameObject name to a key in
		// Game.Instance.goldBuyItems; when a button is disabled, its Num and Cost labels are left
		// as they were.
		Transform purchaseListTrans = transform.Find("BuyLife/Content");
		for(int i=purchaseListTrans.childCount-1;i>=0;i--){
			Transform item = purchaseListTrans.GetChild(i);
			Button btn = item.GetComponent<Button>();
			Text num = item.FindChild("Num").GetComponent<Text>();
			Text cost = item.FindChild("Cost").GetComponent<Text>();
			
			// Life items can be bought only while life is below the maximum; for example, life 5
			// of max 5 disables every life button.
			if(Game.Instance.goldBuyItems.ContainsKey(item.name) && Game.Instance.life.value < Game.Instance.maxlife.value){
				btn.interactable = true;
				GoldBuyItem goldBuyItem = Game.Instance.goldBuyItems[item.name];
				num.text = goldBuyItem.desc.ToString();
				cost.text = goldBuyItem.price.ToString();
			}else{
				btn.interactable = false;
			}
		}
		
		purchaseListTrans = transform.Find("BuyVIP/Content");
		for(int i=purchaseListTrans.childCount-1;i>=0;i--){
			Transform item = purchaseListTrans.GetChild(i);
			Button btn = item.GetComponent<Button>();
			Text num = item.FindChild("Num").GetComponent<Text>();
			Text cost = item.FindChild("Cost").GetComponent<Text>();
			
			// VIP buttons depend only on the item existing, not on current life.
			if(Game.Instance.goldBuyItems.ContainsKey(item.name)){
				btn.interactable = true;
				GoldBuyItem goldBuyItem = Game.Instance.goldBuyItems[item.name];
				num.text = goldBuyItem.desc.ToString();
				cost.text = goldBuyItem.price.ToString();
			}else{
				btn.interactable = false;
			}
		}
		
	}

	// Update is called once per frame
	void Update () {
		if(startUpdateLeftTime){
			showLifeTimeTip();
		}
	}
	private void showLifeTimeTip(){
		
		// Life changed since the last refresh, through recovery or a purchase, so the whole panel
		// is rebuilt; reload also resets lastLife.
		if(Game.Instance.life.value != lastLife){
			reload();
		}
		
		if(Game.Instance.life.value == Game.Instance.maxlife.value ){
			//隐藏体力恢复倒计时
			topPanelTrans.FindChild("Panel").gameObject.SetActive(false);
			topPanelTrans.FindChild("FullText").gameObject.SetActive(true);
			// Stops polling until the next reload.
			startUpdateLeftTime = false;
		}else{
			topPanelTrans.FindChild("Panel").gameObject.SetActive(true);
			topPanelTrans.FindChild("FullText").gameObject.SetActive(false);
			if(Game.Instance.isonline){
				// The countdown text is written only after serverTime passes vipPowerEndTime;
				// during VIP time the end-time text set by showOnline stays in place.
				if(Game.Instance.serverTime > Game.Instance.vipPowerEndTime) lifeTipTrans.GetComponent<Text>().text = getTimeTip();
				// Visuals are switched only on a change of connectivity, not every frame.
				if(!curIsOnline){
					showOnline();
				}
			}else{
				if(curIsOnline){
					showOffLine();
				}
			}
		}
	}
	private string getTimeTip(){
		// Formats the seconds left as mm:ss with zero padding. For example, 125.7 gives minute 2
		// and second 5, so "02:05". Minutes are not wrapped into hours, so 3725 seconds shows
		// "62:05".
		float updateTime = MainScript.updateLifeLeftTime;
		int minute = Mathf.FloorToInt(updateTime / 60);
		int second = Mathf.FloorToInt(updateTime - minute * 60);
		string tip = string.Empty;
		if(minute < 10){
			tip = "0";
		}
		tip = tip + minute + ":";
		if(second < 10){
			tip = tip + "0";
		}
		tip += second;
		return tip;
	}
	
	public void hide(){
		GameObject PopupPanel = GameObject.Find("PopupPanel");
		// After the popup closes, a non-main scene in the GameOver state returns to the main
		// scene; in every other case the scene stays.
		PopupPanel.GetComponent<PopUpPanelScript>().hideCurrent(()=>{
				if(Application.loadedLevelName != "main"){
					if(JMFUtils.gm.gameState == GameState.GameOver){
						Application.LoadLevel("main");
					}
				}
			
			});
	}
	public void show(){
		reload();
	}
	void buyLife(string id){
		
		
		// Nothing happens when life is already full.
		if(Game.Instance.life.value >= Game.Instance.maxlife.value){
			return;
		}

		GoldBuyItem curItem = null;
		foreach(GoldBuyItem item in Game.Instance.goldBuyItems.Values){
			if(item.id == id){
				curItem = item;
			}
		}
		// Too little gold opens the store popup instead of buying.
		if(Game.Instance.gold.value < curItem.price){
			GameObject go = GameObject.Find("PopupPanel");
			go.GetComponent<PopUpPanelScript>().show("StorePanel");
			return;
		}
		
		// Gold and life change only after the server call reports success; on failure the player
		// keeps their gold and sees a red tip.
		ServerDataManager.s204_savePlayerInfo(string.Empty,string.Empty,string.Empty,string.Empty,(bool succ,string info)=>{
		
				if(succ){
					Game.Instance.gold.change(-curItem.price);
					// life_full refills to the maximum. Other items add their num, capped at the
					// missing amount; for example, num 5 with life 3 of max 5 adds 2.
					if(id == "life_full"){
						Game.Instance.life.value = Game.Instance.maxlife.value;
					}else{
						int curAdd =Mathf.Min(curItem.num,Game.Instance.maxlife.value - Game.Instance.life.value);  
						Game.Instance.life.change(curAdd);
					}
					Game.Instance.save();
					reload();
				}else{
					ShowTip("补充体力失败",1,Color.red);
				}
			
			
			});
	}
	void buyVIP(string id){
		
		// An active VIP blocks a second purchase and shows a confirmation popup instead.
		if(Game.Instance.isVipStatus()){
			GameObject go = GameObject.Find("PopupPanel");
			go.GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel",new object[]{"您已经拥有无限体力了！\n不用重复购买！\n\n尽情游戏吧！",null,null});
			return;
		}

		GoldBuyItem curItem = null;
		foreach(GoldBuyItem item in Game.Instance.goldBuyItems.Values){
			if(item.id == id){
				curItem = item;
			}
		}
		if(Game.Instance.gold.value < curItem.price){
			GameObject go = GameObject.Find("PopupPanel");
			go.GetComponent<PopUpPanelScript>().show("StorePanel");
			return;
		}
		
		ServerDataManager.s204_savePlayerInfo(string.Empty,string.Empty,string.Empty,string.Empty,(bool succ,string info)=>{
				if(succ){
					Game.Instance.gold.change(-curItem.price);
					Debug.Log("开通VIP:" + id);
					// curItem.num is passed to Game.Instance.setVipEndTime after gold is deducted,
					// then the state is saved and the panel refreshed.
					Game.Instance.setVipEndTime(curItem.num);
					Game.Instance.save();
					reload();
					ShowTip("成功开通VIP",1,Color.red);
				}else{
					ShowTip("购买失败",1,Color.red);
				}
			
			
			});
	}
	
	public void recharge(string id){
			Debug.Log("buy productid:" + id);
			// Routes store ids to the matching purchase path; any other id is only logged.
			switch(id){
				case "life_1":
				case "life_5":
				case "life_full":
					buyLife(id);
					break;
				case "xc_vip1":
				case "xc_vip2":
				case "xc_vip5":
					buyVIP(id);
					break;
					
						
			}
	}
	public void reload(){
		
		// If reload runs before Start has cached these transforms, they are looked up here.
		if(topPanelTrans == null){
			topPanelTrans = transform.FindChild("TopPanel");
			lifeTipTrans = topPanelTrans.FindChild("Panel/Tip");
		}
		lastLife = Game.Instance.life.value;
		
		topPanelTrans.FindChild("Power/Text").GetComponent<Text>().text = Game.Instance.life.value.ToString() + "/" + Game.Instance.maxlife.value;
		
		//体力值	
		lifeTipTrans.GetComponent<Text>().text = string.Empty;
		
		initPurchaseInfo();
		
		if(Game.Instance.isonline){
			showOnline();
		}else{
			showOffLine();
		}
		// Turns on the per-frame polling in Update.
		startUpdateLeftTime = true;
		
		MainScript.instance.initUiData();
	}
	void showOnline(){
		Sprite powesprite = null;
		if(Game.Instance.isVipStatus()){
			// The stored VIP end value is offset by a fixed constant and multiplied by 10000 to
			// form DateTime ticks for display.
			DateTime endTime = new DateTime((Game.Instance.vipPowerEndTime + 62135625600000) * 10000);
			lifeTipTrans.GetComponent<Text>().text = "无限体力截止时间：" + endTime.ToString();
			
			lifeTipTrans.GetComponent<Text>().fontSize = 23;
			topPanelTrans.FindChild("Panel").GetComponent<Image>().color = new Color(115f,77f,41f,0);
			// Sprites come from the ResourcesManager memory cache; if the key was never cached,
			// loadFromCache returns null and the image gets no sprite.
			powesprite = ResourcesManager.Instance.loadFromCache("power2") as Sprite;
		}else{
			powesprite = ResourcesManager.Instance.loadFromCache("power") as Sprite;
		}
		topPanelTrans.FindChild("Power/Image").GetComponent<Image>().sprite = powesprite;
		curIsOnline = true;
	}
	void showOffLine(){
		if(lifeTipTrans != null){
			lifeTipTrans.GetComponent<Text>().text = "无网络，无法恢复体力";
		}
		if(topPanelTrans != null){
			topPanelTrans.FindChild("Panel").GetComponent<Image>().color = new Color(115f,77f,41f,0);
		}
		Sprite powesprite = ResourcesManager.Instance.loadFromCache("power1") as Sprite;
		topPanelTrans.FindChild("Power/Image").GetComponent<Image>().sprite = powesprite;
		// Marks the offline state so showLifeTimeTip can detect a reconnection and call
		// showOnline.
		curIsOnline = false;
	}
}
