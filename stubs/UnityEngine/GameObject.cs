// Stand-in for UnityEngine.GameObject (Unity engine): components, hierarchy membership, active state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true, m_asset, m_dontDestroy, m_doomed;
		[NonSerialized] internal Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Host.Register(this);
		}

		/// <summary>
		/// Any string is accepted here, whereas Unity throws when a tag not defined in the
		/// project's tag list is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) => tag == t;
		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
		internal bool IsAsset => m_asset || (m_transform.m_parent != null && m_transform.m_parent.m_gameObject.IsAsset);
		internal bool IsDoomed => m_doomed || m_destroyed || (m_transform.m_parent != null && m_transform.m_parent.m_gameObject.IsDoomed);

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			if (before != activeInHierarchy) Host.Propagate(this, !before);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			if (Host.IsUiType(type) && !(m_transform is RectTransform)) m_transform.BecomeRect();
			if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
			Component c = AddComponentRaw(type);
			Host.Activate(c);
			return c;
		}

		internal Component AddComponentRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Host.Register(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
		public Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();

		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
		public Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
				if (includeInactive || t.m_gameObject.activeInHierarchy)
				{
					Component c = t.m_gameObject.GetComponent(type);
					if (c != null) return c;
				}
			return null;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => Collect(type, includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), includeInactive).Cast<T>().ToArray();
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
				if (includeInactive || t.m_gameObject.activeInHierarchy) list.AddRange(t.m_gameObject.GetComponents<T>());
			return list.ToArray();
		}

		IEnumerable<Component> Collect(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (Component c in GetComponents(type)) yield return c;
			foreach (Transform child in m_transform.m_children.ToList())
				foreach (Component c in child.m_gameObject.Collect(type, includeInactive)) yield return c;
		}

		/// <summary>The first active live GameObject of that name (a path with '/' is looked up from a root).</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go.name == name) return go;
				if (name.Contains('/') && go.m_transform.m_parent == null && name.StartsWith(go.name + "/"))
				{
					Transform t = go.m_transform.Find(name.Substring(go.name.Length + 1));
					if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
				}
			}
			return null;
		}
	}
}
