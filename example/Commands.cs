// The start program's commands: each typed line becomes touches, clicks, keys, waits, the screen
// listing, or (in the level editor) the inspector's actions on EditorMap.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	/// <summary>Frames run after the first scene loads, before the first command.</summary>
	const int c_nStartFrames = 5;

	static bool s_bEditor;

	/// <summary>A new world: registers the scenes and loads scene 0 ("game") or the level editor
	/// ("editor"), then runs a few frames. Random starts from a fixed seed, so a session repeats.</summary>
	public static void Start(string mode)
	{
		Host.Reset();
		UnityEngine.Random.InitState(0);
		s_bEditor = mode == "editor";
		Scenes.Register();
		Host.LoadScene(s_bEditor ? Scenes.EDITOR_SCENE : Scenes.GAME_SCENE);
		for (int i = 0; i < c_nStartFrames; i++)
			Host.Frame();
	}

	/// <summary>Executes one command line; "#" starts a comment. Errors print one "Error: ..." line.</summary>
	public static void Run(string line)
	{
		int nComment = line.IndexOf('#');
		if (nComment >= 0)
			line = line.Substring(0, nComment);
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;

		try
		{
			Execute(words[0], words.Skip(1).ToArray());
		}
		catch (CommandError e)
		{
			Fail(words[0] + ": " + e.Message);
		}
		catch (TargetInvocationException e)
		{
			Fail(words[0] + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
		}
		catch (Exception e)
		{
			Fail(words[0] + ": " + e.GetType().Name + ": " + e.Message);
		}
	}

	static void Execute(string command, string[] args)
	{
		switch (command)
		{
			case "tap":
				Need(args, args.Length == 2 || args.Length == 3 && args[2] == "right", "tap X Y [right]");
				Host.Tap(new Vector2(Number(args[0]), Number(args[1])), args.Length == 3);
				break;
			case "drag":
				Need(args, args.Length >= 4 && args.Length % 2 == 0, "drag X1 Y1 X2 Y2 [X3 Y3 ...]");
				var points = new List<Vector2>();
				for (int i = 0; i < args.Length; i += 2)
					points.Add(new Vector2(Number(args[i]), Number(args[i + 1])));
				Host.Drag(points);
				break;
			case "click":
				Need(args, args.Length == 1, "click NAME");
				if (!Host.Click(args[0]))
					throw new CommandError("no active, interactable button named " + args[0]);
				Host.Frame();
				break;
			case "key":
				Need(args, args.Length == 1, "key NAME");
				Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true));
				Host.Frame();
				break;
			case "wait":
				Need(args, args.Length == 1, "wait SECONDS");
				Host.Run(Number(args[0]));
				break;
			case "show":
				foreach (string shown in Host.Show().ToList())
					Host.Print(shown);
				break;
			case "set":
				Need(args, args.Length >= 2, "set FIELD VALUE");
				Set(EditorOnly(command), args[0], string.Join(" ", args.Skip(1)));
				break;
			case "call":
				Need(args, args.Length == 1, "call METHOD");
				Call(EditorOnly(command), args[0]);
				break;
			case "load":
				Need(args, args.Length == 1, "load NAME");
				Load(EditorOnly(command), args[0]);
				break;
			default:
				Fail("unknown command " + command + " (tap, drag, click, key, wait, show, set, call, load)");
				break;
		}
	}

	// ------------- Editor: the inspector -------------

	/// <summary>Sets a public EditorMap field. The grid is built when the editor starts, so a new width
	/// or height restarts the editor with an empty grid of that size.</summary>
	static void Set(EditorMap map, string name, string value)
	{
		FieldInfo field = typeof(EditorMap).GetField(name, BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
			throw new CommandError("EditorMap has no public field " + name);

		object converted = Convert(value, field.FieldType);
		if (name == "m_nMapWidth" || name == "m_nMapHeight")
		{
			Scenes.RestartEditor(name == "m_nMapWidth" ? (int)converted : map.m_nMapWidth,
				name == "m_nMapHeight" ? (int)converted : map.m_nMapHeight);
			return;
		}
		field.SetValue(map, converted);
	}

	static void Call(EditorMap map, string name)
	{
		MethodInfo method = typeof(EditorMap).GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
		if (method == null)
			throw new CommandError("EditorMap has no public method " + name + "()");
		method.Invoke(map, null);
		Host.Frame();
	}

	/// <summary>Opens Assets/Resources/Levels/NAME.asset in the editor (restarting it when the level's
	/// size differs from the grid) and runs EditorMap.Load.</summary>
	static void Load(EditorMap map, string name)
	{
		LevelObject level = Resources.Load<LevelObject>(EditorMap.LEVEL_DIR.Replace("Assets/Resources/", "") + name);
		if (level == null)
			throw new CommandError("no level " + EditorMap.LEVEL_DIR + name + ".asset");
		level.name = name;

		if (level.m_size.x != map.m_nMapWidth || level.m_size.y != map.m_nMapHeight)
			map = Scenes.RestartEditor(level.m_size.x, level.m_size.y);

		map.m_currentLoadedLevel = level;
		map.Load();
		Host.Frame();
	}

	static EditorMap EditorOnly(string command)
	{
		EditorMap map = s_bEditor ? Scenes.FindEditorMap() : null;
		if (map == null)
			throw new CommandError("only in the level editor (-- editor)");
		return map;
	}

	// ------------- Utils -------------

	static object Convert(string value, Type type)
	{
		if (type == typeof(string))
			return value;
		if (type == typeof(bool))
			return bool.Parse(value);
		if (type.IsEnum)
			return Enum.Parse(type, value, true);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static float Number(string word)
	{
		return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static void Need(string[] args, bool bOk, string usage)
	{
		if (!bOk)
			throw new CommandError("usage: " + usage);
	}

	static void Fail(string message)
	{
		Host.Print("Error: " + message);
	}

	class CommandError : Exception
	{
		public CommandError(string message) : base(message) { }
	}
}
