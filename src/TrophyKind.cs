/// <summary>
/// The tiers of a trophy, as SaveData stores them (0 = not earned).
/// </summary>
public static class TrophyKind
{
	public const int LEVEL0 = 0;
	public const int LEVEL1 = 1;
	public const int LEVEL2 = 2;
	public const int LEVEL3 = 3;
}
