/*
 * Posts an email and password to the game server under action s204, signed with an MD5 digest of
 * the action, player id, email and password. It then waits about four seconds for the reply and
 * logs any error.
 */
using UnityEngine;
using System.Collections;


public class SaveEmalAndPsd : MonoBehaviour
{
    public void s204_saveEmalAndPsw(string email, string psw)
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "s204");
        form.AddField("p", Game.Instance.pid);

        form.AddField("r", email);
        form.AddField("s", psw);

        // The digest covers the same values sent in fields a, p, r and s, joined in that order.
        string md5 = CommonUtils.md5Digest("s204" + Game.Instance.pid + email + psw);
        form.AddField("c", md5);
        StartCoroutine(s204_saveEmalAndPsw_request(form));
    }

    IEnumerator s204_saveEmalAndPsw_request(WWWForm form)
    {
        Debug.Log("向服务器发送请求：" + Game.Instance.serverurl);
        WWW w = new WWW(Game.Instance.serverurl, form);

        int waittime = 0;
        // Checks once per second, at most four times; if the request has not finished by then, no
        // response handling runs.
        while (!w.isDone && waittime < 4)
        {
            waittime++;
            Debug.Log("waiting response:" + Time.time);
            yield return new WaitForSeconds(1);
        }
        Debug.Log("www 响应");
        if (w.isDone)
        {
            s204_saveEmalAndPsw__response(w);
        }

    }

    void s204_saveEmalAndPsw__response(WWW w)
    {
        Debug.Log("connection responsed:" + Time.time);
        // Only errors are logged; the response body is not read.
        if (w.error != null)
        {
            Debug.Log("错误:" + w.error);
        }
    }
}
