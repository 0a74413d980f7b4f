// A small working replacement for the maker's "Candy" app framework (its scenes, popups, buttons,
// labels, animated sprite, sound manager and native dialogs), written here from the game's calls;
// it is not the maker's code. src/CandyTopBar.cs is the framework's one file that came with the game.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum CandySlideDirection {
	Up,
	Down
}

public enum CandyTopBarButtonAlignment {
	LEFT,
	CENTER,
	RIGHT
}

/// <summary>Why the person left the app for another one; NONE when nothing is awaited.</summary>
public enum CandyExternal {
	NONE,
	LIKE_US,
	LIKE_APPS,
	FOLLOW_US,
	LIFELINE_SHARE
}

/// <summary>
/// A full-screen scene. It slides in from one screen away (Up: from below, Down: from above) and out
/// again; a cover slides over the current scene without taking its place, and takes the touches that
/// land on it, so none reaches the scene beneath.
/// </summary>
public class CandyScene : FContainer, FSingleTouchableInterface {
	public static float slideDuration = 1.0f;
	public static GoEaseType slideEaseType = GoEaseType.QuadOut;

	public bool isShowing;
	public event Action SignalCandySceneCovered;
	public event Action SignalCandySceneUnCovered;

	bool _isCover;

	/// <summary>Every scene passes (true, false); what the two values chose is not known here.</summary>
	public CandyScene(bool arg1, bool arg2) {
	}

	public virtual void SlideIn(CandySlideDirection direction, bool isCover = false, float slideDuration = -1) {
		_isCover = isCover;
		if (!isCover) {
			CandyBase.instance.currentScene = this;
		}
		else {
			EnableSingleTouch();
		}
		x = 0;
		y = direction == CandySlideDirection.Up ? -Futile.screen.height : Futile.screen.height;
		Futile.stage.AddChild(this);
		GoTweenConfig config = new GoTweenConfig().floatProp("y", 0).setEaseType(slideEaseType).onBegin(HandleSlideInStarted).onComplete(HandleSlideInCompleted);
		Go.to(this, slideDuration < 0 ? CandyScene.slideDuration : slideDuration, config);
	}

	public virtual void SlideOut(CandySlideDirection direction, float slideDuration = -1) {
		float endY = direction == CandySlideDirection.Up ? Futile.screen.height : -Futile.screen.height;
		GoTweenConfig config = new GoTweenConfig().floatProp("y", endY).setEaseType(slideEaseType).onBegin(HandleSlideOutStarted).onComplete(HandleSlideOutCompleted);
		Go.to(this, slideDuration < 0 ? CandyScene.slideDuration : slideDuration, config);
	}

	public virtual void HandleSlideInStarted(AbstractGoTween abt) {
	}

	public virtual void HandleSlideInCompleted(AbstractGoTween abt) {
		isShowing = true;
		if (_isCover && SignalCandySceneCovered != null) {
			SignalCandySceneCovered();
		}
	}

	public virtual void HandleSlideOutStarted(AbstractGoTween abt) {
		isShowing = false;
		if (_isCover && SignalCandySceneUnCovered != null) {
			SignalCandySceneUnCovered();
		}
	}

	public virtual void HandleSlideOutCompleted(AbstractGoTween abt) {
		Futile.stage.RemoveChild(this);
	}

	public virtual bool HandleSingleTouchBegan(FTouch touch) {
		Vector2 local = GlobalToLocal(touch.position);
		return _isCover && Math.Abs(local.x) <= Futile.screen.halfWidth && Math.Abs(local.y) <= Futile.screen.halfHeight;
	}

	public virtual void HandleSingleTouchMoved(FTouch touch) {
	}

	public virtual void HandleSingleTouchEnded(FTouch touch) {
	}

	public virtual void HandleSingleTouchCanceled(FTouch touch) {
	}
}

/// <summary>
/// What the framework's buttons share: a touch that begins and ends on the button releases it and
/// plays its sound (none when the sound name is null); a disabled button takes no touch.
/// </summary>
public abstract class CandyTouchButton : FContainer, FSingleTouchableInterface {
	string _soundName;

	protected CandyTouchButton(string soundName) {
		_soundName = soundName;
		EnableSingleTouch();
	}

	public bool isEnabled { get; set; } = true;

	public abstract float width { get; }
	public abstract float height { get; }

	protected abstract void Release();

	bool IsUnder(FTouch touch) {
		Vector2 local = GlobalToLocal(touch.position);
		return Math.Abs(local.x) <= width / 2.0f && Math.Abs(local.y) <= height / 2.0f;
	}

