// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): a part of a GameObject; Behaviour adds enabled.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.m_transform;
		internal override string GetName() => m_gameObject?.name;
		internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; }
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
		public bool CompareTag(string t) => m_gameObject.CompareTag(t);

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
		public T GetComponentInParent<T>(bool includeInactive) => m_gameObject.GetComponentInParent<T>(includeInactive);
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Host.SyncEnabled(mb); }
		}
		public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
	}
}
