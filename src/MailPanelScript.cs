/*
 * Hosts the mail list: builds one MailListItemScript row per entry of MailDataManager's mail list
 * inside a scroll view, and offers an animated tip text for rows to report results. show trims the
 * stored list to its first 50 mails, saves, and rebuilds all rows. hide does the same trim, asks
 * FuncBoxControlScript to recheck mail, closes the popup and destroys the rows. Static helpers
 * supply the title and type label for each mail type. A server path posts an s202 request with an
 * md5 check code, appends any returned mails and then reloads the list whether or not the request
 * worked.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Security.Cryptography;
using PlatformSDK.Scripts;

public class MailPanelScript : MonoBehaviour {
    public GameObject mailItem;
    /// <summary>
    /// Vertical spacing between rows in UI units, also used to size the scroll content.
    /// </summary>
    private float interval = 120;

    Vector2 nowV2;
    float contentLen;
    // Use this for initialization
    public void Start () {
        Transform txtTip = this.transform.FindChild("Tips");
        // Captures the tip's resting world position so each ShowTip restarts from it; Start must
        // run before ShowTip.
        tipPos = txtTip.position;
        // The tip starts transparent and scaled to zero until ShowTip reveals it.
        txtTip.GetComponent<Text>().color = new Color(0, 0, 0, 0);
        txtTip.transform.localScale = new Vector3(0, 0, 1);
    }

    /// <summary>
    /// Short label shown on each row; common mails and unknown types get an empty string.
    /// </summary>
    public static string getMailTypeDesc(int type)
    {
        switch (type)
        {
            case MailDataManager.MailType.COMMON_MAIL:  //常规邮件
                {
                    return "";
                }
            case MailDataManager.MailType.GIFT:  //赠送体力
                {
                    return "赠送体力";
                }
            case MailDataManager.MailType.REQUEST:  //请求体力
                {
                    return "申请体力";
                }
            case MailDataManager.MailType.RESPONSE:  //响应邮件
                {
                    return "消息通知";
                }
            case MailDataManager.MailType.FRIEND_INVITE:  //好友邀请
                {
                    return "好友邀请";
                }
            case MailDataManager.MailType.SYSTEM_AWARD:  //系统邮件
                {
                    return "系统邮件";
                }
            default:
                {
                    return "";
                }
        }
    }

    /// <summary>
    /// Row title text; RESPONSE mails reuse their content, while common and unknown types return an
    /// empty string.
    /// </summary>
    public static string getMailTitle(MailDataManager.MailData mail)
    {
        switch (mail.type)
        {
            case MailDataManager.MailType.COMMON_MAIL:  //常规邮件
                {
                    return "";
                }
            case MailDataManager.MailType.GIFT:  //赠送体力
                {
                    return mail.senderName + "向你赠送了1点体力";
                }
            case MailDataManager.MailType.REQUEST:  //请求体力
                {
                    return mail.senderName + "向你申请1点体力";
                }
            case MailDataManager.MailType.RESPONSE:  //响应邮件
                {
                    return mail.content;
                }
            case MailDataManager.MailType.FRIEND_INVITE:  //好友邀请
                {
                    return mail.senderName + "邀请你成为朋友";
                }
            case MailDataManager.MailType.SYSTEM_AWARD:  //系统邮件
                {
                    return "运营团队给你发送了奖励";
                }
            default:
                {
                    return "";
                }
        }
    }

    /// <summary>
    /// Rebuilds every row from scratch; when the mail list is null it returns early and leaves the
    /// old rows in place.
    /// </summary>
    public void loadMail()
    {
        if (MailDataManager.Instance.mails == null)
        {
            return;
        }
        this.clearItems();

        int count = MailDataManager.Instance.mails.Count;
        Transform content = this.transform.FindChild("ScrollView/Content");
        RectTransform contentRect = content.GetComponent<RectTransform>();
        // The content is at least as tall as the viewport; e.g. 10 mails at 120 give 1200, but 2
        // mails with a 600-high viewport give 600.
        float contentHeight = Mathf.Max(content.parent.GetComponent<RectTransform>().rect.height, count * interval);
        contentRect.offsetMin = new Vector2(0, -contentHeight/2);
        contentRect.offsetMax = new Vector2(0, -contentHeight / 2);
        contentRect.sizeDelta = new Vector2(0, contentHeight);

        for (int i = 0; i < count; i++)
        {
            MailDataManager.MailData mail = MailDataManager.Instance.mails[i];
            GameObject item = Instantiate(this.mailItem) as GameObject;
            item.name = "mail_" + mail.id;
            MailListItemScript script = item.GetComponent<MailListItemScript>();
            script.init(i + 1, mail);
            RectTransform rt = item.GetComponent<RectTransform>();
            // Row i is placed i*120 below the first; SetParent with false keeps these local
            // offsets.
            rt.offsetMin = -i * new Vector2(0, interval);
            rt.offsetMax = -i * new Vector2(0, interval);
            item.transform.SetParent(content, false);
        }
    }

    private void clearItems()
    {
        Transform content = this.transform.FindChild("ScrollView/Content");
        while (content != null && content.childCount > 0)
        {
            Transform childItem = content.GetChild(0);
            // Detaching first matters because Destroy is deferred to the end of the frame, so
            // without it childCount would not drop and the loop would not end.
            childItem.SetParent(null, false);
            Destroy(childItem.gameObject);
        }
    }

    public void hide()
    {
        // Trimming happens before the mail check so that check sees the saved list.
        cleanEmails();
        UnityEngine.Object.FindObjectOfType<FuncBoxControlScript>().CheckEmail();
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
        clearItems();
    }

    public void show()
    {
        cleanEmails();
        this.loadMail();
    }

    /// <summary>
    /// Shows a message that fades in, grows to full scale, drifts to local y 60 over time seconds,
    /// then fades and shrinks. A new call cancels any running tween and restarts from tipPos.
    /// </summary>
    public void ShowTip(string content, float time,Color color)
    {
        Text txtTip = this.transform.FindChild("Tips").GetComponent<Text>();
        LeanTween.cancel(txtTip.gameObject);
        txtTip.text = content;
        txtTip.color = color;
        txtTip.transform.position = tipPos;
        txtTip.CrossFadeAlpha(1, 0.2f, true);
        LeanTween.scale(txtTip.gameObject, new Vector3(1, 1, 1), 0.2f);
        LeanTween.moveLocalY(txtTip.gameObject, 60, time).setOnComplete(()=> {
            txtTip.CrossFadeAlpha(0, 0.2f, true);
            LeanTween.scale(txtTip.gameObject, new Vector3(0, 0, 1), 0.2f);
        });
    }

    Vector3 tipPos;
    /// <summary>
    /// Keeps at most the first 50 mails by removing entries at index 50 and above from the end;
    /// e.g. 53 mails drop indices 52, 51 and 50. Saves whenever the list is non-empty, even when
    /// nothing was trimmed.
    /// </summary>
    private void cleanEmails()
    {
        if (MailDataManager.Instance.mails != null && MailDataManager.Instance.mails.Count > 0) {
            int overTag = MailDataManager.Instance.mails.Count - 50;
            if (overTag > 0) {
                for (int j = MailDataManager.Instance.mails.Count - 1; j >= 50; j--) {
                    MailDataManager.MailData mail = MailDataManager.Instance.mails[j];
                    MailDataManager.Instance.mails.Remove(mail);
                }
            }
            MailDataManager.Instance.save();
        }
    }
	//Server node
	private void updateEmail(){
		WWWForm form = new WWWForm ();
		form.AddField ("a", "s202");
		form.AddField ("p", Game.Instance.pid);
		// The check code is the md5 of the action name joined to the player id, matching the a and
		// p fields.
		string checkCode = CommonUtils.md5Digest (("s202" + Game.Instance.pid));
		form.AddField ("c", checkCode);
		StartCoroutine (this.updateEmail_request (form));
	}

    private IEnumerator updateEmail_request(WWWForm form){
		Debug.Log("向服务器发送更新Email请求："+Game.Instance.serverurl);
        WWW www = new WWW(Game.Instance.serverurl, form);
        yield return www;
        // An error, an ERR0 reply and a non-empty reply all reload the list, so a failed fetch
        // still shows the stored mails.
        if (www.isDone) {
			if (www.error!=null) {
				Debug.Log("网络连接错误:"+www.error);
				loadMail();
            }else  if(www.text.Equals("ERR0")){
				Debug.Log("读取最新邮件信息失败");
				loadMail();
			}else if(www.text.Length>0){
				UpdateEmailBox(www.text);
				loadMail();
			} 
        }
	}

	private void UpdateEmailBox(string data){
		Debug.Log("最新电子邮件信息:"+data);
		// The reply is split on '#' and the first two parts are skipped; each later part is parsed
		// as one mail and appended.
		string[] parts = data.Split("#".ToCharArray());
		int newCount = 0;
		for (int i=2; i<parts.Length; i++) {
			MailDataManager.MailData mail = MailDataManager.MailData.fromString(parts[i]);
			Debug.Log("校验码"+mail.md5);
			newCount++;
			MailDataManager.Instance.mails.Add(mail);
		}
        // Saves and tells FuncBoxControlScript about new mail only when something was added.
        if (newCount > 0)
        {
            MailDataManager.Instance.save();
            UnityEngine.Object.FindObjectOfType<FuncBoxControlScript>().GetNewEmail();
        }
	}
}
