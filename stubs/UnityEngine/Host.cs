// Stand-in for the Unity player itself (not Unity API): the host-side entry points through which the
// start program and the tests drive the engine stand-in. Marked as host-side; the game never calls them.
// It also keeps the engine's runtime state (objects, message calls, coroutines, destroys, scenes, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	// Host-side: the whole class.
	public static class Host
	{
		/// <summary>Simulated time of one frame.</summary>
		public const float FrameTime = 1f / 60f;

		/// <summary>Raised once a frame after Update and the coroutines, with the frame's delta time
		/// (DOTween and the ad stand-in run on it).</summary>
		public static event Action<float> s_onFrame;

		/// <summary>Raised by Reset, so every stand-in clears its static state.</summary>
		public static event Action s_onReset;

		/// <summary>Set by Application.Quit; the start program ends when it sees it.</summary>
		public static bool s_quitRequested;

		/// <summary>Every line printed by Print (Debug, the service stand-ins), for the tests.</summary>
		public static readonly List<string> s_lines = new List<string>();

		// Engine state.
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_toDestroy = new List<Object>();
		static readonly List<MonoBehaviour> s_pending = new List<MonoBehaviour>();
		static readonly List<Action> s_later = new List<Action>();
		static readonly List<Action> s_input = new List<Action>();
		static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly object s_printLock = new object();
		static int s_defer;
		static bool s_inFrame;
		internal static float s_time;
		internal static int s_frame;
		internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		/// <summary>Prints one line to standard output and records it (thread-safe).</summary>
		public static void Print(string line)
		{
			lock (s_printLock) { Console.WriteLine(line); s_lines.Add(line); }
		}

		/// <summary>A new world: every object gone, scenes unregistered, time 0, PlayerPrefs read again
		/// from persistentDataPath (as at a new launch), s_lines cleared, s_onReset raised.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToList()) { go.m_destroyed = true; go.m_components.ForEach(c => c.m_destroyed = true); }
			foreach (Coroutine co in s_coroutines) co.m_done = true;
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_toDestroy.Clear(); s_pending.Clear();
			s_later.Clear(); s_input.Clear(); s_scenes.Clear(); s_keys.Clear();
			s_defer = 0; s_time = 0; s_frame = 0; s_quitRequested = false; s_inFrame = false; Time.timeScale = 1;
			Screen.width = 1080; Screen.height = 1920;
			lock (s_printLock) s_lines.Clear();
			s_onReset?.Invoke();
		}

		/// <summary>Registers what scene buildIndex holds: the build callback creates its objects.</summary>
		public static void RegisterScene(int buildIndex, Action build) => s_scenes[buildIndex] = build;

		/// <summary>Loads a scene at once, as the player loads the first scene.</summary>
		public static void LoadScene(int buildIndex)
		{
			if (!s_scenes.TryGetValue(buildIndex, out Action build)) throw new ArgumentException($"Scene with build index {buildIndex} is not registered");
			foreach (GameObject go in s_objects.ToList())
				if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_asset && !go.m_dontDestroy) DestroyNow(go);
			BeginDefer();
			try { build(); }
			catch (Exception e) { PrintException(e); }
			finally { EndDefer(); }
		}

		/// <summary>Creates a prefab root: an asset outside the scene (no messages, not shown, not hit,
		/// kept across loads); children parented under it are part of the asset; Instantiate gives live copies.</summary>
		public static GameObject NewPrefab(string name) => new GameObject(name) { m_asset = true };

		/// <summary>Runs one frame (input, Start, Update, coroutines, s_onFrame, end-of-frame destroys).</summary>
		public static void Frame()
		{
			s_inFrame = true;
			s_keys.Clear();
			Drain(s_input);
			Drain(s_later);
			foreach (MonoBehaviour b in s_behaviours.ToList())
				if (Runs(b) && !b.m_started && !b.m_gameObject.IsDoomed) { b.m_started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in s_behaviours.ToList())
				if (Runs(b) && b.m_started) Send(b, "Update");
			foreach (Coroutine co in s_coroutines.ToList())
				if (!co.m_done && Ready(co)) Advance(co);
			if (s_onFrame != null)
				foreach (Action<float> h in s_onFrame.GetInvocationList())
					try { h(FrameTime); } catch (Exception e) { PrintException(e); }
			while (s_toDestroy.Count > 0)
			{
				var list = s_toDestroy.ToList();
				s_toDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			s_frame++;
			s_time = s_frame * FrameTime;
			s_inFrame = false;
		}

		static void Drain(List<Action> list)
		{
			var actions = list.ToList();
			list.Clear();
			foreach (Action a in actions) { try { a(); } catch (Exception e) { PrintException(e); } }
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>Runs the action at the start of the next frame.</summary>
		public static void Later(Action action) => s_later.Add(action);

		/// <summary>Press and release at a world point (over two frames).</summary>
		public static void Tap(Vector2 world, bool right = false)
		{
			s_input.Add(() => PointerDown(world, right));
			Frame();
			Frame();
		}

		/// <summary>Press at the first world point, move through the others over several frames, release at the last.</summary>
		public static void Drag(IList<Vector2> world)
		{
			if (world == null || world.Count == 0) return;
			GameObject target = null;
			var steps = new List<Vector2>();
			for (int i = 1; i < world.Count; i++)
			{
				Vector2 a = world[i - 1], b = world[i];
				int n = Math.Max(1, (int)Math.Ceiling((b - a).magnitude / 0.1f - 1e-4));
				for (int k = 1; k <= n; k++) steps.Add(a + (b - a) * ((float)k / n));
			}
			s_input.Add(() => { PointerDown(world[0], false); target = HandlerAt<IDragHandler>(world[0]) ?? HandlerAt<IBeginDragHandler>(world[0]); });
			Frame();
			for (int i = 0; i < steps.Count; i++)
			{
				Vector2 p = steps[i];
				bool first = i == 0;
				s_input.Add(() =>
				{
					if (first) Execute<IBeginDragHandler>(target, h => h.OnBeginDrag(Pointer(p, false)));
					Execute<IDragHandler>(target, h => h.OnDrag(Pointer(p, false)));
				});
				Frame();
			}
			Vector2 last = world[world.Count - 1];
			if (steps.Count > 0) s_input.Add(() => Execute<IEndDragHandler>(target, h => h.OnEndDrag(Pointer(last, false))));
			Frame();
		}

		static PointerEventData Pointer(Vector2 world, bool right)
		{
			Camera cam = Camera.main;
			Vector2 screen = cam != null ? (Vector2)cam.WorldToScreenPoint(world) : world;
			return new PointerEventData { position = screen, pressPosition = screen, button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
		}

		static void PointerDown(Vector2 world, bool right)
		{
			Execute<IPointerDownHandler>(HandlerAt<IPointerDownHandler>(world), h => h.OnPointerDown(Pointer(world, right)));
		}

		// The nearest hit's GameObject, or its nearest ancestor, that has an enabled component implementing T.
		static GameObject HandlerAt<T>(Vector2 world)
		{
			RaycastHit2D[] hits = Physics2D.RaycastAll(world, Vector2.zero);
			if (hits.Length == 0) return null;
			for (Transform t = hits[0].collider.transform; t != null; t = t.m_parent)
				if (Handlers<T>(t.m_gameObject).Any()) return t.m_gameObject;
			return null;
		}

		static IEnumerable<T> Handlers<T>(GameObject go) =>
			go.m_components.Where(c => c is T && !c.m_destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();

		static void Execute<T>(GameObject go, Action<T> call)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (T h in Handlers<T>(go).ToList())
				try { call(h); } catch (Exception e) { PrintException(e); }
		}

		/// <summary>Presses the active, interactable Button of that GameObject name; false if none.</summary>
		public static bool Click(string name)
		{
			Button button = AllObjects().Where(go => go.name == name && go.activeInHierarchy)
				.Select(go => go.GetComponent<Button>()).LastOrDefault(b => b != null && b.enabled && b.interactable);
			if (button == null) return false;
			s_input.Add(() => button.onClick.Invoke());
			Frame();
			return true;
		}

		/// <summary>Press and release a key: Input.GetKeyUp is true during the next frame (which this runs).</summary>
		public static void Key(KeyCode key)
		{
			s_input.Add(() => s_keys.Add(key));
			Frame();
		}

		/// <summary>Host-side: sends OnApplicationPause(paused) to every active behaviour, as when the app goes to the background.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in s_behaviours.ToList())
				if (b.m_awoken && !b.m_destroyed && !b.m_gameObject.IsAsset && b.m_gameObject.activeInHierarchy) Send(b, "OnApplicationPause", paused);
		}

		/// <summary>The stand-in for the screen: one line per active GameObject (path, world position,
		/// sprite name and alpha, text, button state, UI image sprite).</summary>
		public static IEnumerable<string> Show()
		{
			var lines = new List<string>();
			foreach (GameObject go in AllObjects().Where(g => g.m_transform.m_parent == null).ToList()) ShowTree(go.m_transform, "", lines);
			return lines;
		}

		static string F(float v) => Math.Round(v, 2).ToString("0.00", CultureInfo.InvariantCulture).Replace("-0.00", "0.00");

		static void ShowTree(Transform t, string prefix, List<string> lines)
		{
			GameObject go = t.m_gameObject;
			if (!go.activeInHierarchy) return;
			string path = prefix + go.name;
			Vector3 p = t.position;
			string line = $"{path} ({F(p.x)}, {F(p.y)})";
			var sr = go.GetComponent<SpriteRenderer>();
			if (sr != null)
				line += $" [sprite={(sr.sprite != null ? sr.sprite.name : "none")} a={Math.Round(sr.color.a, 2).ToString(CultureInfo.InvariantCulture)}{(sr.enabled ? "" : " off")}]";
			var text = go.GetComponent<Text>();
			if (text != null) line += $" [text=\"{(text.text ?? "").Replace("\n", "\\n")}\"]";
			var button = go.GetComponent<Button>();
			if (button != null) line += $" [button={(button.interactable && button.enabled ? "on" : "off")}]";
			var image = go.GetComponent<Image>();
			if (image != null && image.sprite != null) line += $" [image={image.sprite.name}]";
			lines.Add(line);
			foreach (Transform c in t.m_children.ToList()) ShowTree(c, path + "/", lines);
		}

		/// <summary>Every live (non-asset, not destroyed) GameObject, for the start program and tests.</summary>
		public static IEnumerable<GameObject> AllObjects() => s_objects.Where(go => !go.m_destroyed && !go.IsAsset).ToList();

		// ---- engine internals ----

		internal static void Register(GameObject go) => s_objects.Add(go);
		internal static void Register(Component c) { if (c is MonoBehaviour b) s_behaviours.Add(b); }
		internal static int RootIndex(GameObject go) => s_objects.Where(g => !g.m_destroyed && g.m_transform.m_parent == null).ToList().IndexOf(go);
		internal static bool IsUiType(Type t) => typeof(UIBehaviour).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t);

		static bool Runs(MonoBehaviour b) => b.m_enableCalled && !b.m_destroyed;

		internal static void BeginDefer() => s_defer++;
		internal static void EndDefer()
		{
			if (--s_defer > 0) return;
			while (s_pending.Count > 0)
			{
				var list = s_pending.ToList();
				s_pending.Clear();
				foreach (MonoBehaviour b in list) { b.m_pending = false; Wake(b); }
			}
		}

		// A component was added: Awake/OnEnable now, or when the deferred build ends.
		internal static void Activate(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			if (s_defer > 0) { b.m_pending = true; s_pending.Add(b); }
			else Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.m_destroyed || b.m_pending || b.m_gameObject.IsAsset || !b.m_gameObject.activeInHierarchy) return;
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Send(b, "Awake");
				if (b.m_destroyed) return;
			}
			SyncEnabled(b);
		}

		internal static void SyncEnabled(MonoBehaviour b)
		{
			bool on = b.m_awoken && !b.m_destroyed && b.enabled && b.m_gameObject.activeInHierarchy && !b.m_gameObject.IsAsset;
			if (on == b.m_enableCalled) return;
			b.m_enableCalled = on;
			Send(b, on ? "OnEnable" : "OnDisable");
		}

		// The effective activeness of go's hierarchy changed.
		internal static void Propagate(GameObject go, bool active)
		{
			foreach (Component c in go.m_components.ToList())
				if (c is MonoBehaviour b)
				{
					if (active) Wake(b);
					else { SyncEnabled(b); foreach (Coroutine co in b.m_coroutines.ToList()) Finish(co, false); }
				}
			foreach (Transform t in go.m_transform.m_children.ToList())
				if (t.m_gameObject.m_activeSelf) Propagate(t.m_gameObject, active);
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go) go.m_doomed = true;
			else if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			if (!s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				void Collect(GameObject g) { all.Add(g); foreach (Transform c in g.m_transform.m_children) Collect(c.m_gameObject); }
				Collect(go);
				var behaviours = all.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour b in behaviours) if (b.m_enableCalled) { b.m_enableCalled = false; Send(b, "OnDisable"); }
				foreach (MonoBehaviour b in behaviours) if (b.m_awoken) Send(b, "OnDestroy");
				foreach (MonoBehaviour b in behaviours) foreach (Coroutine co in b.m_coroutines.ToList()) Finish(co, false);
				go.m_transform.m_parent?.m_children.Remove(go.m_transform);
				foreach (GameObject g in all)
				{
					g.m_destroyed = true;
					foreach (Component c in g.m_components) c.m_destroyed = true;
					s_objects.Remove(g);
				}
				s_behaviours.RemoveAll(b => b.m_destroyed);
			}
			else if (obj is Component c)
			{
				if (c is Transform || c.m_destroyed) return;
				if (c is MonoBehaviour b)
				{
					if (b.m_enableCalled) { b.m_enableCalled = false; Send(b, "OnDisable"); }
					if (b.m_awoken) Send(b, "OnDestroy");
					foreach (Coroutine co in b.m_coroutines.ToList()) Finish(co, false);
					s_behaviours.Remove(b);
				}
				c.m_gameObject.m_components.Remove(c);
				c.m_destroyed = true;
			}
			else if (!obj.m_destroyed)
			{
				if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
				obj.m_destroyed = true;
			}
		}

		/// <summary>Calls a message method (private or public, found by name up the type hierarchy) if declared;
		/// an exception is printed like Unity's console does, and the loop goes on.</summary>
		internal static void Send(object target, string message, params object[] args)
		{
			MethodInfo m;
			var key = (target.GetType(), message);
			lock (s_methods)
			{
				if (!s_methods.TryGetValue(key, out m))
				{
					for (Type t = target.GetType(); t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
						m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
					s_methods[key] = m;
				}
			}
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, args);
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { PrintException(e); }
		}

		internal static void PrintException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string where = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
			Print($"Exception: {e.GetType().Name}: {e.Message}{(where != null ? " (" + where + ")" : "")}");
		}

		// ---- coroutines ----

		static bool Ready(Coroutine co)
		{
			switch (co.m_wait)
			{
				case Coroutine c: return c.m_done;
				case WaitForSeconds _: return s_frame > co.m_frame && s_time + 1e-5f >= co.m_until;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return s_frame > co.m_frame;
			}
		}

		// Runs the coroutine up to its next yield.
		internal static void Advance(Coroutine co)
		{
			if (co.m_done) return;
			bool more;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { PrintException(e); more = false; }
			if (co.m_done) return;
			if (!more) { Finish(co, true); return; }
			object y = co.m_routine.Current;
			co.m_frame = s_inFrame ? s_frame : s_frame - 1; // yielded between frames: the next frame resumes it
			if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = co.m_owner.StartCoroutine(nested);
			co.m_wait = y;
			if (y is WaitForSeconds w) co.m_until = s_time + w.m_seconds;
			if (y is Coroutine c && !c.m_done) c.m_waiters.Add(co);
		}

		internal static void Finish(Coroutine co, bool completed)
		{
			if (co.m_done) return;
			co.m_done = true;
			co.m_owner.m_coroutines.Remove(co);
			s_coroutines.Remove(co);
			if (!completed) return;
			foreach (Coroutine w in co.m_waiters.ToList())
				if (w.m_wait == co && !w.m_done) Advance(w);
		}
	}
}
