// Stand-in for the Unity engine (not Unity itself): reads the plain view files (Resources/views/NAME.txt) that take
// the place of prefabs and scenes. One object a line, two spaces of indent a level:
//   [-]Name [: Component Component Type.field=value event=Type.method(arg) ...]
// A leading '-' makes the object start inactive; RectTransform is implied. Values: numbers, true/false, "text",
// (x,y[,z[,w]]), [v,v,...], @View (another view), #path (an object of this view, from its root; #. the object of the
// line), res:path (a Resources asset). An event setting adds a persistent listener that calls the component of that
// type found on the object or its parents, else anywhere in the scene. Lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class ViewLoader
	{
		static readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static int loading;

		/// <summary>The view as a prefab asset (not in the scene); loaded once.</summary>
		public static GameObject Load(string name)
		{
			string key = name.ToLowerInvariant();
			if (views.TryGetValue(key, out GameObject cached)) return cached;
			string dir = Path.Combine(Engine.ResourcesPath, "views");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.txt").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == key) : null;
			if (file == null) throw new FileNotFoundException("no view " + name + " in " + dir);
			GameObject root = Parse(File.ReadAllLines(file), name);
			views[key] = root;
			return root;
		}

		static GameObject Parse(string[] lines, string viewName)
		{
			List<GameObject> stack = new List<GameObject>();
			List<Action> late = new List<Action>();
			GameObject root = null;
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].TrimEnd();
				string body = line.TrimStart(' ');
				if (body.Length == 0 || body.StartsWith("#")) continue;
				int depth = (line.Length - body.Length) / 2;
				string where = viewName + ":" + (n + 1);
				bool inactive = body.StartsWith("-");
				if (inactive) body = body.Substring(1);
				int colon = body.IndexOf(" :");
				string name = (colon < 0 ? body : body.Substring(0, colon)).Trim();
				GameObject go = new GameObject(name, false);
				go.isAsset = true;
				go.activeSelfField = !inactive;
				if (depth == 0)
				{
					if (root != null) throw new FormatException(where + ": a view has one root");
					root = go;
				}
				else
				{
					if (depth > stack.Count) throw new FormatException(where + ": indent too deep");
					go.transform.AttachTo(stack[depth - 1].transform);
				}
				stack.RemoveRange(depth, stack.Count - depth);
				stack.Add(go);
				if (colon >= 0) ParseSettings(go, Tokens(body.Substring(colon + 2), where), late, () => root, where);
			}
			if (root == null) throw new FormatException(viewName + ": empty view");
			loading++;
			try
			{
				foreach (Action a in late) a();
			}
			finally
			{
				loading--;
			}
			return root;
		}

		static void ParseSettings(GameObject go, List<string> tokens, List<Action> late, Func<GameObject> root, string where)
		{
			foreach (string token in tokens)
			{
				int eq = token.IndexOf('=');
				if (eq < 0)
				{
					go.AddComponentInternal(FindType(token, where), false);
					continue;
				}
				string lhs = token.Substring(0, eq);
				string value = token.Substring(eq + 1);
				int dot = lhs.IndexOf('.');
				Component target = dot < 0 ? null : go.GetComponent(FindType(lhs.Substring(0, dot), where));
				string member = dot < 0 ? lhs : lhs.Substring(dot + 1);
				if (dot >= 0 && target == null) throw new FormatException(where + ": no component " + lhs.Substring(0, dot));
				if (target == null) target = go.components.FirstOrDefault(c => MemberType(c.GetType(), member) != null);
				Type memberType = target == null ? null : MemberType(target.GetType(), member);
				if (memberType == null) throw new FormatException(where + ": no member " + lhs);
				if (typeof(UnityEventBase).IsAssignableFrom(memberType))
				{
					UnityEventBase ev = (UnityEventBase)GetMember(target, member);
					AddListener(go, ev, value, late, root, where);
				}
				else
				{
					Component t = target;
					late.Add(() => SetMember(t, member, Value(value, memberType, root(), go, where)));
				}
			}
		}

		static void AddListener(GameObject go, UnityEventBase ev, string value, List<Action> late, Func<GameObject> root, string where)
		{
			int paren = value.IndexOf('(');
			string call = paren < 0 ? value : value.Substring(0, paren);
			int dot = call.LastIndexOf('.');
			if (dot < 0) throw new FormatException(where + ": a listener is Type.method(arg)");
			PersistentCall p = new PersistentCall { targetType = FindType(call.Substring(0, dot), where), method = call.Substring(dot + 1), origin = go.transform };
			if (paren >= 0)
			{
				string arg = value.Substring(paren + 1, value.Length - paren - 2);
				if (arg.Length > 0)
				{
					p.hasArgument = true;
					late.Add(() => p.argument = Value(arg, typeof(object), root(), go, where));
				}
			}
			late.Add(() =>
			{
				for (Transform t = go.transform; t != null && p.target == null; t = t.parent) p.target = t.gameObject.GetComponent(p.targetType);
			});
			ev.AddPersistentListener(p);
		}

		static object Value(string text, Type type, GameObject root, GameObject self, string where)
		{
			if (text.StartsWith("@"))
			{
				GameObject prefab = Load(text.Substring(1));
				return type == typeof(GameObject) || type == typeof(object) || type == typeof(Object) ? prefab : (object)prefab.GetComponent(type);
			}
			if (text.StartsWith("#"))
			{
				string path = text.Substring(1);
				Transform t = path.Length == 0 ? root.transform : path == "." ? self.transform : root.transform.Find(path);
				if (t == null) throw new FormatException(where + ": no object " + text);
				if (type == typeof(GameObject) || type == typeof(object) || type == typeof(Object)) return t.gameObject;
				if (typeof(Transform).IsAssignableFrom(type)) return t;
				return t.GetComponent(type);
			}
			if (text.StartsWith("res:")) return Resources.Load(text.Substring(4), type) ?? throw new FormatException(where + ": no resource " + text);
			if (text.StartsWith("\"")) return Unquote(text);
			if (text.StartsWith("[") && type.IsArray)
			{
				string[] items = Split(text.Substring(1, text.Length - 2));
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Value(items[i], type.GetElementType(), root, self, where), i);
				return array;
			}
			if (text.StartsWith("("))
			{
				float[] f = Split(text.Substring(1, text.Length - 2)).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
				if (type == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
				return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
			}
			if (text == "true" || text == "false") return text == "true";
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type == typeof(object)) return text;
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		static string[] Split(string list)
		{
			List<string> items = new List<string>();
			int start = 0;
			bool quoted = false;
			for (int i = 0; i <= list.Length; i++)
			{
				if (i < list.Length && list[i] == '"') quoted = !quoted;
				if (i == list.Length || (list[i] == ',' && !quoted))
				{
					string item = list.Substring(start, i - start).Trim();
					if (item.Length > 0) items.Add(item);
					start = i + 1;
				}
			}
			return items.ToArray();
		}

		static string Unquote(string text)
		{
			return text.Substring(1, text.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"");
		}

		static List<string> Tokens(string text, string where)
		{
			List<string> tokens = new List<string>();
			int i = 0;
			while (i < text.Length)
			{
				if (text[i] == ' ' || text[i] == '\t') { i++; continue; }
				int start = i;
				bool quoted = false;
				while (i < text.Length && (quoted || (text[i] != ' ' && text[i] != '\t')))
				{
					if (text[i] == '\\' && quoted) i++;
					else if (text[i] == '"') quoted = !quoted;
					i++;
				}
				if (quoted) throw new FormatException(where + ": unclosed quote");
				tokens.Add(text.Substring(start, i - start));
			}
			return tokens;
		}

		internal static Type FindType(string name, string where)
		{
			lock (types)
			{
				if (types.TryGetValue(name, out Type cached)) return cached;
				Type found = null;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (a.IsDynamic) continue;
					foreach (Type t in a.GetTypes())
					{
						if (t.Name == name && typeof(Component).IsAssignableFrom(t) && (found == null || t.Namespace == null)) found = t;
					}
				}
				if (found == null) throw new FormatException(where + ": no component type " + name);
				types[name] = found;
				return found;
			}
		}

		/// <summary>The field (of any visibility) or public property of that name, the nearest in the type's hierarchy.</summary>
		static MemberInfo Member(Type type, string member)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				MemberInfo m = (MemberInfo)t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					?? t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (m != null) return m;
			}
			return null;
		}

		static Type MemberType(Type type, string member)
		{
			MemberInfo m = Member(type, member);
			return m is FieldInfo f ? f.FieldType : (m as PropertyInfo)?.PropertyType;
		}

		static object GetMember(object target, string member)
		{
			MemberInfo m = Member(target.GetType(), member);
			if (m is FieldInfo f)
			{
				if (f.GetValue(target) == null) f.SetValue(target, Activator.CreateInstance(f.FieldType));
				return f.GetValue(target);
			}
			return ((PropertyInfo)m).GetValue(target);
		}

		static void SetMember(object target, string member, object value)
		{
			MemberInfo m = Member(target.GetType(), member);
			// Settings write a field of any visibility, or else run a public property's setter
			// with its side effects, unlike Unity's deserializer, which fills only serialized
			// fields (public or marked SerializeField) and calls no setters.
			if (m is FieldInfo f) f.SetValue(target, value);
			else ((PropertyInfo)m).SetValue(target, value);
		}
	}
}
