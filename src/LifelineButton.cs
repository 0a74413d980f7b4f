/*
 * A sliced button for one lifeline type that shows the type's icon, its name split over two lines
 * and a badge with the remaining count. Setting count rebuilds the badge label, showing an
 * infinity sign when the unlimited purchase is owned and hiding the badge at zero. Bounce runs a
 * delayed double-hop animation. The static helpers turn a LifelineType into display text and
 * sprite names, and the level scenes also call them.
 */
using System;
using UnityEngine;

public class LifelineButton : CandySliceButton
{
	private LifelineType _lifelineType;
	private FSprite _lifelineCountBadge;
	private CandyLabelWithShadow _countLabel;
	private int _count;
	/// <summary>
	/// Bounds for resizeToFit, so longer counts shrink to fit inside the badge.
	/// </summary>
	private float _maxCountWidth = 20;
	private float _maxCountHeight = 23;

	private GoTweenChain _bounceChain;
	/// <summary>
	/// Bounce waits _delayDuration seconds, then runs four steps of _bounceDuration, each moving
	/// _bounceHeight up or down.
	/// </summary>
	private float _delayDuration = 5f;
	private float _bounceDuration = .15f;
	private float _bounceHeight = 15f;

	/// <summary>
	/// Store buttons pass no click sound and skip the lifeline sound subscription below.
	/// </summary>
	public LifelineButton(LifelineType lifelineType, bool isStore = false) : base("GAME_navButtonLight", 122, 47, 23.5f, 17.5f, 23.5f, 17.5f, isStore ? null : ((Explorer11)CandyBase.instance).storeButtonSound.name)
	{
		_lifelineType = lifelineType;

		FSprite lifelineIcon = new FSprite(LifelineIconName(lifelineType, "GAME"));
		lifelineIcon.scale = 0.43f;
		// Insets the icon 31 units from the button's left edge, while the badge sits near the
		// top-right corner.
		lifelineIcon.x = 31 - width / 2;
		lifelineIcon.y = -2;
		AddChild(lifelineIcon);

		// A two-word name such as "More Time" is drawn as "More" over "Time".
		SetLabel("Elegance72_game", LifelineTypeName(lifelineType).Replace(' ', '\n'), 17f, 1f, 0.55f, 0f);

		_lifelineCountBadge = new FSprite("GAME_gameBtnLifelineBadge");
		_lifelineCountBadge.scale = 0.87f;
		_lifelineCountBadge.x = width / 2 - 2;
		_lifelineCountBadge.y = height / 2 - 5;
		AddChild(_lifelineCountBadge);

		_countLabel = new CandyLabelWithShadow("Elegance72_game", "0", Color.white);
		_countLabel.x = _lifelineCountBadge.x;
		_countLabel.y = _lifelineCountBadge.y + 1;
		_countLabel.resizeToFit(_maxCountWidth, _maxCountHeight);
		AddChild(_countLabel);

		if (!isStore)
		{
			this.SignalRelease += PlayLifelineSound;
		}
	}

	public LifelineType lifelineType
	{
		get
		{
			return _lifelineType;
		}
	}

	public int count
	{
		get
		{
			return _count;
		}
		set
		{
			_count = value;
			// The label is replaced rather than edited because the unlimited case uses a different
			// font. In that case the badge alpha keeps its previous value.
			this.RemoveChild(_countLabel);

			if (CandyBase.instance.IsItemPurchased("com.telvanex.explorer11.unlimited"))
			{
				_countLabel = new CandyLabelWithShadow("ArialRoundedMT48_game", Convert.ToString('\u221E'), Color.white);
				_countLabel.x = _lifelineCountBadge.x;
				_countLabel.y = _lifelineCountBadge.y + 3;
			}
			else
			{
				_countLabel = new CandyLabelWithShadow("Elegance72_game", "0", Color.white);
				_countLabel.text = _count.ToString();
				if (_count == 0)
				{
					_lifelineCountBadge.alpha = 0;
					_countLabel.alpha = 0;
				}
				else
				{
					_lifelineCountBadge.alpha = 1;
					_countLabel.alpha = 1;
				}
				_countLabel.x = _lifelineCountBadge.x;
				_countLabel.y = _lifelineCountBadge.y + 1;
			}
			_countLabel.resizeToFit(_maxCountWidth, _maxCountHeight);
			this.AddChild(_countLabel);
		}
	}

