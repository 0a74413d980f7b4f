// A small working replacement for CandyBase, the "Candy" framework's app core, written here from the
// game's calls; it is not the maker's code. It creates nothing of the game: it sets up Futile, the
// store, the ads and the cross-promotion, and calls the callbacks the game overrides when they are
// due. Billing, ads, analytics, pages, notifications and dialogs go to the plain stand-ins
// (AndroidInAppPurchaseManager, AdNetwork, Phone).
using System;
using System.Collections.Generic;
using UnityEngine;

public class CandyBase : MonoBehaviour {
	internal const string FONT_NAME = "CandyFont";

	public static CandyBase instance;
	public static CandyExternal OPEN_EXTERNAL;
	public static bool isBillingAvailable;

	public AudioClip dcOpenButtonSound;
	public AudioClip dcRewardSound;
	public AudioClip dcCloseButtonSound;
	public AudioClip backgroundMusic;
	public float backgroundVolume = 1.0f;

	public int dailyBonusRewardCount;
	public string dailyBonusRewardItemName;
	public int hoursBeforeDailyBonus;
	public bool isDailyBonusActive;
	public bool isDailyBonusChecked;
	public int levelsBeforeKingsCourt;
	public string kcRewardedItemText;
	public bool willShowAd;

	public CandyScene currentScene;
	public CandyPopup currentPopup;
	public CandySemaphore semaphore;
	public event Action<bool, bool> SignalIncentivizedAdWatched;

	protected string bundleID;
	protected string[] iapSkus;
	protected List<CandyScene> exitOnlyScenes = new List<CandyScene>();

	bool _hadInternet;
	bool _isRatingAway;

	#region Unity messages
	public virtual void Awake() {
		instance = this;
		// Nothing saved yet: this is the app's first start.
		if (!CryptoPlayerPrefs.HasKey("candyPrefsInited")) {
			InitPrefs();
		}
	}

	public virtual void Start() {
		Futile.Init(Screen.width, Screen.height);
		Futile.atlasManager.LoadFont(FONT_NAME, "candy_font_48", "Atlas/candy_font_48", 0, 0);
		InitStore();
		semaphore = CandySemaphore.Served();
		_hadInternet = IsInternetAvailable();
		Phone.NotificationOpened += ActOnOpenedAction;
		if (backgroundMusic != null) {
			CandySoundManager.PlayMusic(backgroundMusic.name, backgroundVolume);
		}
	}

	public virtual void Update() {
		AndroidBackButton();
		if (!_hadInternet && IsInternetAvailable()) {
			_hadInternet = true;
			InitDCButtonForBar();
		}
	}

	void OnApplicationPause(bool paused) {
		if (paused) {
			ExitingApp();
			if (IsEligibleForNotifications()) {
				NotificationString();
			}
			return;
		}

		Phone.notifications.Clear();
		CandyExternal external = OPEN_EXTERNAL;
		if (external == CandyExternal.LIKE_US || external == CandyExternal.LIKE_APPS || external == CandyExternal.FOLLOW_US) {
			LikeReturn();
		}
		else if (external == CandyExternal.LIFELINE_SHARE) {
			ReceivedShareResultAction();
		}
		OPEN_EXTERNAL = CandyExternal.NONE;

		if (_isRatingAway) {
			_isRatingAway = false;
			CryptoPlayerPrefs.SetInt("hasLeftReview", 1);
			CryptoPlayerPrefs.Save();
			RatePloy();
		}
		semaphore.kingsCourt.CheckActiveKing();
	}

	void OnApplicationQuit() {
		ExitingApp();
	}

	void OnDestroy() {
		AndroidInAppPurchaseManager billing = SA_Singleton<AndroidInAppPurchaseManager>.instance;
		billing.ActionProductPurchased -= HandlePurchased;
		billing.ActionProductConsumed -= ConsumedSku;
		Phone.NotificationOpened -= ActOnOpenedAction;
		instance = null;
		OPEN_EXTERNAL = CandyExternal.NONE;
		isBillingAvailable = false;
		CandySoundManager.Reset();
	}
	#endregion

	#region Framework services
	public static bool IsInternetAvailable() {
		return Phone.internet;
	}

	public static void LogFlurryEvent(string eventName) {
		Phone.Record("analytics", eventName);
	}

	public static void DebugLog(string message) {
		Debug.Log(message);
	}

