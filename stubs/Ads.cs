// A plain stand-in for the ad network, not a real one: it records the banner, the interstitials and
// the rewarded videos it is asked for. A video ends a few seconds later, finished unless a test
// asks for it to end unfinished.
using System;
using UnityEngine;

public static class AdNetwork {
	const float _VIDEO_SECONDS = 5.0f;

	public static bool isBannerShowing;
	public static bool nextVideoCompleted = true;

	public static void Reset() {
		isBannerShowing = false;
		nextVideoCompleted = true;
	}

	internal static void ShowBanner() {
		if (!isBannerShowing) {
			isBannerShowing = true;
			Phone.Record("ads", "banner shown");
		}
	}

	internal static void HideBanner() {
		if (isBannerShowing) {
			isBannerShowing = false;
			Phone.Record("ads", "banner hidden");
		}
	}

	internal static void ShowInterstitial() {
		Phone.Record("ads", "interstitial shown");
	}

	internal static void ShowVideo(Action<bool> ended) {
		Phone.Record("ads", "rewarded video playing");
		Engine.After(_VIDEO_SECONDS, delegate {
			bool completed = nextVideoCompleted;
			nextVideoCompleted = true;
			Phone.Record("ads", "rewarded video " + (completed ? "finished" : "closed unfinished"));
			ended(completed);
		});
	}
}
