/*
 * Marks a target with a pulsing marker. Setting Target copies the target's layer and sorting,
 * moves the marker there with m_Offset added, and ping-pongs its scale between Min and Max over
 * Time; null hides it.
 */
using UnityEngine;

public class LevelIndicator : MonoBehaviour
{
	public Vector3 m_Offset;
	public float Min;
	public float Max;
	public float Time;
	bool Forward;

	public GameObject Target
	{
		set
		{
			gameObject.SetActive(value != null);
			if(value)
			{
				if(LeanTween.isTweening(gameObject))
				{
					LeanTween.cancel(gameObject);
				}

				gameObject.layer = value.layer;
				// A sorting order one below the target draws the marker behind it.
				renderer.sortingOrder = value.renderer.sortingOrder - 1;
				renderer.sortingLayerID = value.renderer.sortingLayerID;
				transform.position = value.transform.position + m_Offset;

				transform.localScale = new Vector2(Min, Min);
				LeanTween.scale(gameObject, new Vector3(Max, Max), Time).setLoopPingPong();
			}
			else
			{
				LeanTween.cancel(gameObject);
			}
		}
	}
}
