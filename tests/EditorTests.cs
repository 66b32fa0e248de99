using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor (EditorMap) run through the start program's editor scene and its typed
/// `set`, `call`, `load`, taps and drags. Grids are 3 x 3: tile (x, y) is at ((x - 1) * 1.15, (y - 1) * 1.15).
/// </summary>
public class EditorTests
{
	const string c_strMap = "EditorBoard/EditorMap/";

	// ------------- Editing through the editor scene -------------

	[Fact]
	public void ClicksCycleTileTypesBothWaysAndSwapHeartAndTeleportTilesInPlace()
	{
		using var s = Editor3x3();
		EditorMap map = Scenes.FindEditorMap();
		EditorTile first = map.GetTile(4);
		int nSibling = first.transform.GetSiblingIndex();
		var forward = new (TileType type, string sprites)[]
		{
			(TileType.Start, "tile_start"), (TileType.Target, "ring_of_fire,tile_target"), (TileType.Bomb, "tile_bomb"),
			(TileType.Teleport, "portal,tile_teleport"), (TileType.None, ""), (TileType.Simple, "tile_simple"),
		};
		foreach (var step in forward)
			Step(s, map, "tap 0 0", step.type, step.sprites, nSibling);
		// The plain tile was replaced by the heart tile, which was swapped back later.
		Assert.True(first == null);
		foreach (var step in forward.Reverse().Skip(1).Append((TileType.Simple, "tile_simple")))
			Step(s, map, "tap 0 0 right", step.Item1, step.Item2, nSibling);
		Assert.Equal(12, s.Count("On pressed Tile(1,1)"));
		// Start after None shows its sprite again.
		s.Run("tap 0 0 right", "tap 0 0", "tap 0 0");
		Assert.Contains(c_strMap + "Tile(1,1)/Sprite (0.00, 0.00) [sprite=tile_start a=1]", s.Show());
		s.AssertNoErrors();
	}

	[Fact]
	public void PatrolsAreCreatedSelectedPlacedRoutedShownAndCleared()
	{
		using var s = Editor3x3();
		s.Run("call CreateNormalPatrol");
		Select(s, "EditorPatrol(Clone)");
		s.Run("tap " + T(0, 0), "tap " + T(1, 0), "tap " + T(1, 1), "wait 0.5");
		Assert.Equal(Pos(1, 1), At(s, "EditorPatrol(Clone)"));
		Assert.Equal(new[] { "Tile(0,0)", "Tile(1,0)" }, Trails(s, "EditorPatrolTrail"));

		// The next tap moves the start point instead of extending the route.
		s.Run("call OnSetAnotherDogStart", "tap " + T(1, 0), "wait 0.5");
		Assert.Equal(Pos(1, 0), At(s, "EditorPatrol(Clone)"));
		Assert.Equal(new[] { "Tile(0,0)", "Tile(1,0)" }, Trails(s, "EditorPatrolTrail"));

		s.Run("call CreatePackman");
		Select(s, "EditorPackman(Clone)");
		s.Run("tap " + T(2, 2), "tap " + T(2, 1), "wait 0.5");
		Assert.Equal(Pos(2, 1), At(s, "EditorPackman(Clone)"));

		s.Run("call SetDogRoute");
		Assert.Null(At(s, "EditorPatrol(Clone)"));
		Assert.Null(At(s, "EditorPackman(Clone)"));
		s.Run("call SetDogRoute");
		Assert.Equal(Pos(1, 0), At(s, "EditorPatrol(Clone)"));
		Assert.Equal(Pos(2, 1), At(s, "EditorPackman(Clone)"));

		// The packman was chosen last: it goes, the patrol stays.
		s.Run("call ClearDogRoute");
		Assert.Null(At(s, "EditorPackman(Clone)"));
		Assert.Equal(Pos(1, 0), At(s, "EditorPatrol(Clone)"));
		// None is chosen now: the next goes from index 0.
		s.Run("call ClearDogRoute");
		Assert.Null(At(s, "EditorPatrol(Clone)"));
		s.AssertNoErrors();
	}

	[Fact]
	public void RoutesAndRecordingsKeepTheirOwnTrailsAndClicksWithNothingToActOnAreIgnored()
	{
		using var s = Editor3x3().Run("tap " + T(0, 0));
		// No recording yet, and no patrol to move or route.
		s.Run("call ClearHints", "call SetDogRoute", "call OnSetAnotherDogStart", "tap " + T(1, 1), "call OnSetAnotherDogStart", "tap " + T(1, 1), "call SetDogRoute");

		// A cleared recording leaves ready ball trails on (0,0) and (1,0); a patrol routed there draws its own.
		s.Run("call StartHintCapture", "tap " + T(0, 0), "tap " + T(1, 0), "call ClearHints", "call StartHintCapture", "call CreateNormalPatrol");
		Select(s, "EditorPatrol(Clone)");
		s.Run("tap " + T(0, 0), "tap " + T(1, 0), "tap " + T(1, 1));
		Assert.Equal(new[] { "Tile(0,0)", "Tile(1,0)" }, Trails(s, "EditorPatrolTrail"));

		s.Run("call ClearDogRoute", "tap " + T(2, 2));
		s.AssertNoErrors();
	}

