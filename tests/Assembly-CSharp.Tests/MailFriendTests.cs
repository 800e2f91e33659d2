/*
 * Runs the mail and friend features end to end. Each test starts the game through Play, clicks
 * Unity hierarchy paths built from the constants below, and then checks two things: the UI text,
 * and what the server answers when asked directly through Ask. The helpers bundle step sequences
 * that several tests share. They rely on a fresh save holding six mails (mail_1 to mail_6) and on
 * the player's own id being 10000001. Order matters: OpenMail waits for the mail list before
 * clicking the mailbox, and OpenFriends waits for the allowance text before anything in the friend
 * panel is touched.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The mail and friend jobs, from the side bar through the server stand-in.</summary>
public class MailFriendTests
{
	const string Popup = "PopupCanvas/PopupPanel/";
	/// <summary>
	/// Each mail row sits under this content node as mail_&lt;id&gt;, so a row path is Mails +
	/// "mail_4" and its button is Mails + "mail_4/btnOK".
	/// </summary>
	const string Mails = Popup + "MailPanel/ScrollView/Content/";
	const string Info = Popup + "MailInfoPanel/";
	const string Friends = Popup + "FriendPanel/";
	/// <summary>
	/// Search and nearby results appear here as add_&lt;pid&gt; rows under the first tab's list.
	/// </summary>
	const string Found = Friends + "Panel0/ScrollView/Content/";

	/// <summary>A request to the server stand-in as another client would send it.</summary>
	internal static string Ask(string form)
	{
		using HttpClient http = new HttpClient();
		// Both awaits are blocked on with .Result so the tests stay synchronous. The body is sent
		// form-encoded to Play.ServerUrl, and the raw answer text is returned for Contains,
		// EndsWith or Equal checks.
		return http.PostAsync(Play.ServerUrl, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
	}

	static void Befriend(string pid)
	{
		// Acts on behalf of player 10000001 with r set to the other id, and passes only if the
		// answer echoes that id. This sets up a friendship without going through the UI.
		Assert.Contains(pid, Ask("a=s302&p=10000001&r=" + pid));
	}

	/// <summary>
	/// The optional save lambda is handed to StartWithPet so a test can preset values such as life.
	/// The wait for exactly six mails ensures every mail_N row exists before the mailbox is
	/// clicked.
	/// </summary>
	static void OpenMail(System.Action<Game> save = null)
	{
		Play.StartWithPet(save);
		Assert.True(Play.Until(() => MailDataManager.Instance.mails != null && MailDataManager.Instance.mails.Count == 6));
		Play.Do("click UICanvas/FuncBox/MailBox", "wait 0.5");
	}

	static void OpenFriends()
	{
		Play.Do("click UICanvas/FuncBox/Friend");
		// This allowance line is the first text filled when the panel has loaded. It expects the
		// full five requests of a fresh day, so a test that already used one must not call this
		// again.
		Assert.True(Play.Until(() => Play.Text(Friends + "Panel1/Text") == "今天还能发出5次请求"));
	}

	static void Search(string pid)
	{
		// Clicking Btn0 first makes Search work from whichever tab is open. Results are not
		// awaited here, so callers poll for the row or the tip themselves.
		Play.Do("click " + Friends + "Btn0", "type " + Friends + "Panel0/txtSearchPid " + pid, "click " + Friends + "Panel0/BtnSearch");
	}

	static bool Gone(string path)
	{
		// Returns Play.Until's result instead of asserting, so each caller's Assert.True reports
		// its own failure.
		return Play.Until(() => !Play.Active(path));
	}

	[Fact]
	public void MailboxListsEachKindAndOpensItsDetails()
	{
		OpenMail();
		// mail_2 is a gift mail, whose title and type are shown in the list. mail_4 carries a view
		// button, while mail_1 has no button at all and opens only through its row.
		Assert.Equal("小明向你赠送了1点体力", Play.Text(Mails + "mail_2/Title"));
		Assert.Equal("赠送体力", Play.Text(Mails + "mail_2/Type"));
		Assert.Equal("查看", Play.Text(Mails + "mail_4/btnOK/Text"));
		Assert.False(Play.Active(Mails + "mail_1/btnOK"));
		Play.Do("click " + Mails + "mail_4", "wait 0.5");
		Assert.Equal("新手礼包", Play.Text(Info + "Content"));
		Assert.Equal("运营团队", Play.Text(Info + "Sender"));
		Assert.Equal("200", Play.Text(Info + "Gift/Present1/Num"));
		Assert.Equal("领取", Play.Text(Info + "GetBtn/Text"));
		// The system award shows its 200 gift and a claim button but no delete button. The invite
		// mail checked below has no gift but can be deleted.
		Assert.False(Play.Active(Info + "DeleteBtn"));

		Play.Do("click " + Info + "BtnClose", "wait 0.5", "click " + Mails + "mail_3", "wait 0.5");
		Assert.Equal("阿花", Play.Text(Info + "Sender"));
		Assert.Equal("同意", Play.Text(Info + "GetBtn/Text"));
		Assert.False(Play.Active(Info + "Gift"));
		Assert.True(Play.Active(Info + "DeleteBtn"));
	}

	[Fact]
	public void ClaimingAGiftMailAddsTheLifeAndSavesIt()
	{
		// Life starts at 20, and claiming the gift mail adds 1, so both the top bar and the value
		// read after Fresh.Saved() must be 21.
		OpenMail(g => g.life.value = 20);
		Play.Do("click " + Mails + "mail_2/btnOK");
		Assert.True(Gone(Mails + "mail_2"));
		Assert.Equal("21", Play.Text("UICanvas/Top/PowerPanel/Text"));
		Fresh.Saved();
		Assert.Equal(21, Game.Instance.life.value);
	}

	[Fact]
	public void SystemAwardAddsLivesUpToTheMaximumGoldAndCrystalsOnce()
	{
		// Life starts at 28. The award may only fill up to 30, so 2 lives are added. Gold goes
		// from the starting 500 to 700, and pops[5] rises by exactly one.
		OpenMail(g => g.life.value = 28);
		int pops = Game.Instance.pops[5].value;
		Play.Do("click " + Mails + "mail_4", "wait 0.5", "click " + Info + "GetBtn");
		Assert.True(Gone(Mails + "mail_4"));
		Assert.Equal(30, Game.Instance.life.value);
		Assert.Equal(700, Game.Instance.gold.value);
		Assert.Equal(pops + 1, Game.Instance.pops[5].value);
		Assert.Equal("体力已满", Play.Text(Popup + "MailPanel/Tips"));
		Assert.Equal("700", Play.Text("UICanvas/Top/CoinPanel/Text"));

		// Cancels the confirm panel that follows the claim, then reopens the mailbox. Only mail_4
		// must be gone, leaving 5 mails, so the claim cannot repeat.
		Play.Do("click " + Popup + "CommonConfirmPanel/BtnCancel", "click " + Popup + "MailPanel/BtnClose", "wait 1", "click UICanvas/FuncBox/MailBox", "wait 0.5");
		Assert.True(Play.Active(Mails + "mail_2"));
		Assert.False(Play.Active(Mails + "mail_4"));
		Assert.Equal(5, MailDataManager.Instance.mails.Count);
	}

	[Fact]
	public void GrantingAPowerRequestSendsTheFriendALife()
	{
		OpenMail();
		Play.Do("click " + Mails + "mail_5/btnOK");
		Assert.True(Gone(Mails + "mail_5"));
		// Granting mail_5 must leave, in the server's answer for 20160004, a record holding
		// 20160004, 2 and the sender 10000001.
		Assert.Contains(";20160004;2;10000001;", Ask("a=s202&p=20160004"));
	}

	[Fact]
	public void AcceptingAnInviteMakesAFriendThatTheNextRunSees()
	{
		OpenMail();
		Play.Do("click " + Mails + "mail_3/btnOK");
		Assert.True(Gone(Mails + "mail_3"));
		Assert.Contains("20160002", FriendDataManager.Instance.friendIDs);

		// After the restart the host is started again and the test waits for the online flag. Only
		// then does the friend panel load, proving the new friend came from the server rather than
		// from memory.
		Fresh.Restart();
		Host.Start(Play.Dir, Play.ServerUrl, "main");
		Assert.True(Play.Until(() => Game.Instance.isonline));
		OpenFriends();
		Assert.Equal("阿花", Play.Text(Friends + "Panel1/ScrollView/Content/req_20160002/Name"));
	}

	[Fact]
	public void MailsAreAcknowledgedOrDeleted()
	{
		OpenMail();
		// The three closings take three different routes: mail_6 through its list button, mail_1
		// through the detail claim button, and mail_3 through delete. Deleting an invite must not
		// add the friend.
		Play.Do("click " + Mails + "mail_6/btnOK");
		Assert.True(Gone(Mails + "mail_6"));
		Play.Do("click " + Mails + "mail_1", "wait 0.5", "click " + Info + "GetBtn");
		Assert.True(Gone(Mails + "mail_1"));
		Play.Do("click " + Mails + "mail_3", "wait 0.5", "click " + Info + "DeleteBtn", "wait 0.5");
		Assert.False(Play.Active(Mails + "mail_3"));
		Assert.Empty(FriendDataManager.Instance.friendIDs);
		Fresh.Restart();
		MailDataManager.Instance.loadData();
		// After a restart the reloaded list must hold only ids 2, 4 and 5, in that order, so each
		// removal was stored.
		Assert.Equal(new[] { "2", "4", "5" }, MailDataManager.Instance.mails.ConvertAll(m => m.id));
	}

	[Fact]
	public void SystemAwardLinkIsSharedThroughWeChat()
	{
		OpenMail();
		Play.Do("click " + Mails + "mail_4/btnOK", "wait 0.5", "click " + Info + "GetBtn");
		// The claim is followed by a confirm panel. Pressing OK writes the share text and image
		// into Play.Dir/wxshare, and the url is checked for a lowercase-or-digit p value and t=3.
		Assert.True(Play.Until(() => Play.Active(Popup + "CommonConfirmPanel")));
		Play.Do("click " + Popup + "CommonConfirmPanel/BtnOK");
		string shared = File.ReadAllText(Path.Combine(Play.Dir, "wxshare", "share1.txt"));
		Assert.Contains("title: 我拿到礼物了！来分享我的喜悦吧！", shared);
		Assert.Matches("url: http://[^ ]+xx\\.jsp\\?p=[0-9a-z]+&t=3", shared);
		Assert.True(File.Exists(Path.Combine(Play.Dir, "wxshare", "share1.png")));
	}

	[Fact]
	public void FriendPanelShowsFriendsTheAllowanceAndTabs()
	{
		Play.StartWithPet();
		Befriend("20160002");
		OpenFriends();
		Assert.Equal("Lv28", Play.Text(Friends + "Panel1/ScrollView/Content/req_20160002/Level"));
		// Panel1 is showing, and its tab button Btn1 is expected to be non-interactable while its
		// panel is open.
		Assert.False(GameObject.Find(Friends + "Btn1").GetComponent<Button>().interactable);
		Play.Do("click " + Friends + "Btn2");
		Assert.Equal("1/30", Play.Text(Friends + "Panel2/Info/People"));
		Assert.True(Play.Active(Friends + "Panel2/ScrollView/Content/del_20160002/btnDel"));
		Play.Do("click " + Friends + "Btn0");
		Assert.True(Play.Active(Friends + "Panel0/BtnSearch"));
		Assert.False(Play.Active(Friends + "Panel2"));
	}

	[Fact]
	public void SearchFindsAPlayerById()
	{
		Play.StartWithPet();
		OpenFriends();
		Search("20160003");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160003")));
		Assert.Equal("胖虎", Play.Text(Found + "add_20160003/Name"));
		Search("99999999");
		Assert.True(Play.Until(() => Play.Text(Friends + "Tips") == "未找到此玩家"));
	}

	[Fact]
	public void SearchChecksComeBeforeTheServer()
	{
		Play.StartWithPet();
		Befriend("20160002");
		OpenFriends();
		// Each row pairs an input with the tip it must produce: empty input, a five-digit id, the
		// player's own id and an existing friend's id. After all four, the result list must still
		// be empty, so no check reached a search result.
		string[,] checks = { { "", "请输入搜索内容" }, { "12345", "请输入正确的消消号" }, { "10000001", "不能查询自己" }, { "20160002", "已经是好友了" } };
		for (int i = 0; i < checks.GetLength(0); i++)
		{
			Search(checks[i, 0]);
			Assert.Equal(checks[i, 1], Play.Text(Friends + "Tips"));
		}
		Play.Do("wait 0.5");
		Assert.Equal(0, GameObject.Find(Friends + "Panel0/ScrollView/Content").transform.childCount);
	}

	[Fact]
	public void NearbyListsPlayersAroundThatAreNotFriends()
	{
		// The location is set before start, and after the nearby search jingdu reads 312300, which
		// is 31.23 times 10000. Player 20169997 is registered at zero and answers empty. Player
		// 20169998 does not see 10000001 until after the nearby search.
		Input.SetLocation(31.23f, 121.47f);
		Play.StartWithPet();
		Befriend("20160002");
		Assert.Equal("", Ask("a=s306&p=20169997&r=0&s=0"));
		Assert.DoesNotContain("10000001", Ask("a=s306&p=20169998&r=312330&s=1214690"));
		OpenFriends();
		Play.Do("click " + Friends + "Btn0", "click " + Friends + "Panel0/BtnNearby");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160001"), 8));
		Assert.Equal(312300, Game.Instance.jingdu);
		Assert.True(Play.Active(Found + "add_20160004") && Play.Active(Found + "add_20169998"));
		// Friend 20160002, player 20160003 and player 20169997 at the zero location must all be
		// left out of the nearby results.
		Assert.False(Play.Active(Found + "add_20160002") || Play.Active(Found + "add_20160003") || Play.Active(Found + "add_20169997"));
		Assert.Contains("10000001,", Ask("a=s306&p=20169998&r=312330&s=1214690"));
	}

	[Fact]
	public void InviteSendsTheInviteMail()
	{
		Play.StartWithPet();
		OpenFriends();
		Search("20160003");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160003")));
		Play.Do("click " + Found + "add_20160003/btnInvite");
		Assert.True(Play.Until(() => Play.Text(Found + "add_20160003/txtTip") == "已邀请"));
		// The invite must appear in the server's answer for 20160003 as a record holding 20160003,
		// 3 and the sender 10000001.
		Assert.Contains(";20160003;3;10000001;", Ask("a=s202&p=20160003"));
	}

	[Fact]
	public void AskingAFriendForALifeUsesTheAllowance()
	{
		Play.StartWithPet();
		Befriend("20160002");
		OpenFriends();
		Play.Do("click " + Friends + "Panel1/ScrollView/Content/req_20160002/btnRequest");
		Assert.True(Play.Until(() => Play.Text(Friends + "Panel1/Text") == "今天还能发出4次请求"));
		Assert.True(Play.Until(() => Play.Text(Friends + "Panel1/ScrollView/Content/req_20160002/txtTip") == "已请求"));
		// A life request costs one of the five daily requests, and it shows up on the server as a
		// record with kind 5.
		Assert.Contains(";20160002;5;10000001;", Ask("a=s202&p=20160002"));
	}

	[Fact]
	public void DeletingAFriendAsksFirstThenTellsTheServer()
	{
		Play.StartWithPet();
		Befriend("20160002");
		OpenFriends();
		Play.Do("click " + Friends + "Btn2", "click " + Friends + "Panel2/ScrollView/Content/del_20160002/btnDel", "wait 0.5");
		Assert.Equal("您确定要删除该好友吗？", Play.Text(Popup + "CommonConfirmPanel/Text"));
		Play.Do("click " + Popup + "CommonConfirmPanel/BtnOK");
		Assert.True(Play.Until(() => Play.Text(Friends + "Panel2/Info/People") == "0/30"));
		Assert.False(Play.Active(Friends + "Panel2/ScrollView/Content/del_20160002"));
		// After the confirmed delete, the server's answer for the player's own list is exactly
		// "5#".
		Assert.Equal("5#", Ask("a=s300&p=10000001"));
	}

	[Fact]
	public void InviteAndPowerRequestCoolDownsEnd()
	{
		Play.StartWithPet();
		Befriend("20160002");
		OpenFriends();
		string request = Friends + "Panel1/ScrollView/Content/req_20160002/";
		Play.Do("click " + request + "btnRequest");
		Assert.True(Play.Until(() => Play.Active(request + "txtTip")));
		// The cache holds a time per friend. Moving it back by 3*3600-10, which is 10790 seconds,
		// leaves the cool-down 10 seconds short of three hours, so the button stays hidden.
		// Another 20 seconds must bring it back and hide the countdown.
		FriendDataManager.Instance.cachePowerRequest["20160002"] -= 3 * 3600 - 10;
		Play.Do("wait 0.1");
		Assert.False(Play.Active(request + "btnRequest"));
		FriendDataManager.Instance.cachePowerRequest["20160002"] -= 20;
		Play.Do("wait 0.1");
		Assert.True(Play.Active(request + "btnRequest"));
		Assert.False(Play.Active(request + "Time"));

		Search("20160003");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160003")));
		Play.Do("click " + Found + "add_20160003/btnInvite");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160003/txtTip")));
		// The same check for invites over 86400 seconds: 10 seconds short keeps the invite button
		// hidden, and 10 seconds past makes it interactable again.
		FriendDataManager.Instance.cacheInvite["20160003"] -= 86400 - 10;
		Play.Do("wait 0.1");
		Assert.False(Play.Active(Found + "add_20160003/btnInvite"));
		FriendDataManager.Instance.cacheInvite["20160003"] -= 20;
		Play.Do("wait 0.1");
		Assert.True(GameObject.Find(Found + "add_20160003/btnInvite").GetComponent<Button>().interactable);
	}

	[Fact]
	public void FriendLimitAllowsTheThirtiethFriend()
	{
		Play.StartWithPet();
		// 29 friends are added through the server, so inviting 20160003 still fits as the
		// thirtieth.
		for (int i = 1; i <= 29; i++) Befriend((20170000 + i).ToString());
		OpenFriends();
		Search("20160003");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160003")));
		Play.Do("click " + Found + "add_20160003/btnInvite");
		Assert.True(Play.Until(() => Play.Text(Friends + "Tips") == "成功发送邀请\n等待对方接受吧"));

		// The thirtieth friend is added on the server side, and the panel is reopened so the
		// client reloads 30 ids. The next invite must then be refused locally with the limit tip,
		// and the server's answer for 20160005 must end with "#0".
		Befriend("20170030");
		Play.Do("click " + Friends + "BtnClose", "wait 1", "click UICanvas/FuncBox/Friend");
		Assert.True(Play.Until(() => FriendDataManager.Instance.friendIDs.Count == 30));
		Search("20160005");
		Assert.True(Play.Until(() => Play.Active(Found + "add_20160005")));
		Play.Do("click " + Found + "add_20160005/btnInvite", "wait 0.5");
		Assert.Equal("你只能添加30位好友", Play.Text(Friends + "Tips"));
		Assert.EndsWith("#0", Ask("a=s202&p=20160005"));
	}
}
