/*
 * Keeps the player's friend list and a cache of request, invite and nearby-player records in an
 * XML save file. The Instance getter builds the single manager and, through checkData, seeds the
 * file from an encrypted resource when it is missing. loadData and parseData read the file,
 * accepting it only when root/code equals what Game.getCode returns for the data node and root/ck
 * equals this device's identifier. save and ToString go the other way: they reload the file, write
 * the in-memory friends and cache into it and recompute root/code.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 好友信息
/// </summary>
public class FriendDataManager
{
    private static FriendDataManager instance;
    public static FriendDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FriendDataManager();
                // The first access also runs checkData, so the save file exists before any load or
                // save.
                instance.checkData();

            }
            return instance;
        }
    }

    /// <summary>
    /// 好友信息
    /// </summary>
    public class FriendData
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string pid;
        public string name;
        public int level;
        public string headImage;

        /// <summary>
        /// Fields are joined with commas in the order fromString reads them; pid p1, name Tom,
        /// level 5 and headImage a give "p1,Tom,5,a".
        /// </summary>
        public override string ToString()
        {
            string s = string.Empty;
            s += pid;
            s += ",";
            s += name;
            s += ",";
            s += level;
            s += ",";
            s += headImage;

            return s;
        }

        public static FriendData fromString(string data)
        {
            // Returns null unless the text splits into exactly four comma-separated parts, so a
            // name holding a comma drops the record, and a non-numeric level makes int.Parse
            // throw. An empty fourth part becomes "none": "p1,Tom,5," gives headImage none.
            string[] datas = data.Split(",".ToCharArray());
            if (datas.Length == 4)
            {
                FriendData fd= new FriendData();
                fd.pid = datas[0];
                fd.name = datas[1];
                fd.level = int.Parse(datas[2]);
                fd.headImage= datas[3];
                if(fd.headImage==string.Empty)
                {
                    fd.headImage="none";
                }
                return fd;
            }
            return null;
        }

    }
    /// <summary>
    /// Evaluated when the manager is constructed, so Game.Instance must be usable by the first
    /// Instance access.
    /// </summary>
    public string savepath = Game.Instance.LOCAL_BASEPATH + "/phf.dat";
    private string uid;
    public List<FriendData> friends=new List<FriendData>();//好友列表
    public EncryptValue canRequestTimes = new EncryptValue(0);//剩余精力求助的次数
    /// <summary>
    /// Keys are player ids; values are send times in seconds, as compared in invited and
    /// powerRequested.
    /// </summary>
    public Dictionary<string, long> cacheInvite = new Dictionary<string, long>();//已经邀请对战好友
    public Dictionary<string, long> cachePowerRequest = new Dictionary<string, long>();//求助过的
    public Dictionary<string, FriendData> cacheNearby = new Dictionary<string, FriendData>();//附近的人
    public int maxFriendCount = 30;//最大的好友数
    /// <summary>
    /// parseCacheData does not reset this before reading, so a parse that fails early keeps the
    /// previous value.
    /// </summary>
    public float lastCacheTime = -1;
    public List<string> friendIDs = new List<string>();
    public List<string> nearByIDs = new List<string>();

    /// <summary>
    /// 检查数据
    /// </summary>
    void checkData()
    {
        // The device identifier is written into root/ck by createFile and compared by parseData.
        uid = SystemInfo.deviceUniqueIdentifier;
        if (!Directory.Exists(Game.Instance.LOCAL_BASEPATH))
        {
            Directory.CreateDirectory(Game.Instance.LOCAL_BASEPATH);
        }
        if (!File.Exists(savepath))
        {
            Debug.Log("f file create:"+savepath);
            createFile();
        }
    }

    private void createFile()
    {
        string dataPath = "initData/users/commondata_pub";

		// The resource text is decrypted, root/code is set from Game.getCode on the data node and
		// root/ck to this device's id, then it is written to savepath; if the resource is missing
		// nothing is written.
		TextAsset asset =Resources.Load<TextAsset>(dataPath);

        Debug.Log("dataPath:" + dataPath);
        if (asset != null){
            Debug.Log("www.text:" + asset.text);
            string data = FileReader.Decrypt(asset.text);

            Debug.Log("data:" + data);

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(data);
            XmlNode node = xml.SelectSingleNode("root/data");
            xml.SelectSingleNode("root/code").InnerText = Game.getCode(node.OuterXml);
            xml.SelectSingleNode("root/ck").InnerText = uid;

            data = xml.InnerXml;

            Debug.Log("CreateXML:"+data);
            FileReader.CreateXML(this.savepath,data);
            Debug.Log("m saved to:"+savepath);
        }else{
            Debug.Log("not found resource:" + dataPath);
        }
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    public void loadData()
    {
        string xmldatastr = FileReader.LoadXML(savepath);
        parseData(xmldatastr);

    }

    /// <summary>
    /// 解析数据
    /// </summary>
    /// <param name="xmldatastr"></param>
    public void parseData(string xmldatastr)
    {

        XmlDocument d= new XmlDocument();
        d.LoadXml(xmldatastr);

        if(d!=null)
        {
            Debug.Log("loadData:"+d.InnerXml);
        }

        XmlNode n = d.SelectSingleNode("root/data");
        XmlNode cache = d.SelectSingleNode("root/cache");
        string code = d.SelectSingleNode("root/code").InnerText;

        string impl = Game.getCode(n.OuterXml);

        // On a code mismatch nothing is parsed, so friends and the caches keep their previous
        // contents.
        if (impl.Equals(code))
        {
            string ck = d.SelectSingleNode("root/ck").InnerText;
            if (ck != uid)
            {
                // A file from another device is replaced with a fresh copy of the seed resource
                // and read again; that copy carries this device's id, so the second pass parses
                // it.
                createFile();
                loadData();
                return;
            }
            parseBaseData(n.InnerText);
            if (cache != null)
            {
                parseCacheData(cache.InnerText);
            }
        }

    }/// <summary>
    /// 解析基础数据
    /// </summary>
    /// <param name="data"></param>
    public void parseBaseData(string data)
    {
        friends.Clear();
        friendIDs.Clear();
        // The list is replaced rather than filled, so friendIDs is rebuilt from the new list
        // below.
        this.friends = getFriendsFromString(data);

        foreach(FriendData fd in friends)
        {
            friendIDs.Add(fd.pid);
        }
    }
    public static List<FriendData> getFriendsFromString(string data)
    {
        string[] datas = data.Split("#".ToCharArray());
        List<FriendData> fds = new List<FriendData>();
        // Entries are read from last to first, so "a#b#c" yields records c, b, a; empty or
        // malformed entries are skipped because fromString returns null.
        for (int i = datas.Length - 1; i >= 0; i--)
        {
            FriendData fd = FriendData.fromString(datas[i]);
            if (fd != null)
            {
                fds.Add(fd);
            }
        }
        return fds;
    }
    /// <summary>
    /// 解析缓存数据
    /// </summary>
    /// <param name="cache"></param>
    public void parseCacheData(string cache)
    {
        // Everything is reset before parsing, so if a step throws, the catch leaves only what was
        // read before the failure.
        canRequestTimes.value = 0;
        cachePowerRequest.Clear();
        cacheInvite.Clear();
        cacheNearby.Clear();
        nearByIDs.Clear();
        try
        {
            // Expects five '|' fields as written by getCacheString: remaining requests,
            // pid,seconds pairs for power requests, pid,seconds pairs for invites, last cache
            // time, and '#'-joined FriendData strings for nearby players.
            string[] cacheInfo = cache.Split("|".ToCharArray());
            canRequestTimes.value = int.Parse(cacheInfo[0]);
            //精力请求
            string[] pinforequest = cacheInfo[1].Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string data in pinforequest)
            {
                string[] ss = data.Split(",".ToCharArray());
                // A repeated pid makes Add throw, which ends parsing through the catch below.
                this.cachePowerRequest.Add(ss[0], long.Parse(ss[1]));
            }
            //邀请的列表
            string[] invites = cacheInfo[2].Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string data in invites)
            {
                string[] ss = data.Split(",".ToCharArray());
                this.cacheInvite.Add(ss[0], long.Parse(ss[1]));
            }

            //上次缓存时间
            lastCacheTime = float.Parse(cacheInfo[3]);

            //附近的人
            string[] nearbys = cacheInfo[4].Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string data in nearbys)
            {

                // A malformed entry gives null, and reading fd.pid then throws, which the catch
                // also handles.
                FriendData fd= FriendData.fromString(data);
                this.cacheNearby.Add(fd.pid,fd);
                nearByIDs.Add(fd.pid);
            }

        }
        catch(Exception e)
        {
            Debug.Log("解析缓存数据出错，放弃缓存数据:"+e.ToString());
        }
    }
    /// <summary>
    /// 保存
    /// </summary>
    /// <returns></returns>
    public void save()
    {
        // false keeps the XML unencrypted; an empty result means the file's code did not match,
        // and the file is left untouched.
        string str = this.ToString(false);
        if (str != string.Empty)
        {
            FileReader.CreateXML(this.savepath, str);
        }
    }

    /// <summary>
    /// 输出
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return ToString(true);
    }
    public string ToString(bool encrypt=true)
    {
        // Starts from the file on disk, so root, root/data and root/code must already exist there;
        // only the cache node is created when absent, and it is always refilled.
        string xmldatastr = FileReader.LoadXML(savepath);
        XmlDocument xml = new XmlDocument();
        xml.LoadXml(xmldatastr);
        XmlElement root=xml.DocumentElement;


        XmlNode cache = xml.SelectSingleNode("root/cache");
        if(cache==null)
        {
            cache=xml.CreateNode(XmlNodeType.Element, "cache", string.Empty);
            root.AppendChild(cache);
        }
        cache.InnerText = this.getCacheString();

        XmlNode n = xml.SelectSingleNode("root/data");
        string code = xml.SelectSingleNode("root/code").InnerText;

        string impl = Game.getCode(n.OuterXml);

        // Friend data is rewritten only while the file's data still matches its code; the code is
        // then recomputed over the new data node so the next parseData accepts it.
        if (impl.Equals(code))
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < friends.Count; i++)
            {
                if (i > 0)
                {
                    result.Append("#");
                }
                result.Append(friends[i].ToString());
            }

            n.InnerText = result.ToString();

            xml.SelectSingleNode("root/code").InnerText = Game.getCode(n.OuterXml);

            xmldatastr = xml.InnerXml;
            Debug.Log("xml save:" + xmldatastr);

        }
        else
        {
            return string.Empty;
        }
        return encrypt?FileReader.Encrypt(xmldatastr, true):xmldatastr;
    }

    /// <summary>
    /// 缓存数据输出
    /// </summary>
    /// <returns></returns>
    public string getCacheString()
    {
        //剩余次数
        string data = this.canRequestTimes.value.ToString();
        //求助情况
        data += "|";
        // Example: 2 requests left, one power request p1 at 100, no invites, lastCacheTime 5 and
        // no nearby players give "2|p1,100||5|", which parseCacheData splits back into five
        // fields.
        string[] ss = new string[cachePowerRequest.Count];
        int i = 0;
        foreach (string pid in cachePowerRequest.Keys)
        {
            ss[i] = pid + "," + cachePowerRequest[pid];
            i++;
        }
        data += string.Join("#", ss);
        data += "|";
        string[] invites = new string[cacheInvite.Count];
        i = 0;
        foreach (string pid in cacheInvite.Keys)
        {
            invites[i] = pid + "," + cacheInvite[pid];
            i++;
        }
        data += string.Join("#", invites);

        data += "|";

        data += this.lastCacheTime.ToString();

        //附近
        data += "|";
        string[] fds = new string[this.cacheNearby.Count];
        i = 0;
        foreach (FriendData f in this.cacheNearby.Values)
        {
            fds[i] = f.ToString();
            i++;
        }
        data += string.Join("#", fds);

        return data;
    }

    /// <summary>
    /// 是否已经邀请了这个用户加入对战,24小时内可以继续发邀请
    /// </summary>
    /// <param name="pid"></param>
    /// <returns></returns>
    public bool invited(string pid)
    {
        if (cacheInvite.ContainsKey(pid))
        {
            // Times are in seconds: DateTime.Ticks counts 100-nanosecond units, so dividing by
            // 10000000 gives seconds, and 86400 is the 24-hour window. An expired entry is removed
            // here.
            if (cacheInvite[pid] + 86400 > System.DateTime.Now.Ticks / 10000000)
            {
                return true;
            }
            else
            {
                cacheInvite.Remove(pid);
            }
        }
        return false;
    }

    /// <summary>
    /// 已经向该用户请求过精力了
    /// </summary>
    /// <param name="pid"></param>
    /// <returns></returns>
    public bool powerRequested(string pid)
    {
        if (cachePowerRequest.ContainsKey(pid))
        {
            // Same check with a 10800-second (three-hour) window; expired entries are dropped from
            // the cache.
            if (cachePowerRequest[pid] + 3600 * 3 > System.DateTime.Now.Ticks / 10000000)
            {
                return true;
            }
            else
            {
                cachePowerRequest.Remove(pid);
            }
        }
        return false;
    }
}
