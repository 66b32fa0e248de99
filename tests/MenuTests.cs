/*
 * Drives the game's menus through a session's typed commands (key, click, drag, wait) and reads
 * the scene back as show lines, each an object path followed by " (" and its position and tags.
 * Playing and OnLevel2 set up common starting points: consent given and the tutorial closed, or
 * level 1 won and level 2 under way. The tests check which menus and windows are shown, button and
 * image states, the HUD's level number, and that GameController drops transitions asked for in the
 * wrong state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The packages and level menus, Escape, and GameController's navigation states.</summary>
public class MenuTests
{
	/// <summary>
	/// Visits seven of the nine 3 x 3 tiles: the bottom row left to right, up the right column,
	/// then the top row right to left.
	/// </summary>
	const string WIN_LEVEL_1 = "drag -1.15 -1.15 0 -1.15 1.15 -1.15 1.15 0 1.15 1.15 0 1.15 -1.15 1.15";
	/// <summary>
	/// On a 4 x 4 board the tile centres are (i - 1.5) * 1.15, so index 0 gives -1.725; the path
	/// runs along the bottom row, up the right column and back along the top row.
	/// </summary>
	const string WIN_4X4 = "drag -1.725 -1.725 -0.575 -1.725 0.575 -1.725 1.725 -1.725 1.725 -0.575 1.725 0.575 1.725 1.725 0.575 1.725 -0.575 1.725 -1.725 1.725";

	/// <summary>The show line of that object path, or null.</summary>
	static string Line(List<string> show, string path) => show.FirstOrDefault(l => l.StartsWith(path + " ("));

	/// <summary>
	/// Line matches the path followed by " (", so Has(show, "Board") finds only the Board object
	/// itself and not its Board/Map children.
	/// </summary>
	static bool Has(List<string> show, string path) => Line(show, path) != null;

	/// <summary>Consent, the tutorial closed: level 1 is played.</summary>
	static Session Playing() => new Session().Start().Run("click Accept", "wait 2", "click Close");

	/// <summary>Level 1 won and level 2 being played.</summary>
	static Session OnLevel2() => Playing().Run(WIN_LEVEL_1, "wait 5", "click Next", "wait 3");

	/// <summary>
	/// Inside a level, Yes on the quit message opens the packages menu instead of quitting; the
	/// wait lets that transition finish.
	/// </summary>
	static void ToPackagesMenu(Session s) => s.Run("key Escape", "click Yes", "wait 2");

	static string LevelText(Session s) => Line(s.Show(), "Hud/Level");

	[Fact]
	public void EscapeAsksToQuitYesInLevelOpensPackagesMenuAndThereQuits()
	{
		using var s = Playing();
		s.Run("key Escape");
		Assert.Contains("Do you want to quit?", Line(s.Show(), "MessageWindow/Message"));
		s.Run("click Yes", "wait 2");
		var show = s.Show();
		Assert.False(Has(show, "Board"));
		Assert.Contains("[button=on]", Line(show, "PackagesMenu/Packages/Package1"));
		Assert.Contains("[button=off]", Line(show, "PackagesMenu/Packages/Package2"));
		// Leaving a level through the quit message must not quit; only Yes in the packages menu
		// does.
		Assert.False(Host.s_quitRequested);
		s.Run("key Escape");
		Assert.Contains("Do you want to quit?", Line(s.Show(), "MessageWindow/Message"));
		s.Run("click Yes");
		Assert.True(s.Logged("[Application] Quit"));
		Assert.True(Host.s_quitRequested);
	}

	[Fact]
	public void PackageOpensLevelMenuWithLockedAndCurrentLevelsBackAndEscapeReturnAndPlayContinues()
	{
		using var s = OnLevel2();
		ToPackagesMenu(s);
		s.Run("click Package1", "wait 2");
		var show = s.Show();
		// Each level button has a Text child, which is left out so that only the buttons are
		// counted.
		Assert.Equal(3, show.Count(l => l.StartsWith("LevelsMenu/Levels/Level") && !l.Contains("/Text")));
		Assert.EndsWith("[button=on] [image=level_completed]", Line(show, "LevelsMenu/Levels/Level1"));
		Assert.EndsWith("[button=on] [image=level_current]", Line(show, "LevelsMenu/Levels/Level2"));
		Assert.Contains("[button=off]", Line(show, "LevelsMenu/Levels/Level3"));
		// Escape in the levels menu goes back to the packages menu without raising a quit message.
		s.Run("click Back", "wait 2", "click Package1", "wait 2", "key Escape", "wait 2");
		show = s.Show();
		Assert.True(Has(show, "PackagesMenu/Play"));
		Assert.False(Has(show, "LevelsMenu") || Has(show, "MessageWindow"));
		s.Run("click Play", "wait 2");
		Assert.Contains("[text=\"2\"]", LevelText(s));
		Assert.True(Has(s.Show(), "Board/Map/Patrol(Clone)"));
		s.AssertNoErrors();
	}

	[Fact]
	public void LevelPressLoadsThatLevelWhichPlays()
	{
		using var s = OnLevel2();
		ToPackagesMenu(s);
		s.Run("click Package1", "wait 2", "click Level1", "wait 2");
		Assert.Contains("[text=\"1\"]", LevelText(s));
		// Close dismisses the tutorial; the drag moves the head from tile (0,0) to the next tile
		// to its right.
		s.Run("click Close", "drag -1.15 -1.15 0 -1.15", "wait 1");
		Assert.StartsWith("Board/Map/Head(Clone) (0.00, -1.15)", Line(s.Show(), "Board/Map/Head(Clone)"));
		s.AssertNoErrors();
	}

	[Fact]
	public void EscapeClosesTheTopWindowButLeavesAQuitMessage()
	{
		using var s = new Session().Start().Run("click Accept", "wait 2");
		Assert.True(Has(s.Show(), "TutorialWindow"));
		s.Run("key Escape");
		Assert.False(Has(s.Show(), "TutorialWindow"));
		Assert.False(Has(s.Show(), "MessageWindow"));
		// The second Escape raises the quit message, and the third does not add another one.
		s.Run("key Escape", "key Escape");
		var show = s.Show();
		Assert.Single(show, l => l.StartsWith("MessageWindow ("));
		Assert.True(Has(show, "Board/Map/Head(Clone)"));
		s.AssertNoErrors();
	}

	[Fact]
	public void EndGameMessageOfTheLastLevelGoesToPackagesMenu()
	{
		using var s = Session.StartAt(1, 2);
		// Next after the last level shows an end-game message whose Close leads to the packages
		// menu.
		s.Run(WIN_4X4, "wait 5", "click Next", "wait 1", "click Close", "wait 2");
		Assert.True(Has(s.Show(), "PackagesMenu/Play"));
		// Play then replays the last level.
		s.Run("click Play", "wait 2");
		Assert.Contains("[text=\"6\"]", LevelText(s));
		s.AssertNoErrors();
	}

	[Fact]
	public void TransitionsAskedForInTheWrongStateAreIgnored()
	{
		using var s = Playing();
		GameController controller = GameController.Instance;

		// Playing: neither the level menu nor a new game load.
		HudController hud = controller.m_hudController;
		controller.GoToLevelMenu();
		controller.GoToGame();
		s.Run("wait 2");
		// Unity's == treats a destroyed object as null, so this shows that the HUD was not torn
		// down and rebuilt.
		Assert.True(hud != null);
		Assert.False(Has(s.Show(), "LevelsMenu"));

		// Packages menu: asking for it again does not reload it.
		ToPackagesMenu(s);
		PackagesMenu packages = controller.m_packagesMenu;
		controller.GoToPackagesMenu();
		s.Run("wait 2");
		Assert.True(packages != null);

		// On the way to the level menu, a game load asked for is dropped; in it, the level menu again too.
		controller.GoToLevelMenu();
		controller.GoToGame();
		s.Run("wait 2");
		LevelsMenu levels = controller.m_levelMenu;
		Assert.True(levels != null);
		Assert.False(Has(s.Show(), "Board"));
		controller.GoToLevelMenu();
		s.Run("wait 2");
		Assert.True(levels != null);
		s.AssertNoErrors();
	}
}
