/*
 * Holds the player's whole game state in a lazily created singleton and moves it to and from one
 * XML save file under the persistent data path. Loading first builds the item table from a bundled
 * defines resource. It then reads the save and checks an MD5 code over its data element. Only if
 * the code matches does it parse each '!', ',' or ';' delimited section into fields, many of them
 * wrapped in EncryptValue. Saving reverses this: it rereads the file, checks the code again,
 * rewrites every section from memory and stamps a fresh code. Life regeneration and VIP expiry are
 * worked out in milliseconds against a server time anchored to the local clock.
 */
using System.Collections.Generic;
using UnityEngine;
public class Game
{
	public bool isonline;

	public string serverurl = "http://game-server.example/game_xc/xcservice.do";

	public string appid = "cn.ixrano.fightingpet";

	public string curVersion = "1.0.4";

	public string def_language = "zh";

	public string versionCheckURL = "http://game-server.example/fightingpet";

	public int appChannelID;

	public int mailUpdateTime = 60;

	/// <summary>
	/// Server clock in milliseconds as last given to setServerTime; getServerTime extrapolates
	/// forward from it.
	/// </summary>
	public long serverTime;

	/// <summary>
	/// Local DateTime ticks (100 ns units) captured when serverTime was set; this is the anchor for
	/// extrapolation.
	/// </summary>
	private long localTimeWhenGetServer;

	/// <summary>
	/// Seconds between life refills. Every timer calculation multiplies it by 1000 so it can work
	/// in milliseconds.
	/// </summary>
	public int lifeUpdateTime = 60;

	/// <summary>
	/// Life spent by offLife. A deduction that would take life below zero is refused.
	/// </summary>
	public int lifePerLevel = 5;

	public string qdjianli;

	/// <summary>
	/// Stays at -1 until a sign record containing a comma is parsed.
	/// </summary>
	public int qdIndex = -1;

	public int jingdu;

	public int weidu;

	public string todaygift = string.Empty;

	public string libao1 = "0,天天礼包,50,20,20,20,20,20,20,0,0,0,0";

	public string libao18 = "2,首充,2000,50,50,50,50,50,50,2,2,2,2";

	public string pid = "0";

	public string account = string.Empty;

	public string telphone = string.Empty;

	public string psw = string.Empty;

	public string pname = "0";

	public string phead = string.Empty;

	public string playerid2 = "0";

	public EncryptValue localdata_version;

	public EncryptValue diamond;

	public EncryptValue gold;

	public EncryptValue life;

	public EncryptValue maxlife;

	/// <summary>
	/// Server-time timestamp in milliseconds at which the next life is due. Zero or below means no
	/// timer has started yet.
	/// </summary>
	public long nextUpdateLifeTime;

	/// <summary>
	/// Server-time timestamp in milliseconds when VIP ends; it is set to zero once it has passed.
	/// </summary>
	public long vipPowerEndTime;

	public EncryptValue curLevel;

	/// <summary>
	/// Created by loadDefines, after which parseItem fills in the counts by index, so the array
	/// must exist first.
	/// </summary>
	public Item[] items;

	public Pet[] pets;

	public int curpet_index;

	/// <summary>
	/// One entry per bottle record, indexed by position; ToString writes each one back as
	/// 'position,value'.
	/// </summary>
	public EncryptValue[] lifeBottle;

	public EncryptValue pstar;

	public string firstRecharge = "0";

	public Dictionary<string, EncryptValue[]> scores;

	public Sprite imgHead;

	public Dictionary<string, StoreItem> storeItems;

	public Dictionary<string, GoldBuyItem> goldBuyItems;

	public Dictionary<string, EncryptValue> lastAreaLevel;

	public bool musicIsOn = true;

	public bool soundIsOn = true;

	public string language = "zh";

	public List<string> funcs = new List<string>();

	/// <summary>
	/// Exactly six counters; parsePop and changeLingZhu both loop over six.
	/// </summary>
	public EncryptValue[] pops = new EncryptValue[6];

	public Dictionary<string, Sprite> levelTypeIcon = new Dictionary<string, Sprite>();

	public string zdid = "0";

	public string playerid2_type = "ios";

	public string playerid2_name = string.Empty;

	public List<EncryptValue> levelStars = new List<EncryptValue>();

	public EncryptValue baseAttack = new EncryptValue();

	public string LOCAL_BASEPATH = string.Empty;

