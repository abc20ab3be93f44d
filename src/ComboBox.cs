using UnityEngine;

/// <summary>
/// Drop-down list for the immediate-mode GUI: a button that shows the chosen entry and, once
/// pressed, opens the entries below it; pressing one chooses it and closes the list.
/// </summary>
public class ComboBox
{
	private bool m_IsOpen = false;
	private int m_SelectedItemIndex = 0;

	public ComboBox()
	{
	}

	public int GetSelectedItemIndex()
	{
		return m_SelectedItemIndex;
	}

	/// <summary>
	/// Draws the box in the rectangle and, when open, one entry per row below it. Call it from
	/// OnGUI every frame; returns the chosen index.
	/// </summary>
	public int List(Rect rect, string buttonText, GUIContent[] listContent, GUIStyle listStyle)
	{
		if (GUI.Button(rect, buttonText))
			m_IsOpen = !m_IsOpen;

		if (m_IsOpen && listContent != null)
		{
			for (int i = 0; i < listContent.Length; i++)
			{
				Rect itemRect = new Rect(rect.x, rect.y + rect.height * (i + 1), rect.width, rect.height);
				if (GUI.Button(itemRect, listContent[i], listStyle))
				{
					m_SelectedItemIndex = i;
					m_IsOpen = false;
				}
			}
		}

		if (listContent != null && m_SelectedItemIndex >= listContent.Length)
			m_SelectedItemIndex = 0;

		return m_SelectedItemIndex;
	}
}
