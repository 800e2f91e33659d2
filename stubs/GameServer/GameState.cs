// Stand-in for the game's server (not the real server): the shared state and one handler per action code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GameServer
{
	internal sealed class GameState
	{
		static readonly string[] Actions = { "s201", "s202", "s203", "s204", "s206", "s300", "s301", "s302", "s303", "s304", "s305", "s306", "s307", "s401", "s402", "s403", "s404", "s405", "s406", "s407", "s408", "s409", "s410", "s910", "s911" };
		const int GiftMail = 2, InviteMail = 3, RequestMail = 5;
		const double NearbyKm = 10;

		readonly object gate = new object();
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly List<Team> teams = new List<Team>();
		readonly List<Mail> templates = new List<Mail>();
		int matchNum;
		int matchStatus;
		long rankVersion;
		long nextMailId = 1;
		int nextTeamId = 100001;

		sealed class BadRequest : Exception
		{
		}

		public GameState(string seedPath)
		{
			int lineNo = 0;
			foreach (string raw in File.ReadAllLines(seedPath, Encoding.UTF8))
			{
				lineNo++;
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == '#')
					continue;
				try
				{
					LoadRecord(line.Split('|'));
				}
				catch (Exception e)
				{
					throw new InvalidDataException(seedPath + ":" + lineNo + ": " + e.Message, e);
				}
			}
			rankVersion = NowMs();
		}

		void LoadRecord(string[] x)
		{
			int[] counts = { 3, 7, 8, 4, 6 };
			int kind = Array.IndexOf(new[] { "match", "player", "team", "member", "mail" }, x[0]);
			if (kind < 0)
				throw new FormatException("unknown record '" + x[0] + "'");
			if (x.Length != counts[kind])
				throw new FormatException("expected " + counts[kind] + " fields");
			switch (kind)
			{
				case 0:
					matchNum = int.Parse(x[1]);
					matchStatus = int.Parse(x[2]);
					break;
				case 1:
					if (!IsPid(x[1]))
						throw new FormatException("bad pid");
					players.Add(x[1], new Player { Pid = x[1], Name = x[2], Level = int.Parse(x[3]), Head = x[4], Fix = Fix(x[5], x[6]) });
					break;
				case 2:
					Team team = new Team { Id = x[1], Name = x[2], Leader = players[x[3]], Level = int.Parse(x[4]), Psw = x[5], SeasonScore = int.Parse(x[6]), CreateTime = long.Parse(x[7]) };
					team.Members.Add(new Member { Player = team.Leader });
					teams.Add(team);
					nextTeamId = Math.Max(nextTeamId, int.Parse(x[1]) + 1);
					break;
				case 3:
					Team t = teams.First(e => e.Id == x[1]);
					Member m = t.Find(x[2]);
					if (m == null)
						t.Members.Add(m = new Member { Player = players[x[2]] });
					foreach (string pair in x[3].Split(',', StringSplitOptions.RemoveEmptyEntries))
					{
						string[] kv = pair.Split(':');
						RecordScore(t, m, int.Parse(kv[0]), int.Parse(kv[1]));
					}
					break;
				default:
					templates.Add(new Mail { Type = int.Parse(x[1]), SenderId = x[2], SenderName = x[3], Content = x[4], Gift = x[5] });
					break;
			}
		}

		public string Handle(IDictionary<string, string> form)
		{
			lock (gate)
			{
				try
				{
					return Dispatch(form);
				}
				catch (BadRequest)
				{
					return "ERR0";
				}
			}
		}

		string Dispatch(IDictionary<string, string> f)
		{
			string a = Get(f, "a"), r = Get(f, "r"), s = Get(f, "s"), t = Get(f, "t"), u = Get(f, "u"), v = Get(f, "v");
			if (Array.IndexOf(Actions, a) < 0 || !IsPid(Get(f, "p")))
				throw new BadRequest();
			Player me = PlayerFor(Get(f, "p"));
			switch (a)
			{
				case "s201":
					if (!f.ContainsKey("s"))
						return "1";
					me.Save = s;
					return (++me.Version).ToString();
				case "s202":
					List<Mail> fresh = me.Mails.Where(m => !m.HandedOut).ToList();
					fresh.ForEach(m => m.HandedOut = true);
					return string.Join("#", new[] { NowMs().ToString(), fresh.Count.ToString() }.Concat(fresh.Select(m => m.ToString())));
				case "s203":
				case "s911":
					return "1";
				case "s204":
					if (r.Length > 0 && players.Values.Any(o => o != me && o.Email == r))
						return "1";
					if (r.Length > 0)
						me.Email = r;
					if (s.Length > 0)
						me.Psw = s;
					if (v.Length > 0)
						me.Save = v;
					Rename(me, t);
					SetHead(me, u);
					return (++me.Version).ToString();
				case "s206":
					if (f.ContainsKey("s"))
						return Rename(me, r) ? "1" : "0";
					long mailId = Long(r);
					me.Mails.RemoveAll(m => m.Id == mailId);
					return "1";
				case "s300":
					ResetDay(me);
					return me.RequestsLeft + "#" + string.Join("#", me.Friends.Select(id => players[id].FriendString()));
				case "s301":
					return Invite(me, r, s);
				case "s302":
					return Accept(me, s, r);
				case "s303":
					string goneId = PidOf(s);
					me.Friends.Remove(goneId);
					if (players.TryGetValue(goneId, out Player gone))
						gone.Friends.Remove(me.Pid);
					return "1";
				case "s304":
					Rename(me, r);
					Player friend = PlayerFor(PidOf(s));
					ResetDay(me);
					if (me.RequestsLeft > 0)
					{
						me.RequestsLeft--;
						AddMail(friend, RequestMail, me.Pid, me.Name, "", "");
					}
					return me.RequestsLeft.ToString();
				case "s305":
					Rename(me, r);
					string[] ids = s.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
					if (ids.Length == 0 || !ids.All(IsPid))
						throw new BadRequest();
					foreach (string id in ids.Distinct())
						AddMail(PlayerFor(id), GiftMail, me.Pid, me.Name, "", "1");
					return "1";
				case "s306":
					me.Fix = Fix(r, s);
					return string.Join("#", players.Values.Where(o => o != me && Near(me.Fix, o.Fix)).Select(o => o.FriendString()));
				case "s307":
					return players.TryGetValue(r.Trim(), out Player found) ? found.FriendString() : "";
				case "s401":
					Team mine = TeamOf(me.Pid);
					string head = (mine == null ? "0" : mine.Full()) + "!" + matchNum + "," + matchStatus;
					if (r == rankVersion.ToString())
						return head;
					return head + "!" + rankVersion + "!" + Ranking(e => e.WeekScore) + "!" + Ranking(e => e.SeasonScore);
				case "s402":
					return Create(me, r, s, t, u);
				case "s403":
					Team up = FindTeam(r);
					if (up == null || up.Leader != me || up.Level >= 3)
						return "0";
					up.Level++;
					Touch();
					return "1";
				case "s404":
					return JoinOrLeave(me, r, s, t, u, v);
				case "s405":
					return WeekScore(me, r, s, t, u);
				case "s406":
					string q = r.Trim();
					if (q.Length == 0)
						return "";
					return string.Join("|", teams.Where(e => e.Id == q || e.Name.Contains(q)).Select(e => e.Short(e.WeekScore)));
				case "s407":
					Team kick = FindTeam(r);
					Member victim = kick?.Find(s.Trim());
					if (kick == null || kick.Leader != me || victim == null || victim.Player == me)
						return "0";
					kick.Members.Remove(victim);
					Touch();
					return "1";
				case "s408":
					Team edit = FindTeam(u);
					string newName = Clean(r);
					if (edit == null || edit.Leader != me || newName.Length == 0)
						return "0";
					edit.Name = newName;
					edit.Psw = Clean(s);
					Rename(me, t);
					Touch();
					return "1";
				case "s409":
					Team doomed = FindTeam(r);
					if (doomed == null || doomed.Leader != me || Clean(t) != doomed.Psw)
						return "0";
					teams.Remove(doomed);
					Touch();
					return "1";
				case "s410":
					Team mineNow = FindTeam(r);
					return mineNow == null ? "0" : mineNow.Full() + "," + matchNum + "," + matchStatus;
				default:
					return "0";
			}
		}

		string Invite(Player me, string ownName, string target)
		{
			Rename(me, ownName);
			string pid = PidOf(target);
			if (pid == me.Pid || me.Friends.Contains(pid))
				return "0";
			AddMail(PlayerFor(pid), InviteMail, me.Pid, me.Name, "一起来玩吧", "");
			return "1";
		}

		string Accept(Player me, string ownName, string inviterPid)
		{
			string pid = PidOf(inviterPid);
			Rename(me, ownName);
			if (pid == me.Pid || me.Friends.Contains(pid))
				return "1";
			Player inviter = PlayerFor(pid);
			me.Friends.Add(pid);
			inviter.Friends.Add(me.Pid);
			return inviter.FriendString();
		}

		string Create(Player me, string name, string creatorName, string creatorHead, string psw)
		{
			name = Clean(name);
			if (name.Length == 0 || TeamOf(me.Pid) != null)
				return "0";
			Rename(me, creatorName);
			SetHead(me, creatorHead);
			Team team = new Team { Id = (nextTeamId++).ToString(), Name = name, Psw = Clean(psw), Leader = me, CreateTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			team.Members.Add(new Member { Player = me });
			teams.Add(team);
			Touch();
			return team.Full();
		}

		string JoinOrLeave(Player me, string teamId, string psw, string join, string name, string head)
		{
			int mode = Int(join);
			if (mode != 0 && mode != 1)
				throw new BadRequest();
			Team team = FindTeam(teamId);
			if (team == null)
				return "0";
			if (mode == 1)
			{
				if (TeamOf(me.Pid) != null)
					return "4";
				if (Clean(psw) != team.Psw)
					return "1";
				if (team.Members.Count >= team.Capacity)
					return "2";
				Rename(me, name);
				SetHead(me, head);
				team.Members.Add(new Member { Player = me });
				Touch();
				return team.Full();
			}
			Member member = team.Find(me.Pid);
			if (member == null)
				return "0";
			team.Members.Remove(member);
			if (team.Members.Count == 0)
				teams.Remove(team);
			else if (team.Leader == me)
				team.Leader = team.Members[0].Player;
			Touch();
			return "3";
		}

		string WeekScore(Player me, string teamId, string levelText, string scoreText, string save)
		{
			int level = Int(levelText), score = Int(scoreText);
			if (level < 1 || score < 0)
				throw new BadRequest();
			Team team = FindTeam(teamId);
			Member member = team?.Find(me.Pid);
			if (member == null)
				return "0";
			if (matchStatus == 2)
				return "2";
			if (matchStatus != 1)
				return "0";
			if (RecordScore(team, member, level, score))
				Touch();
			if (save.Length > 0)
				me.Save = save;
			return team.Full() + "," + (++me.Version);
		}

		static bool RecordScore(Team team, Member member, int level, int score)
		{
			bool changed = false;
			member.Best.TryGetValue(level, out int own);
			if (score > own)
			{
				member.Best[level] = score;
				changed = true;
			}
			team.LevelBest.TryGetValue(level, out (string Pid, int Score) best);
			if (score > best.Score)
			{
				team.LevelBest[level] = (member.Player.Pid, score);
				changed = true;
			}
			return changed;
		}

		Player PlayerFor(string pid)
		{
			if (players.TryGetValue(pid, out Player p))
				return p;
			p = new Player { Pid = pid, Name = "玩家" + pid };
			players.Add(pid, p);
			foreach (Mail m in templates)
				AddMail(p, m.Type, m.SenderId, m.SenderName, m.Content, m.Gift);
			return p;
		}

		void AddMail(Player to, int type, string senderId, string senderName, string content, string gift)
		{
			to.Mails.Add(new Mail { Id = nextMailId++, Pid = to.Pid, Type = type, SenderId = senderId, SenderName = senderName, Content = content, Gift = gift, Time = NowMs() });
		}

		bool Rename(Player p, string name)
		{
			if (name.IndexOfAny(Separators.ToCharArray()) >= 0)
				return false;
			name = Clean(name);
			if (name.Length == 0)
				return false;
			if (name != p.Name)
			{
				p.Name = name;
				if (TeamOf(p.Pid) != null)
					Touch();
			}
			return true;
		}

		void SetHead(Player p, string head)
		{
			head = Clean(head);
			if (head.Length > 0)
				p.Head = head;
		}

		static void ResetDay(Player p)
		{
			if (p.RequestsDay != DateTime.Today)
			{
				p.RequestsDay = DateTime.Today;
				p.RequestsLeft = 5;
			}
		}

		Team TeamOf(string pid)
		{
			return teams.FirstOrDefault(e => e.Find(pid) != null);
		}

		Team FindTeam(string id)
		{
			id = id.Trim();
			return teams.FirstOrDefault(e => e.Id == id);
		}

		string Ranking(Func<Team, int> score)
		{
			return string.Join("|", teams.OrderByDescending(score).Select(e => e.Short(score(e))));
		}

		void Touch()
		{
			rankVersion = Math.Max(NowMs(), rankVersion + 1);
		}

		static long NowMs()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		static string Get(IDictionary<string, string> f, string key)
		{
			return f.TryGetValue(key, out string value) && value != null ? value : "";
		}

		const string Separators = ",;#|!";

		static string Clean(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text)
				if (Separators.IndexOf(c) < 0 && !char.IsControl(c))
					sb.Append(c);
			return sb.ToString().Trim();
		}

		/// <summary>A position as the game sends it (latitude and longitude in degrees times 10000); 0,0 is no fix.</summary>
		static int[] Fix(string latitude, string longitude)
		{
			int[] fix = { Int(latitude), Int(longitude) };
			return fix[0] == 0 && fix[1] == 0 ? null : fix;
		}

		static bool Near(int[] a, int[] b)
		{
			if (a == null || b == null)
				return false;
			double north = (a[0] - b[0]) / 10000.0, east = (a[1] - b[1]) / 10000.0 * Math.Cos(a[0] / 10000.0 * Math.PI / 180);
			return Math.Sqrt(north * north + east * east) * 111.2 <= NearbyKm;
		}

		static bool IsPid(string text)
		{
			return text.Length > 0 && text.Length <= 18 && text.All(c => c >= '0' && c <= '9');
		}

		static string PidOf(string text)
		{
			text = text.Trim();
			if (!IsPid(text))
				throw new BadRequest();
			return text;
		}

		static int Int(string text)
		{
			if (!int.TryParse(text.Trim(), out int value))
				throw new BadRequest();
			return value;
		}

		static long Long(string text)
		{
			if (!long.TryParse(text.Trim(), out long value))
				throw new BadRequest();
			return value;
		}
	}
}
