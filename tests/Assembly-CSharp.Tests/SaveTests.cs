/*
 * Checks that game, mail and friend data persist: each manager is loaded on a fresh device,
 * changed and saved, then read back through Fresh.Restart or Fresh.Saved.
 */
using System.IO;
using Xunit;

public class SaveTests
{
	[Fact]
	public void FirstRunWritesTheDefaultSaveAndKeepsChanges()
	{
		string dir = Fresh.Device();
		Game.Instance.loadData();
		// The first loadData on an empty device writes ph.dat holding the defaults checked below.
		Assert.True(File.Exists(Path.Combine(dir, "ph.dat")));
		Assert.Equal(500, Game.Instance.gold.value);
		Assert.Equal(30, Game.Instance.life.value);
		Assert.Equal(8, Game.Instance.items.Length);
		Assert.Equal(2, Game.Instance.items[3].number.value);
		Assert.Empty(Game.Instance.pets);

		// Taking 120 from 500 leaves 380 gold, and one use takes item 3 from 2 to 1.
		Game.Instance.gold.change(-120);
		Game.Instance.items[3].use();
		Game.Instance.save();
		Fresh.Saved();
		Assert.Equal(380, Game.Instance.gold.value);
		Assert.Equal(1, Game.Instance.items[3].number.value);
	}

	[Fact]
	public void MailsKeepTheirOrderThroughSaves()
	{
		Fresh.Device();
		MailDataManager.Instance.loadData();
		Assert.Empty(MailDataManager.Instance.mails);
		foreach (string id in new[] { "7", "8", "9" })
		{
			// Mail strings are semicolon-separated, with the id first.
			MailDataManager.Instance.mails.Add(MailDataManager.MailData.fromString(id + ";1;10000001;2;20160001;小明;;1;x;0"));
		}
		MailDataManager.Instance.save();
		// Two load-and-save rounds show that saving reloaded mail keeps the ids in their order.
		for (int i = 0; i < 2; i++)
		{
			Fresh.Restart();
			MailDataManager.Instance.loadData();
			Assert.Equal(new[] { "7", "8", "9" }, MailDataManager.Instance.mails.ConvertAll(m => m.id));
			MailDataManager.Instance.save();
		}
	}

	[Fact]
	public void FriendsAndTheirRequestCacheAreSaved()
	{
		Fresh.Device();
		FriendDataManager.Instance.loadData();
		FriendDataManager.Instance.friends.Add(FriendDataManager.FriendData.fromString("20160002,阿花,28,5"));
		FriendDataManager.Instance.canRequestTimes.value = 3;
		// The invite time is stored in seconds (ticks divided by 10^7), and invited still answers
		// true after the reload.
		FriendDataManager.Instance.cacheInvite.Add("20160004", System.DateTime.Now.Ticks / 10000000);
		FriendDataManager.Instance.save();
		Fresh.Restart();
		FriendDataManager.Instance.loadData();
		Assert.Equal("20160002", Assert.Single(FriendDataManager.Instance.friends).pid);
		Assert.Contains("20160002", FriendDataManager.Instance.friendIDs);
		Assert.Equal(3, FriendDataManager.Instance.canRequestTimes.value);
		Assert.True(FriendDataManager.Instance.invited("20160004"));
	}
}
