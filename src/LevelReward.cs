using UnityEngine;

/// <summary>
/// Reward icon (bonus or developer score) under a level button of the map. Flagged marks it with
/// its second frame, unflagged shows the first.
/// </summary>
public class LevelReward : MonoBehaviour
{
	public bool Flagged
	{
		set
		{
			FrameAssist frames = GetComponent<FrameAssist>();
			if (frames != null)
			{
				frames.Frame = value ? 1 : 0;
			}
		}
	}
}
