// Stand-in for the Unity engine (not Unity itself): the Transform tree and the RectTransform layout values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentField;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] Vector3 localPos;
		[NonSerialized] Vector3 scale = Vector3.one;

		public Transform parent { get { return parentField; } set { SetParent(value); } }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentField != null) t = t.parentField;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentField) return;
			Vector3 world = position;
			bool was = go.activeInHierarchy;
			if (parentField != null) parentField.children.Remove(this);
			else Engine.RemoveRoot(go);
			parentField = p;
			if (p != null) p.children.Add(this);
			else Engine.AddRoot(go);
			if (worldPositionStays) position = world;
			bool now = go.activeInHierarchy;
			if (!was && now) Engine.Activate(go);
			else if (was && !now) Engine.Deactivate(go);
		}

		internal void AttachTo(Transform p)
		{
			parentField = p;
			p.children.Add(this);
		}

		internal void Detach()
		{
			if (parentField != null) parentField.children.Remove(this);
			parentField = null;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.name == part && !c.destroyed) { next = c; break; }
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentField) if (t == p) return true;
			return false;
		}

		public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (parentField == null) return;
			List<Transform> list = parentField.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public virtual Vector3 localPosition { get { return localPos; } set { localPos = value; } }

		public Vector3 localScale { get { return scale; } set { scale = value; } }

		public Vector3 lossyScale { get { return parentField == null ? scale : Vector3.Scale(parentField.lossyScale, scale); } }

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

		/// <summary>
		/// World position here adds only parent positions scaled by lossyScale, with no rotation
		/// anywhere in the tree, unlike Unity, where a parent's rotation also turns the child's
		/// offset; TransformPoint and lossyScale follow the same rule.
		/// </summary>
		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.position + Vector3.Scale(parentField.lossyScale, localPosition); }
			set
			{
				if (parentField == null) { localPosition = value; return; }
				Vector3 s = parentField.lossyScale;
				Vector3 d = value - parentField.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
	}

	public sealed class RectTransform : Transform
	{
		[NonSerialized] Vector2 anchorMinF = new Vector2(0.5f, 0.5f);
		[NonSerialized] Vector2 anchorMaxF = new Vector2(0.5f, 0.5f);
		[NonSerialized] Vector2 pivotF = new Vector2(0.5f, 0.5f);
		[NonSerialized] Vector2 anchoredPos;
		[NonSerialized] Vector2 size = new Vector2(100f, 100f);
		[NonSerialized] float z;

		public Vector2 anchorMin { get { return anchorMinF; } set { anchorMinF = value; } }

		public Vector2 anchorMax { get { return anchorMaxF; } set { anchorMaxF = value; } }

		public Vector2 pivot { get { return pivotF; } set { pivotF = value; } }

		public Vector2 anchoredPosition { get { return anchoredPos; } set { anchoredPos = value; } }

		public Vector2 sizeDelta { get { return size; } set { size = value; } }

		public Vector2 offsetMin
		{
			get { return anchoredPos - Vector2.Scale(size, pivotF); }
			set
			{
				Vector2 offset = value - offsetMin;
				size -= offset;
				anchoredPos += Vector2.Scale(offset, Vector2.one - pivotF);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPos + Vector2.Scale(size, Vector2.one - pivotF); }
			set
			{
				Vector2 offset = value - offsetMax;
				size += offset;
				anchoredPos += Vector2.Scale(offset, pivotF);
			}
		}

		public Rect rect
		{
			get
			{
				Rect p = ParentRect();
				float w = p.width * (anchorMaxF.x - anchorMinF.x) + size.x;
				float h = p.height * (anchorMaxF.y - anchorMinF.y) + size.y;
				return new Rect(-pivotF.x * w, -pivotF.y * h, w, h);
			}
		}

		Rect ParentRect()
		{
			RectTransform p = parentField as RectTransform;
			if (p != null) return p.rect;
			return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
		}

		Vector2 AnchorReference()
		{
			Rect p = ParentRect();
			return new Vector2(p.x + p.width * Mathf.Lerp(anchorMinF.x, anchorMaxF.x, pivotF.x), p.y + p.height * Mathf.Lerp(anchorMinF.y, anchorMaxF.y, pivotF.y));
		}

		public override Vector3 localPosition
		{
			get
			{
				Vector2 r = AnchorReference();
				return new Vector3(r.x + anchoredPos.x, r.y + anchoredPos.y, z);
			}
			set
			{
				Vector2 r = AnchorReference();
				anchoredPos = new Vector2(value.x - r.x, value.y - r.y);
				z = value.z;
			}
		}

		internal void CopyLayout(RectTransform src)
		{
			anchorMinF = src.anchorMinF;
			anchorMaxF = src.anchorMaxF;
			pivotF = src.pivotF;
			anchoredPos = src.anchoredPos;
			size = src.size;
			z = src.z;
			localScale = src.localScale;
		}
	}
}