	public string savepath = string.Empty;

	private string uid = string.Empty;

	private static Game instance;

	/// <summary>
	/// Prefix mixed into every integrity code by getCode, so a code only matches data hashed with
	/// the same prefix.
	/// </summary>
	private static string secstr = "YOUR_SAVE_CHECKSUM_SALT";

	/// <summary>
	/// Private, so the only instance comes from Instance. The save path is fixed to ph.dat in the
	/// persistent data directory.
	/// </summary>
	private Game()
	{
		LOCAL_BASEPATH = Application.persistentDataPath;
		savepath = LOCAL_BASEPATH + "/ph.dat";
	}

	public static Game Instance
	{
		// Creates the singleton on first access and runs checkData at once, so the save file
		// exists before any load or save.
		get
		{
			if (instance == null)
			{
				instance = new Game();
				instance.checkData();
			}
			return instance;
		}
	}

	/// <summary>
	/// Makes sure the data directory exists. If there is no save file, it picks 'zh' or 'en' from
	/// the device language code and then writes a fresh save from the bundled template.
	/// </summary>
	private void checkData()
	{
		if (!System.IO.Directory.Exists(LOCAL_BASEPATH))
		{
			System.IO.Directory.CreateDirectory(LOCAL_BASEPATH);
		}
		if (!System.IO.File.Exists(savepath))
		{
			string languageCode = HnNativeAPIUtil.getLanguageCode();
			Debug.Log("country code:" + languageCode);
			if (languageCode.StartsWith("zh"))
			{
				language = "zh";
			}
			else
			{
				language = "en";
			}
			Debug.Log("global config create:" + savepath);
			createFile();
		}
	}

	/// <summary>
	/// Decrypts the bundled template, computes the integrity code over its root/data element and
	/// writes it into root/code, and stores uid in root/ck before writing the save. If the resource
	/// is missing, only a log line is written and no save file is created.
	/// </summary>
	private void createFile()
	{
		string dataPath = "initData/users/sysdata_pub";
		TextAsset textAsset = Resources.Load<TextAsset>(dataPath);
		Debug.Log("dataPath:" + dataPath);
		if (textAsset != null)
		{
			Debug.Log("www.text:" + textAsset.text);
			string data = FileReader.Decrypt(textAsset.text);
			Debug.Log("data:" + data);
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			xmlDocument.LoadXml(data);
			System.Xml.XmlNode dataNode = xmlDocument.SelectSingleNode("root/data");
			xmlDocument.SelectSingleNode("root/code").InnerText = getCode(dataNode.OuterXml);
			xmlDocument.SelectSingleNode("root/ck").InnerText = uid;
			data = xmlDocument.InnerXml;
			Debug.Log("CreateXML:" + data);
			FileReader.CreateXML(savepath, data);
			Debug.Log("global config saved to:" + savepath);
		}
		else
		{
			Debug.Log("not found resource:" + dataPath);
		}
	}

	/// <summary>
	/// loadDefines must run before parseData, because parseItem writes counts into the items array
	/// that the defines create.
	/// </summary>
	public void loadData()
	{
		loadDefines();
		string xmldatastr = FileReader.LoadXML(savepath);
		parseData(xmldatastr);
	}

	public void parseData(string xmldatastr)
	{
		System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(xmldatastr);
		if (xmlDocument != null)
		{
			Debug.Log("loadData:" + xmlDocument.InnerXml.Length);
		}
		System.Xml.XmlNode dataNode = xmlDocument.SelectSingleNode("root/data");
		string savedCode = xmlDocument.SelectSingleNode("root/code").InnerText;
		string code = getCode(dataNode.OuterXml);
		// If the stored code does not match a hash of the data element as it reads now, nothing is
		// parsed and every field keeps its current value.
		if (code.Equals(savedCode))
		{
			parseBaseData(dataNode.SelectSingleNode("base").InnerText);
			parseConfig(dataNode.SelectSingleNode("config").InnerText);
			parseFunc(dataNode.SelectSingleNode("func").InnerText);
			parseItem(dataNode.SelectSingleNode("item").InnerText);
			parsePop(dataNode.SelectSingleNode("pop").InnerText);
			parseBottle(dataNode.SelectSingleNode("bottle").InnerText);
			parseSign(dataNode.SelectSingleNode("sign").InnerText);
			parseGiftbag(dataNode.SelectSingleNode("giftbag").InnerText);
			parsePets(dataNode.SelectSingleNode("pets"));
			System.Xml.XmlNode scoresNode = dataNode.SelectSingleNode("scores");
			if (scoresNode != null)
			{
				Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\n" + scoresNode.InnerXml);
			}
			parseScores(scoresNode);
		}
	}

