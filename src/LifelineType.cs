/// <summary>
/// The lifelines, in GameLogic's order. The names are saved keys: LifelineButton.LifelineTypeName
/// splits them at capitals, so MoreTime is counted under "More TimeCOUNT".
/// </summary>
public enum LifelineType {
	MoreTime,
	RevealOne,
	ZapTime,
	SneakPeek,
	ClearHalf,
	SkipLevel
}
