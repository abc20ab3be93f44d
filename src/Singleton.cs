using UnityEngine;

/// <summary>
/// Base of every manager: one instance, found in the scene or created on first use, kept across
/// scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;
	private static bool m_ApplicationIsQuitting = false;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = (T)FindObjectOfType(typeof(T));

				// Once the application quits, no new instance is made for the code that runs
				// during teardown.
				if (m_Instance == null && !m_ApplicationIsQuitting)
				{
					m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}

			return m_Instance;
		}
	}

	public virtual void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		m_Instance = this as T;
		DontDestroyOnLoad(gameObject);
	}

	protected virtual void OnApplicationQuit()
	{
		m_ApplicationIsQuitting = true;
	}
}
