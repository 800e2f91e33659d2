/*
 * Drives the map scene from launch. The tests cover first-start loading, choosing the first pet,
 * the area map, mail polling, the online state, life recovery, quit keys, the side bar, the
 * stamina and VIP shops, the player card, renaming and the music switches. Each test boots through
 * Play.Start or Play.StartWithPet, and a lambda can preset the save (or, as a second argument, the
 * Game instance) before the scene runs. State is then read both from the Unity objects at the
 * given paths and from Game.Instance. Several expected numbers follow from the fresh save's 500
 * gold and 30 lives.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of the map scene, from the start.</summary>
public class MapTests
{
	const string Top = "UICanvas/Top/";
	const string Popup = "PopupCanvas/PopupPanel/";
	const string Floors = "Main/Panel/ScrollRect/Panel/";

	[Fact]
	public void FirstStartLoadsTheSaveStoreMusicImagesMailAndMap()
	{
		Play.Start();
		// The first start, with no pet chosen, must still build floor 1 and load six mails. It
		// must also write both save files into Play.Dir and fill the store price tables and the
		// image cache.
		Assert.True(Play.Until(() => Play.Active(Floors + "floor1/level1") && MailDataManager.Instance.mails.Count == 6));
		Assert.True(File.Exists(Path.Combine(Play.Dir, "ph.dat")));
		Assert.True(File.Exists(Path.Combine(Play.Dir, "phm.dat")));
		Assert.Equal(6f, Game.Instance.storeItems["xc_gold1"].price);
		Assert.Equal(100, Game.Instance.goldBuyItems["life_full"].price);
		Assert.NotNull(ResourcesManager.Instance.loadFromCache("pet7"));
		AudioSource music = GameObject.Find("Audio").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("bgmusic2", music.clip.name);

		// A second start on the same directory, with pets preset, must show the saved 500 gold and
		// 30 lives and the pet0 head.
		Play.Start("main", g => g.pets = Fresh.Pets(), false);
		Assert.True(Play.Until(() => Play.Text(Top + "CoinPanel/Text") == "500"));
		Assert.Equal("30", Play.Text(Top + "PowerPanel/Text"));
		Assert.Equal("pet0", GameObject.Find(Top + "PlayerInfo/Head/Img").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void FirstPetIsChosenSavedAndSent()
	{
		Play.Start();
		Assert.True(Play.Until(() => Play.Active(Popup + "PetPanel")));
		// The pet panel's mask is checked only after 1.5 seconds, giving the popup time to settle.
		Play.Do("wait 1.5");
		Assert.True(Play.Active(Popup + "Mask"));
		Play.Do("click " + Popup + "PetPanel/UserHead[1]", "click " + Popup + "PetPanel/BtnOK");
		// The choice counts as sent once localdata_version reaches at least 10000. Choosing
		// UserHead[1] must leave phead "1" and eight pets in the reloaded save.
		Assert.True(Play.Until(() => Game.Instance.localdata_version.value >= 10000));
		Assert.Equal("30", Play.Text(Top + "PowerPanel/Text"));
		Assert.Equal("500", Play.Text(Top + "CoinPanel/Text"));
		Assert.Equal("pet1", GameObject.Find(Top + "PlayerInfo/Head/Img").GetComponent<Image>().sprite.name);
		Assert.False(Play.Active(Popup + "PetPanel"));
		Fresh.Saved();
		Assert.Equal(8, Game.Instance.pets.Length);
		Assert.Equal("1", Game.Instance.phead);
	}

	[Fact]
	public void AreaMapShowsStarsLocksAndTheFloorsNearTheView()
	{
		// A score of 2500 on area_1 yields two stars on level 1 and sets pstar to 2. Level 3 on
		// floor 2 stays locked. Floors 1 to 5 are built around the view but floor 6 is not, while
		// maxFloor reports 9.
		Play.StartWithPet(g => g.scores.Add("area_1", new[] { new EncryptValue(2500) }));
		Assert.True(Play.Until(() => Play.Active(Floors + "floor1")));
		Assert.Equal("levelicon_star2", GameObject.Find(Floors + "floor1/level1/Star").GetComponent<Image>().sprite.name);
		Assert.Equal("levelicon_star0", GameObject.Find(Floors + "floor1/level2/Star").GetComponent<Image>().sprite.name);
		Assert.True(Play.Active(Floors + "floor2/level3/Lock"));
		Assert.False(GameObject.Find(Floors + "floor2/level3").GetComponent<Button>().interactable);
		Assert.Equal("icon_dis", GameObject.Find(Floors + "floor2/Icon").GetComponent<Image>().sprite.name);
		Assert.Equal(2, Game.Instance.pstar.value);
		Assert.Equal(1, Game.Instance.baseAttack.value);
		Assert.True(Play.Active(Floors + "floor5"));
		Assert.False(Play.Active(Floors + "floor6"));
		Assert.Equal(9, MainScript.maxFloor);
	}

	[Fact]
	public void MailPollBringsMailServerTimeAndTheOnlineState()
	{
		Play.StartWithPet();
		Assert.True(Play.Until(() => Play.Active("UICanvas/FuncBox/MailBox/tips")));
		// The tips badge waits for the first poll. The six mails must also be readable again
		// through loadData after Fresh.Restart.
		Assert.Equal(6, MailDataManager.Instance.mails.Count);
		Assert.True(Game.Instance.serverTime > 0);
		Assert.Equal("power", GameObject.Find(Top + "PowerPanel/powerimg").GetComponent<Image>().sprite.name);
		Fresh.Restart();
		MailDataManager.Instance.loadData();
		Assert.Equal(6, MailDataManager.Instance.mails.Count);
	}

	[Fact]
	public void MailPollFollowsTheClockNotTheFrames()
	{
		// The poll interval is set to 30 seconds, and a single 31-second frame is advanced. The
		// loop then runs zero-length frames, with up to 3 real seconds for the answer to arrive,
		// until serverTime changes.
		Play.StartWithPet(null, g => g.mailUpdateTime = 30);
		long first = Game.Instance.serverTime;
		Engine.Frame(31f);
		double end = Engine.RealTime + 3;
		while (Game.Instance.serverTime == first && Engine.RealTime < end)
		{
			Engine.Frame(0f);
			System.Threading.Thread.Sleep(5);
		}
		Assert.NotEqual(first, Game.Instance.serverTime);
	}

	[Fact]
	public void LostServerTurnsThePowerIconOffline()
	{
		// Polling every second means losing the server turns the online flag off within 5 seconds,
		// and the power icon switches to power1.
		Play.StartWithPet(null, g => g.mailUpdateTime = 1);
		Play.Server.Dispose();
		Assert.True(Play.Until(() => !Game.Instance.isonline, 5));
		Assert.Equal("power1", GameObject.Find(Top + "PowerPanel/powerimg").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void LivesComeBackOnlineAndAfterRefocus()
	{
		Play.StartWithPet(g => g.life.value = 20);
		// With both timers at one second, life must regain one point from 20 to 21 within 5
		// seconds.
		Game.Instance.lifeUpdateTime = 1;
		MainScript.updateLifeLeftTime = 1;
		Assert.True(Play.Until(() => Play.Text(Top + "PowerPanel/Text") == "21", 5));

		Play.Do("focus false");
		Game.Instance.lifeUpdateTime = 60;
		// The next update time is moved far into the past while unfocused. Regaining focus must
		// catch up at once, taking the text from 21 to 24 with no further wait.
		Game.Instance.nextUpdateLifeTime = Game.Instance.serverTime - 130000;
		Play.Do("focus true");
		Assert.Equal("24", Play.Text(Top + "PowerPanel/Text"));
	}

	[Fact]
	public void EscapeQuitsThroughTheChannelDialogOrTheConfirmPanel()
	{
		Play.StartWithPet();
		// With the pay plugin present, Escape leads to a quit request within 3 seconds.
		Play.Do("key Escape");
		Assert.True(Play.Until(() => Engine.QuitRequested, 3));

		Play.StartWithPet();
		// Without the pay plugin object, the Menu key falls back to the confirm panel. Quitting
		// happens only after OK.
		AndroidPluginManager.Instance.payPluginObj = null;
		Play.Do("key Menu");
		Assert.Equal("您确定要退出游戏吗？", Play.Text(Popup + "CommonConfirmPanel/Text"));
		Assert.False(Engine.QuitRequested);
		Play.Do("click " + Popup + "CommonConfirmPanel/BtnOK");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void SideBarFollowsTheSaveAndSwitchesToTheWeekMatchArea()
	{
		Play.StartWithPet(g =>
		{
			// firstRecharge "0" must hide the first-recharge button. todaygift "0" must show
			// ActivityRecharge1 instead of ActivityRecharge.
			g.firstRecharge = "0";
			g.todaygift = "0";
		});
		Assert.True(Play.Until(() => Play.Active("UICanvas/FuncBox/Sign")));
		Assert.False(Play.Active("UICanvas/FuncBox/FirRecharge"));
		Assert.True(Play.Active("UICanvas/FuncBox/ActivityRecharge1"));
		Assert.False(Play.Active("UICanvas/FuncBox/ActivityRecharge"));
		Assert.True(Play.Active("UICanvas/FuncBox/WeekMatch"));
		Assert.False(Play.Active("UICanvas/FuncBox/CommonActivity"));

		// Switching the side bar with 21 replaces MailBox with CommonActivity and WeekMatchInfo.
		// The map then shows level 3 on floor 1 and no floor 2.
		Object.FindObjectOfType<FuncBoxControlScript>().ReSelectPanel(21);
		Assert.True(Play.Active("UICanvas/FuncBox/CommonActivity"));
		Assert.True(Play.Active("UICanvas/FuncBox/WeekMatchInfo"));
		Assert.False(Play.Active("UICanvas/FuncBox/MailBox"));
		Assert.True(Play.Until(() => Play.Active(Floors + "floor1/level3")));
		Assert.False(Play.Active(Floors + "floor2"));
	}

	[Fact]
	public void OfflineSideBarButtonsShowTheTip()
	{
		Play.StartWithPet();
		Game.Instance.isonline = false;
		Play.Do("click UICanvas/FuncBox/FirRecharge");
		// Offline, the tip is not shown at the click but appears within 1.2 seconds.
		Assert.False(Play.Active(Popup + "TipPanel"));
		Play.Do("wait 1.2");
		Assert.Equal("此功能需要联网才能使用！", Play.Text(Popup + "TipPanel/Text"));
	}

	[Fact]
	public void BuyPowerPanelBuysOneLifeOrAllWithGold()
	{
		// With 3 lives, starting level 1 opens BuyPowerPanel. One life costs 15, taking gold from
		// 500 to 485. Filling up costs the 100 of life_full, taking 485 to 385.
		Play.StartWithPet(g => g.life.value = 3);
		Play.StartLevel1();
		Assert.Equal("15", Play.Text(Popup + "BuyPowerPanel/BuyPanel/Panel2/PowerButton/Coin/Num"));
		Assert.Equal("3/30", Play.Text(Popup + "BuyPowerPanel/TopPanel/Power/Text"));
		Play.Do("click " + Popup + "BuyPowerPanel/BuyPanel/Panel2/PowerButton");
		Assert.True(Play.Until(() => Game.Instance.life.value == 4));
		Assert.Equal(485, Game.Instance.gold.value);
		Assert.Equal("成功恢复1点体力", Play.Text(Popup + "BuyPowerPanel/Tips"));
		Play.Do("wait 0.1");
		// Once life is below full, the top line shows a two-digit minutes:seconds countdown.
		Assert.Matches("^[0-9]{2}:[0-9]{2}$", Play.Text(Popup + "BuyPowerPanel/TopPanel/Panel/Tip"));

		Play.Do("click " + Popup + "BuyPowerPanel/BuyPanel/Panel1/PowerButton");
		Assert.True(Play.Until(() => Game.Instance.life.value == 30));
		Assert.Equal(385, Game.Instance.gold.value);
	}

	[Fact]
	public void StaminaShopKeepsTheVipEndDate()
	{
		Play.StartWithPet(g => g.life.value = 3);
		Game.Instance.setVipEndTime(1);
		// Life is set back to 3 after setVipEndTime, so the shop opens in its normal state. The
		// tip must contain the year of the current time shifted by 8 hours and one day.
		Game.Instance.life.value = 3;
		Play.Do("click " + Top + "PowerPanel", "wait 0.5");
		string expected = System.DateTime.UtcNow.AddHours(8).AddDays(1).ToString("yyyy");
		Assert.StartsWith("无限体力截止时间：", Play.Text(Popup + "PowerPanel/TopPanel/Panel/Tip"));
		Assert.Contains(expected, Play.Text(Popup + "PowerPanel/TopPanel/Panel/Tip"));
	}

	[Fact]
	public void ShortOfGoldBuysNothing()
	{
		Play.StartWithPet(g =>
		{
			g.life.value = 3;
			// With only 10 gold, buying one life, buying life_1 in the shop and unlocking pet 2
			// must all leave life, gold and the pet's locked flag unchanged.
			g.gold.value = 10;
		});
		Play.StartLevel1();
		Play.Do("click " + Popup + "BuyPowerPanel/BuyPanel/Panel2/PowerButton", "wait 0.5");
		Assert.Equal(3, Game.Instance.life.value);
		Assert.Equal(10, Game.Instance.gold.value);
		Play.Do("click " + Top + "PowerPanel", "wait 0.5");
		Play.Do("click " + Popup + "PowerPanel/BuyLife/Content/life_1", "wait 0.5");
		Assert.Equal(3, Game.Instance.life.value);
		Play.Do("click " + Top + "PlayerInfo/Head", "click " + Popup + "ClientPanel/BottomPanel/Pets/Content/UserHead2", "click " + Popup + "ClientPanel/UnlockInfo/Button");
		Assert.Equal(1, Game.Instance.pets[1].locked.value);
		Assert.Equal(10, Game.Instance.gold.value);
	}

	[Fact]
	public void StaminaShopSellsLivesAndOneVipAtATime()
	{
		Play.StartWithPet(g => g.life.value = 20);
		Play.Do("click " + Top + "PowerPanel", "wait 0.5");
		// life_5 costs 60, taking gold from 500 to 440 and life from 20 to 25. xc_vip1 then takes
		// 200 more, down to 240, and fills life to 30.
		Assert.Equal("60", Play.Text(Popup + "PowerPanel/BuyLife/Content/life_5/Cost"));
		Play.Do("click " + Popup + "PowerPanel/BuyLife/Content/life_5");
		Assert.True(Play.Until(() => Game.Instance.life.value == 25));
		Assert.Equal(440, Game.Instance.gold.value);

		Play.Do("click " + Popup + "PowerPanel/BuyVIP/Content/xc_vip1");
		Assert.True(Play.Until(() => Game.Instance.isVipStatus()));
		Assert.Equal(240, Game.Instance.gold.value);
		Assert.Equal(30, Game.Instance.life.value);
		// A second VIP purchase is refused with the already-unlimited message, and gold stays at
		// 240.
		Play.Do("click " + Popup + "PowerPanel/BuyVIP/Content/xc_vip2", "wait 0.5");
		Assert.StartsWith("您已经拥有无限体力了！", Play.Text(Popup + "CommonConfirmPanel/Text"));
		Assert.Equal(240, Game.Instance.gold.value);
	}

	[Fact]
	public void VipPanelOpensAndClosesWithTheMask()
	{
		Play.StartWithPet();
		Play.Do("click " + Top + "VIP", "wait 0.5");
		// Play.Top gives the topmost open panel. After close it must be null and the mask hidden.
		Assert.Equal("VIPPanel", Play.Top().name);
		Play.Do("click " + Popup + "VIPPanel/BtnClose", "wait 1");
		Assert.Null(Play.Top());
		Assert.False(Play.Active(Popup + "VIPPanel"));
		Assert.False(Play.Active(Popup + "Mask"));
	}

	[Fact]
	public void PlayerCardShowsInfoSwitchesAndUnlocksPets()
	{
		Play.StartWithPet(g =>
		{
			// The first two pets' types are swapped. That is why unlocking the second head gives
			// curpet_index 1 with phead "0", and picking the first gives phead "1".
			g.pets[0].type.value = 1;
			g.pets[1].type.value = 0;
		});
		Play.Do("click " + Top + "PlayerInfo/Head", "wait 0.5");
		Assert.Equal("10000001", Play.Text(Popup + "ClientPanel/ClientInfo/Account/Text"));
		Assert.True(Play.Active(Popup + "ClientPanel/BottomPanel/Pets/Content/UserHead2/lock"));
		Play.Do("click " + Popup + "ClientPanel/BottomPanel/Pets/Content/UserHead2");
		Assert.Equal("100", Play.Text(Popup + "ClientPanel/UnlockInfo/Button/num"));
		Play.Do("click " + Popup + "ClientPanel/UnlockInfo/Button");
		// Unlocking costs the shown 100, taking gold from 500 to 400.
		Assert.Equal(400, Game.Instance.gold.value);
		Assert.Equal(1, Game.Instance.curpet_index);
		Assert.Equal("0", Game.Instance.phead);
		Assert.Equal("pet0", GameObject.Find(Top + "PlayerInfo/Head/Img").GetComponent<Image>().sprite.name);
		Assert.False(Play.Active(Popup + "ClientPanel/BottomPanel/Pets/Content/UserHead2/lock"));

		Play.Do("click " + Popup + "ClientPanel/BottomPanel/Pets/Content/UserHead1");
		Assert.Equal(0, Game.Instance.curpet_index);
		Assert.Equal("1", Game.Instance.phead);
		Assert.Equal("pet1", GameObject.Find(Top + "PlayerInfo/Head/Img").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void RenameGoesToTheServerAndTheCard()
	{
		Play.StartWithPet();
		Play.Do("click " + Top + "PlayerInfo/Head", "wait 0.5", "click " + Popup + "ClientPanel/ClientInfo/Name/BtnEdit", "wait 0.5");
		// The default name is the fixed prefix followed by the player id 10000001.
		Assert.Equal("玩家10000001", GameObject.Find(Popup + "InputPanel/InputField").GetComponent<InputField>().text);
		Play.Do("type " + Popup + "InputPanel/InputField 小红", "click " + Popup + "InputPanel/BtnOK");
		Assert.True(Play.Until(() => Game.Instance.pname == "小红"));
		Assert.Equal("小红", Play.Text(Popup + "ClientPanel/ClientInfo/Name/Text"));
		// The second name, containing "!", must be rejected. pname keeps the first rename, in
		// memory and after Fresh.Saved().
		Play.Do("click " + Popup + "ClientPanel/ClientInfo/Name/BtnEdit", "wait 0.5", "type " + Popup + "InputPanel/InputField 喵!星人", "click " + Popup + "InputPanel/BtnOK", "wait 1");
		Assert.Equal("小红", Game.Instance.pname);
		Fresh.Saved();
		Assert.Equal("小红", Game.Instance.pname);
	}

	[Fact]
	public void MainMusicPlaysAfterTheLoginMusicStopped()
	{
		Play.StartWithPet();
		HnAudioPlayer.instance.playLoginMusic();
		// The login music is stopped before the main music starts, and the main clip must end up
		// audible with a volume above zero.
		HnAudioPlayer.instance.stopLoginMusic();
		Play.Do("wait 1");
		HnAudioPlayer.instance.playMainMusic();
		Play.Do("wait 1");
		AudioSource music = GameObject.Find("Audio").GetComponent<AudioSource>();
		Assert.Equal("bgmusic2", music.clip.name);
		Assert.True(music.volume > 0);
	}

	[Fact]
	public void MusicAndSoundSwitchesAreKept()
	{
		Play.StartWithPet();
		Play.Do("click UICanvas/Setting/ToggleMusic", "click UICanvas/Setting/ToggleSound");
		Assert.False(Game.Instance.musicIsOn);
		Assert.False(Game.Instance.soundIsOn);
		Assert.False(GameObject.Find("Audio").GetComponent<AudioSource>().isPlaying);
		Assert.True(Play.Active("UICanvas/Setting/ToggleMusic/Off"));

		// The result of Until is not asserted; it only waits for the top bar before the kept
		// toggles are read after the restart.
		Play.Start("main", null, false);
		Play.Until(() => Play.Text(Top + "CoinPanel/Text") != string.Empty);
		Assert.False(GameObject.Find("UICanvas/Setting/ToggleMusic").GetComponent<Toggle>().isOn);
		Assert.True(Play.Active("UICanvas/Setting/ToggleSound/Off"));
	}
}
