/*
 * Checks the defaults saved on first launch and that a later launch keeps them. Also checks that
 * the save file hides names and values, and that entries tampered with by hand read as never set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class StartTests : GameTest {
	[Fact]
	public void FirstStartSavesLevelOneAndTheStartingCountsAndALaterStartKeepsThem() {
		Assert.Equal(1, Saved("levelCurrent"));
		Assert.Equal(0, Saved("scoreCurrent"));
		// The starting counts are 6 More Time, 4 Reveal One, 4 Sneak Peek and 1 Skip Level.
		Assert.Equal(new[] { 6, 4, 4, 1 }, new[] { Count(LifelineType.MoreTime), Count(LifelineType.RevealOne), Count(LifelineType.SneakPeek), Count(LifelineType.SkipLevel) });
		Assert.True(Shows("Level 1") && Shows("Play"));

		CryptoPlayerPrefs.SetInt("levelCurrent", 4);
		CryptoPlayerPrefs.SetInt("scoreCurrent", 2500);
		CryptoPlayerPrefs.Save();
		Launch();
		Assert.True(Shows("Level 4 (2500)"));
		// A later launch keeps the saved count and does not refill it.
		Assert.Equal(6, Count(LifelineType.MoreTime));
	}

	[Fact]
	public void TheSaveKeepsItsNamesAndValuesFromAReaderAndAnEntryChangedByHandReadsAsNeverSet() {
		CryptoPlayerPrefs.SetInt("levelCurrent", 4);
		CryptoPlayerPrefs.Save();
		string file = Path.Combine(saveFolder, "PlayerPrefs.json");
		Dictionary<string, string> saved = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
		// No key or value reads as plain text: not the level names, not the COUNT suffixes, not
		// the stored 4.
		Assert.DoesNotContain(saved, entry => entry.Key.Contains("level") || entry.Key.Contains("COUNT") || entry.Value == "4");

		foreach (string name in saved.Keys.ToList()) {
			byte[] bytes = Convert.FromBase64String(saved[name]);
			// Flipping the last bit of each base64 value damages every entry. With the plain
			// "noAds" also unreadable, the game starts at level 1 and still shows the banner.
			bytes[bytes.Length - 1] ^= 1;
			saved[name] = Convert.ToBase64String(bytes);
		}
		saved["noAds"] = "1";
		File.WriteAllText(file, JsonSerializer.Serialize(saved));
		Host.NewPhone();
		Launch();
		Assert.True(Shows("Level 1"));
		Assert.True(AdNetwork.isBannerShowing);
	}
}