	/// <summary>
	/// Fields 0 to 15 are required, in the order ToString writes them.
	/// </summary>
	private void parseBaseData(string data)
	{
		string[] fields = data.Split("!".ToCharArray());
		pid = fields[0];
		account = fields[1];
		pname = fields[2];
		phead = fields[3];
		playerid2 = fields[4];
		localdata_version = new EncryptValue(int.Parse(fields[5]));
		diamond = new EncryptValue(int.Parse(fields[6]));
		gold = new EncryptValue(int.Parse(fields[7]));
		life = new EncryptValue(int.Parse(fields[8]));
		maxlife = new EncryptValue(int.Parse(fields[9]));
		nextUpdateLifeTime = System.Convert.ToInt64(fields[10]);
		vipPowerEndTime = System.Convert.ToInt64(fields[11]);
		curLevel = new EncryptValue(int.Parse(fields[12]));
		curpet_index = int.Parse(fields[13]);
		pstar = new EncryptValue(int.Parse(fields[14]));
		firstRecharge = fields[15];
		// Fields 16 to 18 (zdid, psw, telphone) are read only when present, so a 16-field record
		// still parses and leaves those three unchanged.
		for (int i = 16; i < fields.Length; i++)
		{
			switch (i)
			{
			case 16:
				zdid = fields[i];
				break;
			case 17:
				psw = fields[i];
				break;
			case 18:
				telphone = fields[i];
				break;
			}
		}
	}

	/// <summary>
	/// Expects at least three '!' separated fields. An empty third field keeps the current
	/// language.
	/// </summary>
	private void parseConfig(string data)
	{
		string[] fields = data.Split("!".ToCharArray());
		musicIsOn = fields[0] == "1";
		soundIsOn = fields[1] == "1";
		if (fields[2] != string.Empty)
		{
			language = fields[2];
		}
	}

	/// <summary>
	/// Replaces the opened-function list. An empty string yields a list holding one empty entry,
	/// because Split keeps it.
	/// </summary>
	private void parseFunc(string data)
	{
		string[] funcIds = data.Split(",".ToCharArray());
		funcs = new List<string>();
		for (int i = 0; i < funcIds.Length; i++)
		{
			funcs.Add(funcIds[i]);
		}
	}

	/// <summary>
	/// Each ';' separated entry is 'index,count'. The index selects a slot in items, and slots that
	/// are not listed keep the count they already had.
	/// </summary>
	private void parseItem(string data)
	{
		string[] entries = data.Split(";".ToCharArray());
		for (int i = 0; i < entries.Length; i++)
		{
			string[] fields = entries[i].Split(",".ToCharArray());
			Item item = items[int.Parse(fields[0])];
			item.number.value = int.Parse(fields[1]);
		}
	}

	/// <summary>
	/// Reads only the first six comma values. Convert.ToInt16 limits each value to the short range,
	/// and fewer than six values throws.
	/// </summary>
	private void parsePop(string data)
	{
		string[] counts = data.Split(",".ToCharArray());
		for (int i = 0; i < 6; i++)
		{
			pops[i] = new EncryptValue(System.Convert.ToInt16(counts[i]));
		}
	}

	/// <summary>
	/// Only the second field of each 'index,value' entry is kept. The entry's position, not its
	/// stored index, decides the slot.
	/// </summary>
	private void parseBottle(string data)
	{
		string[] entries = data.Split(";".ToCharArray());
		lifeBottle = new EncryptValue[entries.Length];
		for (int i = 0; i < entries.Length; i++)
		{
			string[] fields = entries[i].Split(",".ToCharArray());
			lifeBottle[i] = new EncryptValue(System.Convert.ToInt16(fields[1]));
		}
	}

	/// <summary>
	/// The format is 'index,rest', split at the first comma only: '3,a,b' gives qdIndex 3 and
	/// qdjianli 'a,b'. Empty data or data with no comma leaves both fields unchanged.
	/// </summary>
	private void parseSign(string data)
	{
		if (data.Length > 0)
		{
			int commaIndex = data.IndexOf(",");
			if (commaIndex > -1)
			{
				qdIndex = int.Parse(data.Substring(0, commaIndex));
				qdjianli = data.Substring(commaIndex + 1, data.Length - commaIndex - 1);
			}
		}
	}

