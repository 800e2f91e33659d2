/*
 * Keeps the player's mail records in a local XML file tied to this device, and sends single mail
 * actions to the server. The first read of the singleton makes sure the folder and file exist. A
 * new file is seeded from a bundled resource and stamped with a code of its root/data node and the
 * device identifier. loadData checks both stamps, then splits root/data into MailData records.
 * save writes mails back into root/data and restamps the code. Each of the three request methods
 * posts a form signed with an md5 of the action name, pid and argument, and reports the result
 * through a callback from a coroutine.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 整体数据结构为以“#”分割的邮件，邮件数据结构为以“;”分割的数据
/// </summary>
public class MailDataManager
{
    /// <summary>
    /// Integer values for MailData.type; the code shown only stores them and never branches on
    /// them.
    /// </summary>
    public class MailType
    {
        public const int COMMON_MAIL = 1;
        public const int GIFT = 2;
        public const int FRIEND_INVITE = 3;
        public const int SYSTEM_AWARD = 4;
        public const int REQUEST = 5;
        public const int RESPONSE = 6;
    }

    public class MailData
    {
        public string id;

        public string isNew;

        public string pid;

        public int type;////1 邮件 2 体力 3 好友邀请 4 系统邮件

        public string senderID;

        public string senderName;

        /// <summary>
        /// Neither ToString nor fromString handles this field, so it never reaches the file.
        /// </summary>
        public string title = string.Empty; //可无，客户端直接定义
        public string content;

        public string gift; //可无

        public string md5;//可无

        public string time;

        /// <summary>
        /// 转为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Joins ten fields with ';' in the order fromString reads them back. A null field adds
            // nothing and comes back as an empty string. A ';' inside any field would shift every
            // later field.
            string res = string.Empty;
            res += id;
            res += ";";
            res += isNew;
            res += ";";
            res += pid;
            res += ";";
            res += type;
            res += ";";
            res += senderID;
            res += ";";
            res += senderName;
            res += ";";
            res += content;
            res += ";";
            res += gift;
            res += ";";
            res += md5;
            res += ";";
            res += time;
            return res;
        }

        /// <summary>
        /// 从字符串中解析数据
        /// </summary>
        /// <returns></returns>
        public static MailData fromString(string data)
        {
            // A record must split into exactly ten parts, so a value holding ';' makes this return
            // null. int.Parse throws if the fourth part is not a whole number.
            string[] pros = data.Split(";".ToCharArray());

            if (pros.Length == 10)
            {
                MailData md = new MailData();

                md.id = pros[0];
                md.isNew = pros[1];
                md.pid = pros[2];
                md.type = int.Parse(pros[3]);
                md.senderID = pros[4];
                md.senderName = pros[5];
                md.content = pros[6];
                md.gift = pros[7];
                md.md5 = pros[8];
                md.time = pros[9];

                return md;
            }
            else
            {
                return null;
            }
        }
    }

    private string uid;
    /// <summary>
    /// Null until parseBaseData runs; each successful parse replaces the whole list.
    /// </summary>
    public List<MailData> mails;

    private static MailDataManager instance;

    /// <summary>
    /// Lazily created on first read, which also runs checkData so the file exists before any load
    /// or save.
    /// </summary>
    public static MailDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MailDataManager();
                instance.checkData();
            }
            return instance;
        }
    }

    /// <summary>
    /// Built when the instance is constructed, so Game.Instance must already exist then.
    /// </summary>
    public string savepath = Game.Instance.LOCAL_BASEPATH + "/phm.dat";

    public MailDataManager()
    {
    }

    /// <summary>
    /// Only prepares the folder and file; loadData still has to run before mails is used.
    /// </summary>
    private void checkData()
    {
        uid = SystemInfo.deviceUniqueIdentifier;
        if (!Directory.Exists(Game.Instance.LOCAL_BASEPATH))
        {
            Directory.CreateDirectory(Game.Instance.LOCAL_BASEPATH);
        }

        if (!File.Exists(savepath))
        {
            Debug.Log("m file create:" + savepath);
            createFile();
        }
    }

    /**
     * 创建文件
     * 
     * */
    private void createFile()
    {

        // Bundled seed data; if it is absent, only a log line is produced and no file is written.
        string dataPath = "initData/users/commondata_pub";


        TextAsset asset = Resources.Load<TextAsset>(dataPath);

        Debug.Log("dataPath:" + dataPath);
        if (asset != null)
        {
            Debug.Log("www.text:" + asset.text);
            string data = FileReader.Decrypt(asset.text);
            Debug.Log("data:" + data);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(data);
            XmlNode node = doc.SelectSingleNode("root/data");

            // Stamps the code of the root/data node and the current device identifier, the two
            // values parseData checks before using the file.
            doc.SelectSingleNode("root/code").InnerText = Game.getCode(node.OuterXml);
            doc.SelectSingleNode("root/ck").InnerText = uid;

            data = doc.InnerXml;
            Debug.Log("CreateXML:" + data);
            FileReader.CreateXML(savepath, data);//data里包含加密数据
            Debug.Log("m saved to:" + savepath);
        }
        else
        {
            Debug.Log("not found resource:" + dataPath);
        }


    }

    public void loadData()
    {
        string str = FileReader.LoadXML(savepath);//获取完整的xml数据
        parseData(str);
    }

    /** 解析本地存储的数据（找玩家存在过的数据）
        
        */

    public void parseData(string xmldatastr)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xmldatastr);
        if (document != null)
        {
            Debug.Log("loadData:" + document.InnerXml);

        }


        // Recomputes the code of root/data and compares it with root/code. On a mismatch nothing
        // is parsed and mails keeps its previous value.
        XmlNode node = document.SelectSingleNode("root/data");
        string code = document.SelectSingleNode("root/code").InnerText;
        string mrk = Game.getCode(node.OuterXml);

        if (mrk.Equals(code))
        {
            string ck = document.SelectSingleNode("root/ck").InnerText;
            // A file stamped with another identifier is replaced by fresh seed data and read
            // again. The new file carries the current uid, so the second pass reaches
            // parseBaseData.
            if (ck != uid)
            {
                createFile();
                loadData();
            }
            else
            {
                parseBaseData(node.InnerText);
            }


        }


    }

    public void parseBaseData(string data)
    {

        // An empty data node splits into one empty part, which fromString rejects, leaving an
        // empty list.
        string[] pros = data.Split("#".ToCharArray());
        mails = new List<MailData>();
        for (int j = 0; j < pros.Length; j++)
        {
            MailData mailData = MailData.fromString(pros[j]);
            if (mailData != null)
            {
                mails.Add(mailData);
            }
        }


    }


    /// <summary>
    /// 保存数据
    /// </summary>
    public void save()
    {
        // An empty result means the stored file failed its code check, and then nothing is
        // written.
        string str = ToString(false);
        if (str != string.Empty)
        {
            FileReader.CreateXML(savepath, str);
        }
    }

    public override string ToString()
    {
        return ToString(true);
    }

    /// <summary>
    /// 整理数据
    /// </summary>
    /// <returns>The string.</returns>
    public string ToString(bool encrypt = true)
    {
        // Starts from the stored file rather than memory, so everything outside root/data is kept.
        // Returns an empty string when the stored code does not match.
        string res = FileReader.LoadXML(savepath);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(res);

        XmlNode node = doc.SelectSingleNode("root/data");
        string code = doc.SelectSingleNode("root/code").InnerText;
        string mrk = Game.getCode(node.OuterXml);

        if (mrk.Equals(code))
        {
            StringBuilder sb = new StringBuilder();

            // Puts '#' only between records, so two mails A and B give "A#B". mails must already
            // have been filled by loadData.
            for (int j = 0; j < mails.Count; j++)
            {
                if (j > 0)
                {
                    sb.Append("#");
                }
                sb.Append(mails[j].ToString());
            }


            node.InnerText = sb.ToString();
            // The code is recomputed after the new text is set, so the next parseData accepts the
            // written file.
            doc.SelectSingleNode("root/code").InnerText = Game.getCode(node.OuterXml);

            res = doc.InnerXml;

            Debug.Log("xml save:" + res);
        }
        else
        {
            return string.Empty;
        }

        // save passes false and writes plain XML; ToString() returns FileReader.Encrypt output.
        return encrypt ? FileReader.Encrypt(res, true) : res;
    }

    public void mailReaded_s206(string mailID, Action<bool, string> callback)
    {

        WWWForm form = new WWWForm();

        form.AddField("a", "s206");
        form.AddField("p", Game.Instance.pid);
        form.AddField("r", mailID);
        // The c field is an md5 of the action name, pid and mail id, in that order.
        string code = CommonUtils.md5Digest("s206" + Game.Instance.pid + mailID);
        form.AddField("c", code);

        CoroutineHelper.StartCoroutine(mailReaded_s206_request(form, callback));
    }

    /// <summary>
    /// Closes the loading panel once the post finishes. Only the exact reply "1" counts as success;
    /// an error, "ERR0" or any other reply reports failure with a message.
    /// </summary>
    IEnumerator mailReaded_s206_request(WWWForm form, Action<bool, string> callback)
    {
        WWW w = new WWW(Game.Instance.serverurl, form);

        yield return w;

        LoadingPanelScript.closeLoading();

        if (w.isDone)
        {
            if (w.error != null)
            {
                Debug.Log("网络连接错误:" + w.error);
                callback(false, "网络连接错误");
            }
            else if (w.text.Equals("ERR0"))
            {
                Debug.Log("数据获取发生错误");
                callback(false, "数据获取发生错误");
            }
            else if (w.text == "1")
            {
                Debug.Log("邮件处理完成：" + w.text);
                callback(true, w.text);
            }
            else
            {
                Debug.Log("邮件处理失败");
                callback(false, "邮件处理失败");

            }
        }
    }

    /// <summary>
    /// 赠送体力
    /// </summary>
    /// <param name="pids">Pids.</param>
    /// <param name="callback">Callback.</param>
    public void giveLife_s305(string pids, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        form.AddField("a", "s305");
        form.AddField("p", Game.Instance.pid);

        form.AddField("r", Game.Instance.pname);

        form.AddField("s", pids);

        // The signature covers action name, pid and the pids list, but not the name sent in r.
        string code = CommonUtils.md5Digest("s305" + Game.Instance.pid + pids);
        form.AddField("c", code);

        CoroutineHelper.StartCoroutine(giveLife_s305_request(form, callback));
    }

    IEnumerator giveLife_s305_request(WWWForm form, Action<bool, string> callback)
    {
        WWW w = new WWW(Game.Instance.serverurl, form);

        yield return w;

        LoadingPanelScript.closeLoading();

        if (w.isDone)
        {
            if (w.error != null)
            {
                Debug.Log("网络连接错误:" + w.error);
                callback(false, "网络连接错误");
            }
            else if (w.text.Equals("ERR0"))
            {
                Debug.Log("数据获取发生错误");
                callback(false, "数据获取发生错误");
            }
            else
            {
                // Any reply other than an error or "ERR0" counts as success and is passed on
                // unchanged.
                Debug.Log("体力赠送完成:" + w.text);
                callback(true, w.text);
            }
        }
    }

    /// <summary>
    /// 添加好友
    /// </summary>
    /// <param name="fpid">Fpid.</param>
    /// <param name="callback">Callback.</param>
    public void agreeFriendInvite_s302(string fpid, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();

        form.AddField("a", "s302");
        form.AddField("p", Game.Instance.pid);

        form.AddField("r", fpid);

        form.AddField("s", Game.Instance.pname);

        string code = CommonUtils.md5Digest("s302" + Game.Instance.pid + fpid);
        form.AddField("c", code);

        CoroutineHelper.StartCoroutine(agreeFriendInvite_s302_request(form, callback));
    }

    IEnumerator agreeFriendInvite_s302_request(WWWForm form, Action<bool, string> callback)
    {
        WWW w = new WWW(Game.Instance.serverurl, form);

        yield return w;

        LoadingPanelScript.closeLoading();

        // "1" means already friends and succeeds with an empty string. A reply longer than five
        // characters succeeds with that text. Any other reply gets no callback.
        if (w.isDone)
        {
            if (w.error != null)
            {
                Debug.Log("网络连接错误:" + w.error);
                callback(false, "网络连接错误");
            }
            else if (w.text.Equals("ERR0"))
            {
                Debug.Log("数据获取发生错误");
                callback(false, "数据获取发生错误");

            }
            else if (w.text.Equals("1"))
            {
                Debug.Log("已经是好友了");

                callback(true, string.Empty);
            }
            else if (w.text.Length > 5)
            {
                Debug.Log("好友添加成功:" + w.text);
                callback(true, w.text);

            }
        }
    }
}
