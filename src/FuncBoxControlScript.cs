/*
 * Lays out the main screen's function buttons and routes taps on them to popups.
 * initWithPanelIndex builds a seven-entry "1"/"0" visibility array from Game.Instance state, and
 * ShowFunc pairs it with button names and sides, numbers the visible buttons per column and has
 * changePos place them. Most openers check Game.Instance.isonline first and show an offline tip
 * instead. ReSelectPanel writes MainScript statics before rebuilding, because ShowCommonPanel,
 * ShowZDInfo and ShowWeekMatchInfo read MainScript.panelIndex rather than the argument.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
/// <summary>
/// BoxControlScript
/// </summary>
public class FuncBoxControlScript : MonoBehaviour
{
	/// <summary>
	/// panelIndex 优先级最高 其次是special
	/// </summary>
	/// <param name="panelIndex"></param>
	public void initWithPanelIndex(int panelIndex)
	{
		// Indexes below 21 get computed buttons; 21 and above hide all seven.
		if (panelIndex < 21)
		{
			CheckEmail();
			// Positions follow the name order in ShowFunc; mail, friend and week match start
			// visible.
			string[] shows = { "1", "1", "0", "0", "0", "0", "1" };
			// The raw string is the flag; ShowFunc only treats "1" as visible.
			shows[2] = Game.Instance.firstRecharge;
			// A todaygift of "0" shows ActivityRecharge1, any other non-null value shows
			// ActivityRecharge, and null shows neither.
			if (Game.Instance.todaygift != null)
			{
				if (Game.Instance.todaygift.Equals("0"))
				{
					shows[4] = "1";
				}
				else
				{
					shows[3] = "1";
				}
			}
			if (Game.Instance.qdIndex != -1)
			{
				shows[5] = "1";
			}
			ShowFunc(shows);
		}
		else
		{
			ShowFunc(new string[] { "0", "0", "0", "0", "0", "0", "0" });
		}
		ShowCommonPanel();
		ShowZDInfo();
		ShowWeekMatchInfo();
	}

	public void ShowOffLineTip()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("TipPanel", new object[] { "此功能需要联网才能使用！" });
	}

	public void ShowFunc(string[] serverShowList)
	{
		string[] list = { "MailBox", "Friend", "FirRecharge", "ActivityRecharge", "ActivityRecharge1", "Sign", "WeekMatch" };
		// 1 puts a button in the left column, -1 in the right.
		int[] leftRight = { 1, 1, -1, -1, -1, -1, 1 };

		ArrayList arr = new ArrayList();

		for (int i = 0; i < list.Length; i++)
		{
			arr.Add(new FuncItem(list[i], leftRight[i], serverShowList[i]));
		}
		// Each column counts from 0 over visible items only, so there are no gaps. For shows
		// {1,0,1,0,0,1,1}: MailBox left 0, WeekMatch left 1, FirRecharge right 0, Sign right 1.
		int leftIndex = 0;
		int rightIndex = 0;
		for (int j = 0; j < arr.Count; j++)
		{
			FuncItem f = (FuncItem)arr[j];
			if (f.show.Equals("1"))
			{
				if (f.isleft == 1)
				{
					f.index = leftIndex;
					leftIndex++;
				}
				else
				{
					f.index = rightIndex;
					rightIndex++;
				}
			}
			// Called for every item, so hidden ones are deactivated too.
			changePos(f);
		}
	}

	public void CheckSignPanel()
	{
		// Pops up only when online, a sign index exists, the reward text is non-blank and
		// MainScript has not flagged the panel as shown, after a one-second delay.
		if (Game.Instance.isonline && Game.Instance.qdIndex != -1 && Game.Instance.qdjianli != null && !Game.Instance.qdjianli.Trim().Equals(string.Empty)&&!MainScript.instance.isSignShow)
		{
			LeanTween.delayedCall(1f, () =>
			{
				GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("SignPanel");
			});
		}
	}

	/// <summary>
	/// 主界面显示签到信息
	/// </summary>
	public void ShowSignPanel()
	{
		if (Game.Instance.isonline)
		{
			if (Game.Instance.qdIndex != -1)
			{
				GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("SignPanel");
			}
		}
		else
		{
			ShowOffLineTip();
		}
	}

	/// <summary>
	/// 充值类型
	/// </summary>
	/// <param name="type"></param>
	public void ShowGetPropPanel(int type)
	{
		if (!Game.Instance.isonline)
		{
			ShowOffLineTip();
			return;
		}
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("RechargePanel", new object[] { type });
	}


	public void BackToCommonPanel()//返回常规活动选择界面
	{
		HnAudioPlayer.instance.playSoundBtnClick();
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("WeekMatchPanel");
		// Restores the level index before ReSelectPanel(1) rebuilds level data.
		MainScript.curLevelIndex.value = Game.Instance.curLevel.value;
		ReSelectPanel(1);
	}

	public void ReSelectPanel(int panelIndex)
	{
		// These statics must be set before initLevelData and initWithPanelIndex, which read them.
		MainScript.isWeekMatch = false;
		MainScript.panelIndex = panelIndex;
		MainScript.instance.initLevelData();
		initWithPanelIndex(panelIndex);
	}

	public void initSpecialPanel(int index)
	{
		// Moves the floor's Activity node under this object; ResetSpecialPanel hands it to another
		// holder.
		GameObject.Find("ScrollRect").transform.Find("Panel/floor" + index + "/Activity").SetParent(transform, false);
	}
	/// <summary>
	/// ResetSpecialPanel
	/// </summary>
	public void ResetSpecialPanel(Transform holdTrans, bool isShow = false)
	{
		// Nothing happens if no Activity child is attached.
		Transform _trans = transform.FindChild("Activity");
		if (_trans)
		{
			_trans.gameObject.SetActive(isShow);
			_trans.SetParent(holdTrans, false);
		}
	}
	/// <summary>
	/// 显示通用活动
	/// </summary>
	public void ShowCommonPanel()
	{
		transform.FindChild("CommonActivity").gameObject.SetActive(MainScript.panelIndex > 20);
	}

	/// <summary>
	/// 显示圈地 周赛信息
	/// </summary>
	public void ShowZDInfo()
	{
		Transform trans = transform.FindChild("ZDInfo");
		if (ZDDataManager.myTeam != null)
		{
			trans.FindChild("fenshu").GetComponent<Text>().text = ZDDataManager.myTeam.weekScore.ToString();
			// A weekNum of -1 or less leaves the rank blank.
			trans.FindChild("pm").GetComponent<Text>().text = ZDDataManager.myTeam.weekNum <= -1 ? string.Empty : ZDDataManager.myTeam.weekNum.ToString();
		}
		// Shown only for panel 21, even when myTeam is null and the texts stay stale.
		trans.gameObject.SetActive(MainScript.panelIndex == 21);
	}

	public void ShowWeekMatchInfo()
	{
		Transform trans = transform.FindChild("WeekMatchInfo");
		if (ZDDataManager.myTeam != null)
		{
			trans.FindChild("bg/Text").GetComponent<Text>().text = "第" + ZDDataManager.matchNum.ToString() + "期周赛";
		}
		trans.gameObject.SetActive(MainScript.panelIndex == 21);
	}

	/// <summary>
	/// ShowMail
	/// </summary>
	public void ShowMail()
	{
		if (Game.Instance.isonline == false)
		{
			ShowOffLineTip();
			return;
		}
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("MailPanel");
	}
	/// <summary>
	/// ShowFriend
	/// </summary>
	public void ShowFriend()
	{
		if (!Game.Instance.isonline)
		{
			ShowOffLineTip();
			return;
		}
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("FriendPanel");
	}
	/// <summary>
	/// 邮件检查
	/// </summary>
	public void CheckEmail()
	{
		if (MailDataManager.Instance.mails != null)
		{
			// With a null mail list the tips marker keeps its current state.
			transform.FindChild("MailBox/tips").gameObject.SetActive(MailDataManager.Instance.mails.Count > 0);
		}
	}
	/// <summary>
	/// 新邮件
	/// </summary>
	public void GetNewEmail()
	{
		transform.FindChild("MailBox/tips").gameObject.SetActive(true);
	}

	public void ShowWeekMatch()
	{
		if (!Game.Instance.isonline)
		{
			ShowOffLineTip();
			return;
		}
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("WeekMatchPanel");
	}

	private void changePos(FuncItem f)
	{
		Transform trans = transform.FindChild(f.name);
		bool show = f.show.Equals("1");
		trans.gameObject.SetActive(show);
		if (show)
		{
			// Both corners are set to the same point, then sizeDelta gives 139x139. A left item
			// with index 2 sits at (80, -190 - 260) = (80, -450); right items use x -90.
			float gap = 130;
			float size = 139;
			float xx = 80;
			if (f.isleft == -1)
			{
				xx = -90;
			}
			Vector2 center = new Vector2(xx, -190);
			RectTransform rect = trans.GetComponent<RectTransform>();
			rect.offsetMin = center - new Vector2(0, gap * f.index);
			rect.offsetMax = center - new Vector2(0, gap * f.index);
			rect.sizeDelta = new Vector2(size, size);
		}
	}
}