	/// <summary>
	/// Empty data keeps the current todaygift rather than clearing it.
	/// </summary>
	private void parseGiftbag(string data)
	{
		if (data.Length > 0)
		{
			todaygift = data;
		}
	}

	/// <summary>
	/// Each pet element holds eleven comma values: id, locked flag (1 means true), type, exp, level
	/// and six add values. The constructor receives them as id, locked, type, level, exp, adds.
	/// </summary>
	private void parsePets(System.Xml.XmlNode node)
	{
		System.Xml.XmlNodeList petNodes = node.SelectNodes("pet");
		pets = new Pet[petNodes.Count];
		for (int i = petNodes.Count - 1; i >= 0; i--)
		{
			string[] fields = petNodes[i].InnerText.Split(",".ToCharArray());
			int id = int.Parse(fields[0]);
			bool locked = int.Parse(fields[1]) == 1;
			int type = int.Parse(fields[2]);
			int exp = int.Parse(fields[3]);
			int level = int.Parse(fields[4]);
			int[] adds = new int[6] { int.Parse(fields[5]), int.Parse(fields[6]), int.Parse(fields[7]), int.Parse(fields[8]), int.Parse(fields[9]), int.Parse(fields[10]) };
			pets[i] = new Pet(id, locked, type, level, exp, adds);
		}
	}

	/// <summary>
	/// Each child element is one area: its tag is the key and its comma list holds the per-level
	/// scores. lastAreaLevel stores how many scores the area has, so '&lt;a1&gt;3,2,0&lt;/a1&gt;'
	/// gives three scores and lastAreaLevel 3. A repeated tag throws on Add.
	/// </summary>
	private void parseScores(System.Xml.XmlNode node)
	{
		System.Xml.XmlNodeList childNodes = node.ChildNodes;
		scores = new Dictionary<string, EncryptValue[]>();
		lastAreaLevel = new Dictionary<string, EncryptValue>();
		for (int i = childNodes.Count - 1; i >= 0; i--)
		{
			System.Xml.XmlNode areaNode = childNodes[i];
			string name = areaNode.Name;
			string[] levelScores = areaNode.InnerText.Split(",".ToCharArray());
			lastAreaLevel.Add(name, new EncryptValue(levelScores.Length));
			scores.Add(name, new EncryptValue[levelScores.Length]);
			for (int j = levelScores.Length - 1; j >= 0; j--)
			{
				scores[name][j] = new EncryptValue(int.Parse(levelScores[j]));
			}
		}
	}

	/// <summary>
	/// Builds the items table from the bundled defines resource, with each item starting at count
	/// 0; pet defines are only logged. A missing resource returns early and leaves items as it was.
	/// </summary>
	public void loadDefines()
	{
		string dataPath = "initData/users/defines_pub";
		TextAsset textAsset = Resources.Load<TextAsset>(dataPath);
		if (textAsset == null)
		{
			Debug.Log("not found defines data:" + dataPath);
			return;
		}
		string data = FileReader.Decrypt(textAsset.text);
		Debug.Log("defines data:" + data);
		System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(data);
		System.Xml.XmlNode dataNode = xmlDocument.SelectSingleNode("root/data");
		parsePetDefines(dataNode.SelectNodes("pets/pet"));
		parseItemDefines(dataNode.SelectNodes("items/item"));
	}

	private void parsePetDefines(System.Xml.XmlNodeList pets)
	{
		foreach (System.Xml.XmlNode pet in pets)
		{
			Debug.Log(pet.InnerText);
		}
	}

	private void parseItemDefines(System.Xml.XmlNodeList itemNodes)
	{
		items = new Item[itemNodes.Count];
		for (int i = itemNodes.Count - 1; i >= 0; i--)
		{
			string[] fields = itemNodes[i].InnerText.Split(",".ToCharArray());
			// The first two fields go to the Item constructor as strings and the third as an
			// integer.
			items[i] = new Item(fields[0], fields[1], int.Parse(fields[2]), 0);
		}
	}

	/// <summary>
	/// Writes the unencrypted XML. When ToString finds the stored code broken it returns empty, and
	/// nothing is written.
	/// </summary>
	public void save()
	{
		string xmldatastr = ToString(false);
		if (xmldatastr != string.Empty)
		{
			FileReader.CreateXML(savepath, xmldatastr);
		}
	}