	/// <summary>
	/// Asks for a rating; on yes the store page opens, and coming back from it counts as rated.
	/// Its one call passes (true, false); what the two values chose is not known here.
	/// </summary>
	public static void RateApp(bool arg1, bool arg2, string title, string message) {
		CandyNativeConfirmDialog dialog = new CandyNativeConfirmDialog(title, message.Replace("AUTO_CHOOSE_STORE_NAME", "Google Play Store"), "Rate", "Not now");
		dialog.ConfirmResponse += delegate (bool confirmed) {
			if (confirmed) {
				instance._isRatingAway = true;
				Phone.OpenPage("market://details?id=" + instance.bundleID);
			}
		};
		dialog.Show();
	}

	public static void OpenFacebook(string pageId) {
		Phone.OpenPage("fb://page/" + pageId);
	}

	public static void OpenTwitter(string userName) {
		Phone.OpenPage("twitter://user?screen_name=" + userName);
	}

	/// <summary>Runs onComplete once that many seconds of frames have passed.</summary>
	public static void GameWait(float seconds, FContainer target, Action<AbstractGoTween> onComplete) {
		Go.to(target, 0.0f, new GoTweenConfig().setDelay(seconds).onComplete(onComplete));
	}

	public static bool CheckAppIsPresent(string packageName) {
		return Phone.installedApps.Contains(packageName);
	}
	#endregion

	#region Store and ads
	public void InitStore() {
		AndroidInAppPurchaseManager billing = SA_Singleton<AndroidInAppPurchaseManager>.instance;
		billing.ActionProductPurchased -= HandlePurchased;
		billing.ActionProductPurchased += HandlePurchased;
		billing.ActionProductConsumed -= ConsumedSku;
		billing.ActionProductConsumed += ConsumedSku;
		isBillingAvailable = billing.connect(iapSkus);
		if (isBillingAvailable) {
			RetrievedSkus();
		}
	}

	void HandlePurchased(GooglePurchaseTemplate purchase) {
		PurchasedSku(purchase, null);
	}

	public Dictionary<string, string> DetailsForProduct(string sku) {
		return SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(sku);
	}

	public bool IsItemPurchased(string sku) {
		return SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(sku);
	}

	public void PurchaseItem(string sku) {
		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(sku);
	}

	/// <summary>No banner once the ads have been paid away ("noAds").</summary>
	public void ShowBanner() {
		if (CryptoPlayerPrefs.GetInt("noAds") != 1) {
			AdNetwork.ShowBanner();
		}
	}

	public void HideBanner() {
		AdNetwork.HideBanner();
	}

	public bool IsInterstitialAdAvailable() {
		return IsInternetAvailable();
	}

	public void ShowInterstitialAd() {
		AdNetwork.ShowInterstitial();
	}

	/// <summary>Every call passes true; what the value chose is not known here.</summary>
	public bool IsVideoAdAvailable(bool arg) {
		return IsInternetAvailable();
	}

	public void ShowVideoAd(bool arg) {
		AdNetwork.ShowVideo(delegate (bool completed) {
			if (SignalIncentivizedAdWatched != null) {
				SignalIncentivizedAdWatched(completed, false);
			}
		});
	}
	#endregion

	/// <summary>Schedules a local notification for when the person is away; its action names it.</summary>
	protected string SetNotification(string action, string title, string message, string sound, bool repeats) {
		Phone.Schedule(action, title, message);
		return action;
	}

	#region Callbacks the game overrides
	protected virtual void InitPrefs() {
		CryptoPlayerPrefs.SetInt("candyPrefsInited", 1);
	}

	protected virtual void ExitingApp() {
	}

	/// <summary>The back key: an open popup closes; on an exit-only scene the app is left.</summary>
	protected virtual void AndroidBackButton() {
		if (!Input.GetKeyDown(KeyCode.Escape)) {
			return;
		}
		if (currentPopup != null) {
			currentPopup.Close();
		}
		else if (exitOnlyScenes.Contains(currentScene)) {
			Application.Quit();
		}
	}

	public virtual void PurchasedSku(GooglePurchaseTemplate purchase, AmazonReceipt receipt) {
	}

	public virtual void ConsumedSku(string sku) {
	}

	public virtual void RetrievedSkus() {
	}

	public virtual void LikeReturn() {
	}

	public virtual void ReceivedShareResultAction() {
	}

	public virtual void RatePloy() {
	}

	public virtual void KCApplyReward(int rewardCount) {
	}

	public virtual string StringForRewardCount(int rewardCount) {
		return rewardCount + " " + kcRewardedItemText;
	}

	public virtual bool ReadyToShowKing() {
		return true;
	}

	public virtual void InitDCButtonForBar() {
	}

	public virtual bool IsEligibleForNotifications() {
		return false;
	}

	public virtual string NotificationString() {
		return null;
	}

	public virtual void ActOnOpenedAction(string action) {
	}
	#endregion
}
