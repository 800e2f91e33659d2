// Replacement of the resource update manager (not the original package). Resource groups that an update left in
// the persistent data folder (resmgr/<group>/<file>) are served from there; with none, verLocal stays null and the
// game reads its built-in Resources. Loads finish on the next Update, on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResmgrNative
{
	public class ResFile
	{
		readonly string path;

		public ResFile(string path) { this.path = path; }

		public void BeginLoadBytes(Action<byte[], string> onLoaded)
		{
			Instance.pending.Add(() => onLoaded(File.ReadAllBytes(path), Path.GetFileName(path)));
		}
	}

	public class ResGroup
	{
		public readonly Dictionary<string, ResFile> listfiles = new Dictionary<string, ResFile>(StringComparer.OrdinalIgnoreCase);
	}

	public class VerInfo
	{
		public readonly Dictionary<string, ResGroup> groups = new Dictionary<string, ResGroup>();
	}

	static ResmgrNative instance;
	readonly List<Action> pending = new List<Action>();

	public VerInfo verLocal;

	public static ResmgrNative Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ResmgrNative();
				instance.verLocal = ReadLocal(Path.Combine(Application.persistentDataPath, "resmgr"));
			}
			return instance;
		}
	}

	static VerInfo ReadLocal(string root)
	{
		if (!Directory.Exists(root)) return null;
		VerInfo info = new VerInfo();
		foreach (string dir in Directory.GetDirectories(root))
		{
			ResGroup group = new ResGroup();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			{
				group.listfiles[Path.GetRelativePath(dir, file).Replace('\\', '/')] = new ResFile(file);
			}
			info.groups[Path.GetFileName(dir)] = group;
		}
		return info;
	}

	public void Update()
	{
		Action[] done = pending.ToArray();
		pending.Clear();
		foreach (Action a in done) a();
	}
}
