using System;

/// <summary>
/// Win with at least the given ratio of the level's starting score still on the clock. Pays the
/// count of the given lifeline.
/// </summary>
public class RewardGoalScore : RewardGoal {
	private float _scoreRatio;

	public RewardGoalScore(LifelineType lifelineType, int count, float scoreRatio) : base(RewardType.Lifelines, lifelineType, count) {
		_scoreRatio = scoreRatio;
	}

	private int GetScoreNeeded() {
		return (int) Math.Round(GameLogic.GetStartingScore() * _scoreRatio);
	}

	public override bool WasRewardAchieved() {
		return gameScene.currentPoints >= GetScoreNeeded();
	}

	public override string RewardDescription() {
		return "Score " + GetScoreNeeded() + " points or more to earn\n" + RewardLifelinesText() + "!";
	}
}
