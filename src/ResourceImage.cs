using System.Collections;
using UnityEngine;

/// <summary>
/// Indicator of a gained or spent resource that IngameMenu spawns over a level object: an icon
/// (the FrameAssist frame of the resource) with its amount, moved up while it fades.
/// </summary>
public class ResourceImage : MonoBehaviour
{
	// Icon frames of the basic resources (Wood, Seed, Tool, Rock, Cash) and of the special ones
	// (Water, Time, Coin, Mana, Tnt, Oxygen), as in the cost tooltip's icon sheet.
	private static readonly int[] BASIC_FRAMES = { 0, 1, 2, 3, 9 };
	private static readonly int[] SPECIAL_FRAMES = { 4, 10, 9, 13, 14, 17 };

	public float seconds;
	public Vector3 startpos;
	public Vector3 to;
	public Vector3 endpos;

	public ResourceType ResourceType
	{
		set
		{
			int index = (int)value;
			if (index >= 0 && index < BASIC_FRAMES.Length)
			{
				SetIcon(BASIC_FRAMES[index]);
			}
			else if (index >= (int)ResourceType.Water && index - (int)ResourceType.Water < SPECIAL_FRAMES.Length)
			{
				SetIcon(SPECIAL_FRAMES[index - (int)ResourceType.Water]);
			}
		}
	}

	public SpecialResourceType SpecialResourceType
	{
		set
		{
			int index = (int)value;
			if (index >= 0 && index < SPECIAL_FRAMES.Length)
			{
				SetIcon(SPECIAL_FRAMES[index]);
			}
		}
	}

	/// <summary>
	/// Moves from startpos towards to over seconds, then settles on endpos. Run by IngameMenu,
	/// which may destroy the indicator at the end, so a destroyed indicator ends it.
	/// </summary>
	public IEnumerator MoveUp()
	{
		float passed = 0f;
		while (passed < seconds)
		{
			if (this == null)
			{
				yield break;
			}

			transform.position = Vector3.Lerp(startpos, to, passed / seconds);
			yield return null;
			passed += Time.deltaTime;
		}

		if (this != null)
		{
			transform.position = endpos;
		}
	}

	private void SetIcon(int frame)
	{
		FrameAssist frames = GetComponentInChildren<FrameAssist>();
		if (frames != null)
		{
			frames.Frame = frame;
		}
	}
}
