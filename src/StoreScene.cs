/*
 * Builds a full-screen store panel that slides in over the game. It has a background, a top bar
 * with a close button and title, a row of purchasable package buttons, and a bottom row of
 * lifeline buttons showing owned counts. The constructor lays out the fixed pieces and calls
 * InitStoreButtons, which creates a package button only while CandyBase returns details for each
 * product id in turn. Only when every product is found does it lay the buttons out and call
 * PopulateLifelineCounts, which sets _buttonsInited. SlideIn checks billing availability and that
 * flag, retrying setup if needed, before sliding; otherwise it shows a "Store Not Available"
 * dialog. storeOpen is set when a slide-in starts and cleared when a slide-out completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class StoreScene : CandyScene
{

	/// <summary>
	/// Used by CloseStore as the slide-out duration; inside SlideIn and SlideOut the parameter of
	/// the same name hides this constant.
	/// </summary>
	public const float slideDuration = 0.6f;

	/// <summary>
	/// True from the start of a slide-in until a slide-out completes; SlideIn will not slide while
	/// it is set, and SlideOut only acts while it is set.
	/// </summary>
	public bool storeOpen;

	private FSliceSprite _topBar;
	private CandyButton _freeLifelineButton;
	private CandyButton _premiumPackageButton;

	private CandyButton _rowboatPackageButton;
	private CandyButton _tugboatPackageButton;
	private CandyButton _freighterPackageButton;
	private CandyButton _oceanLinerPackageButton;
	private CandyButton _unlimitedPackageButton;

	private LifelineButton _moreTimeLifelineButton;
	private LifelineButton _revealLifelineButton;
	private LifelineButton _sneakPeekLifelineButton;
	private LifelineButton _skipLevelLifelineButton;

	/// <summary>
	/// Set only at the end of PopulateLifelineCounts, so it stays false whenever InitStoreButtons
	/// returned early for a missing product.
	/// </summary>
	private bool _buttonsInited = false;

	public StoreScene () : base(true, false)
	{
		// The image has to be registered with the atlas manager before an FSprite can be created
		// from its name on the next line.
		Futile.atlasManager.LoadImage("BG/storeBg");

		FSprite backSprite = new FSprite("BG/storeBg");
		backSprite.width = Futile.screen.width;
		backSprite.height = Futile.screen.height;
		AddChild(backSprite);

		// Top bar
		_topBar = new FSliceSprite("STORE_NavBarOrange", Futile.screen.width, 59.0f, 7.5f, 18.5f, 23.5f, 19.0f);
		_topBar.x = 0.0f;
		// Futile's origin is the screen centre, so halfHeight minus half the bar height puts the
		// bar's top edge flush with the top of the screen; for a 59-point bar its centre is at
		// halfHeight - 29.5.
		_topBar.y = Futile.screen.halfHeight - _topBar.height / 2.0f;
		AddChild (_topBar);

		// Close button
		CandySliceButton closeButton = new CandySliceButton("STORE_navButtonLight", 90.0f, 47.0f, 23.5f, 17.5f, 23.5f, 17.5f, CandyBase.instance.dcCloseButtonSound.name);
		// Puts the button's left edge 14 points in from the screen's left edge: for a 90-wide
		// button, x = 45 - halfWidth + 14.
		closeButton.x = closeButton.width / 2.0f - Futile.screen.halfWidth + 14.0f;
		closeButton.y = Futile.screen.halfHeight - _topBar.height / 2.0f + 3.0f;
		closeButton.SetLabel("Elegance72_store", "X", 0.0f, 0.0f, 1.4f, 1.0f);
		closeButton.SignalRelease += new CandySliceButton.CandySliceButtonSignalDelegate(CloseStore);
		AddChild(closeButton);

		// Store label
		CandyLabelWithShadow storeLabel = new CandyLabelWithShadow("Elegance72_store", "Store", Color.black, 2.0f, 2.0f, 0.35f);
		storeLabel.scale = 0.85f;
		storeLabel.x = 0.0f;
		storeLabel.y = _topBar.y + 3.0f;
		AddChild (storeLabel);

		_freeLifelineButton = new CandyButton("STORE_itemFree", (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow freeLabel = new CandyLabelWithShadow("Elegance72_store", "FREE!", Color.black, 2.0f, 2.0f, 0.5f);
		// Places the text's bottom 3 points above the bottom edge of the button sprite; every
		// price label below reuses this formula.
		freeLabel.y = freeLabel.textRect.height / 2.0f - _freeLifelineButton.sprite.height / 2.0f + 3.0f;
		freeLabel.scale = 0.85f;
		_freeLifelineButton.AddChild(freeLabel);
		// The button is added here, but HandleSlideInStarted adds or removes it again on every
		// slide-in, depending on magicThreshold.
		_freeLifelineButton.SignalRelease += new CandyButton.ButtonSignalDelegate(OpenFreeLifelinesPanel);
		_freeLifelineButton.scale = 0.85f;
		AddChild (_freeLifelineButton);

		CandyLabelWithShadow ownedLifelinesLabel = new CandyLabelWithShadow("Elegance72_store", "Your Lifelines:", Color.black, 2.0f, 2.0f, 0.5f);
		ownedLifelinesLabel.scale = 1.0f;
		ownedLifelinesLabel.x = -300.0f;
		// Keeps the bottom of the text 20 points above the bottom of the screen; the lifeline
		// buttons share this y.
		ownedLifelinesLabel.y = -Futile.screen.halfHeight + ownedLifelinesLabel.textRect.height / 2.0f + 20.0f;
		AddChild (ownedLifelinesLabel);

		// Lifelines
		_moreTimeLifelineButton = new LifelineButton(LifelineType.MoreTime, true);
		_moreTimeLifelineButton.x = -100.0f;
		_moreTimeLifelineButton.y = ownedLifelinesLabel.y;
		AddChild (_moreTimeLifelineButton);
		_revealLifelineButton = new LifelineButton(LifelineType.RevealOne, true);
		// Each lifeline button starts one button width plus a 22-point gap to the right of the
		// previous one.
		_revealLifelineButton.x = _moreTimeLifelineButton.x + _moreTimeLifelineButton.width + 22.0f;
		_revealLifelineButton.y = _moreTimeLifelineButton.y;
		AddChild (_revealLifelineButton);
		_sneakPeekLifelineButton = new LifelineButton(LifelineType.SneakPeek, true);
		_sneakPeekLifelineButton.x = _revealLifelineButton.x + _revealLifelineButton.width + 22.0f;
		_sneakPeekLifelineButton.y = _revealLifelineButton.y;
		AddChild (_sneakPeekLifelineButton);
		_skipLevelLifelineButton = new LifelineButton(LifelineType.SkipLevel, true);
		_skipLevelLifelineButton.x = _sneakPeekLifelineButton.x + _sneakPeekLifelineButton.width + 22.0f;
		_skipLevelLifelineButton.y = _sneakPeekLifelineButton.y;
		AddChild (_skipLevelLifelineButton);

		// This call can return before building every button; SlideIn calls it again while
		// _buttonsInited is false.
		InitStoreButtons();
	}

	/// <summary>
	/// Creates the package buttons in a fixed order. Each block fetches that product's details and
	/// labels the button with the "price" entry. A null result returns at once, which leaves that
	/// button and all later ones unset and skips both layout and PopulateLifelineCounts.
	/// </summary>
	private void InitStoreButtons()
	{
		// Premium package
		Dictionary<string, string> detailsObj = CandyBase.instance.DetailsForProduct("com.telvanex.explorer11.premium");
		if (detailsObj == null)
			return;
		string buttonName = "STORE_itemPremiumSmall";
		// The same magicThreshold test also sets the premium button's y during layout and controls
		// whether the free button is shown.
		if (CandyBase.instance.semaphore.magicThreshold != 100) buttonName = "STORE_itemPremiumBig";
		_premiumPackageButton = new CandyButton(buttonName, (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow premiumLabel = new CandyLabelWithShadow("Elegance72_store", (detailsObj == null ? "???" : detailsObj["price"]), Color.black, 2.0f, 2.0f, 0.5f);
		premiumLabel.y = premiumLabel.textRect.height / 2.0f - _premiumPackageButton.sprite.height / 2.0f + 3.0f;
		premiumLabel.scale = 0.85f;
		_premiumPackageButton.AddChild(premiumLabel);
		_premiumPackageButton.SignalRelease += new CandyButton.ButtonSignalDelegate(BuyPremiumPackage);
		_premiumPackageButton.scale = 0.85f;
		AddChild (_premiumPackageButton);
		
		// Rowboat package
		detailsObj = CandyBase.instance.DetailsForProduct("com.telvanex.explorer11.iap1");
		if (detailsObj == null)
			return;
		_rowboatPackageButton = new CandyButton("STORE_itemRowboat", (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow rowboatLabel = new CandyLabelWithShadow("Elegance72_store", (detailsObj == null ? "???" : detailsObj["price"]), Color.black, 2.0f, 2.0f, 0.5f);
		rowboatLabel.y = rowboatLabel.textRect.height / 2.0f - _rowboatPackageButton.sprite.height / 2.0f + 3.0f;
		rowboatLabel.scale = 0.85f;
		_rowboatPackageButton.AddChild(rowboatLabel);
		_rowboatPackageButton.SignalRelease += new CandyButton.ButtonSignalDelegate(BuyRowboatPackage);
		_rowboatPackageButton.scale = 0.85f;
		AddChild (_rowboatPackageButton);

		// Tugboat package
		detailsObj = CandyBase.instance.DetailsForProduct("com.telvanex.explorer11.iap2");
		if (detailsObj == null)
			return;
		_tugboatPackageButton = new CandyButton("STORE_itemTugboat", (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow tugboatLabel = new CandyLabelWithShadow("Elegance72_store", (detailsObj == null ? "???" : detailsObj["price"]), Color.black, 2.0f, 2.0f, 0.5f);
		tugboatLabel.y = tugboatLabel.textRect.height / 2.0f - _tugboatPackageButton.sprite.height / 2.0f + 3.0f;
		tugboatLabel.scale = 0.85f;
		_tugboatPackageButton.AddChild(tugboatLabel);
		_tugboatPackageButton.SignalRelease += new CandyButton.ButtonSignalDelegate(BuyTugboatPackage);
		_tugboatPackageButton.scale = 0.85f;
		AddChild (_tugboatPackageButton);

		// Freighter package
		detailsObj = CandyBase.instance.DetailsForProduct("com.telvanex.explorer11.iap3");
		if (detailsObj == null)
			return;
		_freighterPackageButton = new CandyButton("STORE_itemFreighter", (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow freighterLabel = new CandyLabelWithShadow("Elegance72_store", (detailsObj == null ? "???" : detailsObj["price"]), Color.black, 2.0f, 2.0f, 0.5f);
		freighterLabel.y = freighterLabel.textRect.height / 2.0f - _freighterPackageButton.sprite.height / 2.0f + 3.0f;
		freighterLabel.scale = 0.85f;
		_freighterPackageButton.AddChild(freighterLabel);
		// Pins the badge near the button sprite's top-right corner, 12 points in from the right
		// edge and 28 points down from the top.
		FSprite bestSellerSprite = new FSprite("STORE_BestSeller");
		bestSellerSprite.x = _freighterPackageButton.sprite.width / 2.0f - 12;
		bestSellerSprite.y = _freighterPackageButton.sprite.height / 2.0f - 28;
		bestSellerSprite.alpha = 0.9f;
		bestSellerSprite.scale = 1.3f;
		_freighterPackageButton.AddChild(bestSellerSprite);
		_freighterPackageButton.SignalRelease += new CandyButton.ButtonSignalDelegate(BuyFreighterPackage);
		_freighterPackageButton.scale = 0.85f;
		AddChild (_freighterPackageButton);

		// Ocean Liner package
		detailsObj = CandyBase.instance.DetailsForProduct("com.telvanex.explorer11.iap4");
		if (detailsObj == null)
			return;
		_oceanLinerPackageButton = new CandyButton("STORE_itemOceanLiner", (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow oceanLinerLabel = new CandyLabelWithShadow("Elegance72_store", (detailsObj == null ? "???" : detailsObj["price"]), Color.black, 2.0f, 2.0f, 0.5f);
		oceanLinerLabel.y = oceanLinerLabel.textRect.height / 2.0f - _oceanLinerPackageButton.sprite.height / 2.0f + 3.0f;
		oceanLinerLabel.scale = 0.85f;
		_oceanLinerPackageButton.AddChild(oceanLinerLabel);
		FSprite bestValueSprite = new FSprite("STORE_BestValue");
		bestValueSprite.x = _oceanLinerPackageButton.sprite.width / 2.0f - 12;
		bestValueSprite.y = _oceanLinerPackageButton.sprite.height / 2.0f - 28;
		bestValueSprite.alpha = 0.9f;
		bestValueSprite.scale = 1.3f;
		_oceanLinerPackageButton.AddChild(bestValueSprite);
		_oceanLinerPackageButton.SignalRelease += new CandyButton.ButtonSignalDelegate(BuyOceanLinerPackage);
		_oceanLinerPackageButton.scale = 0.85f;
		AddChild (_oceanLinerPackageButton);

		// Unlimited Lifelines package
		detailsObj = CandyBase.instance.DetailsForProduct("com.telvanex.explorer11.unlimited");
		if (detailsObj == null)
			return;
		_unlimitedPackageButton = new CandyButton("STORE_itemYacht", (CandyBase.instance as Explorer11).storeItemButtonSound.name);
		CandyLabelWithShadow unlimitedLabel = new CandyLabelWithShadow("Elegance72_store", (detailsObj == null ? "???" : detailsObj["price"]), Color.black, 2.0f, 2.0f, 0.5f);
		unlimitedLabel.y = unlimitedLabel.textRect.height / 2.0f - _unlimitedPackageButton.sprite.height / 2.0f + 3.0f;
		unlimitedLabel.scale = 0.85f;
		_unlimitedPackageButton.AddChild(unlimitedLabel);
		_unlimitedPackageButton.SignalRelease += new CandyButton.ButtonSignalDelegate(BuyUnlimitedPackage);
		_unlimitedPackageButton.scale = 0.85f;
		AddChild (_unlimitedPackageButton);

		// Layout buttons

		float topEdgeY = ((CandyBase.instance as Explorer11).bannerHeight - _topBar.height) / 2.0f - 15.0f;
		// Sets a gap so that six columns, each as wide as the scaled free button, plus seven equal
		// gaps fill the screen width. For example, a 1024-wide screen with a 150-wide sprite at
		// scale 0.85 gives (1024 - 765) / 7 = 37.
		float leftEdgeX = (Futile.screen.width - _freeLifelineButton.sprite.width * _freeLifelineButton.scale * 6) / 7.0f;

		// The free and premium buttons share the first column. The free button's bottom sits on
		// topEdgeY, and when magicThreshold is 100 the premium button is lowered by half its
		// height so its top meets that line.
		_freeLifelineButton.x = _freeLifelineButton.sprite.width * _freeLifelineButton.scale / 2.0f - Futile.screen.halfWidth + leftEdgeX;
		_freeLifelineButton.y = topEdgeY + _freeLifelineButton.sprite.height * _freeLifelineButton.scale / 2.0f;
		_premiumPackageButton.x = _premiumPackageButton.sprite.width * _premiumPackageButton.scale / 2.0f - Futile.screen.halfWidth + leftEdgeX;
		_premiumPackageButton.y = topEdgeY - (CandyBase.instance.semaphore.magicThreshold != 100 ? 0.0f : _premiumPackageButton.sprite.height * _premiumPackageButton.scale / 2.0f);
		// Each later column starts at the previous button's x plus its scaled width plus the gap.
		_rowboatPackageButton.x = _premiumPackageButton.x + _premiumPackageButton.sprite.width * _premiumPackageButton.scale + leftEdgeX;
		_rowboatPackageButton.y = topEdgeY;
		_tugboatPackageButton.x = _rowboatPackageButton.x + _rowboatPackageButton.sprite.width * _rowboatPackageButton.scale + leftEdgeX;
		_tugboatPackageButton.y = topEdgeY;
		_freighterPackageButton.x = _tugboatPackageButton.x + _tugboatPackageButton.sprite.width * _tugboatPackageButton.scale + leftEdgeX;
		_freighterPackageButton.y = topEdgeY;
		_oceanLinerPackageButton.x = _freighterPackageButton.x + _freighterPackageButton.sprite.width * _freighterPackageButton.scale + leftEdgeX;
		_oceanLinerPackageButton.y = topEdgeY;
		_unlimitedPackageButton.x = _oceanLinerPackageButton.x + _oceanLinerPackageButton.sprite.width * _oceanLinerPackageButton.scale + leftEdgeX;
		_unlimitedPackageButton.y = topEdgeY;

		// Reached only when all six products were found, so all five package buttons it reads
		// exist.
		PopulateLifelineCounts();
	}

	/// <summary>
	/// SlideOut ignores this call unless storeOpen is set.
	/// </summary>
	private void CloseStore(CandySliceButton button)
	{
		SlideOut(CandySlideDirection.Down, slideDuration);
	}

	private void OpenFreeLifelinesPanel(CandyButton button)
	{
		(CandyBase.instance as Explorer11).freeLifelinesPopup.Open();
	}

	/// <summary>
	/// Each Buy handler passes the same fixed product id that built its button to PurchaseItem; the
	/// purchase outcome is not handled in this class.
	/// </summary>
	private void BuyPremiumPackage(CandyButton button)
	{
		CandyBase.instance.PurchaseItem("com.telvanex.explorer11.premium");
	}

	private void BuyRowboatPackage(CandyButton button)
	{
		CandyBase.instance.PurchaseItem("com.telvanex.explorer11.iap1");
	}

	private void BuyTugboatPackage(CandyButton button)
	{
		CandyBase.instance.PurchaseItem("com.telvanex.explorer11.iap2");
	}

	private void BuyFreighterPackage(CandyButton button)
	{
		CandyBase.instance.PurchaseItem("com.telvanex.explorer11.iap3");
	}

	private void BuyOceanLinerPackage(CandyButton button)
	{
		CandyBase.instance.PurchaseItem("com.telvanex.explorer11.iap4");
	}

	private void BuyUnlimitedPackage(CandyButton button)
	{
		CandyBase.instance.PurchaseItem("com.telvanex.explorer11.unlimited");
	}

	/// <summary>
	/// Decorates each package button with rows of lifeline icons and amounts read from
	/// iapLifelineQuantities. That string holds comma-separated batches, one per package from
	/// rowboat to unlimited, and each batch is a dash-separated list of counts in the order
	/// MoreTime, RevealOne, SneakPeek, SkipLevel. For example, a first batch of "5-3-2-1" shows +5,
	/// +3, +2 and +1 on the rowboat button. A count of 999 draws an infinity sign, a positive count
	/// draws "+N", and zero draws no row at all.
	/// </summary>
	private void PopulateLifelineCounts()
	{
		char[] delim = {','};
		string[] stringBatches = (CandyBase.instance as Explorer11).iapLifelineQuantities.Split(delim);

		CandyButton[] packageButtons = {_rowboatPackageButton, _tugboatPackageButton, _freighterPackageButton, _oceanLinerPackageButton, _unlimitedPackageButton};
		LifelineType[] lifelineTypes = {LifelineType.MoreTime, LifelineType.RevealOne, LifelineType.SneakPeek, LifelineType.SkipLevel};

		int packageIndex = 0;
		// Colour components are fractions of 255, as Unity's Color expects values from 0 to 1.
		Color quantityColor = new Color(196.0f/255.0f, 10.0f/255.0f, 59.0f/255.0f, 1.0f);

		foreach (CandyButton packageButton in packageButtons)
		{
			char delim2 = '-';
			// Packages with no batch in the string get 999 for every lifeline, so they show
			// infinity on each row.
			string[] lifelineCounts = packageIndex < stringBatches.Length ? stringBatches[packageIndex].Split(delim2) : new string[] {"999", "999", "999", "999"};
			int lifelineIndex = 0;
			foreach (LifelineType lifelineType in lifelineTypes)
			{
				FSprite lifelineSprite = new FSprite(LifelineButton.LifelineIconName(lifelineType, "STORE"));
				lifelineSprite.x = -packageButton.width / 4.0f + 10;
				// Rows run downward 55 points apart, with the first 170 points below the button's
				// top, so row 3 sits 335 points below it.
				lifelineSprite.y = packageButton.height / 2.0f - 170.0f - lifelineIndex * 55.0f;
				lifelineSprite.scale = 0.5f;
				int count = 0;
				// A failed parse leaves count at 0, so a malformed entry draws nothing for that
				// lifeline.
				int.TryParse(lifelineCounts[lifelineIndex], out count);
				if (count == 999)
				{
					// In the infinity case the icon moves 7 points right to balance the wider
					// glyph beside it.
					lifelineSprite.x += 7.0f;
					CandyLabelWithShadow infinityLabel = new CandyLabelWithShadow("ArialRoundedMT48_store", "∞", quantityColor);
					infinityLabel.x = 23.0f;
					infinityLabel.y = lifelineSprite.y + 6.0f;
					infinityLabel.scale = 1.5f;
					packageButton.AddChild(infinityLabel);
					packageButton.AddChild(lifelineSprite);
				}
				else if (count > 0)
				{
					CandyLabelWithShadow plusLabel = new CandyLabelWithShadow("ArialRoundedMT48_store", "+", quantityColor);
					plusLabel.x = 10.0f;
					plusLabel.y = lifelineSprite.y;
					packageButton.AddChild(plusLabel);
					CandyLabelWithShadow quantityLabel = new CandyLabelWithShadow("Elegance72_store", count.ToString(), quantityColor);
					// Puts the number just right of the "+": the plus centre, plus half of each
					// text width, plus a 3-point gap.
					quantityLabel.x = plusLabel.x + plusLabel.textRect.width / 2.0f + quantityLabel.textRect.width / 2.0f + 3.0f;
					quantityLabel.y = lifelineSprite.y;
					packageButton.AddChild(quantityLabel);

					packageButton.AddChild(lifelineSprite);
				}
				lifelineIndex++;
			}
			packageIndex++;
		}

		_buttonsInited = true;
	}

	/// <summary>
	/// Reads the stored count under the lifeline type name followed by "COUNT" and shows it on the
	/// matching bottom button; a type with no case changes nothing.
	/// </summary>
	public void UpdateLifelineButtonCount(LifelineType lifelineToUpdate)
	{
		int newCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineToUpdate) + "COUNT");
		switch (lifelineToUpdate)
		{
			case LifelineType.MoreTime:
		    	_moreTimeLifelineButton.count = newCount;
		    	break;
			case LifelineType.RevealOne:
		    	_revealLifelineButton.count = newCount;
		    	break;
			case LifelineType.SneakPeek:
		    	_sneakPeekLifelineButton.count = newCount;
		    	break;
			case LifelineType.SkipLevel:
		    	_skipLevelLifelineButton.count = newCount;
		    	break;
		}
	}

	/// <summary>
	/// The dialog is built up front because two paths show it. When billing is unavailable, the
	/// store is initialised and the dialog is shown, so the panel opens only on a later call after
	/// billing becomes available.
	/// </summary>
	public override void SlideIn(CandySlideDirection direction, bool isCover = false, float slideDuration = -1)
	{
		CandyNativeMessageDialog unavailableDialog = new CandyNativeMessageDialog("Store Not Available", "The store doesn't seem to be available right now. Please try again later.", "Ok");

		if (CandyBase.isBillingAvailable)
		{
			if (!_buttonsInited)
			{
				InitStoreButtons();
			}

			// Both failed button setup and an already open store end in the unavailable dialog.
			if (_buttonsInited && !storeOpen)
			{
				base.SlideIn(direction, isCover, slideDuration);
			}
			else
			{
				unavailableDialog.Show();
			}
		}
		else
		{
			//initialize store
			CandyBase.instance.InitStore();
			
			unavailableDialog.Show();
		}
	}

	/// <summary>
	/// Runs at every slide-in. It shows the free button only when magicThreshold is 100, and
	/// refreshes all four lifeline counts unless the game scene reports -1 for MoreTime. storeOpen
	/// is set before the base handler runs.
	/// </summary>
	public override void HandleSlideInStarted(AbstractGoTween abt)
	{
		if (CandyBase.instance.semaphore.magicThreshold == 100)
		{
			AddChild(_freeLifelineButton);
		}
		else
		{
			RemoveChild(_freeLifelineButton);
		}

		if ((CandyBase.instance as Explorer11).gameScene.CheckLifelines(LifelineType.MoreTime) != -1)
		{
			UpdateLifelineButtonCount(LifelineType.MoreTime);
			UpdateLifelineButtonCount(LifelineType.RevealOne);
			UpdateLifelineButtonCount(LifelineType.SneakPeek);
			UpdateLifelineButtonCount(LifelineType.SkipLevel);
		}

		storeOpen = true;
		base.HandleSlideInStarted(abt);
		
		// Hide banner
		CandyBase.instance.HideBanner();
	}

	/// <summary>
	/// The free lifelines popup opens after every completed slide-in, not only the first.
	/// </summary>
	public override void HandleSlideInCompleted(AbstractGoTween abt)
	{
		base.HandleSlideInCompleted(abt);
		
		// open the free lifelines panel automatically
		(CandyBase.instance as Explorer11).freeLifelinesPopup.Open();
	}

	/// <summary>
	/// Stops a second slide-out from starting on a store that is already closed or closing.
	/// </summary>
	public override void SlideOut(CandySlideDirection direction, float slideDuration = -1)
	{
		if (storeOpen)
		{
			base.SlideOut(direction, slideDuration);
		}
	}

	public override void HandleSlideOutStarted(AbstractGoTween abt)
	{
		base.HandleSlideOutStarted(abt);
	}
	
	/// <summary>
	/// Clears storeOpen and restores the banner. It resumes the game only when the game scene is
	/// both paused and the current scene, and it does this before the base handler runs.
	/// </summary>
	public override void HandleSlideOutCompleted(AbstractGoTween abt)
	{
		storeOpen = false;

		// Display banner
		CandyBase.instance.ShowBanner();

		if ((CandyBase.instance as Explorer11).gameScene.isPaused && CandyBase.instance.currentScene == (CandyBase.instance as Explorer11).gameScene)
		{
			(CandyBase.instance as Explorer11).gameScene.ResumeGame();
		}

		base.HandleSlideOutCompleted(abt);
	}
}
