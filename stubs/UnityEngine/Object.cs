// Stand-in for UnityEngine.Object (Unity engine): names, identity, "fake null", Destroy, DontDestroyOnLoad, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		[NonSerialized] internal readonly int m_instanceId = ++s_nextId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => m_name;
		internal virtual void SetName(string value) => m_name = value;

		public override string ToString() => $"{name} ({GetType().FullName})";

		static bool Alive(Object o) => (object)o != null && !o.m_destroyed;
		public static implicit operator bool(Object exists) => Alive(exists);
		public static bool operator ==(Object x, Object y)
		{
			if ((object)x == null || (object)y == null) return !Alive(x) && !Alive(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
		public override int GetHashCode() => m_instanceId;

		/// <summary>Destroys a GameObject or Component at the end of the frame.</summary>
		public static void Destroy(Object obj) => Host.ScheduleDestroy(obj);
		public static void Destroy(Object obj, float t)
		{
			if (t <= 0) { Destroy(obj); return; }
			float at = Time.time + t;
			void Check(float _) { if (Time.time + 1e-5f >= at) { Host.s_onFrame -= Check; Destroy(obj); } }
			Host.s_onFrame += Check;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone(original, parent, instantiateInWorldSpace);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T clone = Instantiate(original, parent);
			Transform t = clone as Transform ?? (clone as Component)?.transform ?? (clone as GameObject)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);
		public static Object Instantiate(Object original) => Clone(original, null, false);

		static Object Clone(Object original, Transform parent, bool worldStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = ScriptableObject.CreateInstance(so.GetType());
				var map = new Dictionary<object, object> { [so] = copy };
				CopyFields(so, copy, map);
				copy.name = so.name + "(Clone)";
				return copy;
			}
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			// Only GameObjects, components and ScriptableObjects can be cloned here, and any other
			// UnityEngine.Object, such as a material, throws; Unity's Instantiate copies those
			// too.
			if (root == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
			Host.BeginDefer();
			try
			{
				var map = new Dictionary<object, object>();
				GameObject cloneRoot = CloneTree(root, null, map);
				var pairs = map.ToList();
				foreach (var pair in pairs)
					if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				foreach (var pair in pairs)
					if (pair.Value is MonoBehaviour b) Host.Activate(b);
				cloneRoot.name = root.name + "(Clone)";
				cloneRoot.transform.SetParent(parent, worldStays);
				return (Object)map[original];
			}
			finally { Host.EndDefer(); }
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform);
			go.m_activeSelf = src.m_activeSelf;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Component c in src.m_components)
				if (!(c is Transform)) map[c] = go.AddComponentRaw(c.GetType());
			foreach (Transform child in src.transform.m_children.ToList()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] Fields(Type t)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue(t, out var f)) return f;
				var list = new List<FieldInfo>();
				// Every instance field is collected except [NonSerialized] and readonly ones. This
				// includes private fields without [SerializeField] and fields of types Unity
				// cannot serialize. So a clone keeps values that Unity's Instantiate, which copies
				// only serialized data, would reset.
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => !x.IsDefined(typeof(NonSerializedAttribute), false) && !x.IsInitOnly));
				return s_fields[t] = list.ToArray();
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A null field of a [Serializable] class stays null in the clone, whereas Unity's
			// serializer has no null for such classes and gives the clone a new instance.
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
			// Two fields that point at one plain object also share its copy. Unity serializes such
			// objects by value, unless the field is marked [SerializeReference], so each field
			// would get its own instance.
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !(v is IEnumerable))
			{
				object copy = Activator.CreateInstance(t, true);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			return found.ToArray();
		}
	}
}
