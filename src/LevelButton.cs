/*
 * Shows a level button's number: if its DynamicFields has a "digit" field, the child "number" gets
 * sprite frame digit minus one and its renderer is enabled.
 */
using UnityEngine;

public class LevelButton:MonoBehaviour
{
	void Awake()
	{
		DynamicFields dynamicFields = (DynamicFields)GetComponent(typeof(DynamicFields));
		if(dynamicFields != null && dynamicFields.HasField("digit"))
		{
			Transform number = transform.FindChild("number");
			Renderer numberRenderer = (SpriteRenderer)number.GetComponent(typeof(SpriteRenderer));
			FrameAssist frameAssiss = (FrameAssist)number.GetComponent(typeof(FrameAssist));

			frameAssiss.Frame = Utils.ToInt(dynamicFields.GetValue("digit"), 0) - 1;
			numberRenderer.enabled = true;
		}
	}
}
