// A small working replacement for the "Candy" framework's popups, written here from the game's
// calls; it is not the maker's code. A popup is a panel in front of everything, with a title, a row
// of item buttons and a close button; what is under an open popup gets no touch.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CandyPopupPanel : FContainer {
	const float _BUTTON_SPACING = 10.0f;

	public List<CandyPopupItemButton> popupItemButtons = new List<CandyPopupItemButton>();

	FSliceSprite _background;
	float _minHeight;
	float _titleHeight;

	internal CandyPopupPanel(float width, float height, float titleHeight) {
		_minHeight = height;
		_titleHeight = titleHeight;
		_background = new FSliceSprite("candy-popupPanel", width, height, 20, 20, 20, 20);
		AddChild(_background);
	}

	internal float height { get { return _background.height; } }

	/// <summary>The item buttons one under the other below the title; the panel grows to hold them.</summary>
	public void LayoutPopupButtons() {
		float buttonsHeight = 0.0f;
		foreach (CandyPopupItemButton button in popupItemButtons) {
			buttonsHeight += button.height + _BUTTON_SPACING;
		}
		_background.height = Math.Max(_minHeight, _titleHeight + buttonsHeight + _BUTTON_SPACING);
		float top = _background.height / 2.0f - _titleHeight;
		foreach (CandyPopupItemButton button in popupItemButtons) {
			AddChild(button);
			button.x = 0.0f;
			button.y = top - button.height / 2.0f;
			top -= button.height + _BUTTON_SPACING;
		}
	}
}

/// <summary>A panel row: its pictures with a title, a description and a price; tapped, it signals.</summary>
public class CandyPopupItemButton : CandyTouchButton {
	const float _TEXT_SCALE = 0.45f;

	public event Action<CandyPopupItemButton> SignalRelease;

	FSprite _back;

	/// <summary>The element names after the first may be null. The row is drawn at scale, its back stretched by widthScale.</summary>
	public CandyPopupItemButton(string backElementName, string iconElementName, string badgeElementName, string overlayElementName, string title, string description, string price, Color titleColor, Color descriptionColor, Color priceColor, string soundName, float scale, float widthScale = 1.0f) : base(soundName) {
		_back = new FSprite(backElementName);
		_back.scaleX = widthScale;
		AddChild(_back);
		foreach (string elementName in new string[] { iconElementName, badgeElementName, overlayElementName }) {
			if (elementName != null) {
				FSprite picture = new FSprite(elementName);
				picture.scale = 0.5f;
				picture.x = -_back.width / 4.0f;
				AddChild(picture);
			}
		}
		AddText(title, titleColor, _back.height / 4.0f);
		AddText(description, descriptionColor, 0.0f);
		AddText(price, priceColor, -_back.height / 4.0f);
		this.scale = scale;
	}

	void AddText(string text, Color color, float textY) {
		CandyLabelWithShadow label = new CandyLabelWithShadow(CandyBase.FONT_NAME, text, color);
		label.scale = _TEXT_SCALE;
		label.y = textY;
		AddChild(label);
	}

	public override float width { get { return _back.width * scale; } }
	public override float height { get { return _back.height * scale; } }

	protected override void Release() {
		if (SignalRelease != null) {
			SignalRelease(this);
		}
	}
}

public class CandyPopup : FContainer, FSingleTouchableInterface {
	protected CandyPopupPanel _panel;

	/// <summary>
	/// The title is drawn at its two scales over a panel of the given size. Both callers pass false
	/// for closesOnTouchOutside: a touch outside the panel closes nothing.
	/// </summary>
	public CandyPopup(string title, string fontName, float titleScaleX, float titleScaleY, float width, float height, bool hasCloseButton, bool closesOnTouchOutside) {
		FSprite shade = new FSprite("Futile_White");
		shade.color = Color.black;
		shade.alpha = 0.5f;
		shade.width = Futile.screen.width;
		shade.height = Futile.screen.height;
		AddChild(shade);

		CandyLabelWithShadow titleLabel = new CandyLabelWithShadow(fontName, title, Color.black, 2.0f, -2.0f);
		titleLabel.scaleX = titleScaleX;
		titleLabel.scaleY = titleScaleY;
		_panel = new CandyPopupPanel(width, height, titleLabel.textRect.height * titleScaleY);
		AddChild(_panel);
		titleLabel.y = _panel.height / 2.0f - titleLabel.textRect.height * titleScaleY / 2.0f;
		_panel.AddChild(titleLabel);

		if (hasCloseButton) {
			CandySliceButton closeButton = new CandySliceButton("STORE_navButtonLight", 60.0f, 47.0f, 23.5f, 17.5f, 23.5f, 17.5f, null);
			closeButton.SetLabel(fontName, "X", 0.0f, 0.0f, 1.0f, 0.0f);
			closeButton.x = -width / 2.0f + closeButton.width / 2.0f;
			closeButton.y = height / 2.0f - closeButton.height / 2.0f;
			closeButton.SignalRelease += HandleCloseRelease;
			_panel.AddChild(closeButton);
		}
	}

	/// <summary>In front of everything, and the app's current popup.</summary>
	public virtual void Open() {
		Futile.stage.AddChild(this);
		EnableSingleTouch();
		CandyBase.instance.currentPopup = this;
	}

	public void Close() {
		Futile.stage.RemoveChild(this);
		DisableSingleTouch();
		if (CandyBase.instance.currentPopup == this) {
			CandyBase.instance.currentPopup = null;
		}
	}

	protected virtual void HandleCloseRelease(CandySliceButton button) {
		Close();
	}

	/// <summary>Takes every touch its buttons do not, so nothing under it is touched.</summary>
	public bool HandleSingleTouchBegan(FTouch touch) {
		return true;
	}

	public void HandleSingleTouchMoved(FTouch touch) {
	}

	public void HandleSingleTouchEnded(FTouch touch) {
	}

	public void HandleSingleTouchCanceled(FTouch touch) {
	}
}
