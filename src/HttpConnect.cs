/*
 * Posts a signed s910 form to the game server, checks the MD5 signature of the reply and logs the
 * result. S910 builds the form, the senddata coroutine posts it, and check validates the reply
 * text.
 */
using System.Collections;
using UnityEngine;
public class HttpConnect : MonoBehaviour
{
	private void Start()
	{
	}

	public void S910(string pid, string playerid2, string funcid, string receive)
	{
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("a", "s910");
		wWWForm.AddField("p", pid);
		wWWForm.AddField("p2", playerid2);
		wWWForm.AddField("f", funcid);
		wWWForm.AddField("r", receive);
		string data = CommonUtils.md5Digest("s910" + pid + funcid + receive);
		wWWForm.AddField("c", data);
		StartCoroutine(senddata(wWWForm));
	}

	private IEnumerator senddata(WWWForm form)
	{
		WWW postData = new WWW(Game.Instance.serverurl, form);
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("错误:" + postData.error);
			yield break;
		}
		else
		{
			check(postData.text);

		}
	}

	/// <summary>
	/// Replies shorter than five characters fail. Otherwise the fifth comma field must equal the
	/// MD5 of appid followed by the first four fields.
	/// </summary>
	private void check(string data)
	{
		if (data.Length < 5)
		{
			Debug.Log("购买失败");
			return;
		}
		string[] array = data.Split(",".ToCharArray());
		string text = CommonUtils.md5Digest(Game.Instance.appid + array[0] + array[1] + array[2] + array[3]);
		if (text.Equals(array[4]))
		{
			Debug.Log("is ok");
		}
		else
		{
			Debug.Log("无效购买");
		}
	}
}