	public bool HandleSingleTouchBegan(FTouch touch) {
		return isEnabled && IsUnder(touch);
	}

	public void HandleSingleTouchMoved(FTouch touch) {
	}

	public void HandleSingleTouchEnded(FTouch touch) {
		if (isEnabled && IsUnder(touch)) {
			if (_soundName != null) {
				CandySoundManager.PlaySound(_soundName);
			}
			Release();
		}
	}

	public void HandleSingleTouchCanceled(FTouch touch) {
	}
}

public class CandyButton : CandyTouchButton {
	public delegate void ButtonSignalDelegate(CandyButton button);
	public event ButtonSignalDelegate SignalRelease;

	FSprite _sprite;

	public CandyButton(string elementName, string soundName) : base(soundName) {
		_sprite = new FSprite(elementName);
		AddChild(_sprite);
	}

	public FSprite sprite { get { return _sprite; } }
	public override float width { get { return _sprite.width; } }
	public override float height { get { return _sprite.height; } }

	protected override void Release() {
		if (SignalRelease != null) {
			SignalRelease(this);
		}
	}
}

/// <summary>A button drawn as a sliced background of the given size, with a label on it.</summary>
public class CandySliceButton : CandyTouchButton {
	public delegate void CandySliceButtonSignalDelegate(CandySliceButton button);
	public event CandySliceButtonSignalDelegate SignalRelease;

	FSliceSprite _background;
	FLabel _label;

	public CandySliceButton(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft, string soundName) : base(soundName) {
		_background = new FSliceSprite(elementName, width, height, insetTop, insetRight, insetBottom, insetLeft);
		AddChild(_background);
	}

	public override float width { get { return _background.width; } }
	public override float height { get { return _background.height; } }

	/// <summary>A scaleY of 0 means the same as scaleX.</summary>
	public void SetLabel(string fontName, string text, float labelXOffset, float labelYOffset, float scaleX, float scaleY) {
		if (_label != null) {
			RemoveChild(_label);
		}
		_label = new FLabel(fontName, text);
		_label.x = labelXOffset;
		_label.y = labelYOffset;
		_label.scaleX = scaleX;
		_label.scaleY = scaleY == 0.0f ? scaleX : scaleY;
		AddChild(_label);
	}

	protected override void Release() {
		if (SignalRelease != null) {
			SignalRelease(this);
		}
	}
}

/// <summary>Only as far as the top bar uses it: it can be enabled and take touches; the game makes none.</summary>
public abstract class CandyToggleButton : CandyTouchButton {
	protected CandyToggleButton() : base(null) {
	}
}

/// <summary>A label over its shadow. A single colour with shadow offsets is the shadow's, under white text.</summary>
public class CandyLabelWithShadow : FContainer {
	FLabel _shadow;
	FLabel _main;

	public CandyLabelWithShadow(string fontName, string text, Color mainColor, Color shadowColor, float shadowXOffset, float shadowYOffset, float shadowAlpha = 1.0f) {
		_shadow = new FLabel(fontName, text);
		_shadow.color = shadowColor;
		_shadow.x = shadowXOffset;
		_shadow.y = shadowYOffset;
		_shadow.alpha = shadowAlpha;
		AddChild(_shadow);
		_main = new FLabel(fontName, text);
		_main.color = mainColor;
		AddChild(_main);
	}

	public CandyLabelWithShadow(string fontName, string text, Color color) : this(fontName, text, color, Color.clear, 0.0f, 0.0f) {
	}

	public CandyLabelWithShadow(string fontName, string text, Color shadowColor, float shadowXOffset, float shadowYOffset, float shadowAlpha = 1.0f) : this(fontName, text, Color.white, shadowColor, shadowXOffset, shadowYOffset, shadowAlpha) {
	}

	public string text {
		get { return _main.text; }
		set {
			_main.text = value;
			_shadow.text = value;
		}
	}

	public Color mainColor { set { _main.color = value; } }
	public Color shadowColor { set { _shadow.color = value; } }
	public Rect textRect { get { return _main.textRect; } }

	/// <summary>Scaled down until it fits the box; never scaled up.</summary>
	public void resizeToFit(float maxWidth, float maxHeight) {
		scale = Math.Min(1.0f, Math.Min(maxWidth / textRect.width, maxHeight / textRect.height));
	}

	/// <summary>Thousands are written with a K: 1500 is "1.5K".</summary>
	public static string LabelForThousands(int value) {
		return value >= 1000 ? (value / 1000.0f).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "K" : value.ToString();
	}
}

