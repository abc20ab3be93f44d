using UnityEngine;

public class PreLoadingSplashManager : Singleton<PreLoadingSplashManager>
{
  public GameObject m_LoadingSplashPrefab;
  private GameObject m_LoadingSplash;


  public void ShowLoadingSplash()
  {
    // The splash exists only after OnLevelWasLoaded has created it. Before that, and in the
    // skipped cases, this call does nothing.
    if (m_LoadingSplash == null)
      return;

    //Gambiarrinha to fix cutscene window in first loading splash screen after new fullscreen popup was added. 
    if (Application.loadedLevelName == "cutsceneMenu")
    {
      m_LoadingSplash.transform.localScale = new Vector3(1.406f, 1.406f, 1f);
    }

    m_LoadingSplash.SetActive(true);
  }


  private void OnLevelWasLoaded(int level)
  {
    // No splash is created for level 0, or when system memory is reported as 400 MB or less. A
    // report of 0 is not treated as low memory.
    if (m_LoadingSplashPrefab == null || level == 0 || SystemInfo.systemMemorySize <= 400 && SystemInfo.systemMemorySize != 0)
      return;
    
    m_LoadingSplash = (GameObject)Instantiate(m_LoadingSplashPrefab);

    // Created hidden and shown only by ShowLoadingSplash.
    m_LoadingSplash.SetActive(false);
  }
}
