using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new persistent data folder and new game singletons, as on a device where the game never ran.</summary>
static class Fresh
{
	public static string Device()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Engine.PersistentDataPath = dir;
		Restart();
		return dir;
	}

	/// <summary>The game starts again on the same device: what it kept in memory is gone, the files stay.</summary>
	public static void Restart()
	{
		Engine.Reset();
		UnityEngine.Random.InitState(1);
		Clear(typeof(Game), "instance");
		Clear(typeof(MailDataManager), "instance");
		Clear(typeof(FriendDataManager), "instance");
		MainScript.curLevelIndex = new EncryptValue(1);
		MainScript.panelIndex = 1;
		MainScript.isWeekMatch = false;
		MainScript.isFail = true;
		MainScript.updateLifeLeftTime = -1;
		ZDDataManager.myTeam = null;
		ZDDataManager.version = "0";
		ZDDataManager.weekList.Clear();
		ZDDataManager.seasonList.Clear();
		ZDDataManager.weekTeamID.Clear();
		ZDDataManager.seasonTeamID.Clear();
		ZDDataManager.rollInfos.Clear();
	}

	static void Clear(Type type, string field)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	/// <summary>The save as the next start would read it.</summary>
	public static Game Saved()
	{
		Restart();
		Game.Instance.loadData();
		return Game.Instance;
	}

	/// <summary>Changes the save before the game starts, as an earlier play would have left it.</summary>
	public static void Save(Action<Game> change)
	{
		Game.Instance.loadData();
		change(Game.Instance);
		Game.Instance.save();
		Clear(typeof(Game), "instance");
	}

	public static Pet[] Pets()
	{
		Pet[] pets = new Pet[8];
		for (int i = 0; i < 8; i++) pets[i] = new Pet(i, i > 0, i, 1, 0, new int[] { 10, 16, 9, 12, 8, 5 });
		return pets;
	}
}

/// <summary>The game as the start (player/) runs it, against a new game server stand-in on a loopback port.</summary>
static class Play
{
	static bool registered;
	public static StandInServer Server;
	public static string ServerUrl;
	public static string Dir;

	public static void Start(string scene = "main", Action<Game> save = null, bool newDevice = true, Action<Game> started = null)
	{
		if (!registered)
		{
			System.Threading.ThreadPool.SetMinThreads(16, 16);
			Host.RegisterScenes();
			registered = true;
		}
		Server?.Dispose();
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server = new StandInServer(port);
		Server.Start();
		ServerUrl = "http://127.0.0.1:" + port + StandInServer.ServicePath;
		if (newDevice) Dir = Fresh.Device();
		else Fresh.Restart();
		if (save != null) Fresh.Save(save);
		Host.Start(Dir, ServerUrl, scene);
		if (started != null) started(Game.Instance);
	}

	/// <summary>Starts with a save that already has its pets and today's sign-in taken, as every start after the first day.</summary>
	public static void StartWithPet(Action<Game> save = null, Action<Game> started = null)
	{
		Start("main", g =>
		{
			g.pets = Fresh.Pets();
			g.pets[0].locked.value = 0;
			g.qdjianli = string.Empty;
			if (save != null) save(g);
		}, true, started);
		Until(() => Text("UICanvas/Top/CoinPanel/Text") != string.Empty && Game.Instance.isonline);
	}

	public static string Do(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string c in commands) Host.Execute(c, output);
		NoScriptThrew();
		return output.ToString();
	}

	public static bool Until(Func<bool> condition, float seconds = 10f)
	{
		bool met = Engine.RunUntil(condition, seconds);
		NoScriptThrew();
		return met;
	}

	/// <summary>A script's exception inside an engine callback is only logged, as in Unity; here it fails the test.</summary>
	static void NoScriptThrew()
	{
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Taps level 1 on the map and its start, as a player short of lives reaches BuyPowerPanel.</summary>
	public static void StartLevel1()
	{
		Until(() => Active("Main/Panel/ScrollRect/Panel/floor1/level1"));
		Do("click Main/Panel/ScrollRect/Panel/floor1/level1");
		Until(() => Active("PopupCanvas/PopupPanel/PlayPanel"));
		Do("click PopupCanvas/PopupPanel/PlayPanel/BtnStart", "wait 0.5");
	}

	public static bool Active(string path)
	{
		return GameObject.Find(path) != null;
	}

	public static string Text(string path)
	{
		GameObject go = GameObject.Find(path);
		return go == null ? null : go.GetComponent<Text>().text;
	}

	/// <summary>The panel on top of the popup stack.</summary>
	public static GameObject Top()
	{
		Stack<GameObject> shown = GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showObjs;
		return shown.Count == 0 ? null : shown.Peek();
	}
}
