/*
 * Shows a gift-pack popup and buys the pack through the Android store plugin. show(type) picks the
 * pack description string from Game.Instance: type 0, 1 and 2 each have their own source, and any
 * other type uses todaygift. init parses that string into a title and eleven gift counts, fills
 * the treasure panel and price label, and positions up to three present icons. buy maps the same
 * type to a product id, looks up its store id and waits for AndroidPayCallback. Success applies
 * the purchase in buyfinish, and both the success and failure paths close through hide, which also
 * fires the registered close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System;

public class RechargePanelScript : MonoBehaviour {
	public delegate void Call();

	private int type;
	private Call callBack;
	private string productid;
	private string storeid;
	/// <summary>
	/// Gift counts for the eleven present slots, filled by init.
	/// </summary>
	private int[] gives = new int[11];
	/// <summary>
	/// Only one close callback is kept; registering again replaces it.
	/// </summary>
	public void registeClosedCallback(Call callback){
		this.callBack = callback;
	}
	public void hide(){
        GameObject PopupPanel = GameObject.Find("PopupPanel");
        PopupPanel.GetComponent<PopUpPanelScript>().hideCurrent(()=>{
				// Once the popup is hidden, all eleven present icons are deactivated.
				for(int i=0;i<11;i++){
					transform.FindChild("GetPropPanel/Present" + (i+1)).gameObject.SetActive(false);
				}
			});
		if(callBack != null){
			callBack();
		}
		
	}
	public void show(int type){
		this.type = type;
		
		string serverStr = Game.Instance.todaygift;
		if(type == 0){
			serverStr = Game.Instance.libao1;
		}else if(type == 1){
			// Type 1 builds its string from the second and third ';'-separated parts of todaygift,
			// prefixed with a field "1".
			string[] gifts = Game.Instance.todaygift.Split(";".ToCharArray());
			serverStr = "1," + gifts[1] + "," + gifts[2];
		}else if(type == 2){
			serverStr = Game.Instance.libao18;
		}
		if(!init(serverStr)){
			return;
		}
	}

	bool init(string serverStr){
		string[] datas = new string[13];
		// The string must split into exactly 13 comma fields: field 1 is the title and fields 2 to
		// 12 are the eleven gift counts. Anything else, including null, closes the popup and shows
		// an error tip.
		if(serverStr == null || serverStr.Split(",".ToCharArray()).Length != 13){
			//做个容错
			hide();
			GameObject go = GameObject.Find("PopupPanel");
			go.GetComponent<PopUpPanelScript>().showModal("TipPanel",new object[]{"数据异常，请重新打开！"});
			return false;
		}
		datas = serverStr.Split(",".ToCharArray());
		
		transform.FindChild("Title").GetComponent<Text>().text = datas[1];
		
		int least = -1;
		for(int i = 0;i < 11;i ++){
			// A non-numeric count fails TryParse and is stored as 0, so that slot counts as no
			// gift.
			int.TryParse(datas[i + 2] , out gives[i]);
			if(gives[i] > 0){
				least ++;
			}
		}
		
		GameObject obj = transform.FindChild("treasurePanel").gameObject;

		TreasurePanelScript2 script = obj.GetComponent<TreasurePanelScript2>();
		script.show(gives,string.Empty);
		// The price label follows the type: 0 shows "1", 1 shows "12", and any other type shows
		// "18".
		string price = "18";
		if(type == 0){
			price = "1";
		}else if(type == 1){
			price = "12";
		}
		transform.FindChild("Btn/Text").GetComponent<Text>().text = price;
		int leftCnt = -1;
		// leftCnt numbers the positive gifts from 0; only the first three are placed, at x = 0, 1
		// and 2, giving horizontal offsets of -185, 0 and 185.
		for(int i = 0;i < 11;i ++){
			if(gives[i] > 0){
				leftCnt ++;
				if(leftCnt < 3){
					changePos(i+1,leftCnt % 8 , leftCnt / 8);
				}
			}
		}
		return true;
	}
	void changePos(int index,int x,int y){
		Transform panel = transform.FindChild("GetPropPanel/Present" + index);
		Image headImg = panel.GetComponent<Image>();
		RectTransform rect = headImg.GetComponent<RectTransform>();
		rect.offsetMin = new Vector2(-185 + x * 185, -10);
		rect.offsetMax = new Vector2(-185 + x * 185, -10);
		// The icon is resized to the pixel size of its sprite's texture.
		rect.sizeDelta = new Vector2(headImg.sprite.texture.width,headImg.sprite.texture.height);
	}

	public void buy() {
		HnAudioPlayer.instance.playSoundGiftTip();
		if(type == 0){
			productid = "xc_libao1";
		}else if(type == 1){
			productid = "xc_libao12";
		}else if(type == 2){
			productid = "xc_libao18";
		}
		// productid is the key into Game.Instance.storeItems; the resulting storeid is what the
		// Android plugin receives.
		storeid = Game.Instance.storeItems[productid].storeid;
		Debug.Log("buy productid:" + productid);
		Debug.Log("安卓设备^");
		AndroidPluginManager.Instance.BuyProductId(storeid,AndroidPayCallback);
	}
	public void AndroidPayCallback(bool succ,StoreItem item){
		if(succ){
			Debug.Log("Android返回购买成功！");
			buyfinish();
		}else{
			Debug.Log("Android返回购买失败！");
			// A failed payment just closes the popup and changes nothing.
			hide();
		}
	}
	private void buyfinish(){
		// buyToUpdateClient applies the product, then the main UI is refreshed and the loading
		// overlay is closed.
		ProductItem.buyToUpdateClient(productid);
		
		MainScript.instance.initUiData();
		MainScript.instance.checkFunc();
		LoadingPanelScript.closeLoading();
		hide();
	}
	//IOS内购完成回调
	private void iosIapFinishHandle(bool issuccess,string storeid,string receipt){
		// Unsubscribes first, so this handler deals with one purchase result only.
		ProductIOSInAppPurchase.iapfinish -= iosIapFinishHandle;
        if (issuccess)
        {
			//增加校验传送过来的签名信息
			IOSPurchaseManager.S910(storeid,receipt,(bool succ,string info)=>{
						if(succ){
							buyfinish();
						}else{
							LoadingPanelScript.closeLoading();
						}
				});
			
        }
        else
        {
			LoadingPanelScript.closeLoading();
			
        }
	}
}
