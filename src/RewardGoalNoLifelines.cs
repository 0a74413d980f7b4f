/// <summary>
/// Win without using any lifeline. Pays the count of the given lifeline.
/// </summary>
public class RewardGoalNoLifelines : RewardGoal {
	public RewardGoalNoLifelines(LifelineType lifelineType, int count) : base(RewardType.Lifelines, lifelineType, count) {
	}

	public override bool WasRewardAchieved() {
		foreach (int used in gameScene.lifelinesUsed.Values) {
			if (used > 0) {
				return false;
			}
		}
		return true;
	}

	public override string RewardDescription() {
		return "Win without using any lifelines to earn\n" + RewardLifelinesText() + "!";
	}
}
