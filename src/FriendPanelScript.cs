/*
 * Runs the friends screen, which has three tabbed panels: nearby or searched players to invite
 * (0), friends to ask for power (1) and friends to delete (2). Each action builds a form with an
 * action code, the player id and an MD5 check value, then posts it from a coroutine. The reply
 * updates the shared FriendDataManager state, which is saved, and the lists are rebuilt through
 * refreshData and createObj. The usual flow is show, then getFriendsInfo_s300, then refreshData
 * and selectPanel(1), with FriendItemScript rows calling back into Invite, Request and Delete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FriendPanelScript : MonoBehaviour {

	public GameObject friendItem;
	
	/// <summary>
	/// World position of the tip text, recorded in Start so that every ShowTip can start again from
	/// the same place after an earlier tip has moved it.
	/// </summary>
	private Vector3 tipPos;
	/// <summary>
	/// Row height in UI units, used both to stack the items and to size the scroll content.
	/// </summary>
	private float interval = 120f;
	
	// Use this for initialization
	private void Awake () {
		FriendDataManager.Instance.loadData();
	}
	
	/// <summary>
	/// Hides the tip by making it fully transparent and scaling it to zero; ShowTip reverses both.
	/// </summary>
	public void Start(){
		Transform tipText = transform.FindChild("Tips");
		tipPos = tipText.position;
		tipText.GetComponent<Text>().color = new Color(0,0,0,0);
		tipText.transform.localScale = new Vector3(0,0,1);
	}
	
	public void hide(){
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}
	
	/// <summary>
	/// With refresh false the panel just reappears with its current lists and no server call.
	/// </summary>
	public void show(bool refresh = true){
		gameObject.SetActive(true);
		if(refresh){
			initData();
			selectPanel(1);
		}
	}
	
	/// <summary>
	/// Cancelling the running tweens first lets a new tip replace one still animating. The tip
	/// fades and scales in over 0.2 s, moves to local Y 60 over `time` seconds, then fades and
	/// shrinks back out.
	/// </summary>
	public void ShowTip(string content,float time,Color color){
		Text txtTip = transform.FindChild("Tips").GetComponent<Text>();
		LeanTween.cancel(txtTip.gameObject);
		txtTip.text = content;
		txtTip.color = color;
		txtTip.transform.position = tipPos;
		txtTip.CrossFadeAlpha(1,0.2f,true);
		LeanTween.scale(txtTip.gameObject,new Vector3(1,1,1),0.2f);
		LeanTween.moveLocalY(txtTip.gameObject,60,time).setOnComplete(()=>{
			txtTip.CrossFadeAlpha(0,0.2f,true);
			LeanTween.scale(txtTip.gameObject,new Vector3(0,0,1),0.2f);
		});
	}
	
	/// <summary>
	/// The checks run in order: empty, own id, already a friend, length outside 6–10. For example,
	/// a 5-character id reaches the last check and is rejected without any request.
	/// </summary>
	public void searchPid(){
		Transform txtSearchPid = transform.FindChild("Panel0/txtSearchPid");
		if(txtSearchPid!=null){
			string pid = txtSearchPid.GetComponent<InputField>().text;
			Debug.Log("Search pid:"+pid);
			if(pid!=null){
				if(pid==string.Empty){
					ShowTip("请输入搜索内容", 0.5f, Color.red);
					return;
				}
				if(pid==Game.Instance.pid){
					ShowTip("不能查询自己", 0.5f, Color.red);
					return;
				}
				if(FriendDataManager.Instance.friendIDs.IndexOf(pid)>=0){
					ShowTip("已经是好友了", 0.5f, Color.red);
					return;
				}
				if(pid.Length<6||pid.Length>10){
					ShowTip("请输入正确的消消号", 0.5f, Color.red);
					return;
				}
				findPlayer_s307(pid);
			}

		}
	}

	/// <summary>
	/// Without the map plugin a wait of 0 is used, so the query goes out at once with whatever
	/// coordinates Game already holds. Otherwise the plugin is asked to locate and the coroutine
	/// waits up to 5 seconds.
	/// </summary>
	public void searchNearBy(){
		Debug.Log("Search nearby");
		if(AndroidPluginManager.Instance.mapPluginObj==null){ 
					ShowTip ("无法定位\n请检查系统定位权限", 1, Color.red);
					StartCoroutine (searchNearBy_search (0));
				} else {
					AndroidPluginManager.Instance.searchNearBy ();
					StartCoroutine (searchNearBy_search (5));
				}
	}

	/// <summary>
	/// Polls once per second and stops early as soon as both coordinates are nonzero. The query is
	/// sent even when the wait runs out, using the coordinates as they are at that point.
	/// </summary>
	IEnumerator searchNearBy_search(int waittime){
		int realwaittime = waittime;
		while(realwaittime>0){
			realwaittime--;
			yield return new WaitForSeconds(1);
			Debug.Log("Game.instance："+Game.Instance.jingdu+","+Game.Instance.weidu);
			if(Game.Instance.jingdu!=0&&Game.Instance.weidu!=0){
				realwaittime = 0;
			}
		} 
		
		findByJW_s306(Game.Instance.jingdu.ToString(),Game.Instance.weidu.ToString());
	}

	IEnumerator GPSStart(){
		Debug.Log("GPS定位开始");
		if(!Input.location.isEnabledByUser){
			Debug.Log("-------------GPS定位：无GPS服务");
			yield break;
		}

		Input.location.Start();
		int maxWait = 20;
		while(Input.location.status==LocationServiceStatus.Initializing && maxWait>0){
			yield return new WaitForSeconds(1);
			maxWait--;
		}

		if(maxWait<1){
			Debug.Log("-------------GPS定位：Timed out");
			yield break;
		}

		if(Input.location.status==LocationServiceStatus.Failed){
			Debug.Log("-------------GPS定位Unable to determine device location");
			yield break;
		}
		else{
			int jingdu = Mathf.CeilToInt(Input.location.lastData.latitude*10000);
			int weidu =  Mathf.CeilToInt(Input.location.lastData.longitude*10000);
			Game.Instance.jingdu = jingdu;
			Game.Instance.weidu = weidu;
			findByJW_s306 (jingdu.ToString (), weidu.ToString ());
			Input.location.Stop ();
		}
	}

	/// <summary>
	/// The friend limit is checked on the client before anything is sent, using the current
	/// friendIDs count.
	/// </summary>
	public void Invite(FriendItemScript item){
		Debug.Log("Invite");
		if(FriendDataManager.Instance.friendIDs.Count>=FriendDataManager.Instance.maxFriendCount){
			ShowTip("你只能添加"+FriendDataManager.Instance.maxFriendCount+"位好友", 1, Color.red);
			return;
		}
		inviteFriend_s301(item);
	}
	
	public void Delete(FriendItemScript item){
		Debug.Log("Delete");
		deleteFriend_s303(item);
	}
	
	public void Request(FriendItemScript item){
		Debug.Log("Request");
		requestLife_s304(item);
	}
	
	string getKeys(Hashtable hash){
		string s= string.Empty;
		foreach(object key in hash.Keys){
			s +=key.ToString()+",";
		}
		if(s.Length>1) s = s.Remove(s.Length-1);
		Debug.Log("s:"+s);
		return s;
	}
	
	/// <summary>
	/// Loops over tabs 0–2, showing only the chosen panel and disabling its own tab button. Any
	/// index outside that range hides all three panels.
	/// </summary>
	public void selectPanel(int index){
		for(int i=0;i<3;i++){
			transform.FindChild("Panel"+i).gameObject.SetActive(index==i);
			Transform trans = transform.FindChild("Btn"+i);
			if(trans){
				Button btn = trans.GetComponent<Button>();
				btn.interactable = !(index==i);
			}
		}
		if(index==0){
			
		}else if(index==1){
			Transform info = transform.FindChild("Panel1/Text");
			Text txtinfo = info.GetComponentInChildren<Text>();
			// When no requests remain, every button in panel 1's list is disabled in addition to
			// the message being set.
			if(FriendDataManager.Instance.canRequestTimes.value<=0){
				txtinfo.text = "今天已经不能再申请体力了";
				Button[] btns = transform.FindChild("Panel1/ScrollView/Content").GetComponentsInChildren<Button>();
				foreach(Button btn in btns){
					btn.interactable = false;
				}
			}else{
				txtinfo.text = "今天还能发出"+FriendDataManager.Instance.canRequestTimes.value+"次请求";
			}
			
		}else if(index==2){
			Transform info = transform.FindChild("Panel2/Info/People");
			Text txtinfo = info.GetComponentInChildren<Text>();
			txtinfo.text = FriendDataManager.Instance.friendIDs.Count+"/"+FriendDataManager.Instance.maxFriendCount;
		}
	}
	
	/// <summary>
	/// The child is detached before Destroy because Destroy is deferred to the end of the frame.
	/// Without detaching, childCount would never drop and this loop would never end.
	/// </summary>
	private void clearItems(int index){
		Transform objContainer = transform.FindChild("Panel"+index+"/ScrollView/Content");
		while(objContainer!=null&&objContainer.childCount>0){
			Transform child = objContainer.GetChild(0);
			child.SetParent(null,false);
			Object.Destroy(child.gameObject);
		}
	}
	
	/// <summary>
	/// All three lists are rebuilt from the current data, and panels 1 and 2 both list the same
	/// friends. The nearby panel is filled only after a nearby search has been cached
	/// (lastCacheTime not -1).
	/// </summary>
	private void refreshData(){
		clearItems(0);
		clearItems(1);
		clearItems(2);
		
		List<FriendDataManager.FriendData> friends = FriendDataManager.Instance.friends;
		
		if(FriendDataManager.Instance.lastCacheTime!=-1&&FriendDataManager.Instance.nearByIDs.Count>0){
			List<FriendDataManager.FriendData> nearby = new List<FriendDataManager.FriendData>();
			foreach(FriendDataManager.FriendData fd in FriendDataManager.Instance.cacheNearby.Values){
				// Players who are already friends, or who still have a pending invite, are
				// skipped.
				if(FriendDataManager.Instance.friendIDs.Contains(fd.pid)||FriendDataManager.Instance.invited(fd.pid))continue;
				nearby.Add(fd);
			}
			// Random entries are dropped until at most 30 remain, so the list order and contents
			// can change from one refresh to the next.
			while(nearby.Count>30){
				nearby.RemoveAt(Random.Range(0,nearby.Count));
			}
			createObj(friendItem,nearby,0);
		}
		createObj(friendItem,friends,1);
		createObj(friendItem,friends,2);
	}
	
	private void initData(){
		getFriendsInfo_s300 ();
	}
	
	/// <summary>
	/// The content height is the larger of the viewport height and count × interval. For example, 5
	/// rows need 600, so an 800-high viewport keeps 800. Row i is shifted down by i × 120, so row 3
	/// sits at -360.
	/// </summary>
	private void createObj(GameObject objPrefer,List<FriendDataManager.FriendData> data,int index){
		int count = data.Count;
		
		Transform objContainer = transform.FindChild("Panel"+index+"/ScrollView/Content");
		RectTransform rtContainer = objContainer.GetComponent<RectTransform>();
		float containerHeight = Mathf.Max(objContainer.parent.GetComponent<RectTransform>().rect.height,count*interval);
		rtContainer.offsetMin = new Vector2(0,-containerHeight/2);
		rtContainer.offsetMax = new Vector2(0,-containerHeight/2);
		rtContainer.sizeDelta = new Vector2(0,containerHeight);
		for(int i=0;i<count;i++){
			FriendDataManager.FriendData fd = data[i];
			GameObject objItem = Instantiate(objPrefer) as GameObject;
			RectTransform rtItem = objItem.GetComponent<RectTransform>();
			rtItem.offsetMin = -i*new Vector2(0,interval);
			rtItem.offsetMax = -i*new Vector2(0,interval);
			// Passing false keeps the offsets set just above as local layout values under the
			// container.
			objItem.transform.SetParent(objContainer,false);
			
			switch(index){
			case 0:objItem.GetComponent<FriendItemScript>().init(FriendItemScript.ItemType.Invite,fd);objItem.name = "add_"+fd.pid;break;
			case 1:objItem.GetComponent<FriendItemScript>().init(FriendItemScript.ItemType.Request,fd);objItem.name = "req_"+fd.pid;break;
			case 2:objItem.GetComponent<FriendItemScript>().init(FriendItemScript.ItemType.Delete,fd);objItem.name = "del_"+fd.pid;break;
			default:break;
			}
			
		}
	}
	
	#region request
	private void getFriendsInfo_s300(){
		WWWForm wf = new WWWForm();
		wf.AddField("a","s300");
		wf.AddField("p",Game.Instance.pid);
		// The check value covers the action code and player id only; s303 and s304 also append the
		// target id.
		string md5 = CommonUtils.md5Digest("s300"+Game.Instance.pid);
		wf.AddField("c",md5);
		
		StartCoroutine(getFriendsInfo_s300_request(wf));
	}
	private IEnumerator getFriendsInfo_s300_request(WWWForm form){
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		if(w.isDone){
			if(w.error!=null){
				Debug.Log("网络连接错误:"+w.error);
				yield break;
			}
			if(w.text.Equals("ERR0")){
				Debug.Log("数据获取发生错误");
				yield break;
			}
			if(w.text.Length>0){
				Debug.Log("好友信息："+w.text);

				// The reply is expected as "limit#friends". When it has no '#', the limit becomes
				// 0 and the friend list is parsed from an empty string.
				int index = w.text.IndexOf('#');
				string limitStr = "0";
				string friendsInfo = string.Empty;
				if(index>=0){
					limitStr = w.text.Substring(0,index);
					friendsInfo = w.text.Substring(index+1);
				}
				FriendDataManager.Instance.canRequestTimes.value = int.Parse(limitStr);
				FriendDataManager.Instance.parseBaseData(friendsInfo);
				refreshData();
				selectPanel(1);
			}else{
				ShowTip("没有任何好友信息\n快去邀请好友吧", 1, Color.red);
				FriendDataManager.Instance.parseBaseData(string.Empty);
				refreshData();
			}
			// Saved after both the filled and the empty replies.
			FriendDataManager.Instance.save();
		}
	}

	private void inviteFriend_s301(FriendItemScript item){
		WWWForm wf = new WWWForm();
		wf.AddField("a","s301");
		wf.AddField("p",Game.Instance.pid);
		wf.AddField("r",Game.Instance.pname);
		wf.AddField("s",item.id);
		string md5 = CommonUtils.md5Digest("s301"+Game.Instance.pid);
		wf.AddField("c",md5);
		
		StartCoroutine(inviteFriend_s301_request(wf,item));
	}
	private IEnumerator inviteFriend_s301_request(WWWForm form,FriendItemScript item){
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		if(w.isDone){
			if(w.error!=null){
				Debug.Log("网络连接错误:"+w.error);
				yield break;
			}
			if(w.text.Equals("ERR0")){
				Debug.Log("数据获取发生错误");
				ShowTip("数据获取发生错误", 1, Color.red);
				yield break;
			}
			// Either reply stores the invite time in whole seconds, the same unit that
			// FriendItemScript's countdown expects. Any other reply changes nothing.
			if(w.text.Equals("0")){
				//对方已邀请，直接同意
				
				FriendDataManager.Instance.cacheInvite[item.id] = System.DateTime.Now.Ticks/10000000;
				FriendDataManager.Instance.save();
				item.updateTime = true;
				ShowTip("已经是好友了", 1, Color.red);
			}else if(w.text.Equals("1")){
				//邀请成功！等待对方同意
				if(FriendDataManager.Instance.cacheInvite.ContainsKey(item.id)){
					FriendDataManager.Instance.cacheInvite.Remove(item.id);
				}
				FriendDataManager.Instance.cacheInvite.Add(item.id,System.DateTime.Now.Ticks/10000000);
				FriendDataManager.Instance.save();
				item.updateTime = true;
				ShowTip("成功发送邀请\n等待对方接受吧",1,Color.red);
			}
		}
	}
	
	private void deleteFriend_s303(FriendItemScript item){
		WWWForm wf = new WWWForm();
		wf.AddField("a","s303");
		wf.AddField("p",Game.Instance.pid);
		wf.AddField("r",Game.Instance.pname);
		wf.AddField("s",item.id);
		string md5 = CommonUtils.md5Digest("s303"+Game.Instance.pid+item.id);
		wf.AddField("c",md5);
		
		StartCoroutine(deleteFriend_s303_request(wf,item));
	}
	private IEnumerator deleteFriend_s303_request(WWWForm form,FriendItemScript item){
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		if(w.isDone){
			if(w.error!=null){
				Debug.Log("网络连接错误:"+w.error);
				yield break;
			}
			if(w.text.Equals("ERR0")){
				Debug.Log("数据获取发生错误");
				yield break;
			}
			// Only a reply of "1" removes the friend. The whole list is scanned, so if several
			// entries share the id, the last one is the one removed. The pid is also dropped from
			// friendIDs and the invite cache.
			if(w.text == "1"){
				FriendDataManager.FriendData needRemove = null;
				foreach(FriendDataManager.FriendData fd in FriendDataManager.Instance.friends){
					if(fd.pid==item.id){
						needRemove = fd;
						Debug.Log("标记删除:"+fd.pid);
					}
				}
				if(needRemove!=null){
					FriendDataManager.Instance.friends.Remove(needRemove);
					FriendDataManager.Instance.friendIDs.Remove(needRemove.pid);
					if(FriendDataManager.Instance.cacheInvite.ContainsKey(needRemove.pid)){
						FriendDataManager.Instance.cacheInvite.Remove(needRemove.pid);
					}
				}
				FriendDataManager.Instance.save();
				refreshData();

				Text txt = transform.FindChild("Panel2/Info/People").GetComponentInChildren<Text>();
				txt.text = FriendDataManager.Instance.friendIDs.Count+"/"+FriendDataManager.Instance.maxFriendCount;
				ShowTip("删除成功\n快去添加新的好友吧",1,Color.red);
			}
			
		}
	}
	
	private void requestLife_s304(FriendItemScript item){
		WWWForm wf = new WWWForm();
		wf.AddField("a","s304");
		wf.AddField("p",Game.Instance.pid);
		wf.AddField("r",Game.Instance.pname);
		wf.AddField("s",item.id);
		string md5 = CommonUtils.md5Digest("s304"+Game.Instance.pid+item.id);
		wf.AddField("c",md5);
		
		StartCoroutine(requestLife_s304_request(wf,item));
	}
	private IEnumerator requestLife_s304_request(WWWForm form,FriendItemScript item){
		Transform info = transform.FindChild("Panel1/Text");
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		if(w.isDone){
			if(w.error!=null){
				Debug.Log("网络连接错误:"+w.error);
				yield break;
			}
			if(w.text.Equals("ERR0")){
				Debug.Log("数据获取发生错误");
				yield break;
			}
			// Any non-empty reply is taken as the new remaining request count, and int.Parse
			// throws if the reply is not an integer. The request time is stored in seconds for the
			// row's 3-hour countdown.
			if(w.text.Length>0){
				
				if(FriendDataManager.Instance.cachePowerRequest.ContainsKey(item.id)){
					FriendDataManager.Instance.cachePowerRequest.Remove(item.id);
				}
				FriendDataManager.Instance.cachePowerRequest.Add(item.id,System.DateTime.Now.Ticks/10000000);
				FriendDataManager.Instance.canRequestTimes.value = int.Parse(w.text);
				FriendDataManager.Instance.save();
				
				Text infoText = info.GetComponentInChildren<Text>();
				if(FriendDataManager.Instance.canRequestTimes.value<=0){
					infoText.text = "今天已经不能再申请体力了";
				}else{
					infoText.text = "今天还能发出"+FriendDataManager.Instance.canRequestTimes.value+"次请求";
				} 

				item.updateTime = true;
				ShowTip ("请求发送成功！\n耐心等待吧！",1,Color.red);
			}
		}
	}
	
	private void findByJW_s306(string jingdu,string weidu){
		WWWForm wf = new WWWForm();
		wf.AddField("a","s306");
		wf.AddField("p",Game.Instance.pid);
		wf.AddField("r",jingdu);
		wf.AddField("s",weidu);
		string md5 = CommonUtils.md5Digest("s306"+Game.Instance.pid);
		wf.AddField("c",md5);
		StartCoroutine(findByJW_s306_request(wf));
	}
	private IEnumerator findByJW_s306_request(WWWForm form){
		Transform btn = transform.FindChild("Panel0/BtnNearby");
		// The button is turned back on as soon as the request completes, before the error checks,
		// so a failed search does not leave it disabled.
		btn.GetComponent<Button>().interactable = false;
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		if(w.isDone){
			btn.GetComponent<Button>().interactable = true;
			if(w.error!=null){
				Debug.Log("网络连接错误:"+w.error);
				yield break;
			}
			if(w.text.Equals("ERR0")){
				Debug.Log("数据获取发生错误");
				yield break;
			}
			if(w.text.Length>0){
				Debug.Log("附近的人查询结果："+w.text);
				List<FriendDataManager.FriendData> fs = FriendDataManager.getFriendsFromString(w.text);
				// Setting lastCacheTime is what allows refreshData to fill the nearby panel; the
				// earlier nearby results are replaced entirely.
				FriendDataManager.Instance.lastCacheTime = System.DateTime.Now.Ticks/10000000;
				FriendDataManager.Instance.nearByIDs.Clear();
				FriendDataManager.Instance.cacheNearby.Clear();
				foreach(FriendDataManager.FriendData fd in fs){
					FriendDataManager.Instance.nearByIDs.Add(fd.pid);
					FriendDataManager.Instance.cacheNearby.Add(fd.pid,fd);
				}
				FriendDataManager.Instance.save();
				refreshData();
			}
		}
	}
	
	private void findPlayer_s307(string findpid){
		WWWForm wf = new WWWForm();
		wf.AddField("a","s307");
		wf.AddField("p",Game.Instance.pid);
		wf.AddField("r",findpid);
		string md5 = CommonUtils.md5Digest("s307"+Game.Instance.pid);
		wf.AddField("c",md5);
		StartCoroutine(findPlayer_s307_request(wf));
	}
	private IEnumerator findPlayer_s307_request(WWWForm form){
		Transform btn = transform.FindChild("Panel0/BtnSearch");
		btn.GetComponent<Button>().interactable = false;
		WWW w = new WWW(Game.Instance.serverurl,form);
		yield return w;
		if(w.isDone){
			btn.GetComponent<Button>().interactable = true;
			if(w.error!=null){
				Debug.Log("网络连接错误:"+w.error);
				yield break;
			}
			if(w.text.Equals("ERR0")){
				Debug.Log("数据获取发生错误");
				yield break;
			}
			if(w.text.Length>0){
				Debug.Log(w.text);
				List<FriendDataManager.FriendData> fs = FriendDataManager.getFriendsFromString(w.text);
				
				// Search results replace only panel 0, showing them in place of the nearby list
				// until the next refreshData.
				clearItems(0);
				createObj(friendItem,fs,0);
			}else{
				ShowTip("未找到此玩家", 1, Color.red);
			}
			
		}
	}
	#endregion
}
