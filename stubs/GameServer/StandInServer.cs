// Stand-in for the game's server (not the real server): HTTP front end on 127.0.0.1 for /game_xc/xcservice.do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
	public sealed class StandInServer : IDisposable
	{
		public const string ServicePath = "/game_xc/xcservice.do";

		readonly GameState state;
		readonly object sync = new object();
		HttpListener listener;
		Thread acceptThread;

		public StandInServer(int port, string seedPath = null)
		{
			if (port < 1 || port > 65535)
				throw new ArgumentOutOfRangeException(nameof(port));
			Port = port;
			state = new GameState(seedPath ?? Path.Combine(AssemblyDirectory(), "seed.txt"));
		}

		public int Port { get; }

		public void Start()
		{
			lock (sync)
			{
				if (listener != null)
					throw new InvalidOperationException("already started");
				listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
				listener.Start();
				HttpListener current = listener;
				acceptThread = new Thread(() => Accept(current)) { IsBackground = true, Name = "GameServer accept" };
				acceptThread.Start();
			}
		}

		public void Dispose()
		{
			HttpListener current;
			Thread thread;
			lock (sync)
			{
				current = listener;
				thread = acceptThread;
				listener = null;
				acceptThread = null;
			}
			if (current == null)
				return;
			try
			{
				current.Close();
			}
			catch (Exception)
			{
			}
			thread?.Join(2000);
		}

		void Accept(HttpListener current)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = current.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			try
			{
				int status = 200;
				string reply;
				if (context.Request.Url.AbsolutePath != ServicePath)
				{
					status = 404;
					reply = "not found";
				}
				else if (context.Request.HttpMethod != "POST")
					reply = "ERR0";
				else
				{
					string body;
					using (StreamReader reader = new StreamReader(context.Request.InputStream, new UTF8Encoding(false)))
						body = reader.ReadToEnd();
					try
					{
						reply = state.Handle(ParseForm(body));
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("game server stand-in: " + e);
						status = 500;
						reply = "ERR0";
					}
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				try
				{
					context.Response.Abort();
				}
				catch (Exception)
				{
				}
			}
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				if (!form.ContainsKey(key))
					form.Add(key, eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1)));
			}
			return form;
		}

		static string AssemblyDirectory()
		{
			string location = typeof(StandInServer).Assembly.Location;
			return string.IsNullOrEmpty(location) ? AppContext.BaseDirectory : Path.GetDirectoryName(location);
		}
	}
}
