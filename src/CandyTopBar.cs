/*
 * Builds a bar pinned to the top of the screen and lays out buttons in three lists (left, center,
 * right), computing each x from the previous button's half-width plus a separation. SlideOut and
 * SlideIn tween the whole bar by a relative y distance. When a slide-out finishes, the code
 * decides, out of sight, whether to add or remove the Diamond Club button and then re-lays out the
 * right-hand row. When a slide-in finishes, it plays the Diamond Club grow animation and checks a
 * stored timestamp to offer a daily bonus, which is redeemed when the Diamond Club scene finishes
 * sliding in. Flags on CandyBase.instance (isDailyBonusActive, isDailyBonusChecked) carry that
 * state between the steps.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A horizontal top bar. Pass it the height of the bar and where you want it to be (left, center, or right alignment of objects) 
/// and it will draw them automatically and recenter them if you add remove new stuff
/// </summary>
public class CandyTopBar : FContainer
{
	/// <summary>
	/// Sizes only the background slice sprite; button positions are measured from
	/// Futile.screen.halfWidth, not from this width.
	/// </summary>
	public float width;
	/// <summary>
	/// Drives the bar's resting y, the Diamond Club button scale and the distance of both slide
	/// tweens.
	/// </summary>
	public float height;
	
	// Styling 
	private float _barEdgeMargins;		// The minimum space between the outermost bar objects and the left or right edges of the screen
    private float _buttonSeparation;	// The space between each button horizontally
	
	// Diamond Club
	private bool _showDC;				// This bar will show a Diamond Club button, no matter the alignment (on the right)
	/// <summary>
	/// Set to true only in SlideOutCompleted, once the DC sprites have been added as children;
	/// while true, the right-hand row starts to the left of the DC button.
	/// </summary>
	private bool _showingDC;			// This bar is showing a Diamond Club button	
	private CandyButton _dcButton;		// The Diamond Club button
	/// <summary>
	/// Scale that makes the DC button exactly as tall as the bar, e.g. bar height 80 and button
	/// height 100 give 0.8.
	/// </summary>
	private float _dcButtonScale;
	/// <summary>
	/// Resting centre x that puts the scaled button's right edge on the screen's right edge.
	/// </summary>
	private float _dcButtonX;			// The X position of the Diamond Club button
	private FSprite _ccCandyShine;		// Sparkles movieclip for the DC button
	private GoTweenChain _ccButtonShowTweenChain;
	private GoTweenChain _ccButtonHideTweenChain;
	private FSprite _dcSparkle;
	/// <summary>
	/// Loops by restarting itself from its own completion handler until something pauses it.
	/// </summary>
	private GoTweenChain _sparkleTweenChain;

	public CandyDiamondClubScene 	dcStoreScene;		// The Diamond Club scene, opened by the Diamond Club button
	/// <summary>
	/// Read only in SlideInCompleted; if it is null, no daily bonus is offered.
	/// </summary>
	public System.Func<bool>		isDailyBonus;		// pass a method in to detect if this scene is enabled for the daily bonus
	/// <summary>
	/// Invoked from DCSlideInCompleted only while CandyBase.instance.isDailyBonusActive is true.
	/// </summary>
	public System.Action			rewardDailyBonus;	// pass a method to reward the daily bonus if the user pays attention

	// Button lists
	private List<FContainer> _leftAlignedButtons;
	/// <summary>
	/// In each list, index 0 sits nearest its screen edge (or the centre) and each later entry is
	/// placed further inward, so list order is layout order.
	/// </summary>
	private List<FContainer> _centerAlignedButtons;
	private List<FContainer> _rightAlignedButtons;
	
	private bool _isEnabled;
	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			_isEnabled = value;
			
            // Only direct children of the three button types are updated, and only once. A button
            // added afterwards keeps whatever enabled state it already had.
            foreach(FNode node in _childNodes) {
				if(node is CandyButton) {
					(node as CandyButton).isEnabled = value;
				}
				else if(node is CandySliceButton) {
					(node as CandySliceButton).isEnabled = value;
				}
				else if(node is CandyToggleButton) {
					(node as CandyToggleButton).isEnabled = value;
				}
			}
		}
	}

	private bool _isTouchable;
	public bool isTouchable {
		get { return _isTouchable; }
		set {
			_isTouchable = value;
			
            // Same reach as isEnabled: it touches only the current button children. The slide
            // methods switch this off during SlideOut and on at the start of SlideIn.
            foreach(FNode node in _childNodes) {
				if(node is CandyButton) {
					if(value == true) {
						(node as CandyButton).EnableSingleTouch();
					}
					else {
						(node as CandyButton).DisableSingleTouch();
					}
				}
				else if(node is CandySliceButton) {
					if(value == true) {
						(node as CandySliceButton).EnableSingleTouch();
					}
					else {
						(node as CandySliceButton).DisableSingleTouch();
					}
				}
				else if(node is CandyToggleButton) {
					if(value == true) {
						(node as CandyToggleButton).EnableSingleTouch();
					}
					else {
						(node as CandyToggleButton).DisableSingleTouch();
					}
				}
			}
		}
	}
	
	// Title
	private CandyLabelWithShadow _title;
	public CandyLabelWithShadow title
	{
		get { return _title; }
	}
	
	/// <summary>
	/// Added to the resting y and subtracted from both slide distances, so sliding out and back in
	/// returns the bar to the same spot.
	/// </summary>
	private float _yAdjust;
	
	public CandyTopBar(string bgSliceSpriteName, float width,float height, float top, float right, float bottom, float left, float barEdgeMargins, float buttonSeparation, bool showDC = false, float yAdjust = 0.0f)
	{
		this._buttonSeparation = buttonSeparation;
		this._barEdgeMargins = barEdgeMargins;
		this._showDC = showDC;
		this.width = width;
		this.height = height;
		this._yAdjust = yAdjust;
		
		// Futile's origin is the screen centre, so this puts the bar's centre half its height
		// below the top edge. For example, screen height 768 and height 80 give y = 384 - 40 =
		// 344.
		y = Futile.screen.halfHeight - (this.height / 2.0f) + yAdjust;
		
		////////////////////////////////
		// Background
		FSliceSprite background = new FSliceSprite(bgSliceSpriteName, width, height, top, right, bottom, left);
		// Added first so that every later child draws over it.
		AddChild(background);
		
		////////////////////////////////
		// Buttons to create and add to the bar
		_leftAlignedButtons = new List<FContainer>();
		_centerAlignedButtons = new List<FContainer>();
		_rightAlignedButtons = new List<FContainer>();
		
		////////////////////////////////////////////////
		// Diamond Club 
		InitDCButton();
	}
	
	// Delegates
	public delegate void CandyTopBarSlideOutCompleted();
	/// <summary>
	/// Raised at the end of SlideOutCompleted, after the DC button has been shown or hidden.
	/// </summary>
	public event CandyTopBarSlideOutCompleted SignalSlideOutCompleted;
	
	public delegate void CandyDiamondClubSlideInStarted();
	/// <summary>
	/// This event and the three below re-raise the Diamond Club scene's slide events through the
	/// private DC* handlers; every delegate here takes no parameters.
	/// </summary>
	public event CandyDiamondClubSlideInStarted SignalDiamondClubSlideInStarted;

	public delegate void CandyDiamondClubSlideInCompleted();
	public event CandyDiamondClubSlideOutCompleted SignalDiamondClubSlideInCompleted;

	public delegate void CandyDiamondClubSlideOutStarted();
	public event CandyDiamondClubSlideInStarted SignalDiamondClubSlideOutStarted;

	public delegate void CandyDiamondClubSlideOutCompleted();
	public event CandyDiamondClubSlideOutCompleted SignalDiamondClubSlideOutCompleted;
	
	public bool showingDC {
		get { return _showingDC; }
	}
	
	public void InitDCButton()
	{
		// If DC is not requested or there is no connection at construction, _dcButton and all
		// tween chains stay null; SlideOutCompleted checks _dcButton before touching them.
		if(_showDC == true && CandyBase.IsInternetAvailable()) {	
			_dcButton = new CandyButton("cc-btnCurlPink", CandyBase.instance.dcOpenButtonSound.name);
			_dcButton.SignalRelease += HandleDCButtonRelease;
			_dcButtonScale = this.height / _dcButton.height;
			// Example: scaled width 96 and halfWidth 512 give _dcButtonX = 512 - 48 = 464.
			_dcButtonX = Futile.screen.halfWidth - ((_dcButton.width * _dcButtonScale) / 2.0f);
			// Starts collapsed at the screen's right edge, half a bar height up, so the show chain
			// appears to grow it out of that corner.
			_dcButton.scale = 0.0f;
			_dcButton.x = Futile.screen.halfWidth;
			_dcButton.y = this.height / 2.0f;
			
			_ccCandyShine = new FSprite("cc-btnCandyShine");
			_ccCandyShine.scale = 0.0f;
			// Places the shine a third of the scaled button width in from the right edge, plus 7
			// units.
			_ccCandyShine.x = (Futile.screen.halfWidth - (_dcButton.width * _dcButtonScale / 3.0f)) + 7.0f;
			_ccCandyShine.y = (_dcButton.height * _dcButtonScale) / 3.5f;
			
			_dcSparkle = new FSprite("cc-btnCandy");
			_dcSparkle.scale = 0.0f;
			// The sparkle shares the shine's position so the two overlap.
			_dcSparkle.x = _ccCandyShine.x;
			_dcSparkle.y = _ccCandyShine.y;
			
			// Each loop waits 5 seconds, then tweens the sparkle's rotation to -360 over 0.75
			// seconds.
			_sparkleTweenChain = new GoTweenChain();
				GoTweenConfig tweenConfigHalo = new GoTweenConfig().setDelay (0.0f).floatProp("rotation", -360, false);
				_sparkleTweenChain.appendDelay(5.0f);
				_sparkleTweenChain.append(new GoTween(_dcSparkle, 0.75f, tweenConfigHalo));
				_sparkleTweenChain.setOnCompleteHandler((AbstractGoTween abt) => {
					_sparkleTweenChain.restart(true);
				});
			
			// Grows the button to 110% over 0.35 s, settles it at its exact scale and resting x
			// over 0.1 s, then grows and fades in the sparkle and the shine; on completion it
			// starts the sparkle loop.
			_ccButtonShowTweenChain = new GoTweenChain();
				// The overshoot keeps the right edge on the screen edge. For example, scaled width
				// 96 × 1.1 = 105.6 gives x = 512 - 52.8 = 459.2, and y drops by half of the extra
				// 10% height.
				GoTweenConfig tweenConfigBeginScale = new GoTweenConfig().setDelay(0.0f).floatProp("scale", _dcButtonScale * 1.1f, false).floatProp("x", Futile.screen.halfWidth - (_dcButton.width * _dcButtonScale * 1.1f/ 2.0f), false).floatProp("y", -(_dcButton.height * _dcButtonScale * 0.1f / 2.0f), false);
				GoTweenConfig tweenConfigShowScale = new GoTweenConfig().setDelay(0.0f).floatProp("scale", _dcButtonScale, false).floatProp("x", _dcButtonX, false).floatProp("y", 0.0f, false);
				// One config object drives both the sparkle tween and the shine tween, each
				// reaching 1.5 times the button scale at full alpha.
				GoTweenConfig tweenConfigShowFade = new GoTweenConfig().setDelay(0.1f).floatProp("scale", _dcButtonScale * 1.5f, false).floatProp("alpha", 1.0f, false);
			_ccButtonShowTweenChain.append(new GoTween(_dcButton, 0.35f, tweenConfigBeginScale));
			_ccButtonShowTweenChain.append(new GoTween(_dcButton, 0.1f, tweenConfigShowScale));
			_ccButtonShowTweenChain.append(new GoTween(_dcSparkle, 0.25f, tweenConfigShowFade));
			_ccButtonShowTweenChain.append(new GoTween(_ccCandyShine, 0.25f, tweenConfigShowFade));
			_ccButtonShowTweenChain.setOnCompleteHandler((AbstractGoTween abt) => {
				_sparkleTweenChain.restart(false);
			});
			
			// Reverses the show order: the shine and sparkle shrink and fade, then the button
			// overshoots and collapses back to the screen-edge corner. Starting it pauses the
			// sparkle loop.
			_ccButtonHideTweenChain = new GoTweenChain();
				GoTweenConfig tweenConfigHide = new GoTweenConfig().setDelay(0.0f).floatProp("scale", 0.0f, false).floatProp("alpha", 0.0f, false);
				GoTweenConfig tweenConfigHideScale = new GoTweenConfig().setDelay(0.0f).floatProp("scale", 0.0f, false).floatProp("x", Futile.screen.halfWidth, false).floatProp("y", height / 2.0f, false);
			_ccButtonHideTweenChain.append(new GoTween(_ccCandyShine, 0.25f, tweenConfigHide));
			_ccButtonHideTweenChain.append(new GoTween(_dcSparkle, 0.25f, tweenConfigHide));
			_ccButtonHideTweenChain.append(new GoTween(_dcButton, 0.1f, tweenConfigBeginScale));
			_ccButtonHideTweenChain.append(new GoTween(_dcButton, 0.35f, tweenConfigHideScale));
			_ccButtonHideTweenChain.setOnBeginHandler((AbstractGoTween abt) => {
				_sparkleTweenChain.pause();
			});
			
			// The scene is created only together with the DC button, and its four slide events are
			// routed to this bar's handlers.
			dcStoreScene = new CandyDiamondClubScene();
			dcStoreScene.SignalDiamondClubSlideInStarted += DCSlideInStarted;
			dcStoreScene.SignalDiamondClubSlideInCompleted += DCSlideInCompleted;
			dcStoreScene.SignalDiamondClubSlideOutStarted += DCSlideOutStarted;
			dcStoreScene.SignalDiamondClubSlideOutCompleted += DCSlideOutCompleted;
			
			// The sprites are not added as children here; they stay invisible until
			// SlideOutCompleted adds them.
			_showingDC = false;
			_dcButton.alpha = 0.0f;
			_dcSparkle.alpha = 0.0f;
			_ccCandyShine.alpha = 0.0f;
		}
	}
	
	/// <summary>
	/// Tapping the DC button slides the Diamond Club scene up over 0.6 seconds.
	/// </summary>
	private void HandleDCButtonRelease(CandyButton button)
	{
		dcStoreScene.SlideIn(CandySlideDirection.Up, true, 0.6f);
	}
	
	private void DCSlideInStarted()
	{
		// Pass a delegate to do something other than just slide it on
		if(SignalDiamondClubSlideInStarted != null) {
			SignalDiamondClubSlideInStarted();
		}
	}
	
	/// <summary>
	/// Redeems the daily bonus: it acts only if SlideInCompleted armed it, and clearing the flag
	/// stops a second visit from rewarding again.
	/// </summary>
	private void DCSlideInCompleted()
	{
		if(CandyBase.instance.isDailyBonusActive == true) {
			CandySoundManager.PlaySound(CandyBase.instance.dcRewardSound.name);
				
			if(rewardDailyBonus != null) {
				rewardDailyBonus();
			}
			
			CandyBase.instance.isDailyBonusActive = false;

			CandyBase.LogFlurryEvent("Diamond Club: Daily Bonus Redeemed");

			CandyNativeMessageDialog notification = new CandyNativeMessageDialog("Daily Bonus", "You have just claimed " + 
 				 															CandyBase.instance.dailyBonusRewardCount + " free " + CandyBase.instance.dailyBonusRewardItemName + " for visiting the Diamond Club!", "Ok");
			notification.Show();
		}
		
		// Pass a delegate to do something other than just slide it on
		if(SignalDiamondClubSlideInCompleted != null) {
			SignalDiamondClubSlideInCompleted();
		}
	}
	
	private void DCSlideOutStarted()
	{
		// Pass a delegate to do something other than just slide it out
		if(SignalDiamondClubSlideOutStarted != null) {
			SignalDiamondClubSlideOutStarted();
		}
	}
	
	private void DCSlideOutCompleted()
	{
		// Pass a delegate to do something other than just slide it out
		if(SignalDiamondClubSlideOutCompleted != null) {
			SignalDiamondClubSlideOutCompleted();
		}
	}
	
	#region Title
	/// <summary>
	/// Passes Color.clear as the main colour. The next overload adds a black shadow with zero
	/// offsets.
	/// </summary>
	public void SetTitle(string fontName, string text, float labelXOffset = 0.0f, float labelYOffset = 0.0f, float scaleX = 1.0f, float scaleY = 0.0f)
	{
		SetTitle (fontName, text, Color.clear, labelXOffset, labelYOffset, scaleX, scaleY);
	}
	
	public void SetTitle(string fontName, string text, Color mainColor, float labelXOffset = 0.0f, float labelYOffset = 0.0f, float scaleX = 1.0f, float scaleY = 0.0f)
	{
		SetTitle(fontName, text, mainColor, Color.black, 0, 0, labelXOffset, labelYOffset, scaleX, scaleY);
	}
	
	/// <summary>
	/// Replaces any existing title rather than stacking a second one. A scaleY of 0 means "use
	/// scaleX", so scaleX 0.8 with scaleY 0 scales both axes to 0.8.
	/// </summary>
	public void SetTitle(string fontName, string text, Color mainColor, Color shadowColor, float shadowXOffset, float shadowYOffset, float labelXOffset = 0.0f, float labelYOffset = 0.0f, float scaleX = 1.0f, float scaleY = 0.0f)
	{
		if(_title != null) {
			RemoveChild(_title);
		}
		
		_title = new CandyLabelWithShadow(fontName, text, mainColor, shadowColor, shadowXOffset, shadowYOffset, 1.0f);
		_title.x = labelXOffset;
		_title.y = labelYOffset;
		_title.scaleX = scaleX;
		_title.scaleY = (scaleY == 0.0f ? scaleX : scaleY);
		AddChild(_title);
	}
	
	/// <summary>
	/// Goes through the title property, so SetTitle must have run first; otherwise the member
	/// access on null throws a NullReferenceException.
	/// </summary>
	public void ReplaceTitleColor(Color mainColor, Color shadowColor)
	{
		title.mainColor = mainColor;
		title.shadowColor = shadowColor;
	}
	
	/// <summary>
	/// Does nothing when there is no title. Otherwise offsets and scales are reset to the
	/// arguments, so calling it with only text puts the title back at 0,0 with scale 1.
	/// </summary>
	public void ReplaceTitleText(string text, float labelXOffset = 0.0f, float labelYOffset = 0.0f, float scaleX = 1.0f, float scaleY = 0.0f)
	{
		if(_title != null) {
			_title.text = text;
			_title.x = labelXOffset;
			_title.y = labelYOffset;
			_title.scaleX = scaleX;
			_title.scaleY = (scaleY == 0.0f ? scaleX : scaleY);
		}
	}
	#endregion
	
	#region Motion effects
	/// <summary>
	/// A negative duration falls back to half of CandyScene.slideDuration. Touch is cut off first
	/// so buttons cannot fire during the slide.
	/// </summary>
	public void SlideOut(float duration = -1.0f)
	{
		if(duration < 0) {
			duration = CandyScene.slideDuration / 2.0f;
		}
		
		isTouchable = false;
		
		// The move is relative. For example, with height 80, yAdjust 0 and a rest y of 344 (below
		// halfHeight 384), the bar moves up 80 to 424, fully off-screen. If it is already above
		// 384, it moves 0, but SlideOutCompleted still fires.
		GoTweenConfig tweenConfigOutY = new GoTweenConfig().setDelay(0.0f).floatProp("y", y > Futile.screen.halfHeight ? 0.0f : this.height - _yAdjust, true).setEaseType(CandyScene.slideEaseType);
		tweenConfigOutY.onComplete(SlideOutCompleted);
		
		Go.to(this, duration, tweenConfigOutY);
	}
	
	public void AddButton(CandyButton button, CandyTopBarButtonAlignment alignment) 
	{
		ActualAddButton(button, alignment);
	}
	
	public void AddButton(CandySliceButton button, CandyTopBarButtonAlignment alignment)
	{
		ActualAddButton(button, alignment);
	}
	
	/// <summary>
	/// Widths are read by casting to CandyButton or CandySliceButton, which the public overloads
	/// guarantee. Example for the left row with halfWidth 512, margin 10 and width 60: x = -512 +
	/// 30 + 10 = -472; a next button of width 40 with separation 8 goes to -472 + 30 + 8 + 20 =
	/// -414.
	/// </summary>
	private void ActualAddButton(FContainer button, CandyTopBarButtonAlignment alignment)
	{		
		// Calculate the x position of the new button
		FContainer lastButton = null;
		switch(alignment) {
			case CandyTopBarButtonAlignment.LEFT:		
				lastButton = (_leftAlignedButtons.Count > 0 ? _leftAlignedButtons.GetLastObject() : null);
				
				if(lastButton == null) {
					button.x = -Futile.screen.halfWidth + ((button is CandyButton ? (button as CandyButton).width / 2.0f : (button as CandySliceButton).width / 2.0f)) + _barEdgeMargins;
				}
				else {
					button.x = lastButton.x + ((lastButton is CandyButton ? (lastButton as CandyButton).width / 2.0f : (lastButton as CandySliceButton).width / 2.0f)) + 
						_buttonSeparation + ((button is CandyButton ? (button as CandyButton).width / 2.0f : (button as CandySliceButton).width / 2.0f));
				}
			
				_leftAlignedButtons.Add(button);
				
				break;
			// Center buttons are only recorded and added; their x is left as the caller set it.
			case CandyTopBarButtonAlignment.CENTER:
				lastButton = (_centerAlignedButtons.Count > 0 ? _centerAlignedButtons.GetLastObject() : null);
				
				_centerAlignedButtons.Add(button);				

				break;
			case CandyTopBarButtonAlignment.RIGHT:
				lastButton = (_rightAlignedButtons.Count > 0 ? _rightAlignedButtons.GetLastObject() : null);
			
				if(lastButton == null) {
					if(_showingDC == true) {
						// _dcButtonX minus half the scaled width is the DC button's left edge;
						// multiplying by 0.95 pulls it 5% toward the centre. For example, (464 -
						// 48) × 0.95 = 395.2, minus a half-width of 30 gives 365.2.
						button.x = ((_dcButtonX - ((_dcButton.width * _dcButtonScale) / 2.0f)) * 0.95f) - ((button is CandyButton ? (button as CandyButton).width / 2.0f : (button as CandySliceButton).width / 2.0f));
					}
					else {
						button.x = Futile.screen.halfWidth - ((button is CandyButton ? (button as CandyButton).width / 2.0f : (button as CandySliceButton).width / 2.0f)) - _barEdgeMargins;
					}
				}
				else {
					button.x = lastButton.x - ((lastButton is CandyButton ? (lastButton as CandyButton).width / 2.0f : (lastButton as CandySliceButton).width / 2.0f)) - 
						_buttonSeparation - ((button is CandyButton ? (button as CandyButton).width / 2.0f : (button as CandySliceButton).width / 2.0f));
				}
			
				_rightAlignedButtons.Add(button);
				
				break;
			default:
				break;
		}
		// Every alignment, including unknown ones, still becomes a child.
		AddChild(button);
	}
	
	public void RemoveButton(CandyButton button) 
	{
		ActualRemoveButton(button);
	}
	
	public void RemoveButton(CandySliceButton button)
	{
		ActualRemoveButton(button);
	}
	
	/// <summary>
	/// The remaining buttons keep their positions; only RedrawRightButtons re-lays out, and only
	/// the right-hand row.
	/// </summary>
	private void ActualRemoveButton(FContainer button)
	{
		if(_leftAlignedButtons.Contains(button)) {
			_leftAlignedButtons.Remove(button);
		}
		
		if(_centerAlignedButtons.Contains(button)) {
			_centerAlignedButtons.Remove(button);
		}
		
		if(_rightAlignedButtons.Contains(button)) {
			_rightAlignedButtons.Remove(button);
		}
		
		RemoveChild(button);
	}
	
	/// <summary>
	/// The lists are replaced after each loop rather than changed during the foreach, which would
	/// break the enumeration.
	/// </summary>
	public void RemoveAllButtons()
	{
		foreach(FContainer button in _leftAlignedButtons) {
			RemoveChild(button);
		}
		_leftAlignedButtons = new List<FContainer>();
		
		foreach(FContainer button in _centerAlignedButtons) {
			RemoveChild(button);
		}
		_centerAlignedButtons = new List<FContainer>();
		
		foreach(FContainer button in _rightAlignedButtons) {
			RemoveChild(button);
		}
		_rightAlignedButtons = new List<FContainer>();
	}
	
	/// <summary>
	/// Runs while the bar is off-screen, so adding or removing the DC button is never seen. It acts
	/// only when the Diamond Club scene exists and has items. The sprites are reset to zero scale
	/// and alpha so that the next SlideInCompleted replays the grow animation from collapsed.
	/// </summary>
	private void SlideOutCompleted(AbstractGoTween abt)
	{
		// Adjust the Diamond Club button
		if(_showDC == true && _dcButton != null && CandyDiamondClubScene.instance != null && CandyDiamondClubScene.instance.dcItems != null && CandyDiamondClubScene.instance.dcItems.Count > 0) {
			_dcButton.alpha = 0.0f;
			_dcButton.scale = 0.0f;
			_dcSparkle.alpha = 0.0f;
			_dcSparkle.scale = 0.0f;
			_sparkleTweenChain.pause();
			_ccCandyShine.alpha = 0.0f;
			_ccCandyShine.scale = 0.0f;
			
			if(CandyBase.IsInternetAvailable() == true) {
				// Adds the sprites only on the change from hidden to shown, so repeated slide-outs
				// never add them twice; the right-hand row then shifts left to make room.
				if(_showingDC == false) {
					_showingDC = true;
					AddChild(_dcButton);
					AddChild(_dcSparkle);
					AddChild(_ccCandyShine);
					RedrawRightButtons();
				}
			}
			else if(_showingDC == true) {
				_showingDC = false;
				RemoveChild(_dcButton);
				RemoveChild(_dcSparkle);
				RemoveChild(_ccCandyShine);
				RedrawRightButtons();
			}
		}
		
		// Raised whether or not the DC state changed.
		if(SignalSlideOutCompleted != null) {
			SignalSlideOutCompleted();
		}
	}
	
	/// <summary>
	/// Recomputes every right-hand x from index 0 with the same formulas ActualAddButton uses, so
	/// showing or hiding the DC button shifts the whole row.
	/// </summary>
	public void RedrawRightButtons()
	{
		if(_rightAlignedButtons.Count == 0) {
			return;
		}
		
		// Recenter on the screen
		FContainer lButton, rButton = null;

		// Do the starting button
		lButton = _rightAlignedButtons[0];
		
		if(_showingDC == true) {
			lButton.x = ((_dcButtonX - ((_dcButton.width * _dcButtonScale) / 2.0f)) * 0.95f) - ((lButton is CandyButton ? (lButton as CandyButton).width / 2.0f : (lButton as CandySliceButton).width / 2.0f));
		}
		else {
			lButton.x = Futile.screen.halfWidth - ((lButton is CandyButton ? (lButton as CandyButton).width / 2.0f : (lButton as CandySliceButton).width / 2.0f)) - _barEdgeMargins;
		}
		
		// Redraw the rest of the buttons evenly distributed
		for(int buttonIndex = 1; buttonIndex < _rightAlignedButtons.Count; buttonIndex ++) {
			lButton = _rightAlignedButtons[buttonIndex - 1];
			rButton = _rightAlignedButtons[buttonIndex];
			
			rButton.x = lButton.x - ((lButton is CandyButton ? (lButton as CandyButton).width / 2.0f : (lButton as CandySliceButton).width / 2.0f)) - 
						_buttonSeparation - ((rButton is CandyButton ? (rButton as CandyButton).width / 2.0f : (rButton as CandySliceButton).width / 2.0f));
		}
	}
	
	/// <summary>
	/// Touch comes back at the start of the slide rather than the end. The distance mirrors
	/// SlideOut, e.g. 424 - 80 back to 344.
	/// </summary>
	public void SlideIn(float duration = -1.0f)
	{
		if(duration < 0) {
			duration = CandyScene.slideDuration / 2.0f;
		}
		
		isTouchable = true;
		
		GoTweenConfig tweenConfigInY = new GoTweenConfig().setDelay(0.0f).floatProp("y", -this.height + _yAdjust, true).setEaseType(CandyScene.slideEaseType);
		tweenConfigInY.onBegin(SlideInStarted);
		tweenConfigInY.onComplete(SlideInCompleted);
		
		Go.to(this, duration, tweenConfigInY);
	}
	
	/// <summary>
	/// Brings the bar to the front so it draws above its siblings. The bonus-checked flag stays
	/// false until SlideInCompleted or the dialog sets it.
	/// </summary>
	private void SlideInStarted(AbstractGoTween abt)
	{
		MoveToFront();
		CandyBase.instance.isDailyBonusChecked = false;
	}
	
	private void SlideInCompleted(AbstractGoTween abt)
	{
		// Alpha goes to 1 while scale stays 0, so the show chain grows a visible button from
		// nothing.
		if(_showingDC == true) {
			_dcButton.alpha = 1.0f;
			_dcButton.scale = 0.0f;
			_ccButtonShowTweenChain.restart(false);
			
			// On the first run, the stamp is seeded 24 hours in the past, so if
			// hoursBeforeDailyBonus is 24 or less the check below can pass straight away.
			if(CryptoPlayerPrefs.HasKey("candyStoreLastOfferTimeStamp") == false) {
				CryptoPlayerPrefs.SetLong("candyStoreLastOfferTimeStamp", System.DateTime.Now.AddHours(-24).ToFileTimeUtc());
				CryptoPlayerPrefs.Save();
			}
			long lastOfferTimeStamp = CryptoPlayerPrefs.GetLong("candyStoreLastOfferTimeStamp");
			// File times count 100-nanosecond ticks, 10,000,000 per second, so 24 hours is 24 ×
			// 3600 × 10^7 = 864,000,000,000 ticks. Because of short-circuit evaluation,
			// isDailyBonus is only called once enough time has passed.
			if(System.DateTime.Now.ToFileTimeUtc () - lastOfferTimeStamp >= CandyBase.instance.hoursBeforeDailyBonus * 60L * 60L * 10000000L && isDailyBonus != null && isDailyBonus() == true) {
				// Mark that the daily bonus has been offered
				CryptoPlayerPrefs.SetLong("candyStoreLastOfferTimeStamp", System.DateTime.Now.ToFileTimeUtc());
				CryptoPlayerPrefs.Save();

				// Arms the reward that DCSlideInCompleted pays out the next time the Diamond Club
				// scene finishes sliding in.
				CandyBase.instance.isDailyBonusActive = true;
			
				CandyBase.LogFlurryEvent("Diamond Club: Daily Bonus Offered");

				CandyNativeMessageDialog notification = new CandyNativeMessageDialog("Daily Bonus", "Tap the diamond on the top of the " + 
					 															 "screen to visit the Diamond Club and claim " + 
																				 CandyBase.instance.dailyBonusRewardCount + " free " + 
																				 CandyBase.instance.dailyBonusRewardItemName + "!", "Ok");
				// In this branch, isDailyBonusChecked becomes true only after the player dismisses
				// the dialog; in the other branches it is set at once.
				notification.OkResponse += AdvanceFromNotification;
				notification.Show();
			}
			else {
				CandyBase.instance.isDailyBonusChecked = true;
			}
		}
		else {
			CandyBase.instance.isDailyBonusChecked = true;
		}
	}
	
	private void AdvanceFromNotification()
	{
		CandyBase.instance.isDailyBonusChecked = true;
	}
	#endregion
}
