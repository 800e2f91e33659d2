// Stand-in for the game's server (not the real server): command line entry point.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		static int Main(string[] args)
		{
			int port = 8642;
			string seed = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port) && port > 0 && port < 65536)
					i++;
				else if (args[i] == "--seed" && i + 1 < args.Length)
					seed = args[++i];
				else
				{
					Console.Error.WriteLine("usage: GameServer [--port N] [--seed PATH]");
					return 2;
				}
			}
			StandInServer server;
			try
			{
				server = new StandInServer(port, seed);
				server.Start();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("game server stand-in: " + e.Message);
				return 1;
			}
			ManualResetEventSlim stop = new ManualResetEventSlim();
			using (server)
			using (PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
			{
				Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
				if (!StdinIsDevNull())
					new Thread(() => WaitForStdinEnd(stop)) { IsBackground = true }.Start();
				Console.WriteLine("game server stand-in listening on http://127.0.0.1:" + port + StandInServer.ServicePath);
				stop.Wait();
			}
			return 0;
		}

		static void WaitForStdinEnd(ManualResetEventSlim stop)
		{
			try
			{
				while (Console.In.Read() >= 0)
				{
				}
			}
			catch (Exception)
			{
			}
			stop.Set();
		}

		static bool StdinIsDevNull()
		{
			try
			{
				return new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null";
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
