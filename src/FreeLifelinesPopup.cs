/*
 * Builds a popup that offers free lifelines in return for rating, sharing, following, liking
 * pages, downloading a promoted app or watching a video ad. Each Open calls RefreshView, which
 * clears every offer button and picks a fresh random set. It skips social actions already recorded
 * in the "freeLifelineLikes" bit mask, and it only lets the popup open when at least one social or
 * video offer was added. Tap handlers record analytics and, for the like and follow actions, set
 * their bit before leaving the app. The video reward arrives later through an ad-watched signal
 * that FreeAdWatched handles once and then unsubscribes from.
 */
using System.IO;
using UnityEngine;

public class FreeLifelinesPopup : CandyPopup
{
#region Constants
	
	/// <summary>
	/// Bit flags kept in the persisted "freeLifelineLikes" mask; the values 1, 2 and 4 do not
	/// overlap, so together they sum to 7.
	/// </summary>
	const byte _likeUsByte = 1;
	const byte _followUsByte = 2;
	const byte _likeOurAppsByte = 4;
	
#endregion  // Constants
	
#region Variables

	CandyPopupItemButton	_rateButton;
	CandyPopupItemButton	_shareButton;
	CandyPopupItemButton	_likeUsFbButton;
	CandyPopupItemButton	_likeOurAppsFbButton;
	CandyPopupItemButton	_followUsTwitterButton;
	CandyPopupItemButton	_watchVideoButton;
	CandyPopupItemButton	_gPlusButton;
	CandyPopupItemButton	_kcButton;
	/// <summary>
	/// When true, sharing sends the stored in-game Screenshot.png with the default text, instead of
	/// a rotating marketing image and message.
	/// </summary>
	public bool inGameScreenshot = false;
	
#endregion  // Variables

#region Methods
	
	public FreeLifelinesPopup() : base("Free Lifelines", "Elegance72_store", 1.4f, 1.4f, 360f, 360f, true, false)
	{
        // Every offer button uses the same back image, "FREE!" price label, shared colours and
        // click sound from the Explorer11 instance; its description reads like "3 x <lifeline type
        // name>", built from the configured count and type.
        _rateButton = new CandyPopupItemButton("STORE_panelButtonBack",
        	"STORE_panelButtonRate",
        	null,
        	null,
        	"Rate Us 5 Stars",
        	((Explorer11)CandyBase.instance).lifelineCountForRate.ToString() + " x " + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForRate),
        	"FREE!",
        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
        	.69f);
        _rateButton.SignalRelease += HandleRateSignalRelease;
        
