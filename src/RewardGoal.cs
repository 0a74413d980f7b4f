/// <summary>
/// What a reward goal pays: lifelines or bonus points. GameScene names the points kind AddPoints and
/// the result screen names it Points; both are the one value.
/// </summary>
public enum RewardType {
	Lifelines,
	Points,
	AddPoints = Points
}

/// <summary>
/// A level's goal, offered on the level start screen and paid when a win meets it. For the
/// lifeline kinds rewardMultiplier is the number of rewardLifeline paid.
/// </summary>
public abstract class RewardGoal {
	public RewardType rewardType;
	public LifelineType rewardLifeline;
	public float rewardMultiplier;

	protected RewardGoal(RewardType rewardType, LifelineType rewardLifeline, float rewardMultiplier) {
		this.rewardType = rewardType;
		this.rewardLifeline = rewardLifeline;
		this.rewardMultiplier = rewardMultiplier;
	}

	public abstract bool WasRewardAchieved();

	public abstract string RewardDescription();

	public virtual string RewardResultDescription() {
		return "You earned " + RewardLifelinesText() + "!";
	}

	/// <summary>
	/// For example 2 "More Time" lifelines.
	/// </summary>
	protected string RewardLifelinesText() {
		int count = (int) rewardMultiplier;
		return count + " \"" + LifelineButton.LifelineTypeName(rewardLifeline) + "\" lifeline" + (count == 1 ? string.Empty : "s");
	}

	protected static GameScene gameScene {
		get { return ((Explorer11) CandyBase.instance).gameScene; }
	}
}