	public void Bounce(bool start)
	{
		if (start)
		{
			// The steps are relative, so the two hops return the button to its starting y. The
			// last step's completion notifies the game scene only while it is current and not
			// paused.
			_bounceChain = new GoTweenChain();
			_bounceChain.appendDelay(_delayDuration);

			GoTweenConfig up = new GoTweenConfig().floatProp("y", _bounceHeight, true).setEaseType(GoEaseType.Linear);
			GoTweenConfig down = new GoTweenConfig().floatProp("y", -_bounceHeight, true).setEaseType(GoEaseType.Linear);

			GoTween step1 = new GoTween(this, _bounceDuration, up, null);
			step1.setOnBeginHandler(delegate (AbstractGoTween abt)
			{
				CandySoundManager.PlaySound(((Explorer11)CandyBase.instance).lifelineBounceSound.name);
			});

			_bounceChain.append(step1);
			_bounceChain.append(new GoTween(this, _bounceDuration, down));
			_bounceChain.append(new GoTween(this, _bounceDuration, up));
			_bounceChain.append(new GoTween(this, _bounceDuration, down, delegate (AbstractGoTween abt)
			{
				if (!((Explorer11)CandyBase.instance).gameScene.isPaused && ((Explorer11)CandyBase.instance).currentScene == ((Explorer11)CandyBase.instance).gameScene)
				{
					((Explorer11)CandyBase.instance).gameScene.LifelineBounce();
				}
			}));
			_bounceChain.play();
		}
		else if (_bounceChain != null)
		{
			// Stopping destroys the pending chain, and does nothing if none was started.
			_bounceChain.destroy();
		}
	}

	private void PlayLifelineSound(CandySliceButton button)
	{
		// Reads the count property, so releasing a spent lifeline makes no sound.
		if (count > 0)
		{
			CandySoundManager.PlaySound(((Explorer11)CandyBase.instance).lifelineSound.name);
		}
	}

	/// <summary>
	/// Inserts a space before each capital after the first, so "SneakPeek" becomes "Sneak Peek" and
	/// "RevealOne" becomes "Reveal One".
	/// </summary>
	public static string LifelineTypeName(LifelineType lifelineType)
	{
		string result = string.Empty;
		string lifelineName = lifelineType.ToString();

		result = lifelineName[0].ToString();
		for (int i = 1; i < lifelineName.Length; i++)
		{
			if (char.IsUpper(lifelineName[i]))
			{
				result += " ";
			}
			result += lifelineName[i].ToString();
		}

		return result;
	}

	/// <summary>
	/// Appends a per-type suffix to the prefix, so MoreTime with "GAME" gives "GAME_clock". A type
	/// not listed returns the prefix alone.
	/// </summary>
	public static string LifelineIconName(LifelineType lifelineType, string prefix = "GAME")
	{
		string name = string.Empty;

		switch (lifelineType)
		{
			case LifelineType.MoreTime:
				name = "_clock";
				break;
			case LifelineType.RevealOne:
				name = "_reveal";
				break;
			case LifelineType.ZapTime:
				name = "_lightning";
				break;
			case LifelineType.SneakPeek:
				name = "_3Dglasses";
				break;
			case LifelineType.ClearHalf:
				name = "_clearhalf";
				break;
			case LifelineType.SkipLevel:
				name = "_fastForward";
				break;
		}

		return prefix + name;
	}
}
