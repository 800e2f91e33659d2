/*
 * Checks the life, VIP, level-cost and store-list rules on the shared Game.Instance, resetting the
 * device before each test.
 */
using Xunit;

/// <summary>The rules that the map jobs rest on: lives over time, VIP, paying for a level, the store list.</summary>
public class RuleTests
{
	/// <summary>
	/// Lives are set after loadData so that the fresh save's 30 lives do not replace the requested
	/// value.
	/// </summary>
	static Game Loaded(int life)
	{
		Fresh.Device();
		Game.Instance.loadData();
		Game.Instance.life.value = life;
		return Game.Instance;
	}

	[Fact]
	public void LivesComeBackForEachIntervalMissedAndStopAtTheMaximum()
	{
		Game g = Loaded(20);
		// Marks 1000000, 1060000 and 1120000 have all passed by 1130000, so three lives are added
		// (20 to 23) and the next mark becomes 1180000, the first one still ahead.
		g.nextUpdateLifeTime = 1000000;
		g.setServerTimeToInitLife((1000000 + 130000).ToString());
		Assert.Equal(23, g.life.value);
		Assert.Equal(1000000 + 3 * 60000, g.nextUpdateLifeTime);

		// At the cap of 30, the next mark restarts from the server time plus one interval instead
		// of stepping on from the old mark.
		g.life.value = 29;
		g.setServerTimeToInitLife((1000000 + 600000).ToString());
		Assert.Equal(30, g.life.value);
		Assert.Equal(1000000 + 600000 + 60000, g.nextUpdateLifeTime);
	}

	[Fact]
	public void LivesOnlyRegenerateOnline()
	{
		Game g = Loaded(20);
		// While offline, updateLife returns -1 and adds nothing.
		Assert.Equal(-1, g.updateLife());
		g.isonline = true;
		Assert.Equal(60, g.updateLife());
		Assert.Equal(21, g.life.value);
		g.life.value = 30;
		g.updateLife();
		Assert.Equal(30, g.life.value);
	}

	[Fact]
	public void VipNeedsTheServerAndEndsWithItsTime()
	{
		Game g = Loaded(10);
		g.setServerTime("5000000");
		// VIP fills lives to 30 but holds only while online; once the server time passes the end
		// time, that time is reset to 0.
		g.setVipEndTime(1);
		Assert.Equal(30, g.life.value);
		Assert.False(g.isVipStatus());
		g.isonline = true;
		Assert.True(g.isVipStatus());
		g.offLife();
		Assert.Equal(30, g.life.value);

		g.setServerTimeToInitLife((g.vipPowerEndTime + 1).ToString());
		Assert.Equal(0, g.vipPowerEndTime);
		Assert.False(g.isVipStatus());
		g.offLife();
		Assert.Equal(25, g.life.value);
	}

	[Fact]
	public void StartingALevelNeedsEnoughLives()
	{
		Game g = Loaded(4);
		// A level costs 5 lives, so with 4 lives nothing is taken.
		g.offLife();
		Assert.Equal(4, g.life.value);
		g.life.value = 30;
		g.offLife();
		Assert.Equal(25, g.life.value);
		Assert.Equal(60, MainScript.updateLifeLeftTime);
	}

	[Fact]
	public void StoreListLeavesOutWhatCannotGrowAndTakesTheCarriersIds()
	{
		Play.StartWithPet();
		Assert.True(Game.Instance.storeItems.ContainsKey("xc_maxlife"));
		Assert.Equal("xc_gold1", Game.Instance.storeItems["xc_gold1"].storeid);

		// IMSI is static, so the finally block restores it for later tests.
		int imsi = AndroidPluginManager.IMSI;
		AndroidPluginManager.IMSI = 1;
		try
		{
			Play.StartWithPet(g =>
			{
				g.maxlife.value = 99;
				g.gold.value = 9999999;
			});
		}
		finally
		{
			AndroidPluginManager.IMSI = imsi;
		}
		Assert.False(Game.Instance.storeItems.ContainsKey("xc_maxlife"));
		Assert.False(Game.Instance.storeItems.ContainsKey("xc_gold1"));
		Assert.Equal("300005", Game.Instance.storeItems["xc_libao1"].storeid);
		Assert.Equal(15, Game.Instance.goldBuyItems["life_1"].price);
	}
}