	/// <summary>
	/// Returns the encrypted form of the rebuilt save, or an empty string on a code mismatch.
	/// </summary>
	public override string ToString()
	{
		return ToString(true);
	}

	/// <summary>
	/// Rebuilds the save by rereading the current file, so that file must exist and pass the code
	/// check. Each section is then overwritten from memory in the layout its parse method reads,
	/// and the code is recomputed over the new data element.
	/// </summary>
	public string ToString(bool encrypt = true)
	{
		string xmldatastr = FileReader.LoadXML(savepath);
		System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(xmldatastr);
		System.Xml.XmlNode dataNode = xmlDocument.SelectSingleNode("root/data");
		string savedCode = xmlDocument.SelectSingleNode("root/code").InnerText;
		string code = getCode(dataNode.OuterXml);
		if (code.Equals(savedCode))
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
			// Uses the same 19-field '!' order that parseBaseData reads; the two must stay in
			// step.
			stringBuilder.Append(pid);
			stringBuilder.Append("!");
			stringBuilder.Append(account);
			stringBuilder.Append("!");
			stringBuilder.Append(pname);
			stringBuilder.Append("!");
			stringBuilder.Append(phead);
			stringBuilder.Append("!");
			stringBuilder.Append(playerid2);
			stringBuilder.Append("!");
			stringBuilder.Append(localdata_version.value);
			stringBuilder.Append("!");
			stringBuilder.Append(diamond.value);
			stringBuilder.Append("!");
			stringBuilder.Append(gold.value);
			stringBuilder.Append("!");
			stringBuilder.Append(life.value);
			stringBuilder.Append("!");
			stringBuilder.Append(maxlife.value);
			stringBuilder.Append("!");
			stringBuilder.Append(nextUpdateLifeTime);
			stringBuilder.Append("!");
			stringBuilder.Append(vipPowerEndTime);
			stringBuilder.Append("!");
			stringBuilder.Append(curLevel.value);
			stringBuilder.Append("!");
			stringBuilder.Append(curpet_index);
			stringBuilder.Append("!");
			stringBuilder.Append(pstar.value);
			stringBuilder.Append("!");
			stringBuilder.Append(firstRecharge);
			stringBuilder.Append("!");
			stringBuilder.Append(zdid);
			stringBuilder.Append("!");
			stringBuilder.Append(psw);
			stringBuilder.Append("!");
			stringBuilder.Append(telphone);
			dataNode.SelectSingleNode("base").InnerText = stringBuilder.ToString();
			stringBuilder = new System.Text.StringBuilder(string.Empty);
			stringBuilder.Append((musicIsOn ? "1" : "0"));
			stringBuilder.Append("!");
			stringBuilder.Append((soundIsOn ? "1" : "0"));
			stringBuilder.Append("!");
			stringBuilder.Append(language);
			dataNode.SelectSingleNode("config").InnerText = stringBuilder.ToString();
			stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < funcs.Count; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append(funcs[i]);
			}
			dataNode.SelectSingleNode("func").InnerText = stringBuilder.ToString();
			stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < items.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(";");
				}
				stringBuilder.Append(items[i].ToString());
			}
			dataNode.SelectSingleNode("item").InnerText = stringBuilder.ToString();
			stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < pops.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append(pops[i].value);
			}
			dataNode.SelectSingleNode("pop").InnerText = stringBuilder.ToString();
			stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < lifeBottle.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(";");
				}
				stringBuilder.Append(i + "," + lifeBottle[i].value);
			}
			dataNode.SelectSingleNode("bottle").InnerText = stringBuilder.ToString();
			// Written even when qdIndex is -1; with qdjianli null this gives '-1,'.
			dataNode.SelectSingleNode("sign").InnerText = qdIndex + "," + qdjianli;
			dataNode.SelectSingleNode("giftbag").InnerText = todaygift;
			stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < pets.Length; i++)
			{
				stringBuilder.Append("<pet>");
				stringBuilder.Append(pets[i].ToString());
				stringBuilder.Append("</pet>");
			}
			// Set through InnerXml so that each pet becomes its own element, which is what
			// parsePets selects.
			dataNode.SelectSingleNode("pets").InnerXml = stringBuilder.ToString();
			stringBuilder = new System.Text.StringBuilder();
			foreach (string key in scores.Keys)
			{
				// Area keys become element names, so each must be a valid XML name.
				stringBuilder.Append("<" + key + ">");
				stringBuilder.Append(GetAreaScores(key));
				stringBuilder.Append("</" + key + ">");
			}
			dataNode.SelectSingleNode("scores").InnerXml = stringBuilder.ToString();
			// Computed only after every section is written, because the code hashes the whole data
			// element.
			xmlDocument.SelectSingleNode("root/code").InnerText = getCode(dataNode.OuterXml);
			xmldatastr = xmlDocument.InnerXml;
			Debug.Log("xml save:" + xmldatastr.Length);
		}
		else
		{
			return string.Empty;
		}
		return encrypt ? FileReader.Encrypt(xmldatastr, true) : xmldatastr;
	}

	/// <summary>
	/// Joins the area's scores by appending a comma after each and then removing the last one:
	/// [10,20,30] gives '10,20,30'. An unknown key gives an empty string.
	/// </summary>
	public string GetAreaScores(string key)
	{
		if (!scores.ContainsKey(key))
		{
			return string.Empty;
		}
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
		EncryptValue[] areaScores = scores[key];
		for (int i = 0; i < areaScores.Length; i++)
		{
			stringBuilder.Append(areaScores[i].value);
			stringBuilder.Append(",");
		}
		stringBuilder.Remove(stringBuilder.Length - 1, 1);
		return stringBuilder.ToString();
	}

	public void setServerTime(string servernowtime)
	{
		serverTime = System.Convert.ToInt64(servernowtime);
		localTimeWhenGetServer = System.DateTime.Now.Ticks;
	}

	/// <summary>
	/// Local ticks elapsed since the anchor, divided by 10,000, give milliseconds: 25,000,000 ticks
	/// adds 2,500 ms to serverTime. A negative gap, caused by the local clock moving back, counts
	/// as zero.
	/// </summary>
	private long getServerTime()
	{
		long millis = (System.DateTime.Now.Ticks - localTimeWhenGetServer) / 10000;
		if (millis < 0)
		{
			millis = 0L;
		}
		millis += serverTime;
		return millis;
	}

	/// <summary>
	/// Returns whole seconds until the next life. If the due time has passed or lies more than
	/// lifeUpdateTime ahead, the timer restarts one full interval from now. With the due time
	/// 25,500 ms ahead, it returns 25.
	/// </summary>
	public int getUpdteLifeTimeLeft()
	{
		long now = getServerTime();
		long secondsLeft = (nextUpdateLifeTime - now) / 1000;
		if (secondsLeft < 0 || secondsLeft > lifeUpdateTime)
		{
			nextUpdateLifeTime = now + lifeUpdateTime * 1000L;
			secondsLeft = lifeUpdateTime;
		}
		return (int)secondsLeft;
	}

	/// <summary>
	/// Catches up life regeneration after a gap. A null argument uses the extrapolated time; any
	/// other value re-anchors the clock. Example with a 60 s interval, due at 1,000,000 and now at
	/// 1,130,000: 130,000 / 60,000 gives 2 whole intervals, plus the one due, for 3 lives. From 1
	/// of 5, life becomes 4 and the due time moves to 1,180,000. From 3, life caps at 5 and the
	/// timer restarts at now + 60,000.
	/// </summary>
	public void setServerTimeToInitLife(string servernowtime)
	{
		long now = 0L;
		if (servernowtime == null)
		{
			now = getServerTime();
		}
		else
		{
			setServerTime(servernowtime);
			now = System.Convert.ToInt64(servernowtime);
		}
		// With no timer yet, this starts one a full interval from now and grants no life.
		if (nextUpdateLifeTime <= 0)
		{
			nextUpdateLifeTime = now + lifeUpdateTime * 1000L;
		}
		else if (now >= nextUpdateLifeTime)
		{
			int lifeGain = Mathf.FloorToInt((now - nextUpdateLifeTime) / (lifeUpdateTime * 1000L));
			lifeGain++;
			int newLife = life.value + lifeGain;
			if (newLife > maxlife.value)
			{
				newLife = maxlife.value;
				nextUpdateLifeTime = now + lifeUpdateTime * 1000L;
			}
			else
			{
				nextUpdateLifeTime = nextUpdateLifeTime + lifeUpdateTime * 1000L * lifeGain;
			}
			life.value = newLife;
		}
		if (now > vipPowerEndTime)
		{
			vipPowerEndTime = 0L;
		}
	}

	/// <summary>
	/// When offline it returns -1 and changes nothing. Otherwise it adds one life if that stays
	/// within maxlife, restarts the timer, and returns the interval in seconds.
	/// </summary>
	public int updateLife()
	{
		if (!isonline)
		{
			return -1;
		}
		long now = getServerTime();
		if (life.value + 1 <= maxlife.value)
		{
			Instance.life.change(1);
		}
		nextUpdateLifeTime = now + lifeUpdateTime * 1000L;
		return lifeUpdateTime;
	}

	/// <summary>
	/// Adds to all six counters and caps each at 99; only the upper bound is clamped.
	/// </summary>
	public void changeLingZhu(int addvalue)
	{
		for (int i = 0; i < 6; i++)
		{
			EncryptValue pop = Instance.pops[i];
			int newValue = pop.value + addvalue;
			if (newValue > 99)
			{
				newValue = 99;
			}
			pop.value = newValue;
		}
	}

	/// <summary>
	/// Works like changeLingZhu but on the first four items, so items must hold at least four
	/// entries.
	/// </summary>
	public void changeDJ(int addvalue)
	{
		for (int i = 0; i < 4; i++)
		{
			EncryptValue number = Instance.items[i].number;
			int newValue = number.value + addvalue;
			if (newValue > 99)
			{
				newValue = 99;
			}
			number.value = newValue;
		}
	}

	/// <summary>
	/// Spends lifePerLevel unless the player is online with VIP still active. The spend is skipped
	/// if it would take life below zero, and a successful spend is saved at once.
	/// </summary>
	public void offLife()
	{
		if (!isonline || serverTime > vipPowerEndTime)
		{
			int lifeLeft = life.value - lifePerLevel;
			if (lifeLeft >= 0)
			{
				// Regeneration does not run while life is full, so spending from full starts the
				// timer one full interval from now.
				if (life.value == maxlife.value)
				{
					nextUpdateLifeTime = getServerTime() + lifeUpdateTime * 1000L;
					MainScript.updateLifeLeftTime = lifeUpdateTime;
				}
				Instance.life.value = lifeLeft;
				save();
			}
		}
	}

	public void updateFullLife()
	{
		Instance.life.value = maxlife.value;
	}

	/// <summary>
	/// Compares vipPowerEndTime with the last server-reported time, not the extrapolated one, and
	/// returns false whenever the player is offline.
	/// </summary>
	public bool isVipStatus()
	{
		Debug.Log("-------:" + serverTime + "," + vipPowerEndTime);
		if (isonline && serverTime <= vipPowerEndTime)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Base attack is the total stars divided by three, rounded up: 7 stars gives 3.
	/// </summary>
	public void recountPetAttByStar()
	{
		baseAttack.value = Mathf.CeilToInt(pstar.value / 3f);
	}

	/// <summary>
	/// Moves the star total by the difference between the level's new and old stars, so going from
	/// 1 to 3 adds 2, then recomputes base attack. level must index an existing levelStars entry.
	/// </summary>
	public void changeLevelStar(int level, int newStar)
	{
		int oldStar = levelStars[level].value;
		pstar.change(newStar - oldStar);
		levelStars[level].value = newStar;
		recountPetAttByStar();
	}

	public bool funcIsOpened(string funcid)
	{
		return funcs.Contains(funcid);
	}

	public void openFunc(string funcid)
	{
		if (!funcs.Contains(funcid))
		{
			funcs.Add(funcid);
		}
		save();
	}

	/// <summary>
	/// MD5 of the fixed prefix followed by the data; it is used both to stamp root/code and to
	/// check it.
	/// </summary>
	public static string getCode(string data)
	{
		return CommonUtils.md5Digest(secstr + data);
	}

	public bool isDefaultLanguage()
	{
		return language.Equals(def_language);
	}

	/// <summary>
	/// Refills life and sets the end time vipdate days past the extrapolated server time. One day
	/// is 86,400,000 ms, so 7 days gives 604,800,000.
	/// </summary>
	public void setVipEndTime(int vipdate)
	{
		updateFullLife();
		vipPowerEndTime = getServerTime() + vipdate * 24L * 60 * 60000;
		Debug.Log("vipPowerEndTime 结束时间:" + vipPowerEndTime);
	}
}
