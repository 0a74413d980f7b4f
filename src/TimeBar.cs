/*
 * Draws a vertical countdown bar made of equal pill cells, each a black backing with a coloured
 * overlay stacked on top: red at the bottom, then yellow, then green. Setting percentTime, a
 * fraction from 0 to 1, makes the overlays fully opaque for cells below that fraction and partly
 * opaque for the cell it falls in. LoadInitialTime animates the same fill through a chain of very
 * short alpha tweens and plays a fill sound.
 */
using System;
using UnityEngine;

public class TimeBar : FContainer
{
	private float _percentTime = 0.0f;
	private float _width;
	private float _height;

	private FSprite[] _blackTimeCells;
	private FSprite[] _coloredTimeCells;

	private int _totalCellCount = 0;

	public TimeBar(int greenCount, int yellowCount, int redCount, float totalPointHeight)
	{
		_height = totalPointHeight;
		_totalCellCount = greenCount + yellowCount + redCount;
		_blackTimeCells = new FSprite[_totalCellCount];
		_coloredTimeCells = new FSprite[_totalCellCount];

		FSprite sprite = new FSprite("GAME_countdownPillBlack");
		float spriteSetHeight = sprite.height;
		// Scales cells so that all of them stacked fill totalPointHeight; for a height of 300, 20
		// cells and a sprite 30 high, the scale is 0.5 and each cell is 15 tall.
		float scale = totalPointHeight / (spriteSetHeight * _totalCellCount);

		_width = sprite.width * scale;

		// Index 0 is the bottom cell, so red fills the lowest slots and green the highest.
		InitCells(0, redCount, "GAME_countdownPillRed", scale, spriteSetHeight);
		InitCells(redCount, yellowCount, "GAME_countdownPillYellow", scale, spriteSetHeight);
		InitCells(redCount + yellowCount, greenCount, "GAME_countdownPillGreen", scale, spriteSetHeight);
	}

	private void InitCells(int fromIndex, int count, string coloredSpriteName, float scale, float baseCellHeight)
	{
		for (int i=0; i<count; i++)
		{
			int newIndex = fromIndex + i;

			_blackTimeCells[newIndex] = new FSprite("GAME_countdownPillBlack");
			_blackTimeCells[newIndex].scale = scale;
			// Uses the height property, which relies on _height being set in the constructor
			// before InitCells runs. With 15-point cells in a 300 bar, cell 0 is centred at 0 -
			// 150 + 7.5 = -142.5.
			_blackTimeCells[newIndex].y = newIndex * baseCellHeight * scale - height / 2.0f + baseCellHeight * scale / 2.0f;
			AddChild(_blackTimeCells[newIndex]);

			_coloredTimeCells[newIndex] = new FSprite(coloredSpriteName);
			_coloredTimeCells[newIndex].scale = scale;
			_coloredTimeCells[newIndex].y = newIndex * baseCellHeight * scale - height / 2.0f + baseCellHeight * scale / 2.0f;
			_coloredTimeCells[newIndex].alpha = 0.0f;
			AddChild(_coloredTimeCells[newIndex]);
		}
	}

	public void EmptyBar()
	{
		foreach (FSprite sprite in _coloredTimeCells)
		{
			sprite.alpha = 0.0f;
		}
	}

	public void LoadInitialTime(float percentFilled)
	{
		_percentTime = percentFilled;
		EmptyBar();
		GoTweenChain chain = new GoTweenChain();
		var fillConfig = new GoTweenConfig().setDelay(0.0f).floatProp("alpha", 1.0f);
		// Counts the whole cells to fill: with 20 cells and 0.47, 9.4 floors to 9, so cells 0 to 8
		// fill and cell 9 gets alpha 0.4.
		int numIterations = (int)(Math.Floor(_totalCellCount*percentFilled));
		if (numIterations > 0)
		{
			for (int i=0; i<numIterations; i++)
			{
				GoTween tween = new GoTween(_coloredTimeCells[i], 0.01f, fillConfig);
				chain.append(tween);
			}
		}
		// At exactly full, no partial cell exists, and skipping this step avoids indexing one past
		// the last cell.
		if (numIterations != _totalCellCount)
		{
			var fillConfig2 = new GoTweenConfig().setDelay(0.0f).floatProp("alpha", _totalCellCount*percentFilled - numIterations);
			GoTween tween = new GoTween(_coloredTimeCells[numIterations], 0.01f, fillConfig2);
			chain.append(tween);
		}
		CandySoundManager.PlaySound((CandyBase.instance as Explorer11).fillSound.name);
		chain.play();
	}

	public float percentTime
	{
		get { return _percentTime; }
		set { RedrawTime(_percentTime, value); }
	}

	/// <summary>
	/// Changes only the cells between the old and new levels. For example, with 20 cells going from
	/// 0.5 to 0.42, the levels are 10 and 8, so cells 9 and 10 are cleared and then cell 8 gets
	/// alpha 0.4. Going from 0.42 to 0.5 fills cells 8 and 9, and cell 10 gets alpha 0.
	/// </summary>
	private void RedrawTime(float currentTime, float newTime)
	{
		float direction = currentTime - newTime;

		int currentCheck = (int)Math.Floor(_totalCellCount * currentTime);
		int newCheck = (int)Math.Floor(_totalCellCount * newTime);

		newCheck = (newCheck > _coloredTimeCells.Length ? _coloredTimeCells.Length : newCheck); // hack for < 100 point scales
		
		if (direction > 0.0f)
		{
			// counting down
			for (int i=Math.Max(newCheck + 1, 0); i<=currentCheck && i<_coloredTimeCells.Length; i++)
			{
				_coloredTimeCells[i].alpha = 0.0f;
			}
		}
		else if (direction < 0.0f)
		{
			// filling up
			for (int i=currentCheck; i<newCheck; i++)
			{
				_coloredTimeCells[i].alpha = 1.0f;
			}
		}

		// Skips the partial cell when the bar is full or the level is negative, since neither has
		// a cell to shade.
		if (newCheck >= 0 && (newCheck != _totalCellCount))
		{
			_coloredTimeCells[newCheck].alpha = _totalCellCount*newTime - newCheck;
		}

		_percentTime = newTime;
	}

	public float width
	{
		get { return _width; }
	}

	public float height
	{
		get { return _height; }
	}

}
