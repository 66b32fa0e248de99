// Stand-in for the Unity player itself (not Unity API): the host-side entry points through which the
// start program and the tests drive the engine stand-in. Marked as host-side; the game never calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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

		/// <summary>Prints one line to standard output and records it (thread-safe).</summary>
		public static void Print(string line) => throw new NotImplementedException();

		/// <summary>A new world: every object gone, scenes unregistered, time 0, PlayerPrefs read again
		/// from persistentDataPath (as at a new launch), s_lines cleared, s_onReset raised.</summary>
		public static void Reset() => throw new NotImplementedException();

		/// <summary>Registers what scene buildIndex holds: the build callback creates its objects.</summary>
		public static void RegisterScene(int buildIndex, Action build) => throw new NotImplementedException();

		/// <summary>Loads a scene at once, as the player loads the first scene.</summary>
		public static void LoadScene(int buildIndex) => throw new NotImplementedException();

		/// <summary>Creates a prefab root: an asset outside the scene (no messages, not shown, not hit,
		/// kept across loads); children parented under it are part of the asset; Instantiate gives live copies.</summary>
		public static GameObject NewPrefab(string name) => throw new NotImplementedException();

		/// <summary>Runs one frame (input, Start, Update, coroutines, s_onFrame, end-of-frame destroys).</summary>
		public static void Frame() => throw new NotImplementedException();

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds) => throw new NotImplementedException();

		/// <summary>Runs the action at the start of the next frame.</summary>
		public static void Later(Action action) => throw new NotImplementedException();

		/// <summary>Press and release at a world point (over two frames).</summary>
		public static void Tap(Vector2 world, bool right = false) => throw new NotImplementedException();

		/// <summary>Press at the first world point, move through the others over several frames, release at the last.</summary>
		public static void Drag(IList<Vector2> world) => throw new NotImplementedException();

		/// <summary>Presses the active, interactable Button of that GameObject name; false if none.</summary>
		public static bool Click(string name) => throw new NotImplementedException();

		/// <summary>Press and release a key: Input.GetKeyUp is true during the next frame.</summary>
		public static void Key(KeyCode key) => throw new NotImplementedException();

		/// <summary>The stand-in for the screen: one line per active GameObject (path, world position,
		/// sprite name and alpha, text, button state).</summary>
		public static IEnumerable<string> Show() => throw new NotImplementedException();

		/// <summary>Every live (non-asset, not destroyed) GameObject, for the start program and tests.</summary>
		public static IEnumerable<GameObject> AllObjects() => throw new NotImplementedException();
	}
}