	[Fact]
	public void HintCaptureMovesTheHeadThroughTeleportsWhilePatrolsStep()
	{
		using var s = Level(false);
		// A packman chosen last (patrol index 1) with a single head: ClearHints must still reset.
		s.Run("call CreatePackman");
		Select(s, "EditorPackman(Clone)");
		s.Run("tap " + T(1, 1), "tap " + T(0, 1));
		EditorMap map = Scenes.FindEditorMap();
		map.m_currentLoadedLevel = ScriptableObject.CreateInstance<LevelObject>();

		s.Run("call StartHintCapture", "wait 0.5");
		Assert.Equal(Pos(0, 0), At(s, "EditorHead(Clone)"));
		Assert.Equal(Pos(2, 0), At(s, "EditorPatrol(Clone)"));
		Assert.Equal(Pos(1, 1), At(s, "EditorPackman(Clone)"));

		// Into the teleport at (1,0), out at its pair (0,2).
		s.Run("tap " + T(0, 0), "tap " + T(1, 0), "wait 1");
		Assert.Equal(Pos(0, 2), At(s, "EditorHead(Clone)"));
		Assert.Equal(Pos(2, 1), At(s, "EditorPatrol(Clone)"));
		Assert.Equal(Pos(0, 1), At(s, "EditorPackman(Clone)"));

		s.Run("tap " + T(1, 2), "tap " + T(2, 2), "wait 0.5");
		Assert.Equal(Pos(2, 2), At(s, "EditorHead(Clone)"));
		Assert.Equal(Pos(2, 1), At(s, "EditorPatrol(Clone)"));
		Assert.Equal(Pos(0, 1), At(s, "EditorPackman(Clone)"));
		Assert.Equal(new[] { "Tile(0,0)", "Tile(0,2)", "Tile(1,2)" }, Trails(s, "EditorTrail"));

		s.Run("call SaveHints");
		SerializedTipMoveData hints = Assert.Single(map.m_currentLoadedLevel.m_hintsData);
		Assert.Equal(new[] { 3, 5, 8 }, hints.m_data.Select(m => m.m_nDestination));
		Assert.Equal((3, 2, new Point2D(0, 2)), (hints.m_data[0].m_nPreTeleportTile, hints.m_data[0].m_nTeleportDestination, hints.m_data[0].m_headPosition));
		Assert.Equal(-1, hints.m_data[1].m_nTeleportDestination);

		s.Run("call ClearHints", "wait 0.5");
		Assert.Empty(map.m_currentLoadedLevel.m_hintsData);
		Assert.Equal(Pos(0, 0), At(s, "EditorHead(Clone)"));

		// Recording again: the first tap selects the head anew.
		s.Run("tap " + T(0, 0), "tap " + T(0, 1), "call SaveHints");
		Assert.Equal(new[] { 1 }, map.m_currentLoadedLevel.m_hintsData.Single().m_data.Select(m => m.m_nDestination));
		s.AssertNoErrors();
	}

