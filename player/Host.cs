// The host's part of the engine stand-in: the scene list, the first scene, the frames and the commands that stand
// for the player's taps, keys and eyes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text commands. RegisterScenes and Start set up the scenes, the data folder
/// and the server. Execute then splits each line into a verb and its argument, acts on the object
/// Find resolves, and steps the engine so the game reacts before the next command. Find extends
/// GameObject.Find with NAME[n] steps. Describe prints the active objects below a starting one, one
/// line each, indented two spaces per level, with the state of their UI components and of any board
/// piece.
/// </summary>
public static class Host
{
	public const string DefaultServer = "http://127.0.0.1:8642/game_xc/xcservice.do";

	/// <summary>Registers the game's scenes; index 0 is the map, 1 the level.</summary>
	public static void RegisterScenes()
	{
		// PlayPanelScript loads "main" and "level" by these names, so a renamed scene breaks those
		// loads.
		Engine.RegisterScene("main", "Main", "UICanvas", "PopupCanvas", "Audio");
		Engine.RegisterScene("level", "GameCanvas", "UICanvas_Level", "PopupCanvas", "Audio");
		Engine.RegisterScene("testlevel", "GameCanvas", "UICanvas_Level", "PopupCanvas", "Audio");
		Engine.RegisterScene("devtools", "DevTools");
		Engine.RegisterScene("leveltester", "LevelTester");
	}

	/// <summary>Points the game at its data folder and server, then loads the first scene.</summary>
	public static void Start(string dataDir, string serverUrl, string firstScene)
	{
		// Resolved against the working directory now, so the default "save" becomes an absolute
		// folder under the directory the player was started in.
		Engine.PersistentDataPath = Path.GetFullPath(dataDir);
		// Both settings come before LoadScene, so anything the first scene reads while loading
		// already sees them.
		Game.Instance.serverurl = serverUrl;
		Engine.LoadScene(firstScene);
	}

	/// <summary>Runs one command; false for quit.</summary>
	public static bool Execute(string line, TextWriter output)
	{
		// The verb and the rest of the line: "type Panel/Name hello world" gives "type" and
		// "Panel/Name hello world".
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		// A blank line does nothing and keeps the loop running.
		if (parts.Length == 0) return true;
		string arg = parts.Length > 1 ? parts[1] : string.Empty;
		switch (parts[0])
		{
		case "click":
			if (!Pointer.Click(Find(arg))) output.WriteLine("nothing to click at " + arg);
			// click, type, key and focus each end with one frame; wait, show and unknown verbs add
			// none.
			Engine.Frame();
			break;
		case "type":
			// No RemoveEmptyEntries here, so the text keeps its inner spaces: "Panel/Name hello
			// world" gives path "Panel/Name" and text "hello world".
			string[] typed = arg.Split(new[] { ' ' }, 2);
			GameObject field = Find(typed[0]);
			InputField input = field == null ? null : field.GetComponent<InputField>();
			Slider slider = field == null ? null : field.GetComponent<Slider>();
			// The Slider is tried first, so an object with both components gets a slider value.
			// InvariantCulture makes "0.5" parse the same on every locale.
			if (slider != null) slider.value = float.Parse(typed[1], CultureInfo.InvariantCulture);
			else if (input == null) output.WriteLine("no input field at " + typed[0]);
			else
			{
				input.text = typed.Length > 1 ? typed[1] : string.Empty;
				// Setting text does not raise onEndEdit, so it is raised by hand, as if the player
				// had finished editing.
				input.onEndEdit.Invoke(input.text);
			}
			Engine.Frame();
			break;
		case "key":
			// The name is matched without regard to case ("key return" gives KeyCode.Return). An
			// unknown name makes Enum.Parse throw out of Execute.
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
			Engine.Frame();
			break;
		case "focus":
			// bool.Parse takes "true" or "false" in any case; other text throws FormatException.
			Engine.SetFocus(bool.Parse(arg));
			Engine.Frame();
			break;
		case "wait":
			Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
			break;
		case "show":
			Show(output, arg);
			break;
		case "quit":
			return false;
		default:
			output.WriteLine("unknown command: " + parts[0]);
			break;
		}
		// Also answers false when the command led the game to request quitting, so the caller
		// stops as it does for quit.
		return !Engine.QuitRequested;
	}

	static void Show(TextWriter output, string path)
	{
		// No path prints the whole tree of every root object.
		if (path.Length == 0)
		{
			foreach (GameObject root in Engine.RootObjects()) Describe(root.transform, 0, output);
			return;
		}
		GameObject go = Find(path);
		if (go == null) output.WriteLine("nothing active at " + path);
		else Describe(go.transform, 0, output);
	}

	/// <summary>GameObject.Find, where a step NAME[n] picks the n-th (from 0) of the siblings of that name.</summary>
	static GameObject Find(string path)
	{
		// Without brackets, the path is handled by plain GameObject.Find.
		if (path.IndexOf('[') < 0) return GameObject.Find(path);
		// The first step is matched against the root objects; each later step is matched against
		// the children of the previous match.
		IEnumerable<Transform> candidates = Engine.RootObjects().Select(root => root.transform);
		Transform found = null;
		foreach (string step in path.Split('/'))
		{
			int bracket = step.IndexOf('[');
			string name = bracket < 0 ? step : step.Substring(0, bracket);
			// Takes the digits between '[' and the last character: for "Row[2]" the bracket is at
			// 3 and the length is 6, so Substring(4, 1) gives "2". A plain step means n = 0.
			int n = bracket < 0 ? 0 : int.Parse(step.Substring(bracket + 1, step.Length - bracket - 2));
			// Skip(n) picks the n-th sibling of that name counted from 0. Too few siblings gives
			// null, and the whole path fails.
			found = candidates.Where(t => t.name == name).Skip(n).FirstOrDefault();
			if (found == null) return null;
			// Enumerating a Transform yields its direct children.
			candidates = found.Cast<Transform>();
		}
		// Inactive steps are still walked, but activeInHierarchy also checks the parents, so a
		// path through an inactive object gives null.
		return found.gameObject.activeInHierarchy ? found.gameObject : null;
	}

	static void Describe(Transform t, int depth, TextWriter output)
	{
		// An inactive object is skipped along with its whole subtree.
		if (!t.gameObject.activeSelf) return;
		StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
		foreach (Component c in t.GetComponents<Component>())
		{
			// Newlines are escaped so that each object stays on one output line.
			if (c is Text text) sb.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
			else if (c is Image image) sb.Append(" image=").Append(image.sprite == null ? "none" : image.sprite.name);
			else if (c is Toggle toggle) sb.Append(" toggle=").Append(toggle.isOn ? "on" : "off");
			else if (c is Slider slider) sb.Append(" slider=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
			else if (c is Button button && !button.interactable) sb.Append(" button=off");
		}
		// The board is scanned only for an object whose parent has a BoardCell. Every other object
		// loops over an empty 0×0 array.
		foreach (Board b in t.parent != null && t.parent.GetComponent<BoardCell>() != null ? JMFUtils.gm.board : new Board[0, 0])
		{
			// Adds the piece state for the board entry holding this object, unless that state is
			// Normal.
			if (b.piece != null && b.piece.thisPiece == t.gameObject && b.piece.state != GamePiece.PieceState.Normal) sb.Append(" state=").Append(b.piece.state);
		}
		output.WriteLine(sb.ToString());
		foreach (Transform child in t) Describe(child, depth + 1, output);
	}
}