        _shareButton = new CandyPopupItemButton("STORE_panelButtonBack",
        	"STORE_panelButtonShare",
        	null,
        	null,
        	"Share the App",
        	((Explorer11)CandyBase.instance).lifelineCountForAppShare.ToString() + " x " + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForAppShare),
        	"FREE!",
        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
        	.69f);
        _shareButton.SignalRelease += HandleShareSignalRelease;
        
        _likeUsFbButton = new CandyPopupItemButton("STORE_panelButtonBack",
        	"STORE_panelButtonFacebook",
        	"STORE_panelButtonSeltabex",
        	null,
        	"Like Us!",
        	((Explorer11)CandyBase.instance).lifelineCountForLikeUs.ToString() + " x " + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForLikeUs),
        	"FREE!",
        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
        	.69f);
        _likeUsFbButton.SignalRelease += HandleLikeUsFacebookSignalRelease;
        
        _likeOurAppsFbButton = new CandyPopupItemButton("STORE_panelButtonBack",
        	"STORE_panelButtonFacebook",
        	"STORE_panelButtonWTP",
        	null,
        	"Like Our Apps!",
        	((Explorer11)CandyBase.instance).lifelineCountForLikeOurApps.ToString() + " x " + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForLikeOurApps),
        	"FREE!",
        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
        	.69f);
        _likeOurAppsFbButton.SignalRelease += HandleLikeOurAppsFacebookSignalRelease;
        
        _followUsTwitterButton = new CandyPopupItemButton("STORE_panelButtonBack",
        	"STORE_panelButtonTwitter",
        	null,
        	null,
        	"Follow Us!",
        	((Explorer11)CandyBase.instance).lifelineCountForFollowUs.ToString() + " x " + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForFollowUs),
        	"FREE!",
        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
        	.69f);
        _followUsTwitterButton.SignalRelease += HandleFollowUsTwitterSignalRelease;
        
        _watchVideoButton = new CandyPopupItemButton("STORE_panelButtonBack",
        	"STORE_panelButtonVideo",
        	null,
        	null,
        	"Watch Video",
        	((Explorer11)CandyBase.instance).lifelineCountForWatchVideo.ToString() + " x " + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForWatchVideo),
        	"FREE!",
        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
        	.69f);
        _watchVideoButton.SignalRelease += HandleWatchVideoSignalRelease;
        
        // This first set of buttons only lasts until Open, because RefreshView removes and
        // rebuilds the whole list.
        _panel.popupItemButtons.Add(_shareButton);
        _panel.popupItemButtons.Add(_followUsTwitterButton);
        _panel.popupItemButtons.Add(_likeOurAppsFbButton);
        _panel.popupItemButtons.Add(_watchVideoButton);
        
        _panel.LayoutPopupButtons();
	}
	
    public override void Open()
    {
        // The && chain short-circuits, so RefreshView rebuilds the panel only once the internet
        // and threshold checks pass; when it returns false the popup stays closed.
        if (CandyBase.IsInternetAvailable() && CandyBase.instance.semaphore.magicThreshold == 100 && RefreshView())
        {        
            base.Open();
        }
    }
    
    bool RefreshView()
    {
    	// Each button is first taken out of both the button list and the panel, so repeated
    	// refreshes never stack duplicates.
    	_panel.popupItemButtons.Remove(_rateButton);
    	_panel.RemoveChild(_rateButton);
    	
    	_panel.popupItemButtons.Remove(_shareButton);
    	_panel.RemoveChild(_shareButton);
    	
    	_panel.popupItemButtons.Remove(_likeOurAppsFbButton);
    	_panel.RemoveChild(_likeOurAppsFbButton);
    	
    	_panel.popupItemButtons.Remove(_likeUsFbButton);
    	_panel.RemoveChild(_likeUsFbButton);
    	
    	_panel.popupItemButtons.Remove(_followUsTwitterButton);
    	_panel.RemoveChild(_followUsTwitterButton);
    	
    	_panel.popupItemButtons.Remove(_watchVideoButton);
    	_panel.RemoveChild(_watchVideoButton);
    	
    	if (_kcButton != null)
    	{
	    	_panel.popupItemButtons.Remove(_kcButton);
	    	_panel.RemoveChild(_kcButton);
    	}
    	
    	// Unlike Open, this checks that the semaphore exists and is initialised before asking for
    	// a promoted app.
    	if (CandyBase.instance.semaphore != null &&
    		CandyBase.instance.semaphore.isInited == true &&
    		CandyBase.instance.semaphore.magicThreshold == 100)
    	{
    		CandyKingsCourtApp kcApp = CandyBase.instance.semaphore.kingsCourt.GetAppToShow();
    		if (kcApp != null)
    		{
    			// A new button is made on each refresh, and its handler captures this refresh's
    			// kcApp; adding it does not set addedOne, so this button alone never lets the
    			// popup open.
    			_kcButton = new CandyPopupItemButton(kcApp.buttonImageName,
		        	null,
		        	null,
		        	null,
		        	"Download App",
		        	CandyLabelWithShadow.LabelForThousands(kcApp.rewardCount) + " x " + LifelineButton.LifelineTypeName(LifelineType.RevealOne),
		        	"FREE!",
		        	((Explorer11)CandyBase.instance).freeLifelineTitleColor,
		        	((Explorer11)CandyBase.instance).freeLifelineDescriptionColor,
		        	((Explorer11)CandyBase.instance).freeLifelinePriceColor,
		        	((Explorer11)CandyBase.instance).freeLifelineButtonSound.name,
		        	1.02f,
		        	1.5f);
		        _kcButton.SignalRelease += (CandyPopupItemButton button) =>
		        {
		        	kcApp.ShowAlert(false);
		        };
		        _panel.popupItemButtons.Add(_kcButton);
    		}
    	}
    	
    	byte freeLifelineLikes = (byte)CryptoPlayerPrefs.GetInt("freeLifelineLikes");
    	// likesSum is 7, the mask with all three social actions done; a stored value of 7 means no
    	// like or follow offer is left.
    	byte likesSum = _likeUsByte + _followUsByte + _likeOurAppsByte;
    	bool canShowRate = CryptoPlayerPrefs.GetInt("hasLeftReview") != 1;
    	bool didShowRate = false;
    	bool didShowShare = false;
    	bool addedOne = false;
    	// The block is entered only if a social action is still open or sharing is enabled, so the
    	// pick loop below always has at least one slot it can accept and therefore ends.
    	if ((freeLifelineLikes & likesSum) != likesSum || ((Explorer11)CandyBase.instance).showShare)
    	{
			CandyPopupItemButton buttonOne = null;
			byte codeOne = 0;
			while (buttonOne == null)
			{
				// Random.Range with int arguments excludes 11, giving 1 to 10: like us gets 3
				// slots, follow 2, like our apps 3, rate 1 and share 1. A roll whose offer is
				// unavailable is simply rerolled.
				switch (Random.Range(1, 11))
				{
				case 1:
				case 2:
				case 3:
					if ((freeLifelineLikes & _likeUsByte) == 0)
					{
						buttonOne = _likeUsFbButton; 
						codeOne = _likeUsByte;
					}
					break;
				case 4:
				case 5:
					if ((freeLifelineLikes & _followUsByte) == 0)
					{
						buttonOne = _followUsTwitterButton;
						codeOne = _followUsByte;
					}
					break;
				case 6:
				case 7:
				case 8:
					if ((freeLifelineLikes & _likeOurAppsByte) == 0)
					{
						buttonOne = _likeOurAppsFbButton;
						codeOne = _likeOurAppsByte;
					}
					break;
				case 9:
					if (canShowRate == true)
					{
						buttonOne = _rateButton;
						didShowRate = true;
					}
					break;
				case 10:
					if (((Explorer11)CandyBase.instance).showShare == true)
					{
						buttonOne = _shareButton;
						didShowShare = true;
					}
					break;
				}
			}
			_panel.popupItemButtons.Add(buttonOne);
			addedOne = true;
			
    		// This condition is true exactly when some offer other than buttonOne is still
    		// available. For example, with the mask at 3 and buttonOne set to like-our-apps (4),
    		// 3|4 gives 7, so a second button is added only if rating or sharing is still
    		// possible.
    		if (((freeLifelineLikes | codeOne) & likesSum) != likesSum ||
    			(((Explorer11)CandyBase.instance).showShare == true && didShowShare == false) ||
    			(canShowRate == true && didShowRate == false))
    		{
				CandyPopupItemButton buttonTwo = null;
				while (buttonTwo == null)
				{
					switch (Random.Range(1, 11))
					{
					case 1:
					case 2:
					case 3:
						// The check against codeOne keeps the same social button from being picked
						// twice. The rate and share cases use didShowRate and didShowShare for the
						// same purpose.
						if ((freeLifelineLikes & _likeUsByte) == 0 && codeOne != _likeUsByte)
						{
							buttonTwo = _likeUsFbButton; 
						}
						break;
					case 4:
					case 5:
						if ((freeLifelineLikes & _followUsByte) == 0 && codeOne != _followUsByte)
						{
							buttonTwo = _followUsTwitterButton;
						}
						break;
					case 6:
					case 7:
					case 8:
						if ((freeLifelineLikes & _likeOurAppsByte) == 0 && codeOne != _likeOurAppsByte)
						{
							buttonTwo = _likeOurAppsFbButton;
						}
						break;
					case 9:
						if (canShowRate == true && didShowRate == false)
						{
							buttonTwo = _rateButton;
						}
						break;
					case 10:
						if (((Explorer11)CandyBase.instance).showShare == true && didShowShare == false)
						{
							buttonTwo = _shareButton;
						}
						break;
					}
				}
				_panel.popupItemButtons.Add(buttonTwo);
    		}
    	}

		// The video offer is independent of the social picks, so the popup can open with only this
		// button.
		if (CandyBase.instance.IsVideoAdAvailable(true) == true)
		{
			_panel.popupItemButtons.Add(_watchVideoButton);
			addedOne = true;
		}
		
    	_panel.LayoutPopupButtons();
    	return addedOne;
    }
    
    void HandleRateSignalRelease(CandyPopupItemButton button)
    {
    	CandyBase.LogFlurryEvent("Magic - Review (Free)");
    	// Asks the player to rate the app. The rate button stays offered while "hasLeftReview" is
    	// not 1.
    	CandyBase.RateApp(true, false, "Feedback", "Do you mind taking a moment to rate us on the AUTO_CHOOSE_STORE_NAME? Your feedback and support help keep the updates coming!");
    }
    
    void HandleShareSignalRelease(CandyPopupItemButton button)
    {
    	CandyBase.LogFlurryEvent("Magic - Share App (Free)");
		CandyBase.OPEN_EXTERNAL = CandyExternal.LIFELINE_SHARE;
    	string shareUrl = "http://link.example/share1";
    	// The range is 1 to 3; a roll of 3 matches no case and keeps the first link.
    	switch (Random.Range(1, 4))
    	{
    	case 1:
    		shareUrl = "http://link.example/share2";
    		break;
    	case 2:
    		shareUrl = "http://link.example/share3";
    		break;
    	}
    	string hashtag = "#UnscrambleThePic";
    	string shareText = "Think you can unscramble this pic on " + hashtag + "!";
    	int levelCurrent = CryptoPlayerPrefs.GetInt("levelCurrent");
    	// The counter is incremented before use, so it selects both the message and the image. For
    	// example, a stored value of 5 becomes 6: 6 % 4 = 2 picks the "new viral game" text, and 6
    	// % 3 + 1 = 1 picks marketing image 1.
    	int appShares = CryptoPlayerPrefs.GetInt("appShares") + 1;
    	if (inGameScreenshot == false)
    	{
	    	switch (appShares % 4)
	    	{
	    	case 0:
	    		shareText = "I can't get enough " + hashtag + "!";
	    		break;
	    	case 1:
	    		shareText = "OMG, did you try " + hashtag + " yet?";
	    		break;
	    	case 2:
	    		shareText = hashtag + " is the new viral game.";
	    		break;
	    	case 3:
	    		shareText = "OMG, I'm on Level " + levelCurrent + " of " + hashtag + "!";
	    		break;
	    	}
    	}
    	shareText = shareText + " Try it free on iOS, Android & Kindle: " + shareUrl;
    	// The share time and new count are saved before the native share call, so they are
    	// recorded even if the player cancels the share sheet.
    	CryptoPlayerPrefs.SetLong("lastUntargetedShare", System.DateTime.Now.ToFileTimeUtc());
    	CryptoPlayerPrefs.SetInt("appShares", appShares);
    	CryptoPlayerPrefs.Save();
		AndroidJavaClass androidPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidActivity = androidPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass androidUri = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject screenShotUri = null;
		if (inGameScreenshot == true)
		{
			screenShotUri = androidUri.CallStatic<AndroidJavaObject>(
				"parse",
				"file://" + Application.persistentDataPath + "/Screenshot.png");
		}
		else
		{
    		int marketingImageIndex = appShares % 3 + 1;
    		// Writes Shareshot.png first, so the Uri built next points at a file that already
    		// exists.
    		CompositeMarketingImageFor(levelCurrent, marketingImageIndex);
			screenShotUri = androidUri.CallStatic<AndroidJavaObject>(
				"parse",
				"file://" + Application.persistentDataPath + "/Shareshot.png");
		}
		string text = null;
		string activityTitle = "Share via";
		
		androidActivity.Call(
			"shareTextAndImage",
			text,
			shareText,
			screenShotUri,
			activityTitle);
    }
    
    void CompositeMarketingImageFor(int level, int marketingImageIndex)
	{
		// Loads one of the "tellFriendNStatic" textures from Resources and writes it out unchanged
		// as a PNG into persistent data, overwriting any earlier Shareshot.png.
		Texture2D loaded = Resources.Load("Marketing/tellFriend" + marketingImageIndex + "Static", typeof(Texture2D)) as Texture2D;
		loaded.Apply();
		File.WriteAllBytes(Application.persistentDataPath + "/Shareshot.png", loaded.EncodeToPNG());
	}
	
    void HandleLikeUsFacebookSignalRelease(CandyPopupItemButton button)
    {
    	CandyBase.LogFlurryEvent("Magic - Facebook Like Company (Free)");
		CandyBase.OPEN_EXTERNAL = CandyExternal.LIKE_US;
		// The bit is saved when the button is tapped, before the external page opens. The offer is
		// hidden on later refreshes whether or not the player actually likes the page.
		SaveFreeLifelineLikesFor(_likeUsByte);
    	CandyBase.OpenFacebook("000000000000001");
    }
    
    void HandleFollowUsTwitterSignalRelease(CandyPopupItemButton button)
    {
    	CandyBase.LogFlurryEvent("Magic - Twitter Follow (Free)");
		CandyBase.OPEN_EXTERNAL = CandyExternal.FOLLOW_US;
		SaveFreeLifelineLikesFor(_followUsByte);
    	CandyBase.OpenTwitter("examplestudio");
    }
    
    void HandleLikeOurAppsFacebookSignalRelease(CandyPopupItemButton button)
    {
    	CandyBase.LogFlurryEvent("Magic - Facebook Like App (Free)");
		CandyBase.OPEN_EXTERNAL = CandyExternal.LIKE_APPS;
		SaveFreeLifelineLikesFor(_likeOurAppsByte);
    	CandyBase.OpenFacebook("000000000000002");
    }
    
    /// <summary>
    /// ORs the flag into the stored mask and saves right away. Repeating a flag changes nothing;
    /// for example, a stored 1 ORed with 4 becomes 5.
    /// </summary>
    void SaveFreeLifelineLikesFor(int likeBinaryCode)
    {
    	int freeLifelineLikes = CryptoPlayerPrefs.GetInt("freeLifelineLikes");
    	freeLifelineLikes |= likeBinaryCode;
    	CryptoPlayerPrefs.SetInt("freeLifelineLikes", freeLifelineLikes);
    	CryptoPlayerPrefs.Save();
    }
    
    void HandleWatchVideoSignalRelease(CandyPopupItemButton button)
    {
		// Subscribes before showing the ad so the completion signal reaches FreeAdWatched, which
		// unsubscribes on its first call so each tap rewards at most once.
		CandyBase.instance.SignalIncentivizedAdWatched += FreeAdWatched;
        CandyBase.instance.willShowAd = true;
		CandyBase.instance.ShowVideoAd(true);
	}
	    
    void FreeAdWatched(bool completed, bool error)
    {
		CandyBase.DebugLog("************** Completed?: " + completed);
		CandyBase.DebugLog("************** Error?: " + error);
        CandyBase.instance.willShowAd = false;
		CandyBase.instance.SignalIncentivizedAdWatched -= FreeAdWatched;
		// Once no more video ads are available, the video button is taken off the panel that is
		// already open and the remaining buttons are laid out again.
		if (CandyBase.instance.IsVideoAdAvailable(true) == false)
		{
			_panel.popupItemButtons.Remove(_watchVideoButton);
			_panel.RemoveChild(_watchVideoButton);
			_panel.LayoutPopupButtons();
		}
		
		int lifelineCountForWatchVideo = ((Explorer11)CandyBase.instance).lifelineCountForWatchVideo;
		if (completed == true)
		{
			CandyBase.LogFlurryEvent("Magic - Video Watched (Free)");
    		CandySoundManager.PlaySound(((Explorer11)CandyBase.instance).lifelineSound.name, 1f);
    		LifelineType lifelineType = ((Explorer11)CandyBase.instance).lifelineTypeForWatchVideo;
    		((Explorer11)CandyBase.instance).gameScene.SaveLifeline(lifelineType, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineType) + "COUNT") + lifelineCountForWatchVideo);
    		((Explorer11)CandyBase.instance).storeScene.UpdateLifelineButtonCount(lifelineType);
    		((Explorer11)CandyBase.instance).gameScene.UpdateLifelineButtonCount(lifelineType);
	    	// Adds an "s" for any count other than 1, giving "1 ... lifeline" but "2 ...
	    	// lifelines".
	    	string pluralString = lifelineCountForWatchVideo == 1 ? string.Empty : "s";
			CandyNativeMessageDialog dialog = new CandyNativeMessageDialog(
				"Success",
				"You have claimed " + lifelineCountForWatchVideo + " \"" + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForWatchVideo) + "\" lifeline" + pluralString + "!",
				"Ok"
				);
			dialog.Show();
		}
		else if (error == false)
		{
	    	string pluralString = lifelineCountForWatchVideo == 1 ? string.Empty : "s";
			CandyNativeMessageDialog dialog = new CandyNativeMessageDialog(
				"Full Video",
				"Watch the full video next time to claim " + lifelineCountForWatchVideo + " \"" + LifelineButton.LifelineTypeName(((Explorer11)CandyBase.instance).lifelineTypeForWatchVideo) + "\" lifeline" + pluralString + "!",
				"Ok"
				);
			dialog.Show();
		}
    }
    
    void HandleGooglePlusSignalRelease(CandyPopupItemButton button)
    {
    }
#endregion  // Methods
}