	[Fact]
	public void SaveWritesTheLevelAndLoadReadsItBack()
	{
		string name = UniqueName();
		try
		{
			using (Session s = Level(true))
			{
				s.Run("set m_strLevelName " + name, "set m_nLevelID 7", "call Save");
				Assert.True(s.Logged("[AssetDatabase] CreateAsset " + EditorMap.LEVEL_DIR + name + ".asset"));
			}
			LevelObject level = Resources.Load<LevelObject>("Levels/" + name);
			Assert.Equal((7, new Point2D(3, 3)), (level.m_nId, level.m_size));
			Assert.Equal("2 1 5 5 1 1 1 1 3", Types(level));
			SerializedDog dog = Assert.Single(level.m_dogTrajectory);
			Assert.Equal((false, 6, "(2,0) (2,1) (2,2)"), (dog.m_bPackman, dog.m_startTileID, Route(dog)));
			Assert.Equal(new[] { 3, 5, 8 }, level.m_hintsData.Single().m_data.Select(m => m.m_nDestination));

			// A 5 x 5 editor: `load` restarts it at the level's size; a second load removes the first's patrol.
			using (Session s = new Session().Start("editor"))
			{
				s.Run("load " + name, "load " + name, "wait 0.5");
				Assert.Single(s.Show(), l => l.StartsWith(c_strMap + "EditorPatrol(Clone) ("));
				Assert.Equal("tile_start", Sprites(s, "Tile(0,0)"));
				Assert.Equal("portal,tile_teleport", Sprites(s, "Tile(1,0)"));
				Assert.Equal("ring_of_fire,tile_target", Sprites(s, "Tile(2,2)"));
				Assert.DoesNotContain(s.Show(), l => l.Contains("Tile(3,"));
				Assert.Equal(Pos(2, 0), At(s, "EditorPatrol(Clone)"));
				Assert.Equal(new[] { "Tile(2,0)", "Tile(2,1)" }, Trails(s, "EditorPatrolTrail"));
				EditorMap map = Scenes.FindEditorMap();
				Assert.Equal((name, 7), (map.m_strLevelName, map.m_nLevelID));

				// Saving the routes rewrites the loaded level's patrol entry: its route kept, its new start.
				s.Run("call SetDogRoute", "call OnSetAnotherDogStart", "tap " + T(2, 1), "call SaveDogRoute");
				SerializedDog saved = Assert.Single(map.m_currentLoadedLevel.m_dogTrajectory);
				Assert.Equal((7, "(2,0) (2,1) (2,2)"), (saved.m_startTileID, Route(saved)));
				s.AssertNoErrors();
			}
		}
		finally
		{
			File.Delete(EditorMap.LEVEL_DIR + name + ".asset");
		}
	}

	[Fact]
	public void SavedLevelPlaysInTheGameWithItsPatrolAndSolution()
	{
		string name = UniqueName();
		var package = Scenes.s_packages[0];
		try
		{
			using (Session s = Level(true))
				s.Run("set m_strLevelName " + name, "set m_nLevelID 1", "call Save");
			Scenes.s_packages[0] = (package.key, new[] { name, package.levels[1], package.levels[2] });

			using var g = new Session().Start("game");
			g.Run("click Accept", "wait 2", "click Hint", "wait 0.2");
			var shown = g.Show();
			Assert.Contains("Board/Map/Tile(1,0)/Sprite (0.00, -1.15) [sprite=tile_teleport a=1]", shown);
			Assert.Contains("Board/Map/Tile(0,2)/Sprite (-1.15, 1.15) [sprite=tile_teleport a=1]", shown);
			Assert.Contains("Board/Map/Tile(2,2)/Icon (1.15, 1.15) [sprite=tile_target a=1]", shown);
			Assert.Contains("Board/Map/Head(Clone) " + Pos(0, 0), shown);
			Assert.Contains("Board/Map/Patrol(Clone) " + Pos(2, 0), shown);
			// The recorded solution's first move: the finger slides along the bottom row to the teleport.
			Assert.Contains(shown, l => l.StartsWith("Board/Map/Hint(Clone)/Root/Finger (") && l.Contains(", -1.15) [sprite=hint_finger a=0.7"));

			g.Run("drag " + T(0, 0) + " " + T(1, 0), "wait 1");
			Assert.Contains("Board/Map/Head(Clone) " + Pos(0, 2), g.Show());
			Assert.Contains("Board/Map/Patrol(Clone) " + Pos(2, 1), g.Show());
			g.Run("drag " + T(0, 2) + " " + T(1, 2), "wait 1", "drag " + T(1, 2) + " " + T(2, 2), "wait 3");
			Assert.Contains("ScoreWindow/Level (0.00, 0.00) [text=\"Level 1\"]", g.Show());
			g.AssertNoErrors();
		}
		finally
		{
			Scenes.s_packages[0] = package;
			File.Delete(EditorMap.LEVEL_DIR + name + ".asset");
		}
	}

	// ------------- Patrol stepping -------------

	[Fact]
	public void PatrolsStepRoundLoopsAndBackAndForth()
	{
		using var s = Editor3x3();
		EditorMap map = Scenes.FindEditorMap();
		EditorEnemyPatrol Patrol(int[] route, int nStart) =>
			map.m_tileConfig.CreateEditorEnemyPatrol(route.Select(map.GetTile).ToList(), map.transform, map.GetTile(nStart));

		// Tile ids are x * 3 + y. A route that ends where it began is a loop; any other runs back and forth.
		var cases = new (EditorEnemyPatrol patrol, int[] steps)[]
		{
			(Patrol(new[] { 0, 3, 4, 1, 0 }, 0), new[] { 3, 4, 1, 0, 3, 4 }),
			(Patrol(new[] { 0, 1, 2 }, 0), new[] { 1, 2, 1, 0, 1, 2 }),
			(Patrol(new[] { 4, 3, 0 }, 3), new[] { 0, 3, 4, 3, 0, 3 }),
		};
		foreach (var c in cases)
			c.patrol.StartPlay();
		s.Run("wait 0.3");
		Assert.Equal(new[] { 0, 0, 3 }, cases.Select(c => TileUnder(map, c.patrol)));

		for (int i = 0; i < 6; i++)
		{
			foreach (var c in cases)
				c.patrol.MoveToNextPatrolPoint();
			s.Run("wait 0.3");
			Assert.Equal(cases.Select(c => c.steps[i]), cases.Select(c => TileUnder(map, c.patrol)));
		}
		s.AssertNoErrors();
	}

