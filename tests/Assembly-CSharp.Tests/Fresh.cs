using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new persistent data folder and new game singletons, as on a device where the game never ran.</summary>
static class Fresh
{
	public static string Device()
	{
		Engine.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Engine.PersistentDataPath = dir;
		Restart();
		return dir;
	}

	/// <summary>The game starts again on the same device: what it keeps in memory is gone, the files stay.</summary>
	public static void Restart()
	{
		Clear(typeof(Game), "instance");
		Clear(typeof(MailDataManager), "instance");
		Clear(typeof(FriendDataManager), "instance");
	}

	static void Clear(Type type, string field)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}
}
