// Stand-in for the game's server (not the real server): the in-memory records and their reply strings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	internal sealed class Player
	{
		public string Pid;
		public string Name;
		public int Level = 1;
		public string Head = "0";
		public int[] Fix;
		public string Email = "";
		public string Psw = "";
		public string Save = "";
		public int Version = 10000;
		public int RequestsLeft = 5;
		public DateTime RequestsDay = DateTime.Today;
		public readonly List<string> Friends = new List<string>();
		public readonly List<Mail> Mails = new List<Mail>();

		public string FriendString()
		{
			return Pid + "," + Name + "," + Level + "," + Head;
		}
	}

	internal sealed class Mail
	{
		public long Id;
		public string Pid;
		public int Type;
		public string SenderId;
		public string SenderName;
		public string Content;
		public string Gift;
		public long Time;
		public bool HandedOut;

		public override string ToString()
		{
			string head = Id + ";1;" + Pid + ";" + Type + ";" + SenderId + ";" + SenderName + ";" + Content + ";" + Gift;
			string md5 = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(head + ";" + Time)));
			return head + ";" + md5 + ";" + Time;
		}
	}

	internal sealed class Member
	{
		public Player Player;
		public readonly SortedDictionary<int, int> Best = new SortedDictionary<int, int>();

		public int WeekScore
		{
			get { return Best.Values.Sum(); }
		}
	}

	internal sealed class Team
	{
		public string Id;
		public string Name;
		public string Psw = "";
		public Player Leader;
		public int Level;
		public int SeasonScore;
		public long CreateTime;
		public readonly List<Member> Members = new List<Member>();
		public readonly SortedDictionary<int, (string Pid, int Score)> LevelBest = new SortedDictionary<int, (string Pid, int Score)>();

		public int WeekScore
		{
			get { return Members.Sum(m => m.WeekScore); }
		}

		public int Capacity
		{
			get { return Level switch { 0 => 4, 1 => 10, 2 => 30, _ => 50 }; }
		}

		public Member Find(string pid)
		{
			return Members.FirstOrDefault(m => m.Player.Pid == pid);
		}

		public string Short(int score)
		{
			return string.Join(",", Id, Name, Leader.Pid, Leader.Name, Level, score, Members.Count);
		}

		public string Full()
		{
			string members = string.Join("#", Members.Select(m => m.Player.Pid + ";" + m.Player.Name + ";" + m.Player.Head + ";" + m.WeekScore));
			string levels = string.Join("#", LevelBest.Select(l => l.Key + ";" + l.Value.Pid + ";" + l.Value.Score));
			return string.Join(",", Id, Name, Leader.Pid, Leader.Name, Level, WeekScore, Members.Count, Psw, SeasonScore, CreateTime, members, levels);
		}
	}
}
