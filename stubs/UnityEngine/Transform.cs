// Stand-in for UnityEngine.Transform (Unity engine): hierarchy, sibling order, local and world position/rotation/scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
		public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
		public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

		public Vector3 position
		{
			get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
			set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? q : m_parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = (m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition;
			q = Quaternion.Inverse(m_localRotation) * q;
			return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public Transform root => m_parent == null ? this : m_parent.root;
		public int GetSiblingIndex() => m_parent == null ? Host.RootIndex(m_gameObject) : m_parent.m_children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, whereas Unity moves it among the scene's root
			// objects.
			if (m_parent == null) return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Insert(Math.Max(0, Math.Min(index, m_parent.m_children.Count)), this);
		}
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
		public IEnumerator GetEnumerator() => new List<Transform>(m_children).GetEnumerator();

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.m_children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == m_parent) return;
			if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform under its own child");
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = m_gameObject.activeInHierarchy;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (before != m_gameObject.activeInHierarchy) Host.Propagate(m_gameObject, !before);
			// Parented under a prefab asset: it becomes part of the asset (no messages from now on).
			if (p != null && p.m_gameObject.IsAsset && !m_gameObject.m_asset) { m_gameObject.m_asset = true; Host.Propagate(m_gameObject, false); }
		}

		// Swaps this Transform for a RectTransform on its GameObject (a UI component was added), keeping its place.
		internal void BecomeRect()
		{
			var rt = new RectTransform { m_gameObject = m_gameObject, m_parent = m_parent, m_children = m_children, m_localPosition = m_localPosition, m_localRotation = m_localRotation, m_localScale = m_localScale };
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = rt;
			foreach (Transform c in m_children) c.m_parent = rt;
			m_gameObject.m_components[0] = rt;
			m_gameObject.m_transform = rt;
			m_destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		/// <summary>
		/// Same as localPosition here, whereas Unity measures it from the anchor reference point,
		/// so the two differ when the anchors sit away from the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		/// <summary>
		/// Built from pivot and sizeDelta alone, whereas Unity also stretches the rect between
		/// anchorMin and anchorMax inside the parent's rect.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
	}
}
