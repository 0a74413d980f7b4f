// The start: one short example doing the host's part, which Unity plays on a phone. It creates
// Explorer11 with inspector values chosen here, as no scene is in the repository, calls it as the
// engine does, takes a person's typed input, running frames only while a tap, drag, wait or back
// runs, and prints the screen and what the stand-ins are asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Host {
	public const int SCREEN_WIDTH = 1024;
	public const int SCREEN_HEIGHT = 768;

	static readonly HashSet<string> _printed = new HashSet<string> { "billing", "ads", "page", "share", "notification", "dialog", "screenshot", "app" };

	/// <summary>A new phone: the internet on, no other app installed, a new store account and ad network.</summary>
	public static void NewPhone() {
		Phone.Reset();
		AdNetwork.Reset();
		SA_Singleton<AndroidInAppPurchaseManager>.Reset();
	}

	/// <summary>Starts the game as the engine does; its progress is saved in saveFolder.</summary>
	public static Explorer11 Launch(string saveFolder, int seed) {
		Engine.Reset(saveFolder, SCREEN_WIDTH, SCREEN_HEIGHT, seed);
		// A new run of the app: the dialogs of an earlier one are gone.
		Phone.dialogs.Clear();

		Explorer11 game = new Explorer11();
		// The sounds are missing: each is a blank clip named after its field.
		foreach (FieldInfo field in typeof(Explorer11).GetFields()) {
			if (field.FieldType == typeof(AudioClip)) {
				field.SetValue(game, new AudioClip(field.Name));
			}
		}
		game.totalLevels = 300;
		game.levelsBeforeInterstitials = 5;
		game.minutesBetweenIncentivizedDecline = 30;
		game.minutesBetweenShares = 60;
		game.levelsBeforeDailyBonus = 3;
		// Rowboat, tugboat, freighter, ocean liner and unlimited: More Time-Reveal One-Sneak Peek-Skip Level.
		game.iapLifelineQuantities = "5-3-2-1,12-8-5-3,30-20-12-8,75-50-30-20,999-999-999-999";
		game.freeLifelineTitleColor = Color.black;
		game.freeLifelineDescriptionColor = Color.gray;
		game.freeLifelinePriceColor = new Color(196.0f / 255.0f, 10.0f / 255.0f, 59.0f / 255.0f, 1.0f);
		game.levelsBeforeKingsCourt = 10;
		game.hoursBeforeDailyBonus = 24;
		game.dailyBonusRewardCount = 1;
		game.dailyBonusRewardItemName = "\"More Time\" lifeline";
		game.kcRewardedItemText = "\"Reveal One\" lifeline";
		game.backgroundVolume = 0.6f;

		Engine.Add(game);
		return game;
	}

	/// <summary>A touch at a point of the printed screen (stage coordinates: the centre is 0, 0, y up).</summary>
	public static void Touch(TouchPhase phase, float x, float y) {
		Engine.Touch(phase, x + SCREEN_WIDTH / 2.0f, y + SCREEN_HEIGHT / 2.0f);
		Engine.Frame(1 / 30f);
	}

	public static void Tap(float x, float y) {
		Touch(TouchPhase.Began, x, y);
		Touch(TouchPhase.Ended, x, y);
	}

	public static void Drag(float fromX, float fromY, float toX, float toY) {
		Touch(TouchPhase.Began, fromX, fromY);
		for (int step = 1; step <= 5; step++) {
			Touch(TouchPhase.Moved, fromX + (toX - fromX) * step / 5, fromY + (toY - fromY) * step / 5);
		}
		Touch(TouchPhase.Ended, toX, toY);
	}

	/// <summary>Runs one typed line; false once the person or the app has ended it.</summary>
	public static bool Do(string line) {
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		float[] numbers = new float[words.Length];
		bool isNumbers = true;
		for (int i = 1; i < words.Length; i++) {
			isNumbers &= float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]);
		}
		int needed = words[0] == "drag" ? 4 : words[0] == "tap" ? 2 : words[0] == "wait" || words[0] == "install" ? 1 : 0;
		if (words.Length <= needed || (needed > 1 || words[0] == "wait") && !isNumbers) {
			words[0] = "help";
		}
		switch (words[0]) {
		case "tap":
			Tap(numbers[1], numbers[2]);
			break;
		case "drag":
			Drag(numbers[1], numbers[2], numbers[3], numbers[4]);
			break;
		case "wait":
			Engine.Run(numbers[1]);
			break;
		case "back":
			Engine.PressBack();
			Engine.Frame(1 / 30f);
			break;
		case "leave":
			Engine.SetPaused(true);
			break;
		case "return":
			Engine.SetPaused(false);
			break;
		case "ok":
		case "yes":
			Phone.Answer(0);
			break;
		case "no":
			Phone.Answer(1);
			break;
		case "notification":
			Phone.OpenNotification();
			break;
		case "install":
			Phone.installedApps.Add(words[1]);
			break;
		case "screen":
			Console.Write(Futile.Printout());
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("tap X Y | drag X1 Y1 X2 Y2 | wait SECONDS | back | leave | return | ok | yes | no | notification | install PACKAGE | screen | quit");
			break;
		}
		return !Engine.hasQuit;
	}

	/// <summary>dotnet run --project start -- [save folder] [random seed]</summary>
	static void Main(string[] args) {
		NewPhone();
		Phone.Said += delegate (string kind, string text) {
			if (_printed.Contains(kind)) {
				Console.WriteLine("[" + kind + "] " + text);
			}
		};
		Launch(args.Length > 0 ? args[0] : "save", args.Length > 1 ? int.Parse(args[1]) : Environment.TickCount);
		Engine.Run(0.5f);
		Console.Write(Futile.Printout());
		string line;
		while ((line = Console.ReadLine()) != null && Do(line)) {
		}
	}
}
