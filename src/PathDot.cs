using UnityEngine;

/// <summary>
/// One dot of a path trail; it moves its material color toward a target color over time.
/// </summary>
public class PathDot:MonoBehaviour
{
	private Color m_Color;
	private float m_BlinkTime;

	Material m_Material;
	bool m_Start;
	float m_TimeSinceStart;
	float m_TargetTime;
	Color m_TargetColor;

	void Awake()
	{
		// renderer.material returns this dot's own material instance, so tinting one dot does not
		// affect the others.
		m_Material = renderer.material;
		m_Start = false;
		m_TimeSinceStart = 0;
	}

	//
	// sets the dot's color to green
	//
	public void Green()
	{
		m_Color = Color.green;
		renderer.material.color = m_Color;
	}

	//
	// sets the dot's color to red
	//
	public void Red()
	{
		m_Color = Color.red;
		renderer.material.color = m_Color;
	}

	//
	// current color to white color and back blink
	//
	public void WhiteBlink(float blinkTime)
	{
		m_BlinkTime = blinkTime;
		if(m_Color == Color.green)
		{
			ColorTo(Color.white, m_BlinkTime);
		}
		else
		{
			// Red dots blink to light grey rather than white.
			ColorTo(new Color(0.75f, 0.75f, 0.75f), m_BlinkTime);
		}
		// The dot goes back to its base color after one blink time, so a full blink takes twice
		// blinkTime.
		Invoke("ResetColor", m_BlinkTime);
	}

	//
	// sets the color back to the current color from transition
	//
	private void ResetColor()
	{
		ColorTo(m_Color, m_BlinkTime);
	}

	//
	// interpolates colors for a specified amount of time
	//
	public void ColorTo(Color color, float time)
	{
		m_Start = true;
		m_TimeSinceStart = 0;
		m_TargetTime = time;
		m_TargetColor = color;
	}

	public void FadeTo(float alpha, float time)
	{
		m_Start = true;
		m_TimeSinceStart = 0;
		m_TargetTime = time;
		// Keeps the current RGB and changes only the alpha.
		m_TargetColor = new Color(m_Material.color.r, m_Material.color.g, m_Material.color.b, alpha);
	}

	//
	// update function, used to calculate color interpolation
	//
	public void Update()
	{
		if(!m_Start)
		{
			return;
		}

		// The frame after the target time is still drawn, so the exact target color gets applied
		// before the dot stops.
		if(m_TimeSinceStart > m_TargetTime)
		{
			m_Start = false;
		}

		UpdateColor(Time.deltaTime);

		m_TimeSinceStart += Time.deltaTime;
	}

	private void UpdateColor(float deltaTime)
	{
		if(m_TimeSinceStart >= m_TargetTime)
		{
			m_Material.color = m_TargetColor;
			return;
		}

		// This is time remaining; each frame covers deltaTime/remaining of the gap, so the color
		// arrives on time even though the steps are uneven.
		float remainingTime = m_TargetTime - m_TimeSinceStart;
		Color colorDiff = m_TargetColor - m_Material.color;
		Color colorOffset = colorDiff * deltaTime / remainingTime;
		m_Material.color += colorOffset;
	}
}
