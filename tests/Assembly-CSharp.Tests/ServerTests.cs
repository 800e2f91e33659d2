/*
 * Sends the game's own server requests and a purchase from a started game, polling with Play.Until
 * because the callbacks arrive later. Each callback joins succ and info into one string, so a
 * single assert checks both.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's own requests against the game server stand-in, and the pay stand-in behind AndroidPluginManager.</summary>
public class ServerTests
{
	[Fact]
	public void LevelResultAndProfileUploadsTakeTheNewDataVersion()
	{
		Play.StartWithPet();
		string result = null;
		ServerDataManager.s201_uploadLevelData(0, 1, true, 30, new int[8], 1500, 20, (succ, info) => result = succ + info);
		Assert.True(Play.Until(() => result != null));
		Assert.Equal("True保存成功", result);
		// The level upload leaves localdata_version at 10000 or more, and the profile save then
		// raises it by exactly one.
		int afterLevel = Game.Instance.localdata_version.value;
		Assert.True(afterLevel >= 10000);

		result = null;
		ServerDataManager.s204_savePlayerInfo("me@example.com", "secret", string.Empty, "0", (succ, info) => result = succ + info);
		Assert.True(Play.Until(() => result != null));
		Assert.Equal("True保存成功", result);
		Assert.Equal(afterLevel + 1, Game.Instance.localdata_version.value);
	}

	[Fact]
	public void RejectedRepliesReachTheScriptsErrorBranches()
	{
		Play.StartWithPet();
		string result = null;
		// Joining with the wrong password 0000 fails and leaves myTeam null.
		ZDDataManager.Instance.joinOrLeaveZhandui_s404("100002", "0000", (succ, info) => result = succ + info, true);
		Assert.True(Play.Until(() => result != null));
		Assert.Equal("False加入密码错误", result);
		Assert.Null(ZDDataManager.myTeam);

		result = null;
		// A pid the server does not know sends s401 into its error branch.
		Game.Instance.pid = "not-a-player";
		ZDDataManager.Instance.readZhandui_s401((succ, info) => result = succ + info);
		Assert.True(Play.Until(() => result != null));
		Assert.Equal("False数据获取发生错误", result);
	}

	[Fact]
	public void PurchasesAreUnpaidUnlessTheTestPays()
	{
		Play.StartWithPet();
		string storeid = Game.Instance.storeItems["xc_gold1"].storeid;
		string result = null;
		// The purchase is unpaid by default, and the callback's item is found again from storeid,
		// giving xc_gold1.
		AndroidPluginManager.Instance.BuyProductId(storeid, (paid, item) => result = paid + item.id);
		Assert.True(Play.Until(() => result != null));
		Assert.Equal("Falsexc_gold1", result);

		// AnswerPaid is static, so the finally block resets it for later tests.
		PayPlugin.AnswerPaid = true;
		try
		{
			result = null;
			AndroidPluginManager.Instance.BuyProductId(storeid, (paid, item) => result = paid + item.id);
			Assert.True(Play.Until(() => result != null));
			Assert.Equal("Truexc_gold1", result);
		}
		finally
		{
			PayPlugin.AnswerPaid = false;
		}
	}
}
