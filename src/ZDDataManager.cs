/*
 * Keeps the player's team state, weekly match state and ranking lists in static fields, and talks
 * to the game server through form posts. Each public request method builds a WWWForm with the
 * action code in "a", the player id in "p", its arguments and an MD5 digest in "c". It then starts
 * a coroutine through CoroutineHelper that posts to Game.Instance.serverurl, closes the loading
 * panel and maps the reply text to callback(bool, string). Replies that carry team data go through
 * TeamData.fromString and then updateMyTeamData, which rewrites the weekly score entry in
 * Game.Instance.scores and queues messages in rollInfos.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ZDDataManager
{
	private static ZDDataManager _instance;

	/// <summary>
	/// Created on first access. All shared data lives in static fields, and the instance exists
	/// only to run the request coroutines.
	/// </summary>
	public static ZDDataManager Instance
	{
		get
		{
			if(_instance==null)
			{
				_instance=new ZDDataManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Set from the second section of an s401 reply and from the last two comma fields of an s410
	/// reply.
	/// </summary>
	public static int matchNum=0;
	public static int matchStatus=0;

	/// <summary>
	/// Sent as "r" with s401 and included in its digest. It is replaced by the third section of an
	/// s401 reply only when that reply has exactly five sections.
	/// </summary>
	public static string version="0";


	/// <summary>
	/// Built by getListFromString. Each ID list keeps the teamIDs of its ranking list in the same
	/// order.
	/// </summary>
	public static List<TeamData> seasonList = new List<TeamData>();
	public static List<TeamData> weekList = new List<TeamData>();
	public static List<string> seasonTeamID=new List<string>();
	public static List<string> weekTeamID=new List<string>();

	/// <summary>
	/// Null while the player has no team. It is set by updateMyTeamData and s402, and cleared by an
	/// s401 team section of "0" and by a successful s409.
	/// </summary>
	public static TeamData myTeam=null;
	public static Dictionary<string,TeamData> teams = new Dictionary<string, TeamData>();
	public static Dictionary<string,string> teamsName = new Dictionary<string, string>();

	/// <summary>
	/// Keys are "as_&lt;level&gt;" for first clears and "bs_&lt;level&gt;" for new high scores, so
	/// a later message for the same key and level replaces the earlier one. The sorted order uses
	/// string comparison, so "as_10" sorts before "as_2".
	/// </summary>
	public static SortedDictionary<string,string> rollInfos = new SortedDictionary<string, string>();
	/// <summary>
	/// Set to true each time updateMyTeamData applies new team data; nothing here resets it.
	/// </summary>
	public static bool rollRefreshed=false;
	
	public class TeamData
	{
		public int num;
		public string teamID;
		public string name;
		public string psw=string.Empty;
		public string leaderPID;
		public string leaderName;
		public int level;
		/// <summary>
		/// Scores and ranks stay -1 until parsing or getListFromString fills them.
		/// </summary>
		public int seasonScore=-1;
		public int seasonNum=-1;
		public int weekScore=-1;
		public int weekNum=-1;
		public int count;
		public float createTime;
		public Dictionary<string,TeamMember> members;
		public SortedDictionary<int,TeamMatchLevelScore> levelScores;
		public TeamData()
		{
		}
		/// <summary>
		/// Writes teamID, name, psw, leaderPID, leaderName, level, seasonScore, weekScore, count
		/// and createTime, comma-joined in that order. members and levelScores are not written.
		/// </summary>
		public override string ToString ()
		{
			string s = string.Empty;
			s += teamID;
			s += ",";
			s += name;
			s += ",";
			s += psw;
			s += ",";
			s += leaderPID;
			s += ",";
			s += leaderName;
			s += ",";
			s += level;
			s += ",";
			s += seasonScore;
			s += ",";
			s += weekScore;
			s += ",";
			s += count;
			s += ",";
			s += createTime;
			return s;
		}
		/// <summary>
		/// Expects teamID, name, leaderPID, leaderName, level, weekScore and count, then the
		/// optional fields psw, seasonScore, createTime, members and levelScores. Fewer than 7
		/// fields returns null, and a non-numeric number field makes Parse throw. For example,
		/// "12,Ace,p1,Bob,3,150,5" gives level 3, weekScore 150 and count 5, with psw left empty.
		/// </summary>
		public static TeamData fromString(string data)
		{
			string[] strs = data.Split(",".ToCharArray());
			if(strs.Length>=7)
			{
				TeamData team = new TeamData();
				team.teamID = strs[0];
				team.name = strs[1];
				team.leaderPID = strs[2];
				team.leaderName = strs[3];
				team.level = int.Parse(strs[4]);
				team.weekScore = int.Parse(strs[5]);
				team.count = int.Parse(strs[6]);
				// The switch maps optional positions 7 to 11 to fields. Positions beyond 11 are
				// ignored, and members and scores can sit inside one comma field because they use
				// '#' and ';' separators.
				for(int i=7;i<strs.Length;i++)
				{
					switch(i)
					{
					case 7:
						team.psw=strs[i];
						break;
					case 8:
						team.seasonScore=int.Parse(strs[i]);
						break;
					case 9:
						team.createTime=float.Parse(strs[i]);
						break;
					case 10:
						team.members = TeamMember.parseList(strs[i]);
						break;
					case 11:
						// Depends on members from position 10, because score entries look up their
						// player by pid there.
						team.levelScores=TeamMatchLevelScore.parseList(team.members,strs[i]);
						break;
					}
				}
				return team;
			}
			return null;
		}
	}
	public class TeamMember
	{
		public int num;
		public string pid;
		public string name;
		public string headImg;
		public int weekScore;
		public TeamMember()
		{
		}
		/// <summary>
		/// Reads "pid;name;headImg;weekScore" and returns null for fewer than four fields. An empty
		/// head image becomes "none", the same marker used for departed members.
		/// </summary>
		public static TeamMember fromString(string data)
		{
			string[] strs = data.Split(";".ToCharArray());
			if(strs.Length>=4)
			{
				TeamMember member=new TeamMember();
				member.pid = strs[0];
				member.name = strs[1];
				member.headImg = strs[2];
				member.weekScore = int.Parse(strs[3]);
				if(member.headImg==string.Empty)
				{
					member.headImg="none";
				}
				return member;
			}
			return null;
		}
		/// <summary>
		/// Returns null, not an empty dictionary, for empty input. num is the 1-based position in
		/// the '#' list and counts skipped entries, so "a#bad#c" gives c the num 3. A repeated pid
		/// makes Add throw.
		/// </summary>
		public static Dictionary<string,TeamMember> parseList(string data)
		{
			if(data.Length==0)
			{
				return null;
			}
			Dictionary<string,TeamMember> list = new Dictionary<string, TeamMember>();
			string[] strs = data.Split("#".ToCharArray());
			for(int i=0;i<strs.Length;i++)
			{
				TeamMember member = TeamMember.fromString(strs[i]);
				if(member!=null)
				{
					member.num=i+1;
					list.Add(member.pid,member);
				}
			}
			return list;
		}
	}
	public class TeamMatchLevelScore
	{
		public TeamMember member;
		public int levelindex;
		public EncryptValue score;
		public TeamMatchLevelScore()
		{
		}
		/// <summary>
		/// Reads "levelIndex;pid;score". A pid missing from members gets a placeholder member with
		/// num -1 and weekScore 0, so levels cleared by departed players still resolve. A score of
		/// 0 returns null, which drops that level.
		/// </summary>
		public static TeamMatchLevelScore parse(Dictionary<string,TeamMember> members,string data)
		{
			if(data.Length==0)
			{
				return null;
			}
			string[] strs = data.Split(";".ToCharArray());
			TeamMatchLevelScore record = new TeamMatchLevelScore();
			TeamMember member = null;
			if(members.ContainsKey(strs[1]))
			{
				member = members[strs[1]];
			}
			else
			{
				member=new TeamMember();
				member.pid=strs[1];
				member.name="消消玩家(已离队)";
				member.headImg="none";
				member.weekScore=0;
				member.num=-1;
			}
			record.levelindex=Convert.ToInt32(strs[0]);
			record.member=member;
			record.score=new EncryptValue(Convert.ToInt32(strs[2]));
			if(record.score.value==0)
			{
				return null;
			}
			return record;
		}
		/// <summary>
		/// Entries are sorted by level index, which updateMyTeamScore relies on to find the highest
		/// level with Keys.Last(). A repeated level index makes Add throw.
		/// </summary>
		public static SortedDictionary<int,TeamMatchLevelScore> parseList(Dictionary<string,TeamMember> members,string data)
		{
			if(data.Length==0)
			{
				return null;
			}
			SortedDictionary<int,TeamMatchLevelScore> list = new SortedDictionary<int, TeamMatchLevelScore>();
			string[] strs = data.Split("#".ToCharArray());
			for(int i=0;i<strs.Length;i++)
			{
				TeamMatchLevelScore record = TeamMatchLevelScore.parse(members,strs[i]);
				if(record!=null)
				{
					list.Add(record.levelindex,record);
				}	
			}
			return list;
		}
	}



	/// <summary>
	/// Splits the s401 reply on '!' into team data (or "0"), "matchNum,matchStatus", version, the
	/// weekly list and the season list. The last three are read only when there are exactly five
	/// sections. An empty list section keeps the previous list.
	/// </summary>
	public static void parseData(string data)
	{
		string[] strs = data.Split("!".ToCharArray());
		//------战队------------
		string teamInfo = strs[0];
		if(!teamInfo.Equals("0"))
		{
			TeamData newteamdata = TeamData.fromString(teamInfo);
			updateMyTeamData(newteamdata);
		}
		else
		{
			// A team section of "0" means no team. The stored team id is reset to "0" and saved
			// right away.
			myTeam=null;
			Game.Instance.zdid="0";
			Game.Instance.save();
		}
		//------周赛------------
		string[] strs_zhousai=strs[1].Split(",".ToCharArray());
		matchNum=int.Parse(strs_zhousai[0]);
		matchStatus=int.Parse(strs_zhousai[1]);
		//------过去的战队------------
		if(strs.Length==5)
		{
			version = strs[2];
			Debug.Log("data3:"+strs[3]);
			Debug.Log("data4:"+strs[4]);

			if(strs[3]!=string.Empty)
			{
				// Clear empties the old list objects before the fields point to new lists, so
				// other holders of the old references see them empty.
				weekList.Clear();
				weekTeamID.Clear();
				weekList=getListFromString(strs[3],0);
				for(int i=0;i<weekList.Count;i++)
				{
					weekTeamID.Add(weekList[i].teamID);
				}
			}
			if(strs[4]!=string.Empty)
			{
				seasonList.Clear();
				seasonTeamID.Clear();
				seasonList=getListFromString(strs[4],1);
				for(int i=0;i<seasonList.Count;i++)
				{
					seasonTeamID.Add(seasonList[i].teamID);
				}
			}
			Debug.Log("seasonList count:"+seasonList.Count);
		}
	}
	/// <summary>
	/// Updates scores and roll messages before replacing myTeam. Game.Instance.zdid changes only in
	/// memory here, because this method does not call save.
	/// </summary>
	public static void updateMyTeamData(TeamData newTeamData)
	{
		updateMyTeamScore(newTeamData);
		updateMyTeamMember(newTeamData);
		rollRefreshed=true;
		myTeam=newTeamData;
		Game.Instance.zdid=myTeam.teamID;
	}
	private static void updateMyTeamMember(TeamData newTeamData)
	{
	}
	/// <summary>
	/// Rebuilds the weekly score array stored under tag 21 in Game.Instance.scores and records
	/// first clears and improved scores as roll messages. The old array maps index i to level i+1.
	/// For example, old [600] and new scores {1:500, 3:800} give the array [500,0,800]. Level 1
	/// gets no message because 600 is not below 500, and level 3 gets "as_3" because it had no old
	/// score.
	/// </summary>
	private static void updateMyTeamScore(TeamData newTeamData)
	{
		if(newTeamData.levelScores!=null&&newTeamData.levelScores.Count>0)
		{
			string scoreTag = BuildScript.getScoreTag(21);
			Dictionary<int,int> oldscoresDIC = new Dictionary<int, int>();
			Dictionary<int,ZDDataManager.TeamMatchLevelScore> teamLevelScoresNew = new Dictionary<int, ZDDataManager.TeamMatchLevelScore>();
			Dictionary<int,ZDDataManager.TeamMatchLevelScore> teamLevelScoresChange = new Dictionary<int, ZDDataManager.TeamMatchLevelScore>();
			//旧的周赛最高分
			if(Game.Instance.scores.ContainsKey(scoreTag))
			{
				for(int i=0;i<Game.Instance.scores[scoreTag].Length;i++)
				{
					oldscoresDIC.Add(i+1,Game.Instance.scores[scoreTag][i].value);
				}
				// The old entry is removed first so that the later Add with the same tag does not
				// throw.
				Game.Instance.scores.Remove(scoreTag);
			}
			//新的周赛最高分
			if(newTeamData.levelScores.Count>0)
			{
				// The array length is the highest level index. Levels without a score stay at 0.
				EncryptValue[] weekscores = new EncryptValue[newTeamData.levelScores.Keys.Last()];
				for(int i=0;i<weekscores.Length;i++)
				{
					weekscores[i] = new EncryptValue(0);
				}
				foreach(int lvidx in newTeamData.levelScores.Keys)
				{
					weekscores[lvidx-1] = new EncryptValue(newTeamData.levelScores[lvidx].score.value);
					if(oldscoresDIC.ContainsKey(lvidx))
					{
						if(oldscoresDIC[lvidx]<newTeamData.levelScores[lvidx].score.value)
						{
							teamLevelScoresChange.Add(lvidx,newTeamData.levelScores[lvidx]);
						}
					}
					else
					{
						teamLevelScoresNew.Add(lvidx,newTeamData.levelScores[lvidx]);
					}
				}
				Game.Instance.scores.Add(scoreTag,weekscores);
			}
			//存储消息
			foreach(int lvidx in teamLevelScoresNew.Keys)
			{
				ZDDataManager.TeamMatchLevelScore scorenew = teamLevelScoresNew[lvidx];
				string tag = "as_"+scorenew.levelindex;
				if(rollInfos.ContainsKey(tag))
				{
					rollInfos.Remove(tag);
				}
				string info = scorenew.member.name+"为战队首通第"+scorenew.levelindex+"关";
				rollInfos.Add(tag,info);
			}
			foreach(int lvidx in teamLevelScoresChange.Keys)
			{
				ZDDataManager.TeamMatchLevelScore scorenew = teamLevelScoresChange[lvidx];
				string tag = "bs_"+scorenew.levelindex;
				if(rollInfos.ContainsKey(tag))
				{
					rollInfos.Remove(tag);
				}
				string info = scorenew.member.name+"刷新了第"+scorenew.levelindex+"关高分纪录";
				rollInfos.Add(tag,info);
			}
		}
		else
		{
			// With no level scores, the weekly score entry is removed entirely.
			string scoreTag = BuildScript.getScoreTag(21);
			if(Game.Instance.scores.ContainsKey(scoreTag))
			{
				Game.Instance.scores.Remove(scoreTag);
			}
		}
	}
	/// <summary>
	/// Splits on '|' and looks at no more than the first 50 entries. idx advances even when an
	/// entry fails to parse, so rank equals position. Type 0 sets weekNum. Type 1 sets seasonNum
	/// and moves the parsed weekScore into seasonScore, setting weekScore to -1, because season
	/// lists reuse the weekly score slot.
	/// </summary>
	public static List<TeamData> getListFromString(string data,int type=0)
	{
		string[] strs = data.Split("|".ToCharArray());
		List<TeamData> list = new List<TeamData>();
		for(int i=0,idx=1;i<strs.Length&&idx<=50;i++,idx++)
		{
			TeamData teamdata = TeamData.fromString(strs[i]);
			if(teamdata!=null)
			{
				teamdata.num=idx;
				switch(type)
				{
				case 0:
					teamdata.weekNum=teamdata.num;
					break;
				case 1:
					teamdata.seasonNum=teamdata.num;
					teamdata.seasonScore=teamdata.weekScore;
					teamdata.weekScore=-1;
					break;
				}
				list.Add(teamdata);
			}
		}
		return list;
	}





	//**********************接口部分***************
	//**********读战队************
	public void readZhandui_s401(Action<bool,string> callback,bool gameInit=false)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s401");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",version);
		form.AddField("s",Game.Instance.zdid);
		
		// The digest covers the action code, pid, team id and version in that order, not in form
		// order.
		string md5 = CommonUtils.md5Digest("s401"+Game.Instance.pid+Game.Instance.zdid+version);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(readZhandui_s401_request(form,callback));
	}
	/// <summary>
	/// The loading panel is closed before the reply is checked. Any non-empty reply other than
	/// "ERR0" is passed to parseData before the success callback, so a parse exception stops the
	/// callback from running.
	/// </summary>
	IEnumerator readZhandui_s401_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				Debug.Log("网络连接错误:"+www.error);
				if(callback!=null)
					callback(false,"网络连接错误");
			}
			else if (www.text.Equals("ERR0")) 
			{
				Debug.Log("数据获取发生错误");
				if(callback!=null)
					callback(false,"数据获取发生错误");
			}
			else if(www.text.Length>0)
			{
				// Only the first 500 characters are logged, to keep long ranking replies short.
				Debug.Log("401 feedback:"+www.text.Substring(0,Mathf.Min(www.text.Length,500)));
				parseData(www.text);
				if(callback!=null)
					callback(true,string.Empty);
			}
			else
			{
				if(callback!=null)
					callback(false,string.Empty);
			}
		}
	}
	/**
	 * s402
	 * 1:创建者游戏id
	 * 2:战队名字
	 * 3:战队加入密码
	 * 4:创建者姓名
	 * 5:创建者头像url
	 * ---
	 * 返回成功，新战队的ZD_DATA
	 * 失败，0
	 * */
	public void createZhandui_s402(string zdname,string psd,Action<bool,string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s402");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",zdname);
		form.AddField("s",Game.Instance.pname);
		form.AddField("t",Game.Instance.phead);
		form.AddField("u",psd);
		
		// The digest covers the action code, pid, team name and password. The player name and head
		// image are sent but are not in the digest.
		string md5 = CommonUtils.md5Digest("s402"+Game.Instance.pid+zdname+psd);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(createZhandui_s402_request(form,callback));
	}
	IEnumerator createZhandui_s402_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				Debug.Log("网络连接错误:"+www.error);
				if(callback!=null)
					callback(false,"网络连接错误");
			}
			else if (www.text.Equals("ERR0")) 
			{
				Debug.Log("数据获取发生错误");
				if(callback!=null)
					callback(false,"数据获取发生错误");
			}
			else if(www.text.Length>10)
			{
				Debug.Log(www.text);															//战队数据
				myTeam=ZDDataManager.TeamData.fromString(www.text);
				Game.Instance.zdid=myTeam.teamID;
				Game.Instance.save();
				if(callback!=null)
					callback(true,string.Empty);
			}
			else
			{
				Debug.Log("创建失败");
				if(callback!=null)
					callback(false,"创建失败");
			}
		}
	}
	/**
	 * s403 战队升级
	 * 1:战队队长ID
	 * 2:战队ID
	 * ---
	 * 返回 1 or 0
	 * */
	public void upZhandui_s403(string zdid,Action<bool,string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s403");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",zdid);
		
		string md5 = CommonUtils.md5Digest("s403"+Game.Instance.pid+zdid);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(upZhandui_s403_request(form,callback));
	}
	/// <summary>
	/// Only "ERR0", "0" and "1" after a successful request reach the callback. Any other reply text
	/// invokes no callback.
	/// </summary>
	IEnumerator upZhandui_s403_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				if(callback!=null)
					callback(false,"网络连接错误");
				Debug.Log("网络连接错误:"+www.error);
			}
			else if (www.text.Equals("ERR0")) 
			{
				if(callback!=null)
					callback(false,"数据获取发生错误");
			}
			else if (www.text.Equals("0")) 
			{
				if(callback!=null)
					callback(false,"战队升级失败");
			}
			else if(www.text.Equals("1"))
			{
				if(callback!=null)
					callback(true,string.Empty);
			}
		}
	}
	/**
	 * 
	 * s404 战队进出
	 * 1:战队id
	 * 2:战队密码
	 * 3:true加入战队 false退出战队
	 * 4:用户昵称
	 * 5:用户头像
	 * ---
	 * 返回 teamdata or 0
	 * */
	public void joinOrLeaveZhandui_s404(string zdid,string psd,Action<bool,string> callback,bool join=true)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s404");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",zdid);
		form.AddField("s",psd);
		// The join flag is sent as 1 for joining and 0 for leaving.
		form.AddField("t",join?1:0);
		form.AddField("u",Game.Instance.pname);
		form.AddField("v",Game.Instance.phead);
		
		string md5 = CommonUtils.md5Digest("s404"+Game.Instance.pid+zdid+psd);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(enterZhandui_s404_request(form,callback));
	}
	/// <summary>
	/// Numeric replies 0 to 4 are status codes. "3" reports a successful leave but does not clear
	/// myTeam here. Any other text is applied as team data, and the raw reply is passed to the
	/// callback.
	/// </summary>
	IEnumerator enterZhandui_s404_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				Debug.Log("网络连接错误:"+www.error);
				if(callback!=null)
					callback(false,"网络连接错误");
			}
			else if (www.text.Equals("ERR0"))
			{
				if(callback!=null)
					callback(false,"战队信息错误");
			}
			else if (www.text.Equals("0"))
			{
				if(callback!=null)
					callback(false,"加入战队处理失败");
			}
			else if (www.text.Equals("1"))
			{
				if(callback!=null)
					callback(false,"加入密码错误");
			}
			else if (www.text.Equals("2"))
			{
				if(callback!=null)
					callback(false,"战队人数已满");
			}
			else if (www.text.Equals("3"))
			{
				if(callback!=null)
					callback(true,"成功退出战队");
			}
			else if (www.text.Equals("4"))
			{
				if(callback!=null)
					callback(false,"请先退出当前战队");
			}
			else
			{
				TeamData newteamdata = TeamData.fromString(www.text);
				updateMyTeamData(newteamdata);
				if(callback!=null)
					callback(true,www.text);
			}
		}
	}
	/**
	 * 更新战队成绩
	 * 1:战队ID
	 * 2:关卡编号
	 * 3:成绩
	 * 4:玩家信息
	 */
	public void winForZhandui_s405(string zdid,int levelIndex,int fenshu,Action<bool,string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s405");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",zdid);
		form.AddField("s",levelIndex);
		form.AddField("t",fenshu);
		// Sends the player's data as Game.Instance.ToString(true).
		form.AddField("u",Game.Instance.ToString(true));

		string md5 = CommonUtils.md5Digest("s405"+Game.Instance.pid+zdid+levelIndex+fenshu);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(winForZhandui_s405_request(form,callback));
	}
	/// <summary>
	/// A normal reply is team data plus ",&lt;version&gt;" and is split at the last comma. For
	/// example, "...,7" stores 7 in localdata_version and parses the rest as team data.
	/// </summary>
	IEnumerator winForZhandui_s405_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				Debug.Log("[s405]网络连接错误:"+www.error);
				if(callback!=null)
					callback(false,"网络连接错误");
			}
			else if (www.text.Equals("ERR0"))
			{
				Debug.Log("[s405]数据获取发生错误");
				if(callback!=null)
					callback(false,"数据获取发生错误");
			}
			else if(www.text.Equals("0"))
			{
				Debug.Log("[s405]玩家不在战队或周赛未开始");
				if(callback!=null)
					callback(false,string.Empty);
			}
			else if(www.text.Equals("2"))
			{
				Debug.Log("[s405]周赛已经结束");
				if(callback!=null)
					callback(false,"周赛已经结束");
			}
			else
			{
				Debug.Log("[s405]周赛状态正常");
				Debug.Log(www.text);
				int idx = www.text.LastIndexOf(",");
				string teamInfo=www.text.Substring(0,idx);
				Game.Instance.localdata_version.value=int.Parse(www.text.Substring(idx+1));
				TeamData newteamdata = TeamData.fromString(teamInfo);
				updateMyTeamData(newteamdata);
				if(callback!=null)
					callback(true,www.text);
			}
		}
	}
	/**
	 * 更新战队信息
	 * 1:队长id
	 * 2:战队名字
	 * 3:战队密码
	 * ---
	 * 返回 1 or 0
	 * */
	public void updateZd_s408(string zdname,string psd,Action<bool,string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s408");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",zdname);
		form.AddField("s",psd);
		form.AddField("t",Game.Instance.pname);
		form.AddField("u",Game.Instance.zdid);
		
		string md5 = CommonUtils.md5Digest("s408"+Game.Instance.pid+zdname+psd);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(updateZd_s408_request(form,callback));
	}
	/// <summary>
	/// Replies other than "0" and "1" after a successful request invoke no callback.
	/// </summary>
	IEnumerator updateZd_s408_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				if(callback!=null)
					callback(false,"网络连接错误");
				Debug.Log("网络连接错误:"+www.error);
			}
			else if (www.text.Equals("0")) 
			{
				if(callback!=null)
					callback(false,"战队信息更新失败");
			}
			else if(www.text.Equals("1"))
			{
				if(callback!=null)
					callback(true,string.Empty);
			}
		}
	}
	/**
	 * 解散战队
	 * 1:队长ID
	 * 2:战队ID
	 * 3:被解散玩家ID
	 * 4:解散密码
	 * ---
	 * 返回 1 or 0
	 * */
	public void deleteZd_s409(string zdid,string dzpid,string psw,Action<bool,string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s409");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",zdid);
		form.AddField("s",dzpid);
		form.AddField("t",psw);
		
		string md5 = CommonUtils.md5Digest("s409"+Game.Instance.pid+zdid+dzpid+psw);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(deleteZd_s409_request(form,callback));
	}
	/// <summary>
	/// On "1" the team is cleared in memory. zdid is not saved here.
	/// </summary>
	IEnumerator deleteZd_s409_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				Debug.Log("网络连接错误:"+www.error);
				if(callback!=null)
					callback(false,"网络连接错误");
			}
			else if (www.text.Equals("0")) 
			{
				Debug.Log("解散失败");
				if(callback!=null)
					callback(false,"解散失败");
			}
			else if(www.text.Equals("1"))
			{
				//清除战队
				myTeam=null;
				Game.Instance.zdid="0";
				//返回
				if(callback!=null)
					callback(true,string.Empty);
			}
		}
	}
	/**
	 * 刷新战队
	 * 1:玩家id
	 * 2:战队id
	 * ---
	 * 返回 teamdata or 0
	 * */
	public void refreshZhandui_s410(Action<bool,string> callback)
	{
		// Without a team there is nothing to refresh, so the request is not sent.
		if(myTeam==null)
		{
			//未加入战队
			callback(false,"您不属于任何战队");
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("a","s410");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",myTeam.teamID);
		
		string md5 = CommonUtils.md5Digest("s410"+Game.Instance.pid+myTeam.teamID);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(refreshZhandui_s410_request(form,callback));
	}
	/// <summary>
	/// A long reply ends with ",matchNum,matchStatus", which are cut off from the right. For
	/// example, "...,12,1" sets matchNum 12 and matchStatus 1, and the remaining prefix is parsed
	/// as team data.
	/// </summary>
	IEnumerator refreshZhandui_s410_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				if(callback!=null)
					callback(false,"网络连接错误");
				Debug.Log("网络连接错误:"+www.error);
			}
			else if (www.text.Equals("ERR0")) 
			{
				if(callback!=null)
					callback(false,"数据获取发生错误");
			}
			else if(www.text.Length>10)
			{
				string msg = www.text;
				int idx = msg.LastIndexOf(",");
				string status=msg.Substring(idx+1);
				msg=msg.Substring(0,idx);
				idx=msg.LastIndexOf(",");
				string numString = msg.Substring(idx+1);
				msg=msg.Substring(0,idx);
				TeamData newteamdata = TeamData.fromString(msg);
				updateMyTeamData(newteamdata);
				matchNum=int.Parse(numString);
				matchStatus=int.Parse(status);
				Debug.Log("410数据更新:"+msg+" 周赛信息："+matchNum+","+matchStatus);
				if(callback!=null)
					callback(true,www.text);
			}
			else if(callback!=null)
			{
				callback(false,"获取战队信息错误");
			}
		}
	}
	/**
	 * 查找战队
	 * 1:战队名字
	 * ---
	 * 返回  teamdata or 0
	 * */
	public void searchZhandui_s406(string searchtext,Action<bool,string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("a","s406");
		form.AddField("p",Game.Instance.pid);
		form.AddField("r",searchtext);
		
		string md5 = CommonUtils.md5Digest("s406"+Game.Instance.pid+searchtext);
		form.AddField("c",md5);
		
		CoroutineHelper.StartCoroutine(searchZhandui_s406_request(form,callback));
	}
	/// <summary>
	/// Replies longer than two characters are passed to the callback as raw text without parsing.
	/// Shorter replies such as "0" report that no team was found.
	/// </summary>
	IEnumerator searchZhandui_s406_request(WWWForm form,Action<bool,string> callback)
	{
		WWW www = new WWW(Game.Instance.serverurl,form);
		yield return www;
		//loading
		LoadingPanelScript.closeLoading();
		//www process
		if (www.isDone)
		{
			if(www.error!=null)
			{
				if(callback!=null)
					callback(false,"网络连接错误");
				Debug.Log("网络连接错误:"+www.error);
			}
			else if(www.text.Length>2)
			{
				Debug.Log(www.text);
				if(callback!=null)
					callback(true,www.text);
			}
			else
			{
				if(callback!=null)
					callback(false,"未找到相关战队信息");
			}
		}
	}
}
