using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Session;

/// <summary>
/// Play, undo and obstacles on the shipped levels, through the scene that
/// the start program builds and its typed commands. Tiles are named by index, x * height + y.
/// </summary>
public class GameplayTests
{
	/// <summary>A drag through tiles of a W x H board.</summary>
	static string Drag(int nWidth, int nHeight, params int[] tiles)
	{
		return "drag " + string.Join(" ", tiles.Select(i => Point(nWidth, nHeight, i)));
	}

	static string Tap(int nWidth, int nHeight, int nTile) => "tap " + Point(nWidth, nHeight, nTile);

	static string Point(int nWidth, int nHeight, int nTile)
	{
		float x = (nTile / nHeight - (nWidth - 1) / 2f) * 1.15f, y = (nTile % nHeight - (nHeight - 1) / 2f) * 1.15f;
		return FormattableString.Invariant($"{x:0.###} {y:0.###}");
	}

	/// <summary>The shown line of Board/Map/PATH, or null when it is not shown.</summary>
	static string Line(Session s, string path) => s.Show().FirstOrDefault(l => l.StartsWith("Board/Map/" + path + " ("));

	/// <summary>Where Board/Map/PATH is shown.</summary>
	static Vector2 At(Session s, string path)
	{
		string[] xy = Line(s, path).Substring(("Board/Map/" + path + " (").Length).Split(')')[0].Split(", ");
		return new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>Board/Map/PATH is shown on the tile.</summary>
	static void AssertOn(Session s, string tile, string path) => Assert.True((At(s, tile) - At(s, path)).magnitude < 0.05f, path + " is not on " + tile);

	static string SpriteOf(Session s, string path)
	{
		string line = Line(s, path);
		int i = line.IndexOf("sprite=") + 7;
		return line.Substring(i, line.IndexOf(' ', i) - i);
	}

	/// <summary>The length of the head's trail on a tile (zero when it is hidden).</summary>
	static float Trail(string tile) => Host.AllObjects().Single(go => go.name == tile)
		.GetComponentsInChildren<TileConnection>().Where(c => !c.isDogTrajectory).Select(c => c.m_spriteRenderer.size.y).DefaultIfEmpty(0f).Max();

	// ------------- Play, undo and obstacles -------------

	[Fact]
	public void PlayLightsTilesAndTheLastHeartWinsAndIsSaved()
	{
		using var s = new Session().Start().Run("click Accept", "wait 1", Drag(3, 3, 0, 3), "wait 0.3");
		AssertOn(s, "Tile(1,0)", "Head(Clone)");
		Assert.Equal("tile_simple_lit", SpriteOf(s, "Tile(1,0)/Sprite"));
		Assert.True(Trail("Tile(0,0)") > 1f);

		// Two of the three hearts do not win.
		s.Run(Drag(3, 3, 3, 6, 7, 8), "wait 3");
		Assert.Equal("tile_target_lit", SpriteOf(s, "Tile(2,2)/Icon"));
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("ScoreWindow"));

		s.Run(Drag(3, 3, 8, 5, 2), "wait 0.5");
		Assert.True(s.Logged("[Firebase] LogEvent level_completed_1"));
		Assert.True(s.Logged("PlayOneShot fire"));
		s.Run("wait 5");
		Assert.Equal("tile_complete", SpriteOf(s, "Tile(0,2)/Sprite"));
		Assert.Null(Line(s, "Head(Clone)"));
		Assert.Contains("ScoreWindow/Level (0.00, 0.00) [text=\"Level 1\"]", s.Show());
		Assert.Contains("ScoreWindow/Shield (0.00, 0.00) [text=\"Shield 0% > 50%\"]", s.Show());
		Assert.Contains("ScoreWindow/Coins (0.00, 0.00) [text=\"+10 coins\"]", s.Show());

		// The coins, the shield and the level reached are in the save.
		s.Run("wait 0.1").Start().Run("click Close", "wait 1");
		Assert.Contains("Hud/Coins (2.00, 6.50) [text=\"10\"]", s.Show());
		Assert.Contains("Hud/Level (-2.00, 6.50) [text=\"2\"]", s.Show());
		Assert.Equal(0.5f, GameplayInfo.Instance.GetCurrentShieldProcentage());
		s.AssertNoErrors();
	}

