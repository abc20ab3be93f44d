/// <summary>
/// The events that EventManager passes between the game's objects.
/// </summary>
public enum GameEvent
{
	LevelStarted,
	LevelFinished,
	GoalUpdated,
	OutroDialogue,
	ObjectActionFinish,
	PlantActionFinished,
	ResourceChanged,
	BonusHalfPrice,
	BonusAddOneWorker,
	ProfileChanged,
	GhostSpawned,
	GhostAllCleared,
	GhostCanRestartSpawn,
	BurglarCanRestartSpawn,
	VandalCanRestartSpawn
}
