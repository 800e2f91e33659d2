// Stand-in for the Unity engine (not Unity itself): Time, Application, Input, Screen, SystemInfo and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup { get { return (float)Engine.RealTime; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static string loadedLevelName { get { return Engine.LoadedScene; } }

		public static int loadedLevel { get { return Engine.LoadedSceneIndex; } }

		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		public static void LoadLevel(int index) { Engine.RequestScene(index); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Quit only logs and raises a flag for the host, unlike a Unity player, which closes
			// the application.
			Engine.QuitRequested = true;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Home = 278,
		Menu = 319,
	}

	public enum LocationServiceStatus
	{
		Stopped,
		Initializing,
		Running,
		Failed,
	}

	public struct LocationInfo
	{
		public float latitude;
		public float longitude;
	}

	/// <summary>The device's location service; the host says where the device is.</summary>
	public class LocationService
	{
		internal LocationInfo position;
		internal bool available;

		public bool isEnabledByUser { get { return available; } }

		public LocationServiceStatus status { get; private set; }

		public LocationInfo lastData { get { return position; } }

		/// <summary>
		/// Start sets Running or Failed at once, unlike Unity, where status first reads
		/// Initializing while the service starts.
		/// </summary>
		public void Start() { status = available ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }

		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static readonly LocationService location = new LocationService();

		/// <summary>The host presses a key: GetKeyDown answers true during the next frame.</summary>
		public static void PressKey(KeyCode key) { pending.Add(key); }

		/// <summary>The host sets where the location service puts the device.</summary>
		public static void SetLocation(float latitude, float longitude)
		{
			location.available = true;
			location.position = new LocationInfo { latitude = latitude, longitude = longitude };
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void BeginFrame()
		{
			down.UnionWith(pending);
			pending.Clear();
		}

		internal static void EndFrame() { down.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 720 by 1280 here and never follows a window, unlike Unity,
		/// where width and height report the current display or window.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
	}

	public static class SystemInfo
	{
		static string id;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
					byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(seed));
					id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return id;
			}
		}
	}

	public static class Debug
	{
		/// <summary>Everything logged goes to standard output; a host or test may also listen here.</summary>
		public static event Action<string> Logged;

		static void Write(string line)
		{
			Console.Out.WriteLine(line);
			Logged?.Invoke(line);
		}

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }

		public static void LogWarning(object message) { Write("Warning: " + message); }

		public static void LogError(object message) { Write("Error: " + message); }

		public static void LogException(Exception exception)
		{
			Engine.Exceptions.Add(exception);
			Write("Exception: " + exception);
		}
	}
}