	[Fact]
	public void UndoByDraggingBackAndByTappingAVisitedTile()
	{
		using var s = new Session().Start().Run("click Accept", "wait 1", Drag(3, 3, 0, 3, 6), "wait 0.3");
		Assert.Equal("tile_target_lit", SpriteOf(s, "Tile(2,0)/Icon"));

		s.Run(Drag(3, 3, 6, 3), "wait 0.3");
		Assert.True(s.Logged("PlayOneShot reverse_tile"));
		AssertOn(s, "Tile(1,0)", "Head(Clone)");
		Assert.Equal("tile_target", SpriteOf(s, "Tile(2,0)/Icon"));
		Assert.Equal(0f, Trail("Tile(1,0)"));

		s.Run(Drag(3, 3, 3, 6, 7, 8), "wait 0.3", Tap(3, 3, 3), "wait 1");
		AssertOn(s, "Tile(1,0)", "Head(Clone)");
		Assert.Equal("tile_target", SpriteOf(s, "Tile(2,0)/Icon"));
		Assert.Equal("tile_empty", SpriteOf(s, "Tile(2,1)/Sprite"));
		Assert.Equal("tile_target", SpriteOf(s, "Tile(2,2)/Icon"));
		Assert.Equal(0f, Trail("Tile(1,0)"));
		Assert.True(Trail("Tile(0,0)") > 1f);

		// Tapping a tile that no move started from changes nothing.
		s.Run(Tap(3, 3, 7), "wait 1");
		AssertOn(s, "Tile(1,0)", "Head(Clone)");
		s.AssertNoErrors();
	}

	[Fact]
	public void ABallInterruptedMidAnimationKeepsItsSizeAndShowsAgain()
	{
		using var s = new Session().Start().Run("click Accept", "wait 1");
		FireballElement ball = Host.AllObjects().Select(go => go.GetComponent<FireballElement>())
			.Single(b => b != null && b.transform.parent.parent.name == "Tile(1,0)");

		// Disappearing while it grows in: it is back at full size for the next Show.
		ball.Show();
		s.Run("wait 0.1");
		ball.Dissapear();
		s.Run("wait 0.5");
		Assert.Equal((false, Vector3.one), (ball.gameObject.activeSelf, ball.transform.localScale));

		// Shown again while it fades out: it stays shown.
		ball.Show();
		s.Run("wait 0.5");
		ball.Dissapear();
		s.Run("wait 0.1");
		ball.Show();
		s.Run("wait 0.5");
		Assert.Equal((true, Vector3.one, 1f), (ball.gameObject.activeSelf, ball.transform.localScale, ball.m_baseSprite.color.a));
		s.AssertNoErrors();
	}

	[Fact]
	public void PatrolStepsBothWaysAndBackOnUndoAndMeetingItBlowsUpTheBoard()
	{
		// p1_2: the patrol walks (1,1) (0,1) (0,2) from (0,1), back and forth.
		using var s = StartAt(0, 1);
		s.Run(Drag(4, 4, 0, 4), "wait 0.3");
		AssertOn(s, "Tile(0,2)", "Patrol(Clone)");
		s.Run(Drag(4, 4, 4, 5), "wait 0.3");
		AssertOn(s, "Tile(0,1)", "Patrol(Clone)");
		s.Run(Drag(4, 4, 5, 4), "wait 0.3");
		AssertOn(s, "Tile(0,2)", "Patrol(Clone)");
		s.Run(Drag(4, 4, 4, 5), "wait 0.3");
		AssertOn(s, "Tile(0,1)", "Patrol(Clone)");

		// The patrol comes to (1,1) as the head goes to (0,1): they meet.
		s.Run(Drag(4, 4, 5, 1), "wait 0.6");
		Assert.True(s.Logged("OnLevelFailed ePlaying"));
		Assert.True(s.Logged("PlayOneShot collision"));
		Assert.Null(Line(s, "Head(Clone)"));
		Assert.True(At(s, "Tile(0,0)").magnitude > 4f);

		s.Run("wait 2.5");
		Assert.True((At(s, "Tile(0,0)") - new Vector2(-1.725f, -1.725f)).magnitude < 0.05f);
		AssertOn(s, "Tile(0,0)", "Head(Clone)");
		AssertOn(s, "Tile(0,1)", "Patrol(Clone)");
		Assert.Equal("tile_empty", SpriteOf(s, "Tile(1,0)/Sprite"));
		Assert.Contains(s.Show(), l => l.StartsWith("Hud/Reload ") && l.Contains("[button=on]"));
		s.AssertNoErrors();
	}

