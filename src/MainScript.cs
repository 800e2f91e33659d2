/*
 * Drives the main map scene. Awake registers the singleton, loads saved game data if needed, asks
 * ZDDataManager for data whose callback runs checkFunc, and parses the purchase catalogue. Start
 * plays music and batch-loads sprites, and init builds the floors, loads mail and shows either the
 * pet picker or the top bar only once that load has finished. Update polls the server for mail on
 * a countdown. Each reply sets the shared online flag, which swaps the power icon and starts or
 * stops a one-second life timer. Many members are static, so level progress survives scene
 * reloads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Xml;

public class MainScript : MonoBehaviour {
	/// <summary>
	/// Set only by the first instance to run Awake; any later instance leaves it pointing at the
	/// first.
	/// </summary>
	public static MainScript instance;

	public static LevelWinCondition lwc;

	public static EncryptValue curLevelIndex = new EncryptValue (1);

	/// <summary>
	/// Five-digit, zero-padded level number kept in step by LastWin; initLevel resets it to all
	/// zeros.
	/// </summary>
	public static string levelName = "00000";
	/// <summary>
	/// Comma-separated score thresholds read by getStar; with fewer than three parts every score
	/// gets zero stars.
	/// </summary>
	public static string levelScore = string.Empty;
	public static int levelType = 1;

	public static int supplyMoves = 0;

	public static bool isFail = true;

	public static bool isWeekMatch = false;

	/// <summary>
	/// Maps a level number to the floor that holds it; LastWin and getNextFloorIndex look floors up
	/// here.
	/// </summary>
	public static System.Collections.Generic.Dictionary<int,int> level_floor_Dic = new System.Collections.Generic.Dictionary<int, int>(); 

	private BuildScript buildScript;

	public static int buildingSliderIndex = 1;

	public static int panelIndex = 1;

	public bool isSignShow;

	void Awake () {
		uiCanvas = GameObject.Find("UICanvas");
		if (instance == null) {
			instance = this;
		}
		if (Game.Instance.scores == null) {
			Game.Instance.loadData();
		}
		// Only a value still at its starting 1 is replaced by the saved level, so a value set by
		// an earlier pass through this scene is kept.
		if (curLevelIndex.value == 1) {
			curLevelIndex.value = Game.Instance.curLevel.value;
		}
		// Both loads finish through callbacks that run apart from the Start sequence: the first
		// calls checkFunc and the second fills the store dictionaries.
		initWeekMatchInfo ();
		initPurchaseInfo ();
	}

	private bool inited = false;
	private GameObject uiCanvas;
	private int lastViewFloor;

	float mailUpdateCountdown = 0;
	bool focusOuted = false;

	void Start(){
		HnAudioPlayer.instance.playMainMusic();
		// init is the completion callback, so floors and UI are built only after every queued
		// asset is cached; initUiData and initPowerImg later read these by key from the cache.
		preLoadResouces (this.init);
	}

	private void preLoadResouces(System.Action loaded){
		ResourcesManager.Instance. batchLoadAdd("supply_sale",ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/InGame/supply/02",".png");
		ResourcesManager.Instance. batchLoadAdd("2dlogo",ResourcesManager.ResourceType.Texture2D,"i18n","i18n","zh/sprite/3rdparty/2d",".jpg");
		ResourcesManager.Instance. batchLoadAdd("teamShareLogo",ResourcesManager.ResourceType.Texture2D,"i18n","i18n","zh/sprite/3rdparty/teamShareLogo",".jpg");
		ResourcesManager.Instance. batchLoadAdd("moneyShareLogo",ResourcesManager.ResourceType.Texture2D,"i18n","i18n","zh/sprite/3rdparty/moneyShareLogo",".jpg");
		
		ResourcesManager.Instance. batchLoadAdd("gold",ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/map/main/misc/coinIcon",".png");
		ResourcesManager.Instance. batchLoadAdd("power",ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/map/main/misc/power",".png");
		ResourcesManager.Instance. batchLoadAdd("power1",ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/map/main/misc/power1",".png");
		ResourcesManager.Instance. batchLoadAdd("power2",ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/map/main/misc/power2",".png");
		ResourcesManager.Instance. batchLoadAdd("petnone",ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/map/main/misc/clientInfo/petnone",".jpg");

		// Queues pet0 to pet7, the head sprites initUiData picks by a pet's type value, and pop0
		// to pop4.
		for (int i = 0; i < 8; i++) {
			ResourcesManager.Instance. batchLoadAdd("pet" + i,ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/map/main/misc/clientInfo/pet" + i,".jpg");
		}
		for (int k = 0; k < 5; k++) {
			ResourcesManager.Instance. batchLoadAdd("pop" + k,ResourcesManager.ResourceType.Sprite,"i18n","i18n","zh/sprite/InGame/bottom/pop" + k,".png");
		}

		ResourcesManager.Instance.batchLoadStart (loaded);
	}
	
	private void init(){
		
		initLevelData ();
		MailDataManager.Instance.loadData ();
		// inited stays false until the player owns at least one pet, which also keeps toOnline and
		// focus handling from touching the UI.
		inited = !(Game.Instance.pets == null || Game.Instance.pets.Length == 0);
		if (!inited) {
			checkPet ();//选择精灵面板弹出后，在 其他 init操作
		} else {
			initUiData();
		}
	}

	private void initWeekMatchInfo(){
		ZDDataManager.Instance.readZhandui_s401 (delegate(bool succ, string info) {
			checkFunc();
		},true);
	}

	private void initPurchaseInfo(){
		ResourcesManager.Instance.LoadTextFromResource ("initData/"+"purchase", "purchase", "config", delegate(string content) {
			parsePurchaseContent(content);
		},".xml");
	}

	private void parsePurchaseContent(string content){
		Game.Instance.storeItems = new System.Collections.Generic.Dictionary<string, StoreItem> ();
		Game.Instance.goldBuyItems = new System.Collections.Generic.Dictionary<string, GoldBuyItem> ();
		XmlDocument xml = new XmlDocument();
		// With no resolver, external entities and DTDs named in the text are not fetched.
		xml.XmlResolver = null;
		xml.LoadXml(content);
		if (xml != null) {
			Debug.Log("loadData:" + xml.InnerXml);
		}

		XmlNodeList nodeList = xml.SelectNodes("root/p");
		foreach(XmlNode xn in nodeList){
			string item = xn.SelectSingleNode("i").InnerText;
			string storeid = item;
			// IMSI values 1, 2 and 3 swap in that network's own product id node; any other value
			// keeps the generic id from i.
			switch(AndroidPluginManager.IMSI){
				case 1://yi dong
				storeid = xn.SelectSingleNode("i_yd").InnerText;
				break;
				case 2://lian tong
				storeid = xn.SelectSingleNode("i_lt").InnerText;
				break;
				case 3://dian xin
				storeid = xn.SelectSingleNode("i_dx").InnerText;
				break;
			}

			Debug.Log("item:" + item + " storeid:" + storeid);
			int num = int.Parse(xn.SelectSingleNode("n").InnerText);
			// Prices and texts sit under a child named after the current language, as its s, d and
			// c nodes.
			XmlNode cur = xn.SelectSingleNode(Game.Instance.language);
			StoreItem.StoreType t = (StoreItem.StoreType)int.Parse(xn.SelectSingleNode("t").InnerText);
			float price = float.Parse(cur.SelectSingleNode("s").InnerText);
			string value = cur.SelectSingleNode("d").InnerText;
			string desc = cur.SelectSingleNode("c").InnerText;
			// Items that would raise a stat already at its cap are left out of the store: max life
			// at 99 or more, gold at 9999999 or more.
			if(t == StoreItem.StoreType.MaxLife && Game.Instance.maxlife.value>=99){
				continue;
			}else if(t == StoreItem.StoreType.Gold && Game.Instance.gold.value>=9999999){
				continue;
			}
			// An empty product id for this network means the item is not offered; Add throws if
			// two p nodes share the same i.
			if(storeid != string.Empty){
				StoreItem si = new StoreItem();
				si.id = item;
				si.storeid = storeid;
				si.type = t;
				si.num = num;
				si.price = price;
				si.value = value;
				si.desc = desc;
				Game.Instance.storeItems.Add(item,si);
				Debug.Log("Store Item Add:" + item + " " + value);
			}
		}

		// g nodes list items bought with in-game gold; their s is parsed as an int cost, not a
		// float price.
		nodeList = xml.SelectNodes("root/g");
		foreach(XmlNode xn in nodeList){
			string item = xn.SelectSingleNode("i").InnerText;
			int num = int.Parse(xn.SelectSingleNode("n").InnerText);
			XmlNode cur = xn.SelectSingleNode(Game.Instance.language);
			int cost = int.Parse(cur.SelectSingleNode("s").InnerText);
			string desc = cur.SelectSingleNode("c").InnerText;
			
			GoldBuyItem gi = new GoldBuyItem();
			gi.id = item;
			gi.num = num;
			gi.price = cost;
			gi.desc = desc;
			Game.Instance.goldBuyItems.Add(item,gi);
			Debug.Log("Store Item Add:" + item + " cost"+cost);
		}
	}

	
	void Update () {
		ResmgrNative.Instance.Update ();

		// The countdown starts at 0, so the first frame sends a mail request at once and then one
		// every mailUpdateTime seconds, whether or not an earlier request has returned.
		if (mailUpdateCountdown > 0) {
			mailUpdateCountdown-=Time.deltaTime;
		} else {
			updateEmail();
			mailUpdateCountdown = Game.Instance.mailUpdateTime;
		}

		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)){
			CommonUtils.ExitGame();
		}
	}
	
	public void initUiData(){
		if(uiCanvas!=null){
		Text life = uiCanvas.transform.Find("Top/PowerPanel/Text").GetComponent<Text>();
		life.text = Game.Instance.life.value.ToString();
		
		Text gold = uiCanvas.transform.Find("Top/CoinPanel/Text").GetComponent<Text>();
		gold.text = Game.Instance.gold.value.ToString();

		initPowerImg();
		// Reached only from init or the pet picker's close callback, both after pets holds at
		// least one entry.
		Pet pet = Game.Instance.pets[Game.Instance.curpet_index];
		if(pet!=null)
		{
		Sprite petHead = ResourcesManager.Instance.loadFromCache("pet"+pet.type.value.ToString()) as Sprite;
		uiCanvas.transform.Find ("Top/PlayerInfo/Head/Img").GetComponent<Image> ().sprite = petHead;
		uiCanvas.transform.Find ("Top/PlayerInfo/Head/Img").gameObject.SetActive (true);
		}
		// Clearing the flag first lets toOnline get past its early return, so the power icon is
		// redrawn and the one-second life timer restarted.
		if( Game.Instance.isonline){
			Game.Instance.isonline = false;
			toOnline();
		}
		}
	}

	//异常情况不用抛出，影响是体力条收费图标的显示
	private void initPowerImg(){
		Sprite powerImg=null;
		// power2 for online VIP players, power for other online players, power1 when offline.
		if(Game.Instance.isonline){
			if(Game.Instance.isVipStatus()){
				powerImg = ResourcesManager.Instance.loadFromCache("power2") as Sprite;
			}else{
				powerImg = ResourcesManager.Instance.loadFromCache("power") as Sprite;
			}
		}else{
			powerImg = ResourcesManager.Instance.loadFromCache("power1") as Sprite;
		}
		if(powerImg!=null){
			if(uiCanvas==null){
				Debug.Log ("can't find canvas");
				return;
			}
			Transform t =  uiCanvas.transform.Find("Top/PowerPanel/powerimg");
			if(t==null){
				Debug.Log("can't find power image container");
			}else{
				Image p = t.GetComponent<Image>();
				if(p==null){
					Debug.Log("can't find power image obj");
				}else{
					p.sprite = powerImg;
				}
			}
		}else{
			Debug.Log ("can't find power image from cache!");
		}
	}

	
	public void initLevelData(){
		showBackToCommon();
		// On the first call buildScript is still null, so nothing is cleared; later calls remove
		// the floors left by the previous init.
		clearFloors ();
		buildScript = GetComponentInChildren<BuildScript> ();
		buildScript.init(panelIndex);
	}
	
	public void forceChangeFloorView(){
		// Zeroing the remembered floor defeats floorViewChanged's same-floor shortcut, so the
		// window is recomputed; selectLevel then runs one second later.
		this.lastViewFloor = 0;
		floorViewChanged (buildingSliderIndex);
		LeanTween.delayedCall (1f, selectLevel);
	}
	
	private void clearFloors(){
		if (buildScript == null) {
			return;
		}
		// Walks backwards because detaching a child shifts the indices after it; detaching also
		// takes the object out of the hierarchy at once, while Destroy only takes effect at the
		// end of the frame.
		for (int i=this.buildScript.transform.childCount-1;i>=0;i--) {
			GameObject g = this.buildScript.transform.GetChild (i).gameObject;
			if(g.name.StartsWith("floor")){
				g.SetActive(false);
				g.transform.SetParent(null);
				Destroy(g);
			}
		}
	}
	
	private void selectLevel(){
		int cur = curLevelIndex.value;
		GameObject go = GameObject.Find ("level"+cur);
		// A level opens on its own only after a win has cleared isFail, with a positive index and
		// a matching level object in the scene.
		if(cur>0 && !isFail && go!=null){
			go.GetComponent<LevelScript>().loadLevel();
		}
	}

	public void GoFairyland(){
		Application.LoadLevel (1);
	}

	public void LastWin(){
		isFail = false;
		curLevelIndex.change(1);
		// After change(1), floor and name are updated only when the new level number has an entry
		// here; otherwise both keep their old values.
		if (level_floor_Dic.ContainsKey (curLevelIndex.value)) {
			buildingSliderIndex = level_floor_Dic [curLevelIndex.value];

			levelName = curLevelIndex.value.ToString ();
			// Left-pads with zeros to five characters, e.g. level 12 becomes 00012; longer numbers
			// are left as they are.
			for (int i = levelName.Length; i<5; i++) {
				levelName = levelName.Insert (0, "0");
			}
		}
	}

	public void checkFunc(){
		FindObjectOfType<FuncBoxControlScript>().initWithPanelIndex (panelIndex);
	}

	public void showBackToCommon(){
		FindObjectOfType<FuncBoxControlScript> ().ShowCommonPanel ();
	}

	public void resetActivity(Transform holdTrans,bool isShow){
		FindObjectOfType<FuncBoxControlScript> ().ResetSpecialPanel (holdTrans, isShow);
	}

	public void initActivity(){
		if (buildScript != null) {
			FindObjectOfType<FuncBoxControlScript> ().initSpecialPanel (buildScript.PlayFloorIndex);
		}
	}

	private void checkPet(){
		// The picker opens one second later; its close callback marks the scene initialised and
		// fills the top bar, finishing what init skipped.
		LeanTween.delayedCall (1f, delegate() {
				GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PetPanel");
				PetPanelScript pps = FindObjectOfType<PetPanelScript>();
				pps.registeClosedCallback(new PetPanelScript.Call (delegate {
					inited = true;
					this.initUiData();
				}));
		});
	}

	public static void initLevel(){
		levelName = "00000";
	}

	public void changeFloorIndex(){
		buildScript.setImageAtt (buildingSliderIndex);
	}

	
	public void setFloorIndex(){
		buildingSliderIndex = buildScript.getFloorIndex();
	}
	
	public int getFloorLen(){
		return buildScript.getFloorLen ();
	}

	//计算当前星级
	public int getStar(int userScore){
		int star = 0;
		//进行星级判断
		string[] s = levelScore.Split(new char[]{','});
		if(s.Length >=3){
			int s1 = int.Parse(s[0]);
			int s2 = int.Parse(s[1]);
			int s3 = int.Parse(s[2]);
			if( userScore >= s1 && userScore < s2){
				star = 1;
			}else if( userScore >= s2 && userScore < s3){
				star = 2;
			}else if( userScore >= s3 ){
				star = 3;
			}
		}
		return star;
	}
	
	public int getNextFloorIndex(){ 
		
		int index = Game.Instance.scores [BuildScript.getScoreTag(panelIndex)].Length;//在lwc加载之前，Game缓存中还没有加载本次的层级，因此当成索引使用的时候不需要额外-1
		// Once the stored score count reaches the dictionary size, returns one past the floor
		// under key Count-1; otherwise returns the floor under key index+1, so 4 stored scores
		// read key 5.
		if(index >= level_floor_Dic.Count){
			return (level_floor_Dic [level_floor_Dic.Count-1])+1;
		}
		Debug.Log("level_floor_Dic [index+1]："+level_floor_Dic [index+1]+"~~level_floor_Dic [index]:"+level_floor_Dic [index+1]+"~~~~index:"+index);
		return level_floor_Dic [index+1];
	}
	
	public void LoadLevel(string levelName){
		Application.LoadLevel(levelName);
	}

	public static int updateLifeLeftTime = -1;

	public static int maxLevel = 0;
	public static int maxFloor = 0;

	public void floorViewChanged(int curFloor=-1){
		int newFloor = curFloor;
		// -1 means take the floor from buildScript instead of the caller.
		if(curFloor == -1){
			newFloor = this.buildScript.getFloorIndex ();
		}
		if(newFloor == lastViewFloor){
			return;
		}
		this.lastViewFloor = newFloor;

		// Keeps a window of floors active around the viewed one and hides the rest. Viewing floor
		// 10 gives min 6 and max 11, so floors 1 to 5 and 12 up to maxFloor are hidden. Near the
		// bottom, floor 2 gives min 1 and max 5.
		int min = Mathf.Max (1, lastViewFloor - 4);
		int max = Mathf.Max (5, lastViewFloor + 1);
		for (int f=1; f<min; f++) {
			Transform floor = this.transform.FindChild ("Panel/ScrollRect/Panel/floor" + f);
			if(floor){
				floor.gameObject.SetActive(false);
			}
		}

		// Both this loop and the hiding loop stop at maxFloor, so floors above it are never
		// touched.
		for (int f=min;f<=max && f<=maxFloor; f++) {
			Transform floor = this.transform.FindChild ("Panel/ScrollRect/Panel/floor" + f);
			if(floor){
				floor.gameObject.SetActive(true);
			}
		}

		for(int f=max+1;f<=maxFloor;f++){
			Transform floor = this.transform.FindChild ("Panel/ScrollRect/Panel/floor" + f);
			if(floor){
				floor.gameObject.SetActive(false);
			}
		}
	}
	
	private void updateEmail() {
		WWWForm form = new WWWForm();
		// a is the action code and c the MD5 of the action code joined to the player id, the same
		// scheme sendEmail uses.
		form.AddField("a", "s202");
		form.AddField("p", Game.Instance.pid);
		string s = CommonUtils.md5Digest ("s202" + Game.Instance.pid);
		form.AddField("c", s);
		StartCoroutine(updateEmail_request(form));
	}
	/*
	 * 更新邮件
	 * */
	private IEnumerator updateEmail_request(WWWForm form) {
		Debug.Log("向服务器发送更新Email请求：" + Game.Instance.serverurl);
		// 发送请求
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		// A transport error or the reply ERR0 marks the game offline; any other non-empty reply is
		// applied as mail data and marks it online; an empty reply changes nothing.
		if(w.isDone) {
			if (w.error != null) {
				Debug.Log("网络连接错误:" + w.error);
				toOffline();
			}else{
				if (w.text.Equals("ERR0")) {
					Debug.Log("读取最新邮件信息失败");
					toOffline();
				}
				else if (w.text.Length > 0) {
					// 更新最新邮件信息
					UpdateEmailBox(w.text);
					toOnline();
				}
			}
		}
	}

	private void toOffline(){
		// Returns when already offline, so repeated failures do nothing further.
		if(!Game.Instance.isonline){
			return;
		}
		Game.Instance.isonline = false;
		initPowerImg();
		this.CancelInvoke ("checkUpdateLife");
	}

	private void toOnline(){
		// The life countdown is refreshed on every successful reply, even when the game is already
		// online.
		updateLifeLeftTime = Game.Instance.getUpdteLifeTimeLeft();
		if(Game.Instance.isonline){
			return;
		}
		Game.Instance.isonline = true;
		// The sign-in panel check runs only on a real offline-to-online change, after setup, while
		// isFail is still true and the panel is not already shown.
		if(!isSignShow && isFail && inited){
			FuncBoxControlScript fbc = FindObjectOfType<FuncBoxControlScript>();
			if(fbc!=null)
			{
				fbc.CheckSignPanel();
			}
		}
		initPowerImg();
		// Cancelling first keeps a single repeating checkUpdateLife, which fires immediately and
		// then every second.
		this.CancelInvoke ("checkUpdateLife");
		this.InvokeRepeating("checkUpdateLife",0,1);
	}

	/*
	 * 更新本地邮件信息
	 * */
	private void UpdateEmailBox(string data) {
		Debug.Log("最新电子邮件信息:" + data);
		// Field 0 carries the server time for the life timer, field 1 is skipped and each later
		// field is one mail, e.g. T#x#m1#m2 adds two mails.
		string[] fields = data.Split("#".ToCharArray());

		Game.Instance.setServerTimeToInitLife (fields[0]);

		int newMailCount = 0;
		//从数组第三位开始匹配
		for(int i = 2; i < fields.Length; i++) {
			MailDataManager.MailData mail = MailDataManager.MailData.fromString(fields[i]);
			Debug.Log("校验码" + mail.md5);
			newMailCount++;
			MailDataManager.Instance.mails.Add(mail);
		}

		// Saves and notifies the function box only when at least one mail arrived.
		if (newMailCount > 0) {
			MailDataManager.Instance.save();
			GameObject.FindObjectOfType<FuncBoxControlScript>().GetNewEmail();
		}
	}
	
	/*
	 * 发送邮件
	 * */
	private void sendEmail(string type, string data) {
		WWWForm form = new WWWForm(); //here you create a new form connection
		form.AddField("a", "s203");//添加内容
		form.AddField("p", Game.Instance.pid);
		form.AddField("r", type);
		form.AddField("s", Game.Instance.pname);
		form.AddField("t", "111111");
		form.AddField("u", data);
		string s = CommonUtils.md5Digest ("s203" + Game.Instance.pid);
		form.AddField("c", s);
		
		WWW w = new WWW(Game.Instance.serverurl,form);
	}

	void checkUpdateLife(){
		// Counts down once per second. At 0, Game.updateLife returns the next wait and the life
		// label is refreshed. A negative value, such as the initial -1, leaves everything idle.
		if (updateLifeLeftTime > 0) {
			updateLifeLeftTime--;
		} else if (updateLifeLeftTime == 0) {
			updateLifeLeftTime = Game.Instance.updateLife();
			if(uiCanvas!=null){
				Text life = uiCanvas.transform.Find("Top/PowerPanel/Text").GetComponent<Text>();
				life.text = ""+Game.Instance.life.value;
			}
		} 
	}
	
	void OnApplicationFocus(bool focusStatus){
		if(!focusStatus){
			Debug.Log("切出");
		}else{
			// focusOuted records that focus was lost, so the first focus gain at startup is
			// ignored. Only a return from the background resets the life time and, once inited,
			// redraws the top bar.
			if(focusOuted){
				Debug.Log("切入");
				Game.Instance.setServerTimeToInitLife(null);
				if(inited)
					this.initUiData();
			}
		}
		focusOuted = !focusStatus;
		Debug.Log("focusStatus:"+focusStatus+"~~~~DateTime.Now:"+System.DateTime.Now);
	}


	private void iosIapInit(){
		Debug.Log ("ios shop start");
		// Handlers are attached and init called only while the purchase module reports it has not
		// finished initialising.
		if(!ProductIOSInAppPurchase.isInitFinish){
			ProductIOSInAppPurchase.InitFinish += delegate(object sender, System.EventArgs e) {
				Debug.Log("items active");
			};
			ProductIOSInAppPurchase.InitFail += delegate(object sender, System.EventArgs e) {
				Debug.Log("shop data init fail!!! check app store settings!!");
			};
			ProductIOSInAppPurchase.init();
			Debug.Log("init finish");
		}
	}
}
