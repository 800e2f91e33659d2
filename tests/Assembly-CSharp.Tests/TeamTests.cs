/*
 * Drives the team and weekly match screens through Play.Do scripts of click, type and wait steps
 * on scene paths, against a server started from seed data. It checks panel text, ZDDataManager
 * state and the saved zdid. Most tests begin with OpenWeekMatch, which starts as a chosen player
 * with a chosen amount of gold and waits for the weekly ranking. Server replies land after the
 * click returns, so results are polled with Play.Until or Wait. A few tests call
 * ZDDataManager.parseData or the panels directly to pin down the parsing and button rules.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The team and weekly match jobs from the start, and the rules they rest on.</summary>
public class TeamTests
{
	/// <summary>
	/// These are scene path prefixes, and Members points at the member list rows, which are named
	/// season_ plus a player id.
	/// </summary>
	const string P = "PopupCanvas/PopupPanel/";
	const string WM = P + "WeekMatchPanel/";
	const string Info = P + "TeamInfoPanel/";
	const string Members = P + "TeamMembersPanel/Panel0/ScrollView/Content/";

	/// <summary>Starts as the given player (a seeded one, or the new player) and opens the weekly match panel.</summary>
	static void OpenWeekMatch(string pid = null, int gold = 500)
	{
		Play.StartWithPet(g =>
		{
			if (pid != null) g.pid = pid;
			g.gold.value = gold;
		});
		Play.Do("click UICanvas/FuncBox/WeekMatch");
		// Ranking rows are named week_ plus the leader's pid, so this row appearing means the
		// weekly reply has been shown.
		Assert.True(Play.Until(() => Play.Active(WM + "Panel1/ScrollView/Content/week_20160001")));
	}

	static void Wait(string path, string text)
	{
		Assert.True(Play.Until(() => Play.Text(path) == text), path + " is " + Play.Text(path));
	}

	[Fact]
	public void WeekMatchPanelShowsRankingsStatusTitleAndTime()
	{
		OpenWeekMatch();
		Assert.Equal("12期周赛", Play.Text(WM + "title/Text"));
		Assert.Equal("战队积分：6300", Play.Text(WM + "Panel1/ScrollView/Content/week_20160001/Score"));
		Assert.Equal("3", Play.Text(WM + "Panel1/ScrollView/Content/week_20160006/Num"));
		Assert.Matches("^20[0-9]{2}/[0-9]{2}/[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}$", Play.Text(WM + "Info/Time"));
		// With no team, BtnZD is offered and BtnGoMatch is hidden, and Btn0 swaps to the season
		// list in Panel0.
		Assert.True(Play.Active(WM + "BtnZD"));
		Assert.False(Play.Active(WM + "BtnGoMatch"));
		Play.Do("click " + WM + "Btn0");
		Assert.Equal("战队积分：800", Play.Text(WM + "Panel0/ScrollView/Content/season_20160006/Score"));
		Assert.False(Play.Active(WM + "Panel1"));
	}

	[Fact]
	public void SearchListsTheTeamsFound()
	{
		OpenWeekMatch();
		Play.Do("type " + WM + "txtSearchPid 星星", "click " + WM + "BtnSearch");
		Assert.True(Play.Until(() => Play.Active(WM + "Panel2")));
		Assert.Equal("星星之火", Play.Text(WM + "Panel2/ScrollView/Content/ZDMatchListItem(Clone)/Name"));
		// Exactly one row is built for the one matching team.
		Assert.Single(GameObject.Find(WM + "Panel2/ScrollView/Content").transform.Cast<Transform>());
	}

	[Fact]
	public void TeamDetailsShowTheTeamAndItsRanks()
	{
		OpenWeekMatch();
		Play.Do("click " + WM + "Panel1/ScrollView/Content/week_20160004", "wait 0.5");
		Assert.Equal("100002", Play.Text(Info + "txtID"));
		Assert.Equal("静香", Play.Text(Info + "txtLeader"));
		// The second number of txtPlayer grows with the team level: it is 2/4 here and 2/10 after
		// the upgrade in UpgradeNeedsFiftyGold.
		Assert.Equal("2/4", Play.Text(Info + "txtPlayer"));
		Assert.Equal("3100", Play.Text(Info + "txtSeasonScore"));
		Assert.Equal("2", Play.Text(Info + "txtSeasonNum"));
		Assert.Equal("2", Play.Text(Info + "txtWeekNum"));
	}

	[Fact]
	public void CreatingATeamChecksTheNameAndMakesThePlayerLeader()
	{
		OpenWeekMatch();
		Play.Do("click " + WM + "BtnZD", "wait 0.5");
		Assert.Equal("玩家10000001战队", GameObject.Find(P + "TeamCreatePanel/inputName").GetComponent<InputField>().text);
		// Empty and sensitive names are refused with a tip before any team exists, so zdid stays
		// 0.
		Play.Do("type " + P + "TeamCreatePanel/inputName", "click " + P + "TeamCreatePanel/BtnOK");
		Assert.Equal("战队名称不能为空", Play.Text(P + "TeamCreatePanel/Tips"));
		Play.Do("type " + P + "TeamCreatePanel/inputName 官方战队", "click " + P + "TeamCreatePanel/BtnOK", "wait 0.5");
		Assert.Equal("战队名称不能使用敏感词", Play.Text(P + "TeamCreatePanel/Tips"));
		Assert.Equal("0", Game.Instance.zdid);

		Play.Do("type " + P + "TeamCreatePanel/inputName 萌萌哒", "click " + P + "TeamCreatePanel/BtnOK");
		Assert.True(Play.Until(() => Play.Active(WM + "BtnMyTeam")));
		Play.Do("wait 0.5", "click " + WM + "BtnMyTeam", "wait 0.5");
		Assert.Equal("萌萌哒", Play.Text(Info + "NameField/ShowPanel/Text"));
		Assert.True(Play.Active(Info + "ButtonDisband"));
		// A valid name makes the player leader, shown by ButtonDisband, and the saved zdid matches
		// the new team id.
		Assert.Equal(ZDDataManager.myTeam.teamID, Fresh.Saved().zdid);
	}

	[Fact]
	public void JoiningTakesThePassword()
	{
		OpenWeekMatch();
		Play.Do("click " + WM + "Panel1/ScrollView/Content/week_20160004", "wait 0.5");
		// Password 1234 joins team 100002: the count goes from 2/4 to 3/4, Leave is offered and
		// zdid is saved.
		Play.Do("type " + Info + "inputPassword 1234", "click " + Info + "Button");
		Wait(Info + "Tips", "成功加入战队");
		Assert.Equal("3/4", Play.Text(Info + "txtPlayer"));
		Assert.True(Play.Active(Info + "ButtonLeave"));
		Assert.Equal("100002", Fresh.Saved().zdid);
	}

	[Fact]
	public void LeavingClearsTheTeam()
	{
		OpenWeekMatch("20160005");
		// Leaving goes through the shared confirm panel, and afterward only the join Button shows
		// and the saved zdid is 0.
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5", "click " + Info + "ButtonLeave", "wait 0.5", "click " + P + "CommonConfirmPanel/BtnOK");
		Wait(Info + "Tips", "成功退出战队");
		Assert.True(Play.Active(Info + "Button"));
		Assert.Null(ZDDataManager.myTeam);
		Assert.Equal("0", Fresh.Saved().zdid);
	}

	[Fact]
	public void DisbandingClearsTheTeamAndReturnsToTheMatchPanel()
	{
		OpenWeekMatch("20160006");
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5", "click " + Info + "ButtonDisband", "wait 0.5");
		// Disbanding asks for confirmation, then returns the panel to its create-team state.
		Assert.StartsWith("您确定要解散战队吗？", Play.Text(P + "CommonConfirmPanel/Text"));
		Play.Do("click " + P + "CommonConfirmPanel/BtnOK");
		Assert.True(Play.Until(() => Play.Active(WM + "BtnZD")));
		Assert.Equal("0", Fresh.Saved().zdid);
	}

	[Fact]
	public void UpgradeNeedsFiftyGold()
	{
		OpenWeekMatch("20160004", 99);
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5", "click " + Info + "ButtonUpgrade");
		// Taking the 50 upgrade cost from 99 gold leaves 49, and the level text becomes 青铜.
		Wait(Info + "txtLevel", "青铜");
		Assert.Equal("2/10", Play.Text(Info + "txtPlayer"));
		Assert.Equal("49", Play.Text("UICanvas/Top/CoinPanel/Text"));

		// With 49 gold the second upgrade is refused, and both the level and the saved gold are
		// unchanged.
		Play.Do("click " + Info + "ButtonUpgrade", "wait 0.5");
		Assert.Equal("金币不足！", Play.Text(Info + "Tips"));
		Assert.Equal("青铜", Play.Text(Info + "txtLevel"));
		Assert.Equal(49, Fresh.Saved().gold.value);
	}

	[Fact]
	public void LeaderRenamesAndChangesThePassword()
	{
		OpenWeekMatch("20160004");
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5", "click " + Info + "NameField/ShowPanel/BtnEdit");
		// Saving the new name closes the edit field, and the password edit then updates
		// myTeam.psw.
		Play.Do("type " + Info + "NameField/EditPanel/InputField 静香队", "click " + Info + "NameField/EditPanel/Button");
		Wait(Info + "Tips", "战队名称更新成功！");
		Assert.Equal("静香队", Play.Text(Info + "NameField/ShowPanel/Text"));
		Assert.False(Play.Active(Info + "NameField/EditPanel"));

		Play.Do("click " + Info + "PswField/ShowPanel/BtnEdit", "type " + Info + "PswField/EditPanel/InputField 8888", "click " + Info + "PswField/EditPanel/Button");
		Wait(Info + "Tips", "战队密码更新成功！");
		Assert.Equal("8888", ZDDataManager.myTeam.psw);
	}

	[Fact]
	public void MembersAreInvitedAsFriendsOrRemoved()
	{
		OpenWeekMatch("20160004");
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5", "click " + Info + "ButtonMembers", "wait 0.5");
		Assert.Equal("大雄", Play.Text(Members + "season_20160005/Name"));
		// The player's own row has no invite button, and inviting hides the button on the invited
		// row.
		Assert.False(Play.Active(Members + "season_20160004/btnInvite"));
		Play.Do("click " + Members + "season_20160005/btnInvite");
		Wait(P + "TeamMembersPanel/Tips", "成功发送邀请\n等待对方接受吧");
		Assert.False(Play.Active(Members + "season_20160005/btnInvite"));

		// Deleting needs the confirm panel, and the removed row goes while the leader's own row
		// stays.
		Play.Do("click " + Members + "season_20160005/btnDelete", "wait 0.5", "click " + P + "CommonConfirmPanel/BtnOK");
		Wait(P + "TeamMembersPanel/Tips", "删除成员成功");
		Play.Do("wait 0.1");
		Assert.False(Play.Active(Members + "season_20160005"));
		Assert.True(Play.Active(Members + "season_20160004"));
	}

	[Fact]
	public void OwnTeamFromARankingRowIsTheLeadersFullTeam()
	{
		OpenWeekMatch("20160004");
		// Reaching one's own team from a ranking row still gives the leader's view, with the
		// password shown and the name editable.
		Play.Do("click " + WM + "Panel1/ScrollView/Content/week_20160004", "wait 0.5", "click " + Info + "NameField/ShowPanel/BtnEdit");
		Assert.Equal("1234", Play.Text(Info + "PswField/ShowPanel/Text"));
		Play.Do("type " + Info + "NameField/EditPanel/InputField 静香队", "click " + Info + "NameField/EditPanel/Button");
		Wait(Info + "Tips", "战队名称更新成功！");
		// The raw s401 reply for the leader carries the new name and password, which shows the
		// rename reached the server.
		Assert.Matches("^100002,静香队,.*,2,1234,", MailFriendTests.Ask("a=s401&p=20160004"));
		Play.Do("click " + Info + "ButtonMembers", "wait 0.5");
		Assert.True(Play.Active(Members + "season_20160005"));
	}

	[Fact]
	public void AMemberRemovedByTheLeaderHasNoTeam()
	{
		OpenWeekMatch("20160005");
		// The removal is made directly on the server with s407, and reopening the panel is what
		// clears myTeam and the saved zdid.
		Assert.Equal("1", MailFriendTests.Ask("a=s407&p=20160004&r=100002&s=20160005"));
		Play.Do("click " + WM + "BtnClose", "wait 0.5", "click UICanvas/FuncBox/WeekMatch");
		Assert.True(Play.Until(() => Play.Active(WM + "BtnZD")));
		Assert.Null(ZDDataManager.myTeam);
		Assert.Equal("0", Fresh.Saved().zdid);
	}

	[Fact]
	public void EnteringTheWeekMatchOpensArea21AndAsksForItsLevel()
	{
		OpenWeekMatch("20160005");
		Play.Do("click " + WM + "BtnGoMatch");
		// Entering the match switches to map panel 21 with isWeekMatch set and the team's info
		// shown.
		Assert.True(Play.Until(() => Play.Active("Main/Panel/ScrollRect/Panel/floor1/level1") && MainScript.panelIndex == 21));
		Assert.True(MainScript.isWeekMatch);
		Assert.Equal("第12期周赛", Play.Text("UICanvas/FuncBox/WeekMatchInfo/bg/Text"));
		Assert.Equal("3100", Play.Text("UICanvas/FuncBox/ZDInfo/fenshu"));
		// Clicking level 1 requests its level data, which fills levelName, levelScore and lwc.
		Play.Do("wait 0.5", "click Main/Panel/ScrollRect/Panel/floor1/level1");
		Assert.Equal("00001", MainScript.levelName);
		Assert.Equal("60,2000,3000", MainScript.levelScore);
		Assert.NotNull(MainScript.lwc);

		Play.Do("click UICanvas/FuncBox/CommonActivity/Back");
		Assert.True(Play.Until(() => Play.Active(WM + "BtnGoMatch") && MainScript.panelIndex == 1));
		Assert.False(MainScript.isWeekMatch);
	}

	[Fact]
	public void PauseInAnEndedWeekMatchGoesBackToTheMap()
	{
		OpenWeekMatch("20160005");
		string seed = Path.Combine(Play.Dir, "ended.txt");
		// Copies the seed with match|12|1 changed to match|12|2, the ended state this test needs.
		// The server is restarted on the same port so the game's requests still reach it, and it
		// is disposed first to free that port.
		File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.txt")).Replace("match|12|1", "match|12|2"));
		int port = Play.Server.Port;
		Play.Server.Dispose();
		Play.Server = new StandInServer(port, seed);
		Play.Server.Start();
		MainScript.isWeekMatch = true;
		Level.Open(1, "20,40,60", 21, false);
		Play.Do("click UICanvas/ControlPanel/BtnPause");
		Wait(P + "CommonConfirmPanel/Text", "周赛已经结束！");
		Play.Do("click " + P + "CommonConfirmPanel/BtnOK");
		// Confirming the end message leaves the match and returns to map panel 1.
		Assert.False(MainScript.isWeekMatch);
		Assert.Equal(1, MainScript.panelIndex);
		Assert.True(Play.Until(() => Play.Active("Main/Panel/ScrollRect/Panel/floor2")));
	}

	[Fact]
	public void RulePanelShowsTheRuleImage()
	{
		OpenWeekMatch();
		Play.Do("click " + WM + "BtnRule", "wait 0.5");
		Assert.Equal("rule", GameObject.Find(P + "WeekMatchRulePanel/Scroll/Content").GetComponent<Image>().sprite.name);
		Play.Do("click " + P + "WeekMatchRulePanel/BtnClose", "wait 0.5");
		Assert.Equal("WeekMatchPanel", Play.Top().name);
	}

	[Fact]
	public void TickerRollsTheTeamNewsInTheMatchArea()
	{
		OpenWeekMatch("20160005");
		Play.Do("click " + WM + "BtnGoMatch");
		const string ticker = "UICanvas/FuncBox/WeekMatchInfo/MatchInfo/Text";
		Wait(ticker, "静香为战队首通第1关");
		// Engine.Frame(10.5f) moves the engine on so that the ticker advances to its next entry.
		Engine.Frame(10.5f);
		Play.Do("wait 0.1");
		Assert.Equal("大雄为战队首通第2关", Play.Text(ticker));
	}

	[Fact]
	public void TeamLinkIsSharedThroughWeChat()
	{
		OpenWeekMatch("20160004");
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5", "click " + Info + "SharePanel/WXFriend");
		string share = File.ReadAllText(Path.Combine(Play.Dir, "wxshare", "share1.txt"));
		// Sharing writes share1.txt and share1.png under wxshare in Play.Dir. The text holds the
		// team name and password, and the link contains &t=2.
		Assert.Contains("快来加入我的战队：消消乐团\n密码：1234", share);
		Assert.Contains("&t=2", share);
		Assert.True(File.Exists(Path.Combine(Play.Dir, "wxshare", "share1.png")));
	}

	[Fact]
	public void S401RepliesAndTeamStringsAreParsed()
	{
		Fresh.Device();
		Game.Instance.loadData();
		// Sections are split on !: the team, the match number and status, the version, the weekly
		// rows joined by |, and the season rows. Within the team, members are #-separated
		// pid;name;head;score entries, followed by level scores in the form level;pid;score.
		ZDDataManager.parseData("100002,消消乐团,20160004,静香,0,3100,2,1234,2900,1700100000,20160004;静香;7;1800#20160005;大雄;;1300,1;20160004;1800#2;20160009;700#3;20160005;0"
			+ "!12,1!1700000000000!100001,萌宠战队,20160001,小明,1,6300,2|100002,消消乐团,20160004,静香,0,3100,2!100002,消消乐团,20160004,静香,0,2900,2");
		ZDDataManager.TeamData team = ZDDataManager.myTeam;
		Assert.Equal("100002", Game.Instance.zdid);
		Assert.Equal(new object[] { "1234", 2900, 2 }, new object[] { team.psw, team.seasonScore, team.members.Count });
		Assert.Equal("none", team.members["20160005"].headImg);
		// Level 2 is held by pid 20160009, who is not a member, so it gets the left-team
		// placeholder name, and level 3 with a score of 0 is dropped.
		Assert.Equal("消消玩家(已离队)", team.levelScores[2].member.name);
		Assert.False(team.levelScores.ContainsKey(3));
		Assert.Equal(2, ZDDataManager.weekList[1].weekNum);
		ZDDataManager.TeamData season = ZDDataManager.seasonList[0];
		Assert.Equal(new[] { 1, 2900, -1 }, new[] { season.seasonNum, season.seasonScore, season.weekScore });

		// A team field of 0 clears myTeam and zdid, and the match number and status update. The
		// version and weekList keep their earlier values when their sections are absent.
		ZDDataManager.parseData("0!13,2");
		Assert.Equal(13, ZDDataManager.matchNum);
		Assert.Equal(2, ZDDataManager.matchStatus);
		Assert.Equal("1700000000000", ZDDataManager.version);
		Assert.Equal(2, ZDDataManager.weekList.Count);
		Assert.Null(ZDDataManager.myTeam);
		Assert.Equal("0", Game.Instance.zdid);
	}

	[Fact]
	public void TeamButtonsFollowThePlayersRole()
	{
		Play.StartWithPet();
		PopUpPanelScript popup = GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>();
		string[] buttons = { "Button", "ButtonMembers", "ButtonUpgrade", "ButtonLeave", "ButtonDisband", "NameField", "SharePanel" };
		// shown opens TeamInfoPanel on a parsed team and lists the buttons left visible.
		Func<string, string> shown = team =>
		{
			popup.showModal("TeamInfoPanel", ZDDataManager.TeamData.fromString(team));
			return string.Join(" ", buttons.Where(b => Play.Active(Info + b)));
		};
		// Before zdid is set to the team's id, the team offers only the join Button.
		Assert.Equal("Button", shown("100001,萌宠战队,20160001,小明,1,6300,2"));
		Game.Instance.zdid = "100002";
		string member = "100002,消消乐团,20160004,静香,0,3100,2,1234,0,1,20160004;静香;7;0#10000001;我;0;0,";
		// A matching zdid with a different leader gives the member buttons.
		Assert.Equal("ButtonMembers ButtonLeave", shown(member));
		string leader = "100002,消消乐团,10000001,我,2,3100,2,1234,0,1,20160004;静香;7;0#10000001;我;0;0,";
		Assert.Equal("ButtonMembers ButtonUpgrade ButtonDisband NameField SharePanel", shown(leader));
		// Raising the level field from 2 to 3 hides ButtonUpgrade.
		Assert.Equal("ButtonMembers ButtonDisband NameField SharePanel", shown(leader.Replace(",我,2,", ",我,3,")));

		foreach (string team in new[] { leader, member })
		{
			ZDDataManager.myTeam = ZDDataManager.TeamData.fromString(team);
			popup.showModal("TeamMembersPanel", ZDDataManager.myTeam);
			// Delete buttons show only for the leader and never on the player's own row.
			Assert.Equal(team == leader, Play.Active(Members + "season_20160004/btnDelete"));
			Assert.False(Play.Active(Members + "season_10000001/btnDelete"));
		}
	}

	[Fact]
	public void TeamRankComesFromTheLatestRanking()
	{
		OpenWeekMatch("20160006");
		string result = null;
		// Winning 7000 for team 100003 moves it to weekly rank 1 once the panel reloads, and the
		// info panel then reads its rank and score from that newer ranking.
		ZDDataManager.Instance.winForZhandui_s405("100003", 1, 7000, (succ, info) => result = succ.ToString());
		Assert.True(Play.Until(() => result != null));
		Play.Do("click " + WM + "BtnClose", "wait 0.5", "click UICanvas/FuncBox/WeekMatch");
		Assert.True(Play.Until(() => Play.Text(WM + "Panel1/ScrollView/Content/week_20160006/Num") == "1"));
		Play.Do("click " + WM + "BtnMyTeam", "wait 0.5");
		Assert.Equal("1", Play.Text(Info + "txtWeekNum"));
		Assert.Equal("7000", Play.Text(Info + "txtWeekScore"));
		Assert.Equal("3", Play.Text(Info + "txtSeasonNum"));
	}

	[Fact]
	public void TickerTellsOfANewHighScoreOnlyWhenTheScoreRose()
	{
		Fresh.Device();
		Game.Instance.loadData();
		string team = "100002,消消乐团,20160004,静香,0,3100,2,1234,0,1,20160004;静香;7;0#20160005;大雄;3;0,1;20160005;";
		// The trailing number is the score for level 1 held by 20160005.
		ZDDataManager.parseData(team + "1000!12,1");
		Assert.Equal(new[] { "大雄为战队首通第1关" }, ZDDataManager.rollInfos.Values);
		ZDDataManager.rollInfos.Clear();
		// A lower score adds no news, while a higher one adds a new-high line instead of a
		// first-clear line.
		ZDDataManager.parseData(team + "900!12,1");
		Assert.Empty(ZDDataManager.rollInfos);
		ZDDataManager.parseData(team + "1100!12,1");
		Assert.Equal(new[] { "大雄刷新了第1关高分纪录" }, ZDDataManager.rollInfos.Values);
		ZDDataManager.parseData(team + "1100#3;20160004;700!12,1");
		// Adding level 3 stores the scores under getScoreTag(21) as 1100, 0, 700, with the missing
		// level 2 filled with 0.
		Assert.Equal(new[] { 1100, 0, 700 }, Game.Instance.scores[BuildScript.getScoreTag(21)].Select(s => s.value));
	}
}