	[Fact]
	public void FullShieldAbsorbsAMeetingAndTheLevelGoesOn()
	{
		using var s = StartAt(0, 1, 100);
		s.Run(Drag(4, 4, 0, 4, 5), "wait 0.3", Drag(4, 4, 5, 1), "wait 3");
		Assert.True(s.Logged("OnLevelFailed ePlaying"));
		Assert.False(GameplayInfo.Instance.IsShieldActive());
		Assert.Equal(0u, GameplayInfo.Instance.m_save.m_nLives);
		Assert.Null(Line(s, "Patrol(Clone)"));
		AssertOn(s, "Tile(0,1)", "Head(Clone)");
		Assert.Equal("tile_simple_lit", SpriteOf(s, "Tile(1,1)/Sprite"));
		s.AssertNoErrors();
	}

	[Fact]
	public void LoopPatrolGoesAroundAndTheReviveWindowReloadsOrRevivesWithAFullShield()
	{
		// p2_2: the patrol loops (2,1) (2,2) (1,2) (1,1) from (2,1); the level offers a revive.
		using var s = StartAt(1, 1);
		s.Run(Drag(4, 4, 0, 4), "wait 0.3");
		AssertOn(s, "Tile(2,2)", "Patrol(Clone)");
		s.Run(Drag(4, 4, 4, 0), "wait 0.3");
		AssertOn(s, "Tile(2,1)", "Patrol(Clone)");

		// The patrol comes from (1,2) to (1,1) as the head goes from (1,1) to (1,2).
		s.Run(Drag(4, 4, 0, 4, 5), "wait 0.3", Drag(4, 4, 5, 6), "wait 3");
		Assert.Contains("ReviveWindow/Message (0.00, 0.00) [text=\"Revive with a full shield?\"]", s.Show());
		s.Run("click Decline", "wait 1");
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("ReviveWindow"));
		AssertOn(s, "Tile(0,0)", "Head(Clone)");
		AssertOn(s, "Tile(2,1)", "Patrol(Clone)");
		Assert.False(GameplayInfo.Instance.IsShieldActive());

		s.Run(Drag(4, 4, 0, 4, 5), "wait 0.3", Drag(4, 4, 5, 6), "wait 3", "click Revive", "wait 1");
		Assert.True(GameplayInfo.Instance.IsShieldActive());
		Assert.Equal(100u, GameplayInfo.Instance.m_save.m_nLives);
		AssertOn(s, "Tile(0,0)", "Head(Clone)");

		// Four steps take the patrol around the loop.
		s.Run(Drag(4, 4, 0, 4, 8, 12), "wait 0.3");
		AssertOn(s, "Tile(1,1)", "Patrol(Clone)");
		s.Run(Drag(4, 4, 12, 13), "wait 0.3");
		AssertOn(s, "Tile(2,1)", "Patrol(Clone)");

