/*
 * Fills a team detail popup from a ZDDataManager.TeamData handed to show, and switches its
 * controls between three layouts: the viewer's own team seen as leader, own team seen as member,
 * and someone else's team. show stores the data and calls init. Each successful server callback
 * for rename, password change, upgrade, join or leave first updates the stored data or shared Game
 * state and then calls init again, so the panel redraws from that state. Week and season score or
 * rank come from ZDDataManager's ranking lists when the team data carries -1 for them. Status
 * messages go through ShowTip's tweened Tips label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

public class TeamInfoPanelScript : MonoBehaviour
{
	/// <summary>
	/// Team being displayed; null until show is called, and set back to null after a successful
	/// disband.
	/// </summary>
	private ZDDataManager.TeamData teamData = null;

	/// <summary>
	/// Resting local position of the Tips label, captured in Start so each ShowTip can put the
	/// label back there before tweening it upward again.
	/// </summary>
	private Vector3 tipPos = Vector3.zero;
	private EditFieldScript nameEdit;
	private EditFieldScript pswEdit;

	void Awake ()
	{
		// Looked up in Awake so Start can register save callbacks on them and init can write their
		// values.
		nameEdit = transform.FindChild ("NameField").GetComponent<EditFieldScript> ();
		pswEdit = transform.FindChild ("PswField").GetComponent<EditFieldScript> ();
	}

	// Use this for initialization
	public void Start ()
	{
		Transform objTip = transform.FindChild ("Tips");
		tipPos = objTip.localPosition;
		// Zero X and Y scale keeps the tip invisible until ShowTip scales it back to 1.
		objTip.transform.localScale = new Vector3 (0, 0, 1);

		nameEdit.registerSave (onNameSave);
		pswEdit.registerSave (onPasswordSave);
	}


	// 屏幕弹出提示，参数,要显示文字类容，弹出后隐藏，显示持续时间
	public void ShowTip (string content, float time, Color color)
	{
		Text txtTip = transform.FindChild ("Tips").GetComponent<Text> ();
		// Cancelling running tweens first keeps a pending fade-out callback from an earlier tip
		// from hiding the new text midway.
		LeanTween.cancel (txtTip.gameObject);
		txtTip.text = content;
		txtTip.transform.localPosition = tipPos;

		//先渐现和弹出
		txtTip.CrossFadeAlpha (1.0f, 0.2f, true);
		// Fade-in and scale-up take 0.2 s while the upward move to local Y 60 runs for time
		// seconds; its completion callback fades and shrinks the tip over another 0.2 s, so time
		// 1.0 keeps it visible for about 1.2 s.
		LeanTween.scale (txtTip.gameObject, new Vector3 (1, 1, 1), 0.2f);

		//停留一段时间
		LeanTween.moveLocalY (txtTip.gameObject, 60, time).setOnComplete (() => {
			//渐隐和收缩
			txtTip.CrossFadeAlpha (0.0f, 0.2f, true);
			LeanTween.scale (txtTip.gameObject, new Vector3 (0, 0, 1), 0.2f);
		});
	}

	/// <summary>
	/// teamData must not be null, because init reads its fields straight away.
	/// </summary>
	public void show (ZDDataManager.TeamData teamData)
	{
		this.teamData = teamData;

		init ();
	}

	public void hide ()
	{
		// WeekMatchPanelScript is shown again, with false, only from the callback given to
		// hideCurrent.
		GameObject.Find ("PopupPanel").GetComponent<PopUpPanelScript> ().hideCurrent (() => {
			FindObjectOfType<WeekMatchPanelScript>().show(false);	
		});
	}

	/// <summary>
	/// Type 0 searches weekTeamID and reads weekList, type 1 searches seasonTeamID and reads
	/// seasonList, at the same index in both. The ID list and the score list must therefore stay
	/// aligned. Any other type, or an ID not in the list, gives "--".
	/// </summary>
	private string getScoreByTeamID (string teamID, int type = 0)
	{
		string result = "--";
		int index = -1;
		switch (type) {
		case 0:
			index = ZDDataManager.weekTeamID.IndexOf (teamID);
			if (index >= 0) {
				result = ZDDataManager.weekList [index].weekScore.ToString ();
			}
			break;
		case 1: 
			index = ZDDataManager.seasonTeamID.IndexOf (teamID);
			if (index >= 0) {
				result = ZDDataManager.seasonList [index].seasonScore.ToString ();
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// The rank is the list position plus one, so a team at index 0 shows "1"; an absent team or an
	/// unknown type shows "--".
	/// </summary>
	private string getNumByTeamID (string teamID, int type = 0)
	{
		string result = "--";
		int index = -1;
		switch (type) {
		case 0:
			index = ZDDataManager.weekTeamID.IndexOf (teamID);
			break;
		case 1: 
			index = ZDDataManager.seasonTeamID.IndexOf (teamID);
			break;
		}
		if (index >= 0) {
			result = (index+1).ToString ();
		}

		return result;
	}


	private void init ()
	{
		nameEdit.Value = teamData.name;
		transform.FindChild ("txtID").GetComponent<Text> ().text = teamData.teamID;
		transform.FindChild ("txtName").GetComponent<Text> ().text = teamData.name;
		transform.FindChild ("txtLeader").GetComponent<Text> ().text = teamData.leaderName;//领队
		transform.FindChild ("txtLevel").GetComponent<Text> ().text = getTypeByLevel (teamData.level);
		// Shows current and maximum members; level 1 with 7 members reads "7/10", and a level
		// outside 0 to 3 gives "7/0".
		transform.FindChild ("txtPlayer").GetComponent<Text> ().text = teamData.count.ToString () + "/" + getMaxPlayerByLevel (teamData.level);
		// A value of -1 means the team data carries no score or rank of its own, so the
		// ranking-list lookup supplies it.
		transform.FindChild ("txtSeasonScore").GetComponent<Text> ().text = teamData.seasonScore == -1 ? getScoreByTeamID (teamData.teamID, 1) : teamData.seasonScore.ToString ();
		transform.FindChild ("txtSeasonNum").GetComponent<Text> ().text = teamData.seasonNum == -1 ? getNumByTeamID (teamData.teamID, 1) : teamData.seasonNum.ToString ();
		transform.FindChild ("txtWeekScore").GetComponent<Text> ().text = teamData.weekScore == -1 ? getScoreByTeamID (teamData.teamID) : teamData.weekScore.ToString ();
		transform.FindChild ("txtWeekNum").GetComponent<Text> ().text = teamData.weekNum == -1 ? getNumByTeamID (teamData.teamID) : teamData.weekNum.ToString ();

		// The share panel starts hidden and is re-enabled only in the leader branch when
		// wxPluginObj is non-null.
		transform.FindChild ("SharePanel").gameObject.SetActive (false);

		// The team is the viewer's own when its ID equals Game.Instance.zdid; inside that, the
		// viewer is leader when leaderPID equals Game.Instance.pid.
		if (teamData.teamID == Game.Instance.zdid) {
			transform.FindChild ("inputPassword").gameObject.SetActive (false);
			transform.FindChild ("Button").gameObject.SetActive (false);
			transform.FindChild ("ButtonMembers").gameObject.SetActive (true);

			if (teamData.leaderPID == Game.Instance.pid) {
				// Level 3 is the highest level getTypeByLevel and getMaxPlayerByLevel cover, so at
				// or above it the upgrade button is hidden and made non-interactive.
				bool max = teamData.level >= 3;
				var btnUpgrade = transform.FindChild ("ButtonUpgrade").GetComponent<Button> ();
				btnUpgrade.gameObject.SetActive (!max);
				btnUpgrade.enabled = btnUpgrade.interactable = !max;
				// The leader swaps the static txtName label for editable name and password fields
				// and gets disband instead of leave.
				pswEdit.Value = teamData.psw;
				nameEdit.gameObject.SetActive (true);
				pswEdit.gameObject.SetActive (true);
				transform.FindChild ("lblPsw").gameObject.SetActive (true);
				transform.FindChild ("txtName").gameObject.SetActive (false);

				transform.FindChild ("ButtonDisband").gameObject.SetActive (true);
				transform.FindChild ("ButtonLeave").gameObject.SetActive (false);

				if (AndroidPluginManager.Instance.wxPluginObj != null) {
					transform.FindChild ("SharePanel").gameObject.SetActive (true);
				}
			} else {
				nameEdit.gameObject.SetActive (false);
				pswEdit.gameObject.SetActive (false);
				transform.FindChild ("lblPsw").gameObject.SetActive (false);
				transform.FindChild ("txtName").gameObject.SetActive (true);
				transform.FindChild ("ButtonDisband").gameObject.SetActive (false);
				transform.FindChild ("ButtonUpgrade").gameObject.SetActive (false);
				transform.FindChild ("ButtonLeave").gameObject.SetActive (true);
			}
				
		} else {
			// Another team's view hides every edit and management control and offers the password
			// input and join button.
			nameEdit.gameObject.SetActive (false);
			pswEdit.gameObject.SetActive (false);
			transform.FindChild ("lblPsw").gameObject.SetActive (false);
			transform.FindChild ("txtName").gameObject.SetActive (true);

			transform.FindChild ("inputPassword").gameObject.SetActive (true);
			transform.FindChild ("Button").gameObject.SetActive (true);
			transform.FindChild ("ButtonUpgrade").gameObject.SetActive (false);
			transform.FindChild ("ButtonLeave").gameObject.SetActive (false);
			transform.FindChild ("ButtonDisband").gameObject.SetActive (false);
			transform.FindChild ("ButtonMembers").gameObject.SetActive (false);
		}
		// The password input is cleared on every redraw, so a typed password does not stay visible
		// after joinTeam redraws the panel.
		transform.FindChild ("inputPassword").GetComponent<InputField> ().text = string.Empty;
	}

	private void onNameSave ()
	{
		// updateZd_s408 takes both name and password, so the rename sends the stored password
		// unchanged. Local data changes only after the server confirms.
		if (nameEdit.Value == string.Empty) {
			ShowTip ("战队名称不能为空", 1.0f, Color.red);
			return;
		}
		if (PlatformSDK.Scripts.KeywordsFilter.hasKeyword (nameEdit.Value)) {
			ShowTip ("战队名称不能使用敏感词", 1.0f, Color.red);
			return;
		}
		ZDDataManager.Instance.updateZd_s408 (nameEdit.Value, teamData.psw, (succ, info) => {
			if (succ) {
				teamData.name = nameEdit.Value;
				nameEdit.closeEdit();
				init ();
				ShowTip ("战队名称更新成功！", 1.0f, Color.red);
			} else {
				ShowTip (info, 1.0f, Color.red);
			}
		});
	}
		
	private void onPasswordSave ()
	{
		// The password change sends the stored name unchanged; unlike the rename it is not run
		// through the keyword filter.
		if (pswEdit.Value == string.Empty) {
			ShowTip ("加入密码不能为空", 1.0f, Color.red);
			return;
		}
		ZDDataManager.Instance.updateZd_s408 (teamData.name, pswEdit.Value, (succ, info) => {
			if (succ) {
				teamData.psw = pswEdit.Value;
				pswEdit.closeEdit();
				init ();
				ShowTip ("战队密码更新成功！", 1.0f, Color.red);
			} else {
				ShowTip (info, 1.0f, Color.red);
			}
		});
	}

	//根据战队等级返回战队称谓
	public static string getTypeByLevel (int level)
	{
		// Names pass through Language.getString; a level outside 0 to 3 yields an empty string.
		switch (level) {
		case 0:
			return Language.getString ("普通");
		case 1:
			return Language.getString ("青铜");
		case 2:
			return Language.getString ("白银");
		case 3:
			return Language.getString ("黄金");
		default:
			return string.Empty;
		}
	}

	//根据战队等级返回战队可以容纳的最大数量
	public static int getMaxPlayerByLevel (int level)
	{
		// A level outside 0 to 3 yields 0.
		switch (level) {
		case 0:
			return 4;
		case 1:
			return 10;
		case 2:
			return 30;
		case 3:
			return 50;
		default:
			return 0;
		}
	}

	/// <summary>
	/// 战队升一级
	/// </summary>
	public void upgradeTeamLevel ()
	{
		// At least 50 gold is checked before the request, but the 50 is deducted only after the
		// server reports success. The game is then saved and the coin text at
		// UICanvas/Top/CoinPanel/Text is updated if it exists.
		if (Game.Instance.gold.value < 50) {
			ShowTip("金币不足！", 1.0f, Color.red);
			return;
		}
		ZDDataManager.Instance.upZhandui_s403(teamData.teamID, (succ, info) => {
			if (succ) {
				ShowTip ("战队升级成功！", 1.0f, Color.red);
				// Raising the level locally lets init hide the upgrade button once level 3 is
				// reached.
				teamData.level++;
				Game.Instance.gold.change(-50);
				Game.Instance.save ();
				GameObject UICanvas = GameObject.Find ("UICanvas");
				if (UICanvas != null) {
					Transform goldText = UICanvas.transform.FindChild ("Top/CoinPanel/Text");
					if (goldText != null) {
						goldText.GetComponent<Text>().text = Game.Instance.gold.value.ToString();
					}
				}
				init ();
			} else {
				ShowTip (info, 1.0f, Color.red);
			}
		});
	}

	/// <summary>
	/// 解散战队
	/// </summary>
	public void disbandTeam ()
	{
		// The request runs only when the confirm modal's OK action fires; it sends the team ID,
		// the viewer's pid and the stored password.
		Action okFunc = () => {
			ZDDataManager.Instance.deleteZd_s409(teamData.teamID, Game.Instance.pid, teamData.psw, (succ, info) => {
				if (succ) {
					// With teamData cleared, the panel is closed through hide rather than redrawn,
					// since init would read the null data.
					teamData = null;
					Game.Instance.save ();
					hide ();
				} else {
					ShowTip (info, 1.0f, Color.red);
				}
			});
		};
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "您确定要解散战队吗？\n\n战队所有积分将被清空！", okFunc, null);
	}

	public void joinTeam ()
	{
		var passwordField = transform.FindChild ("inputPassword").GetComponent<InputField> ();
		// The true flag selects joining. On success the panel switches to ZDDataManager.myTeam
		// instead of the data it was shown with.
		ZDDataManager.Instance.joinOrLeaveZhandui_s404 (teamData.teamID, passwordField.text, (succ, info) => {
			if (succ) {
				ShowTip ("成功加入战队", 1.0f, Color.red);
				Game.Instance.save ();
				this.teamData = ZDDataManager.myTeam;
				init ();
			} else {
				ShowTip (info, 1.0f, Color.red);
			}
		}, true);
	}

	public void leaveTeam ()
	{
		Action okFunc = () => {
			// The false flag with an empty password selects leaving.
			ZDDataManager.Instance.joinOrLeaveZhandui_s404 (teamData.teamID, string.Empty, (succ, info) => {
				if (succ) {
					ShowTip ("成功退出战队", 1.0f, Color.red);
					// Setting zdid to "0" stops it from matching teamData.teamID, so the following
					// init draws the other-team layout with join controls.
					Game.Instance.zdid = "0";
					Game.Instance.save ();
					ZDDataManager.myTeam = null;
					init ();
					
				} else {
					ShowTip (info, 1.0f, Color.red);
				}
			},false);
		};
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "您确定要退出战队吗？\n\n你在战队中的所有数据将被清除！", okFunc, null);
	}

	/// <summary>
	/// 管理战队
	/// </summary>
	public void manageTeam ()
	{
		GameObject.Find ("PopupPanel").GetComponent<PopUpPanelScript> ().show ("TeamManagePanel", teamData);
	}

	public void showMember ()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("TeamMembersPanel", teamData);
	}
}
