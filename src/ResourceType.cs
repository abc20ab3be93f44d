/// <summary>
/// The level's resources. 0..4 index the object costs; Stones starts the slots that follow the ten
/// human slots in the cost tooltip, and Water starts the special-cost slots.
/// </summary>
public enum ResourceType
{
	Wood = 0,
	Seed = 1,
	Tool = 2,
	Rock = 3,
	Cash = 4,
	Stones = 10,
	Water = 15,
	Time = 16,
	Coin = 17
}

/// <summary>
/// The kinds of workers a level object can ask for; YndikatLeader is the lowest.
/// </summary>
public enum HumanResourceType
{
	YndikatLeader = 0,
	Worker1,
	Worker2,
	Worker3,
	Worker4,
	Worker5,
	Worker6,
	Worker7,
	Worker8,
	Worker9
}

/// <summary>
/// The special costs of a level object, in the order of getObjectSpecialCosts().
/// </summary>
public enum SpecialResourceType
{
	Water = 0,
	Time = 1,
	Coin = 2,
	Mana = 3,
	Tnt = 4,
	Oxygen = 5
}
