/*
 * Checks a first launch: the consent window shows an Accept button, and accepting it logs the
 * startup calls checked below and spawns a fireball, with no errors.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstLaunchShowsConsentThenSpawnsTheFirstLevel()
	{
		using var s = new Session().Start();
		Assert.Contains(s.Show(), l => l.StartsWith("GDPRWindow/Accept"));
		s.Run("click Accept", "wait 2");
		Assert.True(s.Logged("[Firebase] LogEvent appStart"));
		Assert.True(s.Logged("[Appodeal] initialize"));
		Assert.True(s.Logged("[Tenjin] Connect"));
		Assert.Contains(s.Show(), l => l.Contains("Fireball(Clone)/Base"));
		s.AssertNoErrors();
	}
}