/// <summary>
/// A sprite that shows its frames in turn ("name_1" to "name_N"), playing the sound set for a frame
/// as it shows, and signals when the last one has shown.
/// </summary>
public class CandyAnimatedSprite : FSprite {
	public delegate void CandyAnimatedSpriteSignalDelegate(CandyAnimatedSprite sprite);
	public event CandyAnimatedSpriteSignalDelegate SignalAnimationEnded;

	int _frameCount;
	string _framePrefix;
	float _framesPerSecond;
	int _shownFrame;
	float _animationTime;
	GoTween _tween;
	Dictionary<int, string> _frameSounds = new Dictionary<int, string>();

	/// <summary>
	/// Its one caller passes false for both flags, which by their names would loop it and play it at
	/// once; it plays once, when restarted.
	/// </summary>
	public CandyAnimatedSprite(int frameCount, string firstFrameElementName, float framesPerSecond, bool loops, bool playsAtOnce) : base(firstFrameElementName) {
		_frameCount = frameCount;
		_framePrefix = firstFrameElementName.Substring(0, firstFrameElementName.LastIndexOf('_') + 1);
		_framesPerSecond = framesPerSecond;
	}

	/// <summary>Seconds into the animation; GoKit moves it on.</summary>
	public float animationTime {
		get { return _animationTime; }
		set {
			_animationTime = value;
			ShowFrame(Math.Min(_frameCount, (int)(value * _framesPerSecond) + 1));
		}
	}

	public void SetFrameTriggeredSound(int frame, string soundName) {
		_frameSounds[frame] = soundName;
	}

	public void Restart() {
		if (_tween != null) {
			_tween.destroy();
		}
		_shownFrame = 0;
		animationTime = 0;
		GoTweenConfig config = new GoTweenConfig().floatProp("animationTime", _frameCount / _framesPerSecond).onComplete(AnimationEnded);
		_tween = Go.to(this, _frameCount / _framesPerSecond, config);
	}

	void ShowFrame(int frame) {
		if (frame != _shownFrame) {
			_shownFrame = frame;
			SetElementByName(_framePrefix + frame);
			if (_frameSounds.ContainsKey(frame)) {
				CandySoundManager.PlaySound(_frameSounds[frame]);
			}
		}
	}

	void AnimationEnded(AbstractGoTween abt) {
		if (SignalAnimationEnded != null) {
			SignalAnimationEnded(this);
		}
	}
}

/// <summary>Sounds and music by name; what is heard goes to the phone stand-in's speaker.</summary>
public static class CandySoundManager {
	static string _music;
	static bool _musicPaused;

	public static bool isMusicPlaying { get { return _music != null && !_musicPaused; } }
	public static bool isMusicPaused { get { return _music != null && _musicPaused; } }

	internal static void Reset() {
		_music = null;
		_musicPaused = false;
	}

	public static void PlaySound(string soundName, float volume = 1) {
		Phone.Record("sound", soundName);
	}

	public static void PlayMusic(string musicName, float volume) {
		_music = musicName;
		_musicPaused = false;
		Phone.Record("music", musicName + " plays");
	}

	public static void PauseMusic() {
		_musicPaused = true;
	}

	/// <summary>Its one call passes (false, 1, 1); what the three values chose is not known here.</summary>
	public static void ResumeMusic(bool arg1, float arg2, float arg3) {
		_musicPaused = false;
	}

	public static void StopMusic() {
		_music = null;
		_musicPaused = false;
	}
}

/// <summary>A native phone message, answered by the person at the host.</summary>
public class CandyNativeMessageDialog {
	string _title;
	string _message;
	string _okButtonText;

	public event Action OkResponse;

	public CandyNativeMessageDialog(string title, string message, string okButtonText) {
		_title = title;
		_message = message;
		_okButtonText = okButtonText;
	}

	public void Show() {
		Phone.ShowDialog(_title, _message, new string[] { _okButtonText }, delegate (int button) {
			if (OkResponse != null) {
				OkResponse();
			}
		});
	}
}

/// <summary>A native phone question with a confirm and a cancel button.</summary>
public class CandyNativeConfirmDialog {
	string _title;
	string _message;
	string _confirmButtonText;
	string _cancelButtonText;

	public event Action<bool> ConfirmResponse;

	public CandyNativeConfirmDialog(string title, string message, string confirmButtonText, string cancelButtonText) {
		_title = title;
		_message = message;
		_confirmButtonText = confirmButtonText;
		_cancelButtonText = cancelButtonText;
	}

	public void Show() {
		Phone.ShowDialog(_title, _message, new string[] { _confirmButtonText, _cancelButtonText }, delegate (int button) {
			if (ConfirmResponse != null) {
				ConfirmResponse(button == 0);
			}
		});
	}
}
