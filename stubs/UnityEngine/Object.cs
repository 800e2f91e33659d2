// Stand-in for the Unity engine (not Unity itself): the base object, destruction, Instantiate and the
// attributes that the game's scripts use, written from how the scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !Dead(o); }

		public static bool operator ==(Object a, Object b)
		{
			if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (Dead(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// allowDestroyingAssets is ignored and assets are destroyed like any other object, while
		/// Unity refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (Dead(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the hierarchy even when a child is passed. Unity only honours
			// DontDestroyOnLoad for root objects and warns otherwise.
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, true); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, true); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return Activator.CreateInstance<T>(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// min and max are dropped here, while Unity keeps them on the attribute as its min and max
		/// fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped, while Unity keeps it on the attribute.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	/// <summary>Copies a hierarchy the way Instantiate does: serialized fields are copied, and references
	/// into the original hierarchy point into the copy.</summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, bool activate)
		{
			if (original is GameObject go) return CloneHierarchy(go, activate, go.name + "(Clone)");
			if (original is Component c)
			{
				GameObject copy = CloneHierarchy(c.gameObject, activate, c.gameObject.name + "(Clone)");
				int index = c.gameObject.components.IndexOf(c);
				return copy.components[index];
			}
			Object clone = (Object)Activator.CreateInstance(original.GetType());
			CopyFields(original, clone, new Dictionary<Object, Object>());
			clone.name = original.name + "(Clone)";
			return clone;
		}

		internal static GameObject CloneHierarchy(GameObject original, bool activate, string name)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyObject(original, map, null);
			copy.name = name;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is RectTransform srt) ((RectTransform)pair.Value).CopyLayout(srt);
				else if (pair.Key is Component src) CopyFields(src, pair.Value, map);
			}
			Engine.AddRoot(copy);
			if (activate) Engine.Activate(copy);
			return copy;
		}

		static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map, Transform parent)
		{
			GameObject copy = new GameObject(original.name, false);
			copy.activeSelfField = original.activeSelfField;
			copy.tag = original.tag;
			map[original] = copy;
			map[original.transform] = copy.transform;
			for (int i = 1; i < original.components.Count; i++)
			{
				Component c = original.components[i];
				Component cc = copy.AddComponentInternal(c.GetType(), false);
				map[c] = cc;
			}
			if (parent != null) copy.transform.AttachTo(parent);
			foreach (Transform child in original.transform.children)
			{
				CopyObject(child.gameObject, map, copy.transform);
			}
			return copy;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!IsSerializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType) return true;
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.IsArray) return IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsSerializable && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Events.UnityEventBase e) return e.CloneFor(map);
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (v.GetType().IsValueType || v is string) return v;
			object obj = Activator.CreateInstance(v.GetType());
			CopyFields(v, obj, map);
			return obj;
		}
	}
}
