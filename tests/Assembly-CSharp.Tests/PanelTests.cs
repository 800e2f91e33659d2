/*
 * Checks the map's popup panels and the pay flow: playing a level, the floor slider, panel
 * switching, the store, recharge packs, sign-in and the player info panel. Each test boots through
 * Play.StartWithPet or Play.Start, clicks hierarchy paths, and reads Play.Top, Play.Text and
 * Game.Instance. Purchases are paid only inside Paid; outside it the same clicks must leave gold
 * and items unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The map's panels and the pay flow, from the start.</summary>
public class PanelTests
{
	const string Top = "UICanvas/Top/";
	const string Popup = "PopupCanvas/PopupPanel/";
	const string Floors = "Main/Panel/ScrollRect/Panel/";

	static void Paid(params string[] commands)
	{
		// The finally block resets AnswerPaid even when a command throws, so later steps and tests
		// see unpaid answers.
		PayPlugin.AnswerPaid = true;
		try
		{
			Play.Do(commands);
		}
		finally
		{
			PayPlugin.AnswerPaid = false;
		}
	}

	[Fact]
	public void LevelBuildingOpensPlayPanelAndStartPaysLivesOrOpensBuyPower()
	{
		Play.StartWithPet();
		Assert.True(Play.Until(() => Play.Active(Floors + "floor1/level1")));
		Play.Do("click " + Floors + "floor1/level1");
		Assert.True(Play.Until(() => Play.Active(Popup + "PlayPanel")));
		Assert.Equal("第1关", Play.Text(Popup + "PlayPanel/Level"));
		Assert.Equal("目标分数：60", Play.Text(Popup + "PlayPanel/Target"));
		Play.Do("click " + Popup + "PlayPanel/BtnStart");
		// Starting level 1 builds the board and costs 5 lives, taking 30 down to the 25 read after
		// Fresh.Saved(). With only 3 lives, the same start opens BuyPowerPanel, spends nothing and
		// builds no board.
		Assert.True(Play.Until(() => Play.Active("GameCanvas/GameManagerPanel/2_0")));
		Fresh.Saved();
		Assert.Equal(25, Game.Instance.life.value);

		Play.StartWithPet(g => g.life.value = 3);
		Play.StartLevel1();
		Assert.Equal("BuyPowerPanel", Play.Top().name);
		Assert.Equal(3, Game.Instance.life.value);
		Assert.False(Play.Active("GameCanvas"));
	}

	[Fact]
	public void FloorSliderMovesTheMap()
	{
		Play.StartWithPet();
		Assert.True(Play.Until(() => Play.Active(Floors + "floor1/level1")));
		Play.Do("click Main/Struct", "wait 0.5");
		Slider slider = GameObject.Find(Popup + "StructPanel/Slider").GetComponent<Slider>();
		// The slider opens at 4 with a maximum of 9, matching MainScript.maxFloor. Setting it to 8
		// must build floor 8 with level 16, and leave level 16 off floor 7 and floor 2 unbuilt.
		Assert.Equal(4f, slider.value);
		Assert.Equal(9f, slider.maxValue);
		Play.Do("type " + Popup + "StructPanel/Slider 8");
		Assert.Equal(8, MainScript.buildingSliderIndex);
		Assert.True(Play.Active(Floors + "floor8/level16"));
		Assert.False(Play.Active(Floors + "floor7/level16"));
		Assert.False(Play.Active(Floors + "floor2"));
	}

	[Fact]
	public void APanelOpenedFromTheRightClosesForTheNext()
	{
		Play.StartWithPet();
		// The StructPanel is made to pop from the right. Opening the store next must close it and
		// leave StorePanel on top.
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().setPopDirection("StructPanel", PopUpPanelScript.PopDirection.Right);
		Play.Do("click Main/Struct", "wait 0.5", "click " + Top + "CoinPanel", "wait 0.5");
		Assert.False(Play.Active(Popup + "StructPanel"));
		Assert.Equal("StorePanel", Play.Top()?.name);
	}

	[Fact]
	public void ShortOfGoldOpensTheStoreWhichSellsOnlyWhenPaid()
	{
		Play.StartWithPet(g =>
		{
			g.life.value = 3;
			g.gold.value = 10;
		});
		Play.StartLevel1();
		// With 10 gold, buying one life opens the store instead. An unpaid xc_gold2 click closes
		// the store and keeps gold at 10.
		Play.Do("click " + Popup + "BuyPowerPanel/BuyPanel/Panel2/PowerButton", "wait 0.5");
		Assert.Equal("StorePanel", Play.Top().name);
		Assert.Equal("600金币", Play.Text(Popup + "StorePanel/Content/xc_gold2/Num"));
		Assert.Equal("30", Play.Text(Popup + "StorePanel/Content/xc_gold2/Cost"));
		Play.Do("click " + Popup + "StorePanel/Content/xc_gold2", "wait 0.5");
		Assert.Null(Play.Top());
		Assert.Equal(10, Game.Instance.gold.value);

		Play.Do("click " + Top + "CoinPanel", "wait 0.5");
		// Paid, xc_gold2 adds 600 for 610 gold, and xc_maxlife raises the maximum to 35. The gold
		// total is still 610 after Fresh.Saved().
		Paid("click " + Popup + "StorePanel/Content/xc_gold2", "wait 0.5", "click " + Top + "CoinPanel", "wait 0.5", "click " + Popup + "StorePanel/Content/xc_maxlife", "wait 0.5");
		Assert.Equal("610", Play.Text(Top + "CoinPanel/Text"));
		Assert.Equal(35, Game.Instance.maxlife.value);
		Fresh.Saved();
		Assert.Equal(610, Game.Instance.gold.value);
	}

	[Fact]
	public void FirstRechargePackClosesUnpaidAndGivesWhenPaid()
	{
		Play.StartWithPet();
		Play.Do("click UICanvas/FuncBox/FirRecharge", "wait 1.5");
		Assert.Equal("首充", Play.Text(Popup + "RechargePanel/Title"));
		Assert.Equal("18", Play.Text(Popup + "RechargePanel/Btn/Text"));
		Assert.Equal("x2000", Play.Text(Popup + "RechargePanel/treasurePanel/Present1/Num"));
		// Unpaid, the pack closes with gold at 500 and firstRecharge still "1".
		Play.Do("click " + Popup + "RechargePanel/Btn", "wait 0.5");
		Assert.Null(Play.Top());
		Assert.Equal(500, Game.Instance.gold.value);
		Assert.Equal("1", Game.Instance.firstRecharge);

		Play.Do("click UICanvas/FuncBox/FirRecharge", "wait 1.5");
		// Paid, the pack adds 2000 for 2500 gold and hides its button. It stores firstRecharge "0"
		// together with the listed pops and item counts.
		Paid("click " + Popup + "RechargePanel/Btn", "wait 0.5");
		Assert.Null(Play.Top());
		Assert.Equal("2500", Play.Text(Top + "CoinPanel/Text"));
		Assert.False(Play.Active("UICanvas/FuncBox/FirRecharge"));
		Fresh.Saved();
		Assert.Equal("0", Game.Instance.firstRecharge);
		Assert.Equal(50, Game.Instance.pops[5].value);
		Assert.Equal(4, Game.Instance.items[3].number.value);
		Assert.Equal(2, Game.Instance.items[4].number.value);
	}

	[Fact]
	public void TodaysGiftPackGivesItsOwnGoodsAndLeavesTheFirstRecharge()
	{
		// The todaygift value drives the pack's title and goods. Paying adds 300 gold, 500 to 800,
		// along with the other listed goods, while firstRecharge stays "1".
		Play.StartWithPet(g => g.todaygift = "7;超值礼包;300,10,10,10,10,10,10,1,1,1,1");
		Play.Do("click UICanvas/FuncBox/ActivityRecharge", "wait 1.5");
		Assert.Equal("超值礼包", Play.Text(Popup + "RechargePanel/Title"));
		Assert.Equal("12", Play.Text(Popup + "RechargePanel/Btn/Text"));
		Paid("click " + Popup + "RechargePanel/Btn", "wait 0.5");
		Assert.Equal(800, Game.Instance.gold.value);
		Assert.Equal(10, Game.Instance.pops[0].value);
		Assert.Equal(3, Game.Instance.items[0].number.value);
		Assert.Equal("1", Game.Instance.firstRecharge);
	}

	[Fact]
	public void SignInGivesOneRewardADayAndAdvancesTheDay()
	{
		Play.Start();
		Assert.True(Play.Until(() => Play.Active(Popup + "PetPanel")));
		// OK is pressed without choosing a head, and the sign panel must follow on its own within
		// 5 seconds.
		Play.Do("click " + Popup + "PetPanel/BtnOK");
		Assert.True(Play.Until(() => Play.Active(Popup + "SignPanel"), 5));
		Assert.True(Play.Active("UICanvas/FuncBox/Sign"));
		Assert.True(MainScript.instance.isSignShow);
		Assert.Equal("已连续签到0天", Play.Text(Popup + "SignPanel/Day"));
		// The first sign-in gives 100 gold, taking 500 to 600, and shows the day-1 reward panel.
		Play.Do("click " + Popup + "SignPanel/BtnSign", "wait 0.5");
		Assert.Equal("TreasurePanel2", Play.Top().name);
		Assert.Equal("x100", Play.Text(Popup + "TreasurePanel2/Present1/Num"));
		Assert.Equal("第1天签到奖励", Play.Text(Popup + "TreasurePanel2/Tip"));
		Assert.Equal("600", Play.Text(Top + "CoinPanel/Text"));

		Play.Do("click " + Popup + "TreasurePanel2/BtnOK", "wait 0.5");
		Assert.Equal("SignPanel", Play.Top().name);
		Assert.Equal("已连续签到1天", Play.Text(Popup + "SignPanel/Day"));
		// A second sign-in on the same day must give nothing, leaving 600. The save keeps qdIndex
		// 1 and an empty qdjianli.
		Play.Do("click " + Popup + "SignPanel/BtnSign", "wait 0.5");
		Assert.Equal(600, Game.Instance.gold.value);
		Fresh.Saved();
		Assert.Equal(1, Game.Instance.qdIndex);
		Assert.Equal(string.Empty, Game.Instance.qdjianli);
		Assert.Equal(1, Game.Instance.pops[0].value);
		Assert.Equal(3, Game.Instance.items[0].number.value);
	}

	[Fact]
	public void PlayerInfoPanelShowsThePlayer()
	{
		Play.StartWithPet();
		Play.Do("click UICanvas/Setting/PlayerInfo", "wait 0.5");
		// The panel shows the player id and the default name built from it.
		Assert.Equal("10000001", Play.Text(Popup + "PlayerInfoPanel/ID/Text"));
		Assert.Equal("玩家10000001", Play.Text(Popup + "PlayerInfoPanel/Name/Text"));
		Play.Do("click " + Popup + "PlayerInfoPanel/BtnClose", "wait 0.5");
		Assert.Null(Play.Top());
	}
}
