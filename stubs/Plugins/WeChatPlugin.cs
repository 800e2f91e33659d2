// Stand-in for the WeChat share SDK (not the real SDK): what would be shared (scene, title, text, url, image) is
// written to wxshare/ in the persistent data folder and logged.
using System.IO;
using UnityEngine;

public class WeChatPlugin
{
	public void ShareImage(bool timeline, string title, string desc, byte[] image)
	{
		Write(timeline, title, desc, null, image, "jpg");
	}

	public void ShareUrl(bool timeline, string title, string desc, string url, byte[] thumb)
	{
		Write(timeline, title, desc, url, thumb, "png");
	}

	static void Write(bool timeline, string title, string desc, string url, byte[] image, string ext)
	{
		string dir = Path.Combine(Application.persistentDataPath, "wxshare");
		Directory.CreateDirectory(dir);
		string name = "share" + (Directory.GetFiles(dir, "*.txt").Length + 1);
		string text = "scene: " + (timeline ? "timeline" : "session") + "\ntitle: " + title + "\ntext: " + desc + "\nurl: " + url
			+ "\nimage: " + (image == null ? "none" : name + "." + ext + " (" + image.Length + " bytes)") + "\n";
		File.WriteAllText(Path.Combine(dir, name + ".txt"), text);
		if (image != null) File.WriteAllBytes(Path.Combine(dir, name + "." + ext), image);
		Debug.Log("WeChat stand-in: shared " + Path.Combine(dir, name + ".txt") + "\n" + text);
	}
}
