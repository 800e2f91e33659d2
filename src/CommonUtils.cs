/*
 * Static helpers: a salted MD5 hex signature used for server requests, paths under Unity's data
 * and streaming-assets folders, a world-to-screen conversion measured from the top, regex
 * validators, and an exit flow that either hands off to the Android plugin or asks through the
 * confirm popup.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Text.RegularExpressions;

public class CommonUtils
{
	public static string md5Digest(string data)
	{
		// A fixed suffix is appended before hashing; 16 digest bytes written as "x2" give a
		// 32-character lowercase hex string.
		byte[] bData = Encoding.UTF8.GetBytes(data + "SIGNING_SALT_PLACEHOLDER");

		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] digestBytes = md5.ComputeHash(bData);

		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < digestBytes.Length; ++i)
		{
			sb.AppendFormat("{0:x2}", digestBytes[i]);
		}
		
		return sb.ToString();
	}

	public static string fixFilePath(string path)
	{
		// No separator is added, so path must begin with "/".
		return Application.dataPath + path;
	}

    public static string getRawFilePath(string filename)
    {
        return Application.streamingAssetsPath + "/" + filename;
    }

	public static Vector3 toScreenPosition(Vector3 pos, Camera camera)
	{
		pos = camera.WorldToScreenPoint(pos);
		// Unity's screen origin is bottom-left; flipping y measures the result from the top edge.
		pos.y = Screen.height - pos.y;
		return pos;
	}

	public static bool isNumeric(string content)
	{
		Regex reg = new Regex("^[0-9]+$");
		return reg.IsMatch(content);
	}
	
	public static bool isPhoneNum(string content)
	{
		// Accepts "1" followed by ten digits (eleven in total), or "+" followed by thirteen
		// digits.
		Regex reg1 = new Regex("^1\\d{10}$");
		Regex reg2 = new Regex("^\\+\\d{13}$");
		return reg1.IsMatch(content) || reg2.IsMatch(content);
	}
	
	public static bool isNumOrAlpha(string content)
	{
		Regex reg = new Regex("^[A-Za-z0-9]+$");
		return reg.IsMatch(content);
	}
	
	public static bool isChinese(string content)
	{
		Regex reg = new Regex(@"^[\u4e00-\u9fa5]+$");
		return reg.IsMatch(content);
	}
	
	public static bool isEmail(string content)
	{
		Regex reg = new Regex(@"^[a-z]([a-z0-9]*[-_]?[a-z0-9]+)*@([a-z0-9]*[-_]?[a-z0-9]+)+[\.][a-z]{2,3}([\.][a-z]{2})?$");
		return reg.IsMatch(content);
	}
	
	public static void ExitGame()
	{
		Action onConfirm = () => {
			Application.Quit();
		};

        // With the plugin present and channel 0 or 2, the plugin handles the prompt and the game
        // quits only if it reports true; in every other case the confirm popup is used.
        if (AndroidPluginManager.Instance.payPluginObj != null)
        {
            if (Game.Instance.appChannelID == 0 || Game.Instance.appChannelID == 2)
            {
                AndroidPluginManager.Instance.ExitGame((bool result) =>
                                                       {
                    if (result)
                    {
                        onConfirm();
                    }
                });
                return;
            }
        }

		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "您确定要退出游戏吗？", onConfirm, null);
	}
}
