/*
 * Keeps a stack of popup panels under this object, creating each from its assigned prefab on first
 * request and reusing the named child after that. show and showModal both run showObj, which
 * reorders the stack, plays the open tween set for that name in panelPopDirections, raises the
 * panel to the top of the hierarchy and passes the caller's parameters to that panel's own script.
 * Each then calls showMask to place the dimming mask under the panel. hideCurrent pops the top
 * panel, animates it away and calls hideMask, which fades the mask out when the stack is empty or
 * moves it to the new top panel's slot. The mask and the stack are shared by all these calls, and
 * ltDesc links a running fade-out to the next showMask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopUpPanelScript : MonoBehaviour {

	/// <summary>
	/// Only Left and Center have open and close tweens in showObj and hideCurrent; Right, Up and
	/// Down show and hide in place.
	/// </summary>
	public enum PopDirection{
		Center,
		Left,
		Right,
		Up,
		Down,
	}

	//弹框资源对象
	public GameObject PlayPanel;
	/// <summary>
	/// Each prefab field is instantiated by initObj when the panel of the same name is first
	/// requested; an unassigned field makes that name resolve to null.
	/// </summary>
	public GameObject BuyPowerPanel;
	public GameObject StructPanel;
	public GameObject VIPPanel;
	public GameObject SupplyPanel;
	public GameObject ClientPanel;
	public GameObject StorePanel;
	public GameObject PropPanel;
	public GameObject InputPanel;
	public GameObject PausePanel;
	public GameObject PetPanel;
	public GameObject MailPanel;
	public GameObject MailInfoPanel;
	public GameObject FriendPanel;
	public GameObject SignPanel;
	public GameObject RechargePanel;
	public GameObject TipPanel;
	public GameObject PowerPanel;
	public GameObject TreasurePanel2;
	public GameObject WinPanel;
	public GameObject LosePanel;
	public GameObject PlayerInfoPanel;
	public GameObject WeekMatchPanel;
	public GameObject TeamCreatePanel;
	public GameObject TeamInfoPanel;
	public GameObject TeamMembersPanel;
	public GameObject WeekMatchRulePanel;
	public GameObject CommonConfirmPanel;
	public GameObject LoadingPanel;

	/// <summary>
	/// 遮罩Image
	/// </summary>
	private Image mask;

	/// <summary>
	/// 当前弹框的状态堆栈对象 [显示状态]
	/// </summary>
	[HideInInspector]
	public Stack<GameObject> showObjs = new Stack<GameObject>();

	/// <summary>
	/// Keyed by the panel GameObject's name, which initObj sets to the requested name; names with
	/// no entry use defaultPopDirection.
	/// </summary>
	private Dictionary<string,PopDirection> panelPopDirections = new Dictionary<string, PopDirection>();

	private PopDirection defaultPopDirection = PopDirection.Center;

	void Start () {
		// Needs a direct child named Mask that carries an Image; hideMask returns it to sibling
		// index 0 when no panel is shown.
		mask = transform.FindChild ("Mask").gameObject.GetComponent<Image>();
		mask.gameObject.SetActive (true);
		// The mask starts visible and fades out over one second at start-up. It is then
		// deactivated so showMask takes its fade-in path the first time it runs; a panel shown
		// during the fade cancels it through ltDesc, as after hideMask.
		ltDesc = LeanTween.alpha (mask.rectTransform, 0f, 1f).setOnComplete (() => {
			ltDesc = null;
			mask.gameObject.SetActive (false);
		});
	}

	/// <summary>
	/// Replaces any existing entry, so the last call for a name wins; it applies from that panel's
	/// next show or close.
	/// </summary>
	public void setPopDirection(string name,PopDirection direction){
		if (panelPopDirections.ContainsKey (name)) {
			panelPopDirections.Remove (name);
		}
		panelPopDirections.Add (name, direction);
	}

	/// <summary>
	/// Stack.Pop throws InvalidOperationException on an empty stack, so this may only be called
	/// while a panel is shown. The entry leaves the stack at once, but the panel is deactivated and
	/// onCallback runs only when its close tween ends; for Right, Up and Down that happens before
	/// hideMask below.
	/// </summary>
	public void hideCurrent(System.Action onCallback = null)
	{
		HnAudioPlayer.instance.playCloseWindow ();
		GameObject curObj = showObjs.Pop ();
		if (curObj != null) {
			System.Action callback = () => {
				//当前弹框状态出栈, 对象隐藏
				curObj.SetActive (false);
				if(onCallback != null) onCallback();
			};
			PopDirection direction = defaultPopDirection;
			if(panelPopDirections.ContainsKey(curObj.name)){
				direction = panelPopDirections[curObj.name];
			}

			// Left slides out and Center shrinks. The other directions open without a tween, so
			// they close at once.
			switch (direction) {
				case PopDirection.Left:
					// Same off-screen x that showObj starts a Left panel from: minus half the
					// canvas width, minus half the panel width.
					float leftx = -(curObj.transform.root.GetComponent<Canvas>().transform as RectTransform).sizeDelta.x/2f - (curObj.transform as RectTransform).sizeDelta.x/2f;
					// Cancelling first stops a still-running open tween so it does not act against
					// the slide-out.
					LeanTween.cancel (curObj);
					LeanTween.moveLocalX(curObj,leftx,0.3f).setOnComplete(callback);
					break;
				case PopDirection.Center:
					LeanTween.cancel (curObj);
					LeanTween.scale(curObj.GetComponent<RectTransform>(),new Vector3(0.6f,0.6f,0.6f),0.3f).setEase(LeanTweenType.easeInQuint).setOnComplete(callback);
					break;
				default:
					callback();
					break;
			}
		}
		// Runs as soon as the close tween starts, not when it ends; if the pop left the stack
		// empty, the delayed mask fade begins while the panel is still shrinking or sliding.
		hideMask ();
	}

	
	/// <summary>
	/// 打开一个窗口（模态遮罩）
	/// </summary>
	/// <param name="name">Name.</param>
	public void showModal(string name)
	{
		// A bare null binds as the params array itself, so showObj sees param == null and panels
		// fall back to their default arguments.
		this.showModal (name, null);
	}
	
	
	/// <summary>
	/// 打开一个窗口（模态遮罩）
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="param">对象初始化参数</param>
	public void showModal(string name, params object[] param)
	{
		// Modal: the panel is stacked on top of any panel already shown.
		this.showObj (true, name, param);
		//显示遮罩
		this.showMask();
	}

	/// <summary>
	/// 打开一个窗口
	/// </summary>
	/// <param name="name">Name.</param>
	public void show(string name)
	{
		// Same null binding as the showModal overload: param arrives as null.
		this.show (name, null);
	}

	/// <summary>
	/// 打开一个窗口
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="param">对象初始化参数</param>
	public void show(string name, params object[] param)
	{
		// Non-modal: if a panel is shown, showObj closes it and reopens this one as modal in the
		// close callback. showMask still runs at once here and cancels any fade-out that the close
		// started.
		this.showObj (false, name, param);
		//显示遮罩
		this.showMask ();
	}

	/// <summary>
	/// 根据/名称查找已经实例化的对象，没有则创建
	/// </summary>
	/// <returns>The by name.</returns>
	/// <param name="name">Name.</param>
	public GameObject getObjByName(string name)
	{
		GameObject obj = null;

		// FindChild looks only at direct children, so panels must stay parented here to be reused;
		// an inactive child is still found.
		Transform trans = transform.FindChild (name);
		if (trans == null) {
			//尝试初始化
			obj = this.initObj (name);
		} else {
			obj = trans.gameObject;
		}

		return obj;
	}


	/// <summary>
	/// 初始化弹框对象，在视野的下一层（最底层为mask）
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="name">Name.</param>
	private GameObject initObj(string name){
		GameObject obj = null;
		// Each case label must match the field name. An unknown name or an unassigned prefab
		// leaves obj null.
		switch (name) {
			case "PlayPanel":
				if(this.PlayPanel != null){
					obj = Instantiate(this.PlayPanel) as GameObject;
				}
				break;
			case "BuyPowerPanel":
				if(this.BuyPowerPanel != null){
					obj = Instantiate(this.BuyPowerPanel) as GameObject;
				}
				break;
			case "StructPanel":
				if(this.StructPanel != null){
					obj = Instantiate(this.StructPanel) as GameObject;
				}
				break;
			case "VIPPanel":
				if(this.VIPPanel != null){
					obj = Instantiate(this.VIPPanel) as GameObject;
				}
				break;
			case "SupplyPanel":
				if(this.SupplyPanel != null){
					obj = Instantiate(this.SupplyPanel) as GameObject;
				}
				break;
			case "ClientPanel":
				if(this.ClientPanel != null){
					obj = Instantiate(this.ClientPanel) as GameObject;
				}
				break;
			case "StorePanel":
				if(this.StorePanel != null){
					obj = Instantiate(this.StorePanel) as GameObject;
				}
				break;
			case "PropPanel":
				if(this.PropPanel != null){
					obj = Instantiate(this.PropPanel) as GameObject;
				}
				break;
			case "InputPanel":
				if(this.InputPanel != null){
					obj = Instantiate(this.InputPanel) as GameObject;
				}
				break;
			case "PausePanel":
				if(this.PausePanel != null){
					obj = Instantiate(this.PausePanel) as GameObject;
				}
				break;
			case "PetPanel":
				if(this.PetPanel != null){
					obj = Instantiate(this.PetPanel) as GameObject;
				}
				break;
			case "MailPanel":
				if(this.MailPanel != null){
					obj = Instantiate(this.MailPanel) as GameObject;
				}
				break;
			case "MailInfoPanel":
				if(this.MailInfoPanel != null){
					obj = Instantiate(this.MailInfoPanel) as GameObject;
				}
				break;
			case "FriendPanel":
				if(this.FriendPanel != null){
					obj = Instantiate(this.FriendPanel) as GameObject;
				}
				break;
			case "SignPanel":
				if(this.SignPanel != null){
					obj = Instantiate(this.SignPanel) as GameObject;
				}
				break;
			case "RechargePanel":
				if(this.RechargePanel != null){
					obj = Instantiate(this.RechargePanel) as GameObject;
				}
				break;	
			case "TipPanel":
				if(this.TipPanel != null){
					obj = Instantiate(this.TipPanel) as GameObject;
				}
				break;	
			case "PowerPanel":
				if(this.PowerPanel != null){
					obj = Instantiate(this.PowerPanel) as GameObject;
				}
				break;	
			case "TreasurePanel2":
				if(this.TreasurePanel2 != null){
					obj = Instantiate(this.TreasurePanel2) as GameObject;
				}
				break;
			case "WinPanel":
				if(this.WinPanel != null){
					obj = Instantiate(this.WinPanel) as GameObject;
				}
				break;
			case "LosePanel":
				if(this.LosePanel != null){
					obj = Instantiate(this.LosePanel) as GameObject;
				}
				break;

			case "WeekMatchPanel":
				if(this.WeekMatchPanel != null){
					obj = Instantiate(this.WeekMatchPanel) as GameObject;
				}
				break;
			case "TeamCreatePanel":
				if(this.TeamCreatePanel != null){
					obj = Instantiate(this.TeamCreatePanel) as GameObject;
				}
				break;
			case "TeamInfoPanel":
				if(this.TeamInfoPanel != null){
					obj = Instantiate(this.TeamInfoPanel) as GameObject;
				}
				break;
			case "TeamMembersPanel":
				if(this.TeamMembersPanel != null){
					obj = Instantiate(this.TeamMembersPanel) as GameObject;
				}
				break;
			case "WeekMatchRulePanel":
				if(this.WeekMatchRulePanel != null){
					obj = Instantiate(this.WeekMatchRulePanel) as GameObject;
				}
				break;
			case "PlayerInfoPanel":
				if(this.PlayerInfoPanel != null){
					obj = Instantiate(this.PlayerInfoPanel) as GameObject;
				}
				break;
			case "CommonConfirmPanel":
				if(this.CommonConfirmPanel != null){
					obj = Instantiate(this.CommonConfirmPanel) as GameObject;
				}
				break;
			case "LoadingPanel":
				if(this.LoadingPanel != null){
					obj = Instantiate(this.LoadingPanel) as GameObject;
				}
				break;
			default :
				break;
		}

		//object是一个空对象时返回
		if (obj == null) {
			Debug.Log ("未找到指定的弹出框对象:" + name);
			return null;
		}

		// Naming the clone after the request, without the "(Clone)" suffix, lets getObjByName find
		// it next time and lets panelPopDirections and setAsFirstSibling match it.
		obj.name = name;
		// With worldPositionStays false the prefab keeps its local layout under this object.
		// SetParent appends it as the last child.
		obj.transform.SetParent (this.transform,false);
		this.setAsFirstSibling (obj);

		return obj;
	}

	/// <summary>
	/// Moves obj into the sibling slot that the named panel holds; getObjByName may first
	/// instantiate that panel.
	/// </summary>
	public void setSiblingIndex(GameObject obj, string name){
		GameObject panel = getObjByName (name);
		if (panel != null) {
			obj.transform.SetSiblingIndex (panel.transform.GetSiblingIndex ());
		}
	}

	/// <summary>
	/// Index 1 is the slot just above the mask at index 0. The four listed names, including
	/// lower-case loading, keep the last-child slot they got from SetParent.
	/// </summary>
	public void setAsFirstSibling(GameObject obj){
		if (!obj.name.Equals ("StorePanel") &&
		    !obj.name.Equals ("InputPanel") &&
		    !obj.name.Equals ("loading") &&
		    !obj.name.Equals ("TipPanel")) {
			//此处为1因为弹出框在mask的下一层
			obj.transform.SetSiblingIndex (1);
		}
	}


	private void showObj(bool modal, string name, params object[] param)
	{
		// A non-modal show replaces the top panel. That panel is closed first, and this call is
		// retried as modal in its close callback so the retry does not close again.
		if(this.showObjs.Count > 0 && !modal){
			this.hideCurrent(()=>{
				this.showObj(true, name, param);
			});
			return;
		}

		GameObject obj = getObjByName (name);

		//已显示则出栈
		if (this.showObjs.Contains(obj)) {
			//将该对象及上面的对象弹出
			List<GameObject> objs = new List<GameObject> ();
			// Pops down to obj and pushes the popped entries back in their old order, so obj is
			// lifted out from lower in the stack. For example, bottom-to-top [A,B,C] showing B
			// gives [A,C] here and [A,C,B] after the push below.
			while (showObjs.Count > 0) {
				GameObject curObj = showObjs.Pop ();
				if (curObj != obj) {
					objs.Add (curObj);
				} else {
					for(int i = objs.Count - 1; i >= 0; i--){
						showObjs.Push (objs[i]);
					}
					break;
				}
			}
		}
		//当前弹框推入当前状态栈, 对象显示
		showObjs.Push (obj);

		// A null panel has still been pushed; hideCurrent later pops it with no animation.
		if (obj != null) {
			// LoadingPanel opens without the pop sound.
			if(!name.Equals("LoadingPanel")){
				HnAudioPlayer.instance.playPopWindow ();
			}
			obj.SetActive (true);

			//判定弹出方式
			PopDirection direction = defaultPopDirection;
			if(panelPopDirections.ContainsKey(name)){
				direction = panelPopDirections[name];
			}

			switch (direction) {
				case PopDirection.Left:
					Vector3 leftPos = obj.transform.localPosition;
					// Starts the panel just past the canvas's left edge. For a 1280-wide canvas
					// and a 600-wide panel, x = -640 - 300 = -940; it then slides to 0 over 0.8s
					// with an overshoot.
					leftPos.x = -(obj.transform.root.GetComponent<Canvas>().transform as RectTransform).sizeDelta.x/2f - (obj.transform as RectTransform).sizeDelta.x/2f;
					obj.transform.localPosition = leftPos;
					// Cancelling any running tween on the panel, such as its close tween, keeps
					// that tween's completion callback from deactivating the reopened panel.
					LeanTween.cancel (obj);
					LeanTween.moveLocalX(obj,0,0.8f).setEase(LeanTweenType.easeOutBack);
					break;
				case PopDirection.Center:
					// Scale is set back to 0.6 each time, and the panel grows to full size in
					// 0.3s.
					obj.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
					LeanTween.cancel (obj);
					LeanTween.scale(obj.GetComponent<RectTransform>(),new Vector3(1f,1f,1f),0.3f).setEase(LeanTweenType.easeOutBack);
					break;
			}

			// Puts the panel on top so that showMask can place the mask directly under it at
			// childCount - 2.
			obj.transform.SetAsLastSibling ();


			// Passes param to the panel's script. Entries are cast without checks, so callers must
			// pass the types and counts each case reads; for example, SupplyPanel needs an int and
			// then a bool.
			switch (name) {
			case "PlayPanel":
				if(param == null || param.Length == 0){
					obj.GetComponent<PlayPanelScript>().show(false);
				}else{
					obj.GetComponent<PlayPanelScript>().show((bool)param[0]);
				}
				break;
			case "BuyPowerPanel":
				if(param == null || param.Length == 0){
					obj.GetComponent<BuyPowerPanelScript>().show(false);
				}else{
					obj.GetComponent<BuyPowerPanelScript>().show((bool)param[0]);
				}
				break;
			case "StructPanel":
				obj.GetComponent<StructControlScript>().getSlider();
				obj.GetComponent<StructControlScript>().show();
				break;
			case "VIPPanel":
				obj.GetComponent<VIPPanelScript>().show();
				break;
			case "SupplyPanel":
				if(param == null || param.Length == 0){
					obj.GetComponent<SupplyPanelScript>().show(0,false);
				}else{
					obj.GetComponent<SupplyPanelScript>().show((int)param[0],(bool)param[1]);
				}
				break;
			case "ClientPanel":
				obj.GetComponent<ClientPanelScript>().show();
				break;
			case "StorePanel":
				obj.GetComponent<StorePanelScript>().show();
				break;
			case "PropPanel":
				obj.GetComponent<PropPanelScript>().show();
				// show() always runs first; an int in param[0] is then passed to the int overload
				// as well.
				if(param != null && param.Length > 0){
					obj.GetComponent<PropPanelScript>().show((int)param[0]);
				}
				break;
			case "InputPanel":
				obj.GetComponent<InputPanelScript>().show();
				break;
			case "PausePanel":
				obj.GetComponent<PausePanelScript>().show();
				break;
			case "PetPanel":
				obj.GetComponent<PetPanelScript>().show();
				break;
			case "MailPanel":
				obj.GetComponent<MailPanelScript>().show();
				break;
			case "MailInfoPanel":
				// MailInfoPanel, RechargePanel, TipPanel, WinPanel and the two team panels index
				// param directly, so they need parameters.
				obj.GetComponent<MailInfoPanelScript>().show((MailDataManager.MailData)param[0],(System.Action)param[1],(System.Action)param[2]);
				break;
			case "FriendPanel":
				if(param == null || param.Length == 0){
					obj.GetComponent<FriendPanelScript>().show(true);
				}else{
					obj.GetComponent<FriendPanelScript>().show((bool)param[0]);
				}
				break;
			case "SignPanel":
				obj.GetComponent<SignPanelScript>().show();
				break;
			case "RechargePanel":
				obj.GetComponent<RechargePanelScript>().show((int)param[0]);
				break;
			case "TipPanel":
				obj.GetComponent<TipPanelScript>().show((string)param[0]);
				break;
			case "PowerPanel":
				obj.GetComponent<PowerPanelScript>().show();
				break;
			case "TreasurePanel2":
				obj.GetComponent<TreasurePanelScript2>().show();
				break;
			case "WinPanel":
				obj.GetComponent<WinPanelScript>().show((int)param[0]);
				break;
			case "LosePanel":
				obj.GetComponent<LosePanelScript>().show();
				break;
			case "WeekMatchPanel":
				if(param == null || param.Length == 0){
					obj.GetComponent<WeekMatchPanelScript>().show(true);
				}else{
					obj.GetComponent<WeekMatchPanelScript>().show((bool)param[0]);
				}
				break;
			case "TeamCreatePanel":
				obj.GetComponent<TeamCreatePanelScript>().show();
				break;
			case "TeamInfoPanel":
				obj.GetComponent<TeamInfoPanelScript>().show((ZDDataManager.TeamData)param[0]);
				break;
			case "TeamMembersPanel":
				obj.GetComponent<TeamMembersPanelScript>().show((ZDDataManager.TeamData)param[0]);
				break;
			case "WeekMatchRulePanel":
				obj.GetComponent<WeekMatchRuleScript>().show();
				break;
			case "PlayerInfoPanel":
				obj.GetComponent<PlayerInfoPanelScript>().show();
				break;
			case "CommonConfirmPanel":
				// Three entries give text and two actions; five add an int cast to TextAnchor and
				// one more int. Any other count activates the panel without calling its show.
				if(param.Length == 3){
					obj.GetComponent<CommonConfirmScript>().show((string)param[0],(System.Action)param[1],(System.Action)param[2]);
				}else if(param.Length == 5){
					obj.GetComponent<CommonConfirmScript>().show((string)param[0],(System.Action)param[1],(System.Action)param[2],(TextAnchor)((int)param[3]),(int)param[4]);
				}
				break;
			case "LoadingPanel":
				obj.GetComponent<LoadingPanelScript>().show();
				break;
			default :
				break;
			}
		}
	}

	/// <summary>
	/// Holds the running mask fade-out from Start or hideMask. It is non-null only until that fade
	/// completes or showMask cancels it.
	/// </summary>
	private LTDescr ltDesc;

	/// <summary>
	/// 显示mask遮罩
	/// </summary>
	public void showMask(){
		// A pending ltDesc means a fade-out is still running. It is cancelled so its completion
		// callback cannot deactivate the mask after a new panel has opened. The null reset keeps a
		// later show from taking this path again.
		if (this.mask.gameObject.activeSelf == false ||  ltDesc != null) {
			LeanTween.cancel (mask.gameObject);
			mask.gameObject.SetActive (true);
			ltDesc = null;
			// 0.75 is the dimmed alpha; the completion callback only logs.
			LeanTween.alpha (mask.rectTransform, 0.75f, 0.3f).setOnComplete (() => {
				Debug.Log("showed mask cur alpha:" + mask.color.a);
			});
		}
		// Second-to-last slot: when showObj has just made the panel the last child, the mask lands
		// directly under it.
		mask.rectTransform.SetSiblingIndex (mask.transform.parent.childCount - 2);
	}

	/// <summary>
	/// 隐藏mask遮罩
	/// </summary>
	public void hideMask(){
		// Only an empty stack fades the mask out; the 0.3s delay lets the 0.3s close tween finish
		// first.
		if ( showObjs.Count == 0) {
			LeanTween.cancel(mask.gameObject);
			ltDesc = LeanTween.alpha (mask.rectTransform, 0f, 0.3f).setDelay(0.3f).setOnComplete (() => {
				ltDesc = null;
				mask.gameObject.SetActive (false);
				// Back to index 0, below the index-1 slot that initObj gives new panels.
				mask.rectTransform.SetAsFirstSibling ();
			});
		} else {
			// With panels left, the mask moves into the sibling slot held by the panel now on top
			// of the stack.
			mask.rectTransform.SetSiblingIndex (showObjs.Peek ().transform.GetSiblingIndex ());
		}
	}
}
