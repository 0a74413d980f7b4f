using System;

/// <summary>
/// Use the given lifeline during the level. Pays bonus points: the multiplier times the level's
/// starting score.
/// </summary>
public class RewardGoalUseLifeline : RewardGoal {
	public RewardGoalUseLifeline(LifelineType lifelineType, float pointsMultiplier) : base(RewardType.Points, lifelineType, pointsMultiplier) {
	}

	public int GetRewardPoints() {
		return (int) Math.Round(GameLogic.GetStartingScore() * rewardMultiplier);
	}

	public override bool WasRewardAchieved() {
		return gameScene.lifelinesUsed[rewardLifeline] > 0;
	}

	public override string RewardDescription() {
		return "Use a \"" + LifelineButton.LifelineTypeName(rewardLifeline) + "\" lifeline to earn\n" + GetRewardPoints() + " bonus points!";
	}

	public override string RewardResultDescription() {
		return "You earned " + GetRewardPoints() + " bonus points!";
	}
}