		// A win at full shield wins no shield.
		s.Run("click Reload", "wait 1", Drag(4, 4, 0, 1, 2, 3, 7, 11, 15, 14, 13, 12), "wait 7");
		Assert.Contains("ScoreWindow/Shield (0.00, 0.00) [text=\"Shield 100% > 100%\"]", s.Show());
		s.AssertNoErrors();
	}

	[Fact]
	public void BombCountsDownWithMovesUpOnUndoAndExplodesAtZero()
	{
		// p1_3: the bomb on (2,2) explodes after 10 moves.
		using var s = StartAt(0, 2);
		Assert.Equal("number_0", SpriteOf(s, "Tile(2,2)/Number2"));
		Assert.Equal("number_1", SpriteOf(s, "Tile(2,2)/Number"));
		s.Run(Drag(4, 4, 0, 1, 2), "wait 0.3");
		Assert.Equal("number_8", SpriteOf(s, "Tile(2,2)/Number2"));
		s.Run(Drag(4, 4, 2, 1), "wait 0.3");
		Assert.Equal("number_9", SpriteOf(s, "Tile(2,2)/Number2"));

		s.Run(Drag(4, 4, 1, 2, 6, 7, 11, 15, 14, 13, 12), "wait 0.3");
		Assert.Equal("number_1", SpriteOf(s, "Tile(2,2)/Number2"));
		Assert.False(s.Logged("PlayOneShot bomb"));
		s.Run(Drag(4, 4, 12, 8), "wait 0.3");
		Assert.True(s.Logged("PlayOneShot bomb"));
		Assert.True(s.Logged("OnLevelFailed ePlaying"));
		s.Run("wait 0.6");
		Assert.Null(Line(s, "Head(Clone)"));

		s.Run("wait 3");
		AssertOn(s, "Tile(0,0)", "Head(Clone)");
		Assert.Equal("number_0", SpriteOf(s, "Tile(2,2)/Number2"));
		Assert.Contains(s.Show(), l => l.StartsWith("Board/Map/Tile(2,2)/Number (") && l.EndsWith("a=1]"));
		s.AssertNoErrors();
	}

	[Fact]
	public void BombUnderTheHeadExplodesAndAFullShieldIsConsumed()
	{
		using var s = StartAt(0, 2, 100);
		s.Run(Drag(4, 4, 0, 1, 2, 6, 10), "wait 3");
		Assert.True(s.Logged("PlayOneShot bomb"));
		Assert.False(GameplayInfo.Instance.IsShieldActive());
		// Play goes on from the bomb's tile, whose count is gone.
		AssertOn(s, "Tile(2,2)", "Head(Clone)");
		Assert.Contains(s.Show(), l => l.StartsWith("Board/Map/Tile(2,2)/Number2 (") && l.EndsWith("a=0]"));
		s.Run(Drag(4, 4, 10, 14, 13), "wait 0.3");
		Assert.Equal("tile_target_lit", SpriteOf(s, "Tile(3,1)/Icon"));

		// A reload brings the bomb back with its count; without a shield it blows up the board.
		s.Run("click Reload", "wait 1");
		Assert.Contains(s.Show(), l => l.StartsWith("Board/Map/Tile(2,2)/Number (") && l.EndsWith("sprite=number_1 a=1]"));
		Assert.Contains(s.Show(), l => l.StartsWith("Board/Map/Tile(2,2)/Number2 (") && l.EndsWith("sprite=number_0 a=1]"));
		s.Run(Drag(4, 4, 0, 1, 2, 6, 10), "wait 0.9");
		Assert.Null(Line(s, "Head(Clone)"));
		s.Run("wait 3");
		AssertOn(s, "Tile(0,0)", "Head(Clone)");
		s.AssertNoErrors();
	}

	[Fact]
	public void TeleportCarriesTheHeadToItsPairAndTapUndoComesBackThroughIt()
	{
		// p2_1: teleports on (2,0) and (2,3).
		using var s = StartAt(1, 0);
		s.Run(Drag(4, 4, 0, 1, 2, 3, 7, 11), "wait 1");
		Assert.True(s.Logged("PlayOneShot teleport"));
		AssertOn(s, "Tile(2,0)", "Head(Clone)");
		Assert.Equal("tile_teleport_lit", SpriteOf(s, "Tile(2,0)/Sprite"));

		// Tapping (1,3) rewinds through the teleport; the head goes back in at once.
		s.Run(Drag(4, 4, 8, 12), "wait 0.3", Tap(4, 4, 7), "wait 1");
		AssertOn(s, "Tile(1,3)", "Head(Clone)");
		Assert.Equal("tile_teleport", SpriteOf(s, "Tile(2,0)/Sprite"));
		Assert.Equal("tile_target", SpriteOf(s, "Tile(3,0)/Icon"));
		Assert.Equal(0f, Trail("Tile(1,3)"));
		s.Run(Drag(4, 4, 7, 11), "wait 1");
		AssertOn(s, "Tile(2,0)", "Head(Clone)");
		s.AssertNoErrors();
	}

	[Fact]
	public void PackmanClearsTheTilesItWalksOver()
	{
		// p2_3: the packman walks (1,2) (2,2) (2,1) from (1,2), back and forth.
		using var s = StartAt(1, 2);
		s.Run(Drag(4, 4, 0, 1, 2, 6), "wait 0.3");
		AssertOn(s, "Tile(2,2)", "Packman(Clone)");
		Assert.Equal("tile_simple_lit", SpriteOf(s, "Tile(1,2)/Sprite"));

		s.Run(Drag(4, 4, 6, 7), "wait 0.3");
		AssertOn(s, "Tile(1,2)", "Packman(Clone)");
		Assert.Equal("tile_empty", SpriteOf(s, "Tile(1,2)/Sprite"));
		Assert.Equal("tile_simple_lit", SpriteOf(s, "Tile(1,3)/Sprite"));
		Head head = GameObject.FindObjectOfType<Head>();
		Assert.Equal(2, head.m_moves.Count);
		Assert.Equal(4, head.m_actualMoves.Count);
		s.AssertNoErrors();
	}
}
