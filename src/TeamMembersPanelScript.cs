/*
 * Lists a team's members in a scroll view and handles removing or inviting a member by posting
 * forms to Game.Instance.serverurl from coroutines. show stores the TeamData and rebuilds the
 * list: rows under Panel0/ScrollView/Content are destroyed, then one listItem instance per member
 * is stacked downward. A successful removal deletes the member from teamData.members and rebuilds.
 * A successful invite records a time in FriendDataManager's cacheInvite and re-inits that row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TeamMembersPanelScript : MonoBehaviour
{
	public GameObject listItem;

	private Vector3 tipPos = Vector3.zero;
	private ZDDataManager.TeamData teamData = null;

	// Use this for initialization
	public void Start ()
	{
		Transform objTip = transform.FindChild ("Tips");
		tipPos = objTip.localPosition;
		// A transparent colour and zero scale keep the tip hidden until ShowTip sets colour and
		// scale.
		objTip.GetComponent<Text>().color = new Color (0, 0, 0, 0);
		objTip.transform.localScale = new Vector3 (0, 0, 1);
	}

	// 屏幕弹出提示，参数,要显示文字类容，弹出后隐藏，显示持续时间
	public void ShowTip (string content, float time, Color color)
	{
		Text txtTip = transform.FindChild ("Tips").GetComponent<Text> ();
		LeanTween.cancel (txtTip.gameObject);
		txtTip.text = content;
		txtTip.color = color;
		txtTip.transform.localPosition = tipPos;

		//先渐现和弹出
		txtTip.CrossFadeAlpha (1.0f, 0.2f, true);
		LeanTween.scale (txtTip.gameObject, new Vector3 (1, 1, 1), 0.2f);

		//停留一段时间
		LeanTween.moveLocalY (txtTip.gameObject, 60, time).setOnComplete (() => {
			//渐隐和收缩
			txtTip.CrossFadeAlpha (0.0f, 0.2f, true);
			LeanTween.scale (txtTip.gameObject, new Vector3 (0, 0, 1), 0.2f);
		});
	}

	public void show (ZDDataManager.TeamData teamData)
	{
		this.teamData = teamData;
		refreshData ();
	}

	private void refreshData ()
	{
		clearItems (0);
		// Rows follow the order in which members.Values enumerates, copied into a list for
		// indexing.
		createObj (listItem, new List<ZDDataManager.TeamMember> (teamData.members.Values), 0);
	}

	private void clearItems (int index)
	{
		Transform content = this.transform.FindChild ("Panel" + index + "/ScrollView/Content");
		// Destroy is deferred to the end of the frame, so each child is detached first; without
		// that, childCount would never fall and the loop would not end.
		while (content != null && content.childCount > 0) {
			Transform tran = content.GetChild (0);
			tran.SetParent (null, false);
			Destroy (tran.gameObject);
		}
	}

	private void createObj (GameObject objPrefer, List<ZDDataManager.TeamMember> data, int index)
	{
		int count = data.Count;
		Transform content = this.transform.FindChild ("Panel" + index + "/ScrollView/Content");
		RectTransform rect = content.GetComponent<RectTransform>();
		// The content is at least as tall as its parent viewport, so short lists fill it and long
		// ones scroll. A viewport of 400 with an interval of 100 and 6 members gives 600.
		float height = Mathf.Max (content.parent.GetComponent<RectTransform>().rect.height, count * ZDMemberListItemScript.interval);
		rect.offsetMin = new Vector2 (0, -height / 2.0f);
		rect.offsetMax = new Vector2 (0, -height / 2.0f);
		rect.sizeDelta = new Vector2 (0, height);

		for(int i = 0; i < count; i ++) 
		{
			ZDDataManager.TeamMember member = data[i];
			
			GameObject item = (GameObject)Instantiate (objPrefer);
			item.name = "season_" + member.pid;
			RectTransform rectLine = item.GetComponent<RectTransform> ();
			// Row i is shifted down by i times the interval; with an interval of 100, the third
			// row (i = 2) sits 200 lower.
			rectLine.offsetMin = -i * new Vector2 (0, ZDMemberListItemScript.interval);
			rectLine.offsetMax = -i * new Vector2 (0, ZDMemberListItemScript.interval);
			item.transform.SetParent (content, false);

			// 根据item类中的init方法设置按键的事件监听
			item.GetComponent<ZDMemberListItemScript> ().init (member);
		}
	}

	public void hide ()
	{
		GameObject.Find ("PopupPanel").GetComponent<PopUpPanelScript> ().hideCurrent (null);
	}


	/// <summary>
	/// 移除成员
	/// </summary>
	public void removeMember (ZDMemberListItemScript memberItemScript)
	{
		// A missing row, missing data or empty pid aborts before any confirmation is shown.
		if (memberItemScript == null || memberItemScript.data == null || memberItemScript.data.pid == string.Empty) {
			ShowTip("请先选择要移除的成员", 1.0f, Color.red);
			return;
		}
		Action okFunc = () => {
			deleteCY_s407(teamData.teamID, memberItemScript);
		};
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "您确定要移除该队员吗？\n\n他的战队数据将被清空！", okFunc, null);
	}

	/// <summary>
	/// 添加好友
	/// </summary>
	/// <param name="memberItemScript">Member item script.</param>
	public void inviteFriend (ZDMemberListItemScript memberItemScript)
	{
		if (memberItemScript == null || memberItemScript.data == null || memberItemScript.data.pid == string.Empty) {
			ShowTip("请先选择要添加的好友", 1.0f, Color.red);
			return;
		}
		inviteFriend_s301(memberItemScript);
	}

	/// <summary>
	/// 移除成员请求 s407
	/// </summary>
	/// <param name="zdid">Zdid.</param>
	private void deleteCY_s407 (string zdid, ZDMemberListItemScript memberItemScript)
	{
		// Fields carry the action, acting pid, team ID and removed pid. c is a digest of those
		// four values concatenated in the same order.
		WWWForm form = new WWWForm ();
		form.AddField ("a", "s407");
		form.AddField ("p", Game.Instance.pid);
		form.AddField ("r", zdid);
		form.AddField ("s", memberItemScript.data.pid);
		var c = CommonUtils.md5Digest ("s407" + Game.Instance.pid + zdid + memberItemScript.data.pid);
		form.AddField ("c", c);
		StartCoroutine (deleteCY_s407_request (form, memberItemScript));
	}

	private IEnumerator deleteCY_s407_request (WWWForm form, ZDMemberListItemScript memberItemScript)
	{
		WWW w = new WWW (Game.Instance.serverurl, form);
		yield return w;
		// "1" means removed and "0" means refused; any other reply is ignored and network errors
		// are only logged.
		if (w.isDone) {
			if (w.error != null) {
				Debug.Log ("网络连接错误:" + w.error);
			} else if (w.text.Equals ("0")) {
				ShowTip("删除成员失败", 1.0f, Color.red);
			} else if (w.text.Equals ("1")) {
				Debug.Log (w.text);
				ShowTip("删除成员成功", 1.0f, Color.red);
				// The member is removed by pid from the local dictionary and the list is rebuilt.
				teamData.members.Remove(memberItemScript.data.pid);
				refreshData();
			}
		}
	}

	/// <summary>
	/// 发送邀请请求 s301
	/// </summary>
	private void inviteFriend_s301 (ZDMemberListItemScript memberItemScript)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("a", "s301");
		form.AddField ("p", Game.Instance.pid);
		form.AddField ("r", Game.Instance.pname);
		form.AddField ("s", memberItemScript.data.pid);
		// Unlike s407, the digest covers only the action and the sender's pid.
		var c = CommonUtils.md5Digest ("s301" + Game.Instance.pid);
		form.AddField ("c", c);
		StartCoroutine (inviteFriend_s301_request (form, memberItemScript));
	}

	private IEnumerator inviteFriend_s301_request (WWWForm form, ZDMemberListItemScript memberItemScript)
	{
		// The row's invite button stays disabled until the response arrives, so a second tap
		// cannot send the same invite again.
		memberItemScript.transform.Find ("btnInvite").GetComponent<Button> ().interactable = false;
		WWW w = new WWW (Game.Instance.serverurl, form);
		yield return w;
		if (w.isDone) {
			memberItemScript.transform.Find ("btnInvite").GetComponent<Button> ().interactable = true;
			if (w.error != null) {
				Debug.Log ("网络连接错误:" + w.error);
			} else if (w.text.Equals ("ERR0")) {
				Debug.Log ("数据获取发生错误");
			} else if (w.text.Length > 0) {
				// Removing an earlier entry lets Add store a fresh time for a pid that was already
				// invited.
				if (FriendDataManager.Instance.cacheInvite.ContainsKey (memberItemScript.data.pid)) {
					FriendDataManager.Instance.cacheInvite.Remove (memberItemScript.data.pid);
				}
				// Ticks count 100-nanosecond units, so dividing by 10,000,000 stores whole
				// seconds.
				FriendDataManager.Instance.cacheInvite.Add (memberItemScript.data.pid, DateTime.Now.Ticks / 10000000);
				FriendDataManager.Instance.save ();
				// The row is re-initialised with the same data after the invite cache changes.
				memberItemScript.init (memberItemScript.data);
				ShowTip ("成功发送邀请\n等待对方接受吧", 1.0f, Color.red);
			}
		}
	}
}
