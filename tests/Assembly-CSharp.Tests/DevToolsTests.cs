/*
 * Starts the devtools scene and checks what its buttons and start-up script write to the log.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The developer scripts, in their own scene.</summary>
public class DevToolsTests
{
	/// <summary>
	/// Collects every log line written while run executes; the handler is removed in finally even
	/// if run throws, so it cannot keep collecting into a later test.
	/// </summary>
	static List<string> Logged(System.Action run)
	{
		List<string> lines = new List<string>();
		System.Action<string> listen = lines.Add;
		Debug.Logged += listen;
		try
		{
			run();
		}
		finally
		{
			Debug.Logged -= listen;
		}
		return lines;
	}

	[Fact]
	public void ManagerButtonsSaveAndLoadMailAndFriends()
	{
		List<string> log = Logged(() =>
		{
			Play.Start("devtools");
			Play.Do("click DevTools/LoadMail", "click DevTools/SaveMail", "click DevTools/LoadMail");
			Play.Do("click DevTools/LoadFriend", "click DevTools/SaveFriend", "click DevTools/LoadFriend");
		});
		// Each Load logs the count, so the two lines show that the Save in between stored one
		// mail.
		Assert.Equal(new[] { "共有0封邮件", "共有1封邮件" }, log.FindAll(l => l.EndsWith("封邮件")));
		Assert.Equal(new[] { "共有0位好友", "共有1位好友" }, log.FindAll(l => l.EndsWith("位好友")));
	}

	[Fact]
	public void TestScriptEncryptsDevDataDecryptsPubDataAndListsLevelGroups()
	{
		List<string> log = Logged(() =>
		{
			Play.Start("devtools");
			Engine.Frame(0.02f);
		});
		string pub = File.ReadAllText(Path.Combine(Engine.ResourcesPath, "initData/users/sysdata_pub.txt"));
		Assert.Contains("enData:" + pub + "-------", log);
		Assert.Contains(log, l => l.StartsWith("deEnData:") && l.Contains("<base>10000001!"));
		Assert.Contains(log, l => l.Contains("<f b='f61' id='1'>") && l.Contains("<f b='f62' id='50'>"));
	}
}
