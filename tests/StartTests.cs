using Xunit;

public class StartTests : GameTest {
	[Fact]
	public void FirstStartSavesLevelOneAndTheStartingCountsAndALaterStartKeepsThem() {
		Assert.Equal(1, Saved("levelCurrent"));
		Assert.Equal(0, Saved("scoreCurrent"));
		Assert.Equal(new[] { 6, 4, 4, 1 }, new[] { Count(LifelineType.MoreTime), Count(LifelineType.RevealOne), Count(LifelineType.SneakPeek), Count(LifelineType.SkipLevel) });
		Assert.True(Shows("Level 1") && Shows("Play"));

		CryptoPlayerPrefs.SetInt("levelCurrent", 4);
		CryptoPlayerPrefs.SetInt("scoreCurrent", 2500);
		CryptoPlayerPrefs.Save();
		Launch();
		Assert.True(Shows("Level 4 (2500)"));
		Assert.Equal(6, Count(LifelineType.MoreTime));
	}
}
