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

	/// <summary>A new run with progress saved at that level, and today's daily bonus already offered.</summary>
	protected void LaunchAtLevel(int level, int highestBeaten = 0) {
		CryptoPlayerPrefs.SetInt("levelCurrent", level);
		CryptoPlayerPrefs.SetInt("levelHighestBeaten", highestBeaten);
		CryptoPlayerPrefs.SetLong("candyStoreLastOfferTimeStamp", DateTime.Now.ToFileTimeUtc());
		CryptoPlayerPrefs.Save();
		Launch();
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

	/// <summary>The store button in the top bar: the store slides in with the free lifelines popup over it.</summary>
	protected static void OpenStore() {
		Tap("Store");
		Wait(1);
		Assert.True(Shows("Free Lifelines"));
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

	/// <summary>Where each tile is drawn, in the order of their names.</summary>
	protected static string Layout() {
		return string.Join(",", Tiles().OrderBy(tile => tile.name).Select(tile => tile.x + ":" + tile.y));
	}

	/// <summary>The centres of the grid's columns, left to right, and of its rows, top to bottom.</summary>
	static void Grid(List<FSeen> tiles, out List<double> columns, out List<double> rows) {
		columns = tiles.Select(tile => Math.Round(tile.x)).Distinct().OrderBy(x => x).ToList();
		rows = tiles.Select(tile => Math.Round(tile.y)).Distinct().OrderByDescending(y => y).ToList();
	}

	/// <summary>The cell each tile stands in ("_row_column"), by tile name, read from where the tiles are drawn.</summary>
	protected static Dictionary<string, string> Cells() {
		List<double> columns, rows;
		Grid(Tiles(), out columns, out rows);
		return Tiles().ToDictionary(tile => tile.name, tile => "_" + rows.IndexOf(Math.Round(tile.y)) + "_" + columns.IndexOf(Math.Round(tile.x)));
	}

	protected static int CorrectTiles() {
		return Cells().Count(cell => cell.Key.EndsWith(cell.Value));
	}

	/// <summary>The level's points, as the top bar counts them down.</summary>
	protected static int Points() {
		return int.Parse(Futile.Seen().Last(item => item.kind == "label" && item.y > 330 && item.x < -300).name.Trim('"'));
	}

	/// <summary>Drags each tile onto its own cell until the picture is whole.</summary>
	protected static void Solve() {
		List<double> columns, rows;
		Grid(Tiles(), out columns, out rows);
		foreach (string name in Tiles().Select(tile => tile.name).OrderBy(name => name)) {
			string[] cell = name.Split('_');
			FSeen tile = Tiles().Find(item => item.name == name);
			double x = columns[int.Parse(cell[2])];
			double y = rows[int.Parse(cell[1])];
			if (Math.Round(tile.x) != x || Math.Round(tile.y) != y) {
				Host.Drag(tile.x, tile.y, (float)x, (float)y);
				Wait(0.5f);
			}
		}
	}
}
