/*
 * Shows one friend entry in a list and keeps its buttons and countdown in step with the pending
 * requests and invites held in FriendDataManager. init fills in the labels and shows the single
 * button that matches the item type; when an earlier request or invite is still pending, it sets
 * updateTime so that Update redraws the countdown every frame. The button handlers pass this item
 * to the FriendPanelScript above it, which sends the server call and sets updateTime again when
 * the call succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendItemScript : MonoBehaviour {

	[HideInInspector]
	public bool	updateTime = false;
	
	public enum ItemType{
		None,
		Invite,
		Request,
		Delete
	}
	private ItemType curItemType;

	public string id = string.Empty;
    private Text txtTip;

	/// <summary>
	/// Must run before the first Update that has updateTime set, because Update reads curItemType,
	/// id and txtTip, which are assigned here.
	/// </summary>
	public void init(ItemType type,FriendDataManager.FriendData data){
		curItemType = type;
		id = data.pid;
		transform.FindChild("Name").GetComponent<Text>().text = data.name;
		transform.FindChild("Number").GetComponent<Text>().text = "No."+data.pid;
		transform.FindChild("Level").GetComponent<Text>().text = "Lv"+data.level;
        txtTip = transform.FindChild("txtTip").GetComponent<Text>();
		transform.FindChild("head").GetComponent<Image>().sprite = ResourcesManager.Instance.loadFromCache("pet"+data.headImage) as Sprite;
		switch(type){
		case ItemType.Request:
			transform.Find("btnRequest").gameObject.SetActive(true);
			transform.Find("btnInvite").gameObject.SetActive(false);
			transform.Find("btnDel").gameObject.SetActive(false);
			if(FriendDataManager.Instance.powerRequested(id)){
				updateTime = true;
			}
			break;
		case ItemType.Invite:
			transform.Find("btnRequest").gameObject.SetActive(false);
			transform.Find("btnInvite").gameObject.SetActive(true);
			transform.Find("btnDel").gameObject.SetActive(false);
			if(FriendDataManager.Instance.invited(id)){
				updateTime = true;
			}
			break;
		case ItemType.Delete:
			transform.Find("btnRequest").gameObject.SetActive(false);
			transform.Find("btnInvite").gameObject.SetActive(false);
			transform.Find("btnDel").gameObject.SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// Once the pending entry is gone, updateTime is cleared and the timer is hidden, so per-frame
	/// work stops until a panel response sets the flag again.
	/// </summary>
	private void Update(){
		if(updateTime){
			Text txtRemain = transform.FindChild("Time").GetComponent<Text>();
			switch(curItemType){
			case ItemType.Request:
			{
				Button btn = transform.Find("btnRequest").GetComponent<Button>();
				if(!FriendDataManager.Instance.powerRequested(id)){
					updateTime = false;
					txtRemain.gameObject.SetActive(false);
					// The request button comes back only if the daily request count is still
					// positive; otherwise the row is left with no request button.
					if(FriendDataManager.Instance.canRequestTimes.value>0){
						btn.gameObject.SetActive(true);
                        txtTip.gameObject.SetActive(false);
					}
				}else{
					// Cached times are whole seconds (Ticks / 10,000,000), so the 3-hour window is
					// added in seconds and then scaled back to 100 ns ticks. For a request sent at
					// second T and checked at T + 3600, the span is 7200 s, shown as "2:0:0" with
					// unpadded fields.
					long sentTime = FriendDataManager.Instance.cachePowerRequest[id];//s
					long endTicks = (sentTime+10800)*10000000;//100ns
					long nowTicks = System.DateTime.Now.Ticks;//100ns
					System.TimeSpan ts = new System.TimeSpan(endTicks-nowTicks);

					txtRemain.gameObject.SetActive(true);
					txtRemain.text = ts.Hours+":"+ts.Minutes+":"+ts.Seconds;
                    txtTip.text = "已请求";
					btn.gameObject.SetActive(false);
                    txtTip.gameObject.SetActive(true);
				}
				break;
			}
			case ItemType.Invite:
			{
				Button btn = transform.Find("btnInvite").GetComponent<Button>();
				if(!FriendDataManager.Instance.invited(id)){
					updateTime = false;
					txtRemain.gameObject.SetActive(false);
					btn.gameObject.SetActive(true);
					btn.interactable = true;
                    txtTip.gameObject.SetActive(false);
				}else{
					// Same countdown as above, but over a 24-hour window measured from the cached
					// invite time.
					btn.interactable = false;
					long sentTime = FriendDataManager.Instance.cacheInvite[id];
					long endTicks = (sentTime+86400)*10000000;
					long nowTicks = System.DateTime.Now.Ticks;
					System.TimeSpan ts = new System.TimeSpan(endTicks-nowTicks);
					
					txtRemain.gameObject.SetActive(true);
					txtRemain.text = ts.Hours+":"+ts.Minutes+":"+ts.Seconds;
                    txtTip.text = "已邀请";
					btn.gameObject.SetActive(false);
                    txtTip.gameObject.SetActive(true);
				}
				break;
			}
			default:
				break;
			}
		}
	}
	
	public void Invite(){
		FriendPanelScript mFriendPanel = GetComponentInParent<FriendPanelScript>();
		mFriendPanel.Invite(this);
	}
	
	/// <summary>
	/// canRequestTimes is read before the server reply arrives, so a value of 1 means this click
	/// uses the last request. Every button among the sibling rows is then disabled.
	/// </summary>
	public void Request(){
		FriendPanelScript mFriendPanel = GetComponentInParent<FriendPanelScript>();
		mFriendPanel.Request(this);
		if(FriendDataManager.Instance.canRequestTimes.value==1){
			Debug.Log("达到今日剩余请求次数");
			Button[] btns = transform.parent.GetComponentsInChildren<Button>();
			foreach(Button btn in btns){
				btn.interactable = false;
			}
			return;
		}
	}

	/// <summary>
	/// The confirm callback looks up the panel only when the player accepts, and nothing is sent if
	/// the dialog is dismissed.
	/// </summary>
	public void Delete(){
        System.Action confirm = () =>
        {
            FriendPanelScript mFriendPanel = transform.GetComponentInParent<FriendPanelScript>();
            mFriendPanel.Delete(this);
        };
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel",new object[] { "您确定要删除该好友吗？", confirm, null });
	}

}
