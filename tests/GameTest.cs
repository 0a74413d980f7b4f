using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started through the start on a new phone, played the way a person does: taps and drags
/// at the places the screen shows, time passing, dialogs answered.
/// </summary>
public abstract class GameTest : IDisposable {
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "explorer11-" + Guid.NewGuid());
	protected Explorer11 game;

	protected GameTest() {
		Host.NewPhone();
		Launch();
	}

	public void Dispose() {
		Directory.Delete(saveFolder, true);
	}

	protected void Launch() {
		game = Host.Launch(saveFolder, 7);
		Wait(0.5f);
	}

	protected static void Wait(float seconds) {
		Engine.Run(seconds);
	}

	protected static List<FSeen> Seen(string name) {
		return Futile.Seen().FindAll(item => item.name == name || item.name == "\"" + name + "\"");
	}

	protected static bool Shows(string name) {
		return Seen(name).Count > 0;
	}

	/// <summary>Taps the last-drawn thing of that name or text.</summary>
	protected static void Tap(string name) {
		List<FSeen> items = Seen(name);
		Assert.True(items.Count > 0, name + " is not on the screen:\n" + Futile.Printout() + string.Join("\n", Phone.said));
		Host.Tap(items[items.Count - 1].x, items[items.Count - 1].y);
	}

	protected static string LastDialog {
		get { return Phone.dialogs.Count > 0 ? Phone.dialogs[Phone.dialogs.Count - 1].title : null; }
	}

	protected static int Saved(string key) {
		return CryptoPlayerPrefs.GetInt(key);
	}

	protected static int Count(LifelineType type) {
		return Saved(LifelineButton.LifelineTypeName(type) + "COUNT");
	}

	/// <summary>From the menu to the level start screen.</summary>
	protected static void OpenLevelStart() {
		Tap("Play");
		Wait(2);
	}

	/// <summary>From the level start screen into a level, through the countdown, until the tiles take touches.</summary>
	protected static void StartLevel() {
		Host.Tap(0, 0);
		Wait(4);
	}

	/// <summary>The tiles on the screen, by name.</summary>
	protected static List<FSeen> Tiles() {
		return Futile.Seen().FindAll(item => item.name.StartsWith("pic"));
	}

	/// <summary>Drags each tile onto its own cell until the picture is whole.</summary>
	protected static void Solve() {
		List<FSeen> tiles = Tiles();
		float[] columns = tiles.Select(tile => (float)Math.Round(tile.x)).Distinct().OrderBy(x => x).ToArray();
		float[] rows = tiles.Select(tile => (float)Math.Round(tile.y)).Distinct().OrderByDescending(y => y).ToArray();
		foreach (FSeen home in tiles.OrderBy(tile => tile.name)) {
			string[] cell = home.name.Split('_');
			FSeen tile = Tiles().Find(item => item.name == home.name);
			float x = columns[int.Parse(cell[2])];
			float y = rows[int.Parse(cell[1])];
			if (Math.Round(tile.x) != x || Math.Round(tile.y) != y) {
				Host.Drag(tile.x, tile.y, x, y);
				Wait(0.5f);
			}
		}
	}
}
