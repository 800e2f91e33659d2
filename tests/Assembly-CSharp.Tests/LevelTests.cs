/*
 * Drives the level scene end to end. Level opens a level as the map would and offers swap, settle
 * and popup helpers. LevelTests uses them to check the HUD, winning, losing, pausing, buying
 * tools, goals, focus loss, sharing, the separate level tester and the week match. Open with
 * fromMap true starts a new device through Play.StartWithPet; with false it keeps the running
 * game, save and server, so a test can open several levels in a row or prepare state first.
 */
using System;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level scene, opened as PlayPanel opens it: the map has set the level, its star scores (those of the
/// area's building unless given) and its win conditions, as the level building does; then the scene loads and plays.</summary>
static class Level
{
	/// <summary>
	/// Cell objects under this path are named x_y, so 3_0 is the cell at x 3, y 0.
	/// </summary>
	public const string Cells = "GameCanvas/GameManagerPanel/";
	public const string Hud = "UICanvas/ScorePanel/";
	public const string Tools = "UICanvas/ToolPanel/toolpanel/";
	public const string Popup = "PopupCanvas/PopupPanel/";

	public static void Open(int level, string stars = null, int area = 1, bool fromMap = true, Action<Game> save = null)
	{
		if (fromMap) Play.StartWithPet(save);
		MainScript.panelIndex = area;
		MainScript.curLevelIndex.value = level;
		MainScript.levelName = level.ToString("00000");
		// Without stars, they come from the area's building file. Its d element holds entries
		// separated by semicolons, and the entry that starts with the level and a comma is taken
		// with its first two fields dropped. So an entry 4,1,100,200,300 gives 100,200,300, and
		// the comma keeps level 4 from matching 41.
		if (stars == null)
		{
			string d = XDocument.Load(Path.Combine(Engine.ResourcesPath, "initData/maps/building" + area + ".xml")).Root.Element("d").Value;
			stars = string.Join(",", d.Split(';').First(e => e.StartsWith(level + ",")).Split(',').Skip(2));
		}
		MainScript.levelScore = stars;
		MainScript.lwc = new LevelWinCondition(MainScript.levelName, null);
		MainScript.lwc.load();
		// The first three numbers become the pass score and the two further star scores; fewer
		// than three throws here.
		int[] s = stars.Split(',').Select(int.Parse).ToArray();
		MainScript.lwc.scoreToReach = s[0];
		MainScript.lwc.scoreMilestone2 = s[1];
		MainScript.lwc.scoreMilestone3 = s[2];
		Application.LoadLevel("level");
		Engine.Frame(0.02f);
		// Done once the level scene is loaded and the go sign of the ready-go start has gone.
		Assert.True(Play.Until(() => Engine.LoadedScene == "level" && !Play.Active("UICanvas/ToolPanel/MiddlePanel/go")));
	}

	/// <summary>Taps two cells, then waits for the board to settle.</summary>
	public static void Swap(int x1, int y1, int x2, int y2)
	{
		Play.Do("click " + Cells + x1 + "_" + y1, "click " + Cells + x2 + "_" + y2);
		Settled();
	}

	public static void Settled()
	{
		// curMoved stays true while the board is moving, so this waits until it is at rest or 10
		// seconds have passed.
		Assert.True(Play.Until(() => !JMFUtils.gm.curMoved));
	}

	/// <summary>The first move the levels share: a row of three at the bottom left.</summary>
	public static void Standard()
	{
		Swap(2, 0, 2, 1);
	}

	public static string Piece(int x, int y)
	{
		GamePiece p = JMFUtils.gm.board[x, y].piece;
		return p == null ? null : p.thisPiece.name;
	}

	public static bool Shown(string panel)
	{
		// Waits up to 10 seconds for the named panel to be on top of the popup stack, not merely
		// present under another.
		return Play.Until(() => Play.Top() != null && Play.Top().name == panel);
	}
}

/// <summary>The jobs of the level scene, from the level start to its end.</summary>
public class LevelTests
{
	const string Cells = Level.Cells, Hud = Level.Hud, Popup = Level.Popup;

	[Fact]
	public void LevelStartBuildsTheBoardAndHudThenReadyGoStartsPlay()
	{
		Level.Open(4);
		Assert.Equal("第4关", Play.Text(Hud + "LevelP/Text"));
		// Level 4 has 5 moves and a shade goal, and the score goal is not shown.
		Assert.Equal("5", Play.Text(Hud + "Moves"));
		Assert.Equal("1", Play.Text(Hud + "Goals/Shade"));
		Assert.False(Play.Active(Hud + "Goals/Score"));
		Assert.True(Play.Active(Cells + "0_0/ShadedPanel0"));
		Assert.Equal("NormalPiece0", Level.Piece(0, 0));
		Assert.Equal("NormalPiece1", Level.Piece(1, 5));
		Assert.Equal(6, GameObject.Find("GameCanvas/MainCanvas/BoardContainer").transform.childCount);
		Assert.NotNull(GameObject.Find("GameCanvas/MaskCanvas/levelMask").GetComponent<Image>().sprite);
		Assert.Equal("pet0", GameObject.Find("UICanvas/ToolPanel/head").GetComponent<Image>().sprite.name);
		Assert.Equal("0", Play.Text("UICanvas/ToolPanel/powerbar/num/0"));
		Assert.Equal("2", Play.Text(Level.Tools + "0/num"));
		Assert.False(Play.Active("UICanvas/ToolPanel/MiddlePanel/ready"));
		Assert.True(GameObject.Find(Cells + "Bgm").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void WinShowsTheStarsKeepsTheScoreAndGoesOnToTheNextLevel()
	{
		Level.Open(1);
		int version = Game.Instance.localdata_version.value;
		Level.Standard();
		Assert.True(Level.Shown("WinPanel"));
		int score = JMFUtils.gm.score;
		Assert.Equal(score.ToString(), Play.Text(Popup + "WinPanel/score"));
		Assert.True(Play.Until(() => Play.Active(Popup + "WinPanel/StarLight/star1light")));
		Assert.False(Play.Active(Popup + "WinPanel/StarLight/star2light"));
		Assert.Equal(35, Game.Instance.life.value);
		// The win is saved: the score goes to the first slot of area_1 and the local data version
		// rises.
		Assert.Equal(score, Game.Instance.scores["area_1"][0].value);
		Assert.True(Play.Until(() => Game.Instance.localdata_version.value > version));
		Play.Do("click " + Popup + "WinPanel/next");
		Assert.True(Play.Until(() => Engine.LoadedScene == "main"));
		Assert.Equal(2, MainScript.curLevelIndex.value);
	}

	[Fact]
	public void OutOfMovesExtraMovesAreOfferedThenTheLevelIsLost()
	{
		// With stars from 1000 up, the level's single move cannot pass, so the first move ends in
		// SupplyPanel.
		Level.Open(2, "1000,2000,3000");
		Level.Standard();
		Assert.True(Level.Shown("SupplyPanel"));
		Assert.Equal("+5", Play.Text(Popup + "SupplyPanel/Moves"));
		Play.Do("click " + Popup + "SupplyPanel/BtnBuy");
		Assert.True(Play.Until(() => !Play.Active(Popup + "SupplyPanel")));
		Assert.Equal(470, Game.Instance.gold.value);
		Assert.Equal("5", Play.Text(Hud + "Moves"));
		Assert.Equal(1, JMFUtils.wc.supplyUsed);
		// After the bought moves, one swap leaves 4 moves and no popup.
		Level.Swap(4, 4, 5, 4);
		Assert.Equal("4", Play.Text(Hud + "Moves"));
		Assert.Null(Play.Top());

		// With only 3 lives saved, the lose path ends at BuyPowerPanel, and closing it returns to
		// the map.
		Level.Open(2, "1000,2000,3000", save: g => g.life.value = 3);
		Level.Standard();
		Assert.True(Level.Shown("SupplyPanel"));
		Play.Do("click " + Popup + "SupplyPanel/BtnClose");
		Assert.True(Level.Shown("LosePanel"));
		Assert.Equal(GameState.GameOver, JMFUtils.gm.gameState);
		Assert.Equal("第2关", Play.Text(Popup + "LosePanel/level"));
		Play.Do("click " + Popup + "LosePanel/BtnPower");
		Assert.True(Level.Shown("BuyPowerPanel"));
		Assert.True(Play.Until(() => !Play.Active(Popup + "LosePanel")));
		Play.Do("click " + Popup + "BuyPowerPanel/BtnClose");
		Assert.True(Play.Until(() => Engine.LoadedScene == "main"));
	}

	[Fact]
	public void PauseStopsTheClockSwitchesMusicAndRecordsARetry()
	{
		Level.Open(3);
		Play.Do("click UICanvas/ControlPanel/BtnPause");
		Assert.True(Level.Shown("PausePanel"));
		float paused = JMFUtils.wc.winTime;
		// While paused, 0.3 seconds of engine time leave winTime unchanged.
		Engine.Run(0.3f);
		Assert.Equal(paused, JMFUtils.wc.winTime);
		Play.Do("click " + Popup + "PausePanel/MusicPanel/Music");
		Assert.False(Game.Instance.musicIsOn);
		Assert.Equal("音乐已关闭", Play.Text(Popup + "PausePanel/MusicPanel/MusicTip"));
		Assert.False(GameObject.Find(Cells + "Bgm").GetComponent<AudioSource>().isPlaying);
		Play.Do("click " + Popup + "PausePanel/BtnContinue");
		Assert.True(Play.Until(() => JMFUtils.wc.winTime > paused + 0.2f));

		Play.Do("click UICanvas/ControlPanel/BtnPause");
		Assert.True(Level.Shown("PausePanel"));
		List<string> log = new List<string>();
		Action<string> listen = log.Add;
		Debug.Logged += listen;
		// Retrying logs a loss as lose info and then the save's success message before PlayPanel
		// shows.
		Play.Do("click " + Popup + "PausePanel/BtnRetry");
		Assert.Contains(log, l => l.StartsWith("lose info:0;3;0;2;"));
		Assert.True(Play.Until(() => log.Contains("通关信息保存成功")));
		Debug.Logged -= listen;
		Assert.True(Level.Shown("PlayPanel"));
		Play.Do("click " + Popup + "PlayPanel/BtnStart");
		Assert.True(Play.Until(() => Game.Instance.life.value == 25 && JMFUtils.wc.winTime == 0f && Play.Top() == null));
	}

	[Fact]
	public void ToolsBoughtWithGoldFillTheToolBar()
	{
		// The save starts with no tool 0, so tapping it opens PropPanel to buy one for 20 gold.
		Level.Open(11, save: g => g.items[0].number.value = 0);
		Play.Do("click " + Level.Tools + "0");
		Assert.True(Level.Shown("PropPanel"));
		Assert.Equal("1", Play.Text(Popup + "PropPanel/BuyItem/Panel/Num"));
		Assert.Equal("20", Play.Text(Popup + "PropPanel/BuyItem/Buy/Num"));
		Play.Do("click " + Popup + "PropPanel/BuyItem/Buy");
		Assert.Equal(480, Game.Instance.gold.value);
		Assert.Equal(1, Game.Instance.items[0].number.value);
		Assert.Equal("1", Play.Text(Level.Tools + "0/num"));
		Assert.True(Play.Until(() => !Play.Active(Popup + "PropPanel")));

		Play.Do("click UICanvas/ControlPanel/BtnPause");
		Assert.True(Level.Shown("PausePanel"));
		Play.Do("click " + Popup + "PausePanel/BtnBack");
		Assert.True(Play.Until(() => Engine.LoadedScene == "main"));
	}

	[Fact]
	public void EachGoalIsWonOnceMet()
	{
		string[] goals = { null, null, null, "Shade", "Dish", "Rock", "Jail", "Types", "Treasure", "Domain" };
		for (int level = 1; level <= 10; level++)
		{
			// Only level 1 comes from the map; levels 2 to 10 reuse the same game, and level 2 is
			// won by its own swap rather than the shared first move.
			Level.Open(level, fromMap: level == 1);
			if (level == 2) Level.Swap(4, 4, 5, 4);
			else Level.Standard();
			// goals lines up with levels 1 to 10; no goal counter is checked for levels 1 to 3.
			if (goals[level - 1] != null) Assert.Equal("0", Play.Text(Hud + "Goals/" + goals[level - 1]));
			Assert.True(Level.Shown("WinPanel"), "level " + level);
			Assert.True(Play.Until(() => Play.Active(Popup + "WinPanel/StarLight/star1light")), "level " + level);
		}
	}

	[Fact]
	public void BackToTheMapAfterALongTimeAway()
	{
		Level.Open(1);
		// Losing and regaining focus at once keeps the level open.
		Play.Do("focus false", "focus true");
		Assert.Equal("level", Engine.LoadedScene);
		Play.Do("focus false");
		// Moving the private dataTime 11 minutes back makes the next focus count as a long
		// absence, which returns to the map and resets levelName.
		typeof(GamePanelScript).GetField("dataTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(UnityEngine.Object.FindObjectOfType<GamePanelScript>(), DateTime.Now.AddMinutes(-11));
		Play.Do("focus true");
		Assert.True(Play.Until(() => Engine.LoadedScene == "main"));
		Assert.Equal("00000", MainScript.levelName);
	}

	[Fact]
	public void SharesOfTheLevelGoThroughWeChat()
	{
		Level.Open(1);
		// Each share writes a numbered jpg and txt pair under the device folder's wxshare,
		// numbered in order.
		string shares = Path.Combine(Play.Dir, "wxshare");
		Play.Do("click UICanvas/SharePanel/WXFriend");
		Assert.True(Play.Until(() => File.Exists(Path.Combine(shares, "share1.jpg"))));
		Assert.Contains("scene: session\ntitle: 消消部落\n", File.ReadAllText(Path.Combine(shares, "share1.txt")));

		Play.Do("click UICanvas/ControlPanel/BtnPause", "click " + Popup + "PausePanel/SharePanel/WXPYQ");
		Assert.True(Play.Until(() => File.Exists(Path.Combine(shares, "share2.jpg"))));
		Assert.Contains("scene: timeline\ntitle: 消消部落第1关！\ntext: You can you up！", File.ReadAllText(Path.Combine(shares, "share2.txt")));
		Assert.True(Level.Shown("PausePanel"));
		Play.Do("click " + Popup + "PausePanel/BtnContinue");

		Level.Standard();
		Assert.True(Level.Shown("WinPanel"));
		Play.Do("click " + Popup + "WinPanel/Share");
		Assert.True(Play.Until(() => File.Exists(Path.Combine(shares, "share3.jpg"))));
		Assert.Contains("scene: timeline\ntitle: 消消部落第1关！\n", File.ReadAllText(Path.Combine(shares, "share3.txt")));
	}

	[Fact]
	public void LevelTesterPlaysALevelFileFromTheStart()
	{
		Play.Start("devtools", g => g.pets = Fresh.Pets());
		ProcessStartInfo start = new ProcessStartInfo("dotnet")
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		// Runs Player.dll as its own process with the level file and level number, pointed by
		// environment variables at the same data folder and server. Its commands come on standard
		// input and end with quit, so the process exits and ReadToEnd returns.
		foreach (string arg in new[] { "Player.dll", Path.Combine(Engine.ResourcesPath, "initData/levels/00004.xml"), "4" }) start.ArgumentList.Add(arg);
		start.Environment["GAME_SCENE"] = "leveltester";
		start.Environment["GAME_DATA_DIR"] = Play.Dir;
		start.Environment["GAME_SERVER_URL"] = Play.ServerUrl;
		using (Process player = Process.Start(start))
		{
			player.StandardInput.Write("wait 4\nshow UICanvas/ScorePanel\nclick " + Cells + "2_0\nclick " + Cells + "2_1\nwait 4\nshow " + Popup + "WinPanel\nquit\n");
			player.StandardInput.Close();
			string output = player.StandardOutput.ReadToEnd();
			player.WaitForExit();
			Assert.Contains("Text text=\"第4关\"", output);
			Assert.Contains("Shade text=\"1\"", output);
			Assert.Contains("level text=\"第4关\"", output);
		}
	}

	[Fact]
	public void WeekMatchLevelChecksThePauseAndUploadsAWinToTheTeam()
	{
		Play.StartWithPet();
		bool joined = false;
		// The team is joined before the level opens, since the win is uploaded to it.
		ZDDataManager.Instance.joinOrLeaveZhandui_s404("100003", string.Empty, (succ, info) => joined = succ, true);
		Assert.True(Play.Until(() => joined));
		MainScript.isWeekMatch = true;
		// isWeekMatch is set before opening, and fromMap false keeps the game, and with it the
		// team, from being replaced by a new device.
		Level.Open(1, "20,40,60", 21, false);
		Play.Do("click UICanvas/ControlPanel/BtnPause");
		Assert.True(Level.Shown("PausePanel"));
		Play.Do("click " + Popup + "PausePanel/BtnContinue");
		Level.Standard();
		Assert.True(Level.Shown("WinPanel"));
		// Level 1's score entry in myTeam must name this player and hold the game's score.
		Assert.True(Play.Until(() => ZDDataManager.myTeam?.levelScores != null && ZDDataManager.myTeam.levelScores.ContainsKey(1) && ZDDataManager.myTeam.levelScores[1].member.pid == Game.Instance.pid));
		Assert.Equal(JMFUtils.gm.score, ZDDataManager.myTeam.levelScores[1].score.value);
	}
}
