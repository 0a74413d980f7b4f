// The maker's cross-promotion, not the maker's code: CandySemaphore.Served is a plain stand-in for
// what the maker's server sends (the free-offer threshold, one Kings Court app, the Diamond Club's
// items); the Kings Court and the Diamond Club scene are a small replacement of the framework's,
// written here from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CandySemaphore {
	public bool isInited;
	public int magicThreshold;
	public CandyKingsCourt kingsCourt = new CandyKingsCourt();
	public List<object> dcItems;

	/// <summary>What the server answers; nothing reaches it without the internet.</summary>
	internal static CandySemaphore Served() {
		CandySemaphore semaphore = new CandySemaphore();
		if (Phone.internet) {
			semaphore.isInited = true;
			semaphore.magicThreshold = 100;
			semaphore.kingsCourt.apps.Add(new CandyKingsCourtApp(semaphore.kingsCourt, "com.example.wordcastle", "Word Castle", "KC_wordCastle", 3));
			semaphore.dcItems = new List<object> { "Word Castle", "Pic Pairs", "Daily Jigsaw" };
		}
		return semaphore;
	}
}

/// <summary>Offers the person another app; once it is installed, the game pays its reward.</summary>
public class CandyKingsCourt {
	internal List<CandyKingsCourtApp> apps = new List<CandyKingsCourtApp>();
	internal CandyKingsCourtApp activeKing;

	public bool hasActiveKing { get { return activeKing != null; } }

	/// <summary>The first app not on the phone yet, while the game is ready for the court; else null.</summary>
	public CandyKingsCourtApp GetAppToShow() {
		if (!CandyBase.instance.ReadyToShowKing()) {
			return null;
		}
		return apps.Find(app => !CandyBase.CheckAppIsPresent(app.packageName));
	}

	/// <summary>Its one caller passes the player's Reveal One count; the offer does not need it.</summary>
	public void ShowActiveCourtisanAlert(int arg) {
		CandyKingsCourtApp app = GetAppToShow();
		if (app != null) {
			app.ShowAlert(false);
		}
	}

	/// <summary>Back in the app: a king that is now installed pays once and steps down.</summary>
	internal void CheckActiveKing() {
		if (activeKing != null && CandyBase.CheckAppIsPresent(activeKing.packageName)) {
			int rewardCount = activeKing.rewardCount;
			activeKing = null;
			CandyBase.instance.KCApplyReward(rewardCount);
		}
	}
}

public class CandyKingsCourtApp {
	public string packageName;
	public string title;
	public string buttonImageName;
	public int rewardCount;

	CandyKingsCourt _court;

	internal CandyKingsCourtApp(CandyKingsCourt court, string packageName, string title, string buttonImageName, int rewardCount) {
		_court = court;
		this.packageName = packageName;
		this.title = title;
		this.buttonImageName = buttonImageName;
		this.rewardCount = rewardCount;
	}

	/// <summary>Asks; on yes its store page opens and, while it is not on the phone, it is the active king. Its caller passes false, whose meaning is not known here.</summary>
	public void ShowAlert(bool arg) {
		CandyNativeConfirmDialog dialog = new CandyNativeConfirmDialog("Free Lifelines", "Download " + title + " for free and get " + CandyBase.instance.StringForRewardCount(rewardCount) + "!", "Download", "No thanks");
		dialog.ConfirmResponse += delegate (bool confirmed) {
			if (confirmed) {
				if (!CandyBase.CheckAppIsPresent(packageName)) {
					_court.activeKing = this;
				}
				Phone.OpenPage("market://details?id=" + packageName);
			}
		};
		dialog.Show();
	}
}

/// <summary>A cover scene listing the Diamond Club's items, with a close button.</summary>
public class CandyDiamondClubScene : CandyScene {
	public static CandyDiamondClubScene instance;

	public List<object> dcItems;
	public event Action SignalDiamondClubSlideInStarted;
	public event Action SignalDiamondClubSlideInCompleted;
	public event Action SignalDiamondClubSlideOutStarted;
	public event Action SignalDiamondClubSlideOutCompleted;

	public CandyDiamondClubScene() : base(true, false) {
		instance = this;
		dcItems = CandyBase.instance.semaphore.dcItems;

		FSprite background = new FSprite("cc-background");
		background.width = Futile.screen.width;
		background.height = Futile.screen.height;
		AddChild(background);

		FLabel title = new FLabel(CandyBase.FONT_NAME, "Diamond Club");
		title.y = Futile.screen.halfHeight - 60.0f;
		AddChild(title);

		float itemY = title.y - 80.0f;
		foreach (object item in dcItems ?? new List<object>()) {
			FLabel itemLabel = new FLabel(CandyBase.FONT_NAME, item.ToString());
			itemLabel.scale = 0.75f;
			itemLabel.y = itemY;
			AddChild(itemLabel);
			itemY -= 60.0f;
		}

		CandySliceButton closeButton = new CandySliceButton("cc-btnClose", 90.0f, 47.0f, 23.5f, 17.5f, 23.5f, 17.5f, CandyBase.instance.dcCloseButtonSound.name);
		closeButton.SetLabel(CandyBase.FONT_NAME, "X", 0.0f, 0.0f, 1.0f, 0.0f);
		closeButton.x = closeButton.width / 2.0f - Futile.screen.halfWidth + 14.0f;
		closeButton.y = title.y;
		closeButton.SignalRelease += delegate (CandySliceButton button) {
			SlideOut(CandySlideDirection.Down, 0.6f);
		};
		AddChild(closeButton);
	}

	public override void HandleSlideInStarted(AbstractGoTween abt) {
		base.HandleSlideInStarted(abt);
		Raise(SignalDiamondClubSlideInStarted);
	}

	public override void HandleSlideInCompleted(AbstractGoTween abt) {
		base.HandleSlideInCompleted(abt);
		Raise(SignalDiamondClubSlideInCompleted);
	}

	public override void HandleSlideOutStarted(AbstractGoTween abt) {
		base.HandleSlideOutStarted(abt);
		Raise(SignalDiamondClubSlideOutStarted);
	}

	public override void HandleSlideOutCompleted(AbstractGoTween abt) {
		base.HandleSlideOutCompleted(abt);
		Raise(SignalDiamondClubSlideOutCompleted);
	}

	static void Raise(Action signal) {
		if (signal != null) {
			signal();
		}
	}
}