	// ------------- Helpers -------------

	static Session Editor3x3()
	{
		return new Session().Start("editor").Run("set m_nMapWidth 3", "set m_nMapHeight 3");
	}

	/// <summary>A 3 x 3 level built by taps: start (0,0), teleports (1,0) and (0,2), heart (2,2), a
	/// patrol (2,0)-(2,1)-(2,2); with the solution recorded when bSolution: through the teleport, then
	/// right along the top row.</summary>
	static Session Level(bool bSolution)
	{
		Session s = Editor3x3().Run("tap " + T(0, 0), "tap " + T(2, 2), "tap " + T(2, 2));
		for (int i = 0; i < 4; i++)
			s.Run("tap " + T(1, 0), "tap " + T(0, 2));
		s.Run("call CreateNormalPatrol");
		Select(s, "EditorPatrol(Clone)");
		s.Run("tap " + T(2, 0), "tap " + T(2, 1), "tap " + T(2, 2));
		if (bSolution)
			s.Run("call StartHintCapture", "tap " + T(0, 0), "tap " + T(1, 0), "tap " + T(1, 2), "tap " + T(2, 2));
		return s;
	}

	static void Step(Session s, EditorMap map, string tap, TileType type, string sprites, int nSibling)
	{
		s.Run(tap);
		EditorTile tile = map.GetTile(4);
		Type expected = type == TileType.Target ? typeof(EditorTileHeart) : type == TileType.Teleport ? typeof(EditorTeleportTile) : typeof(EditorTile);
		Assert.Equal((type, expected, 4, new Point2D(1, 1), "Tile(1,1)", nSibling),
			(tile.m_tileConfig.m_eTileType, tile.GetType(), tile.m_nId, tile.m_position, tile.name, tile.transform.GetSiblingIndex()));
		Assert.Equal(Vector3.zero, tile.transform.position);
		Assert.Equal(sprites, Sprites(s, "Tile(1,1)"));
	}

	/// <summary>A drag on the named patrol, which selects it.</summary>
	static void Select(Session s, string name)
	{
		s.Run("wait 0.5");
		string at = At(s, name).Trim('(', ')').Replace(",", "");
		s.Run("drag " + at + " " + at);
	}

	/// <summary>The world position that `show` lists for an object under EditorMap, or null when hidden.</summary>
	static string At(Session s, string name)
	{
		string line = s.Show().FirstOrDefault(l => l.StartsWith(c_strMap + name + " ("));
		return line?.Substring((c_strMap + name).Length + 1);
	}

	/// <summary>The tile's shown sprites (its Sprite and Icon children), comma-separated.</summary>
	static string Sprites(Session s, string tile)
	{
		return string.Join(",", s.Show()
			.Where(l => l.StartsWith(c_strMap + tile + "/Sprite ") || l.StartsWith(c_strMap + tile + "/Icon "))
			.Select(l => l.Substring(l.IndexOf("[sprite=") + 8).Split(' ')[0]));
	}

	/// <summary>The tiles that show a trail of that prefab.</summary>
	static string[] Trails(Session s, string prefab)
	{
		return s.Show().Where(l => l.Contains("/Collider/" + prefab + "(Clone) "))
			.Select(l => l.Substring(c_strMap.Length).Split('/')[0]).ToArray();
	}

	static int TileUnder(EditorMap map, EditorEnemyPatrol patrol)
	{
		for (int i = 0; i < 9; i++)
			if ((map.GetTile(i).transform.position - patrol.transform.position).magnitude < 0.01f)
				return i;
		return -1;
	}

	static string Types(LevelObject level) => string.Join(" ", level.m_tiles.Select(t => (int)t.m_tileType));

	static string Route(SerializedDog dog) => string.Join(" ", dog.m_dogTrajectory.Select(p => "(" + p.x + "," + p.y + ")"));

	static string UniqueName() => "test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

	/// <summary>Tap coordinates of tile (x, y).</summary>
	static string T(int x, int y) => F((x - 1) * 1.15f) + " " + F((y - 1) * 1.15f);

	/// <summary>Tile (x, y)'s position as `show` prints it.</summary>
	static string Pos(int x, int y) => "(" + F((x - 1) * 1.15f) + ", " + F((y - 1) * 1.15f) + ")";

	static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture).Replace("-0.00", "0.00");
}
