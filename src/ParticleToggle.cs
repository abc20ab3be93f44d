/*
 * Once a second, stops this object's particle system when the frame rate is slow and restarts it
 * otherwise.
 */
using UnityEngine;

public class ParticleToggle : MonoBehaviour
{
    public void Start()
    {
        m_Particle = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (!m_Check)
        {
            m_Check = true;
            // m_Check blocks further checks until Uncheck runs a second later; the string must
            // match that method's name.
            Invoke("Uncheck", 1.0f);

            // Check fps
            if (MobileUtils.IsSlowDevice())
            {
                m_Particle.Stop();
            }
            else
            {
                if (!m_Particle.isPlaying)
                    m_Particle.Play();
            }
        }
    }

    private void Uncheck()
    {
        m_Check = false;
    }

    private bool m_Check = false;
    private ParticleSystem m_Particle;
}
