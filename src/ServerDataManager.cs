/*
 * Sends level results and player profile changes to the server as signed form posts, and reports
 * the outcome through optional callbacks. Each public method builds the form, signs the action
 * name, pid and key fields with md5, attaches Game.Instance.ToString(true) and starts a coroutine.
 * A successful reply is parsed as an integer into Game.Instance.localdata_version.value.
 */
using UnityEngine;
using System.Collections;
using System;
public class ServerDataManager {

	public ServerDataManager ()
	{
	}

    /// <summary>
    /// 通过CTH发送数据
    /// </summary>
    public static void s201_uploadLevelData(int type, int levelIndex, bool win, int playTime, int[] toolUsed, int score, int moves, Action<bool, string> callBack)
    {
        // Packs the results as a ';'-joined string, which is also what the signature covers. For
        // type 1, level 5, a win, 120, tools {3,0,2}, score 900 and 14 moves this gives
        // "1;5;1;120;3,0,2;900;14".
        string data = type.ToString();

        data += ";" + levelIndex;

        data += ";" + (win ? 1 : 0);

        data += ";" + playTime;

        data += ";" + getStr(toolUsed);

        data += ";" + score;

        data += ";" + moves;


        WWWForm form = new WWWForm();

        form.AddField("a", "s201");
        form.AddField("p", Game.Instance.pid);
        form.AddField("r", data);

        form.AddField("s", Game.Instance.ToString(true));

        string code = CommonUtils.md5Digest("s201" + Game.Instance.pid + data);

        form.AddField("c", code);


        CoroutineHelper.StartCoroutine(s201_uploadLevelData_request(form, callBack));
    }

    private static IEnumerator s201_uploadLevelData_request(WWWForm form, Action<bool, string> callBack)
    {
        Debug.Log("向服务器发送请求（提交通关信息）：" + Game.Instance.serverurl);
        WWW w = new WWW(Game.Instance.serverurl, form);

        yield return w;


        if (w.isDone)
        {
            if (w.error != null)
            {
                Debug.Log("网络连接错误:" + w.error);
                if (callBack != null)
                    callBack(false, "网络连接错误");
            }
            else if (w.text.Length > 4)
            {
                // A reply longer than four characters is taken as the new version number, and
                // int.Parse throws if it is not numeric. Shorter replies report failure.
                Game.Instance.localdata_version.value = int.Parse(w.text);
                if (callBack != null)
                    callBack(true, "保存成功");
            }
            else
            {
                if (callBack != null)
                    callBack(false, "保存失败");
            }
        }
    }

    /// <summary>
    /// Joins values with ','. {3,0,2} becomes "3,0,2," and the trailing comma is cut off. A null or
    /// empty array gives an empty string.
    /// </summary>
    private static string getStr(int[] list)
    {
        string result = string.Empty;
        if (list != null && list.Length > 0)
        {
            for (int i = 0; i < list.Length; i++)
            {
                result += list[i] + ",";
            }
            result = result.Substring(0, result.Length - 1);
        }

        return result;
    }


    public static void s204_savePlayerInfo(string email, string psw, string name, string head, Action<bool, string> callBack)
    {
        WWWForm form = new WWWForm();

        form.AddField("a", "s204");
        form.AddField("p", Game.Instance.pid);

        form.AddField("r", email);

        form.AddField("s", psw);

        form.AddField("t", name);

        form.AddField("u", head);

        form.AddField("v", Game.Instance.ToString(true));
        // a+p+r+s

        string code = CommonUtils.md5Digest("s204" + Game.Instance.pid + email + psw);
        form.AddField("c", code);


        CoroutineHelper.StartCoroutine(s204_savePlayerInfo_request(form, callBack));
    }

    private static IEnumerator s204_savePlayerInfo_request(WWWForm form, Action<bool, string> callBack)
    {
        Debug.Log("向服务器发送请求：" + Game.Instance.serverurl);
        WWW w = new WWW(Game.Instance.serverurl, form);

        // Polls once per second for up to four tries, so a reply that takes longer than about four
        // seconds is reported below as a timeout.
        int waittime = 0;
        while (!w.isDone && waittime < 4)
        {
            waittime++;
            Debug.Log("waiting response:" + Time.time);
            yield return new WaitForSeconds(1f);
        }

        Debug.Log("www 响应");

        LoadingPanelScript.closeLoading();


        if (w.isDone)
        {
            // "1" and "0" are failures. A longer reply is stored as the version only when a
            // callback was given. Other replies of two characters or fewer get no callback.
            if (w.error != null)
            {
                Debug.Log("错误:" + w.error);
                if (callBack != null)
                    callBack(false, "奇怪，找不到服务器哦！");
            }
            else if (w.text.Equals("1"))
            {
                if (callBack != null)
                    callBack(false, "保存失败,请检查信息或邮箱已被绑定");
            }
            else if (w.text.Equals("0"))
            {
                if (callBack != null)
                    callBack(false, "保存失败");
            }
            else if (w.text.Length > 2 && callBack != null)
            {
                Game.Instance.localdata_version.value = int.Parse(w.text);
                callBack(true, "保存成功");
            }
        }
        else
        {
            if (callBack != null)
                callBack(false, "连接超时,网络不给力哦");
        }
    }


}
