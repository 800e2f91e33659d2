/*
 * Test hooks that load or append to the local mail and friend stores and log the resulting counts.
 */
using UnityEngine;

public class TestManagerScript : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Loads before counting, since mails stays null until a load has run.
    /// </summary>
    public void testLoadMail()
    {
        MailDataManager.Instance.loadData();

        string msg = "共有";
        msg += MailDataManager.Instance.mails.Count;
        msg += "封邮件";
        Debug.Log(msg);
    }

    public void testSaveMail()
    {
        MailDataManager.MailData md = new MailDataManager.MailData();
        md.id = "2";
        md.isNew = "1";
        md.pid = "123";
        md.type = 1;//1 邮件 2 体力 3 好友邀请 4 系统邮件
        md.senderID = "234";
        md.senderName = "test";
        md.content = "100";
        md.md5 = "234234234234";
        md.time = "23456f";

        // Appends to the in-memory list, so testLoadMail must have run first. save then rewrites
        // the file only if its stored code still matches.
        MailDataManager.Instance.mails.Add(md);

        MailDataManager.Instance.save();

        Debug.Log("邮件保存完毕");

    }

    public void testLoadFriend()
    {
        FriendDataManager.Instance.loadData();

        string msg = "共有";
        msg += FriendDataManager.Instance.friends.Count;
        msg += "位好友";
        Debug.Log(msg);
    }

    public void testSaveFriend()
    {
        FriendDataManager.FriendData fd = new FriendDataManager.FriendData();
        fd.pid = "2";
        fd.name = "test";
        fd.level = 10;
        fd.headImage = "yu";

        FriendDataManager.Instance.friends.Add(fd);

        FriendDataManager.Instance.save();

        Debug.Log("好友保存完毕");

    }
}
