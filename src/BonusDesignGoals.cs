using UnityEngine;

/// <summary>
/// Judges the level's bonus design goal (LevelData.BonusDesignGoal, a lang id). The design asked
/// for is a garden grown to its best: every plant of the level grown to the highest level it may
/// take. Nothing grown yet is neutral; a plant grown below its highest level fails the design
/// (until it is grown again); all plants at their highest level completes it.
/// </summary>
public static class BonusDesignGoals
{
	public static BonusResult CurrentResult()
	{
		LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
		if (level == null || string.IsNullOrEmpty(level.BonusDesignGoal))
		{
			return BonusResult.Neutral;
		}

		Plant[] plants = (Plant[])Object.FindObjectsOfType(typeof(Plant));
		if (plants.Length == 0)
		{
			return BonusResult.Neutral;
		}

		int grownAtBest = 0;
		foreach (Plant plant in plants)
		{
			if (plant.GrownLevel <= 0)
			{
				continue;
			}

			if (plant.GrownLevel < plant.AvailablePlantLevel)
			{
				return BonusResult.Fail;
			}

			grownAtBest++;
		}

		return grownAtBest == plants.Length ? BonusResult.Complete : BonusResult.Neutral;
	}
}
