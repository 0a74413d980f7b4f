using System;
using UnityEngine;

/// <summary>
/// One tile of a level's picture. row and column are its home cell, positionRow and positionColumn
/// the cell it stands in. A revealed tile is locked in place and shows a lock.
/// </summary>
public class SlicedImageSprite : FContainer {
	private FSprite _slice;
	private FSprite _dropSignifier;
	private FSprite _revealedSignifier;
	private FSprite _shimmer;
	private int _row;
	private int _column;
	private int _positionRow;
	private int _positionColumn;
	private bool _isRevealed;
	
	public SlicedImageSprite(int level, int row, int column) {
		_row = row;
		_column = column;
		_positionRow = row;
		_positionColumn = column;
		
		_slice = new FSprite(SlicedImageAtlas.ElementName(level, row, column));
		AddChild(_slice);
		
		_dropSignifier = AddHiddenOverlay();
		
		_revealedSignifier = new FSprite("GAME_revealedLock");
		_revealedSignifier.alpha = 0.0f;
		AddChild(_revealedSignifier);
		
		_shimmer = AddHiddenOverlay();
	}
	
	/// <summary>
	/// A white sprite over the whole tile, not shown yet.
	/// </summary>
	private FSprite AddHiddenOverlay() {
		FSprite overlay = new FSprite("Futile_White");
		overlay.width = _slice.width;
		overlay.height = _slice.height;
		overlay.alpha = 0.0f;
		AddChild(overlay);
		return overlay;
	}
	
	public int row { get { return _row; } }
	public int column { get { return _column; } }
	public int positionRow { get { return _positionRow; } set { _positionRow = value; } }
	public int positionColumn { get { return _positionColumn; } set { _positionColumn = value; } }
	public bool isRevealed { get { return _isRevealed; } }
	public float width { get { return _slice.width; } }
	public float height { get { return _slice.height; } }
	
	public bool IsCorrect() {
		return positionRow == row && positionColumn == column;
	}
	
	public bool WasHit(Vector2 point) {
		Vector2 localPoint = GlobalToLocal(point);
		return Math.Abs(localPoint.x) <= width / 2.0f && Math.Abs(localPoint.y) <= height / 2.0f;
	}
	
	/// <summary>
	/// A short flash, when a locked tile is touched.
	/// </summary>
	public void Shimmer() {
		_shimmer.alpha = 0.8f;
		Go.to(_shimmer, 0.3f, new GoTweenConfig().floatProp("alpha", 0.0f));
	}
	
	/// <summary>
	/// Locks the tile. A fresh reveal drops the lock in and, once it lands, gives touch back, which
	/// the Reveal One lifeline took away; a restored game shows it at once.
	/// </summary>
	public void OverlayRevealedSignifier(bool revealed, bool animate) {
		_isRevealed = revealed;
		_revealedSignifier.scale = 1.0f;
		_revealedSignifier.alpha = revealed ? 1.0f : 0.0f;
		if (revealed && animate) {
			_revealedSignifier.MoveToFront();
			_revealedSignifier.scale = 3.0f;
			_revealedSignifier.alpha = 0.0f;
			GoTweenConfig lockConfig = new GoTweenConfig().floatProp("scale", 1.0f).floatProp("alpha", 1.0f);
			lockConfig.onComplete(delegate(AbstractGoTween abt) {
				FTouchManager.isEnabled = true;
			});
			Go.to(_revealedSignifier, 0.5f, lockConfig);
			CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).sliceRevealedSound.name);
		}
	}
	
	/// <summary>
	/// Marks the tile a drag would drop on.
	/// </summary>
	public void OverlayDropSignifier(bool show) {
		_dropSignifier.alpha = show ? 0.4f : 0.0f;
	}
}
