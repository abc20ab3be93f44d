/// <summary>
/// State of the level's bonus design goal: not decided yet, met, or missed.
/// </summary>
public enum BonusResult
{
	Neutral,
	Complete,
	Fail
}
