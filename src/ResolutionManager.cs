using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Picks the screen resolution. Instead of offering every resolution the platform reports we
//manually pick resolutions with aspect ratios that we would like to support for now. 
public class ResolutionManager : Singleton<ResolutionManager>
{
  /// <summary>
  /// Steps of a resize: change the size first, then toggle fullscreen, then go back to Idle.
  /// </summary>
  private enum ScreenModes
  {
    Idle,
    PrepareToChangeSize,
    ChangingSize,
    PrepareToToggleFullscreen,
    ToggleFullScreen
  }

  //Eventually we want to support only 16x9, 16x10 and only one resolution per ratio. For now we will support both 4x3 and 16x9 
  //to make it easier to test on different hardware configurations.
  private Vector2[] ResolutionList_4x3 = new[] { new Vector2(1024, 768) };
  private Vector2[] ResolutionList_16x9 = new[] { new Vector2(1366, 768), new Vector2(1920, 1080) };
  private Vector2[] ResolutionList_16x10 = new[] { new Vector2(1280, 800), new Vector2(1680, 1050) };
  private Vector2[] ResolutionList_Retina = new[] { new Vector2(2560, 1600), new Vector2(2880, 1800) };  
  public List<Resolution> m_ChosenResolutionList;

  private ScreenModes m_ScreenMode;

  private int m_TargetScreenWidth;
  private int m_TargetScreenHight;
  private bool m_TargetFullScreen;

  private int m_ScreenWidth;
  private int m_ScreenHight;
  private bool m_Fullscreen;
  private float m_TimeSinceLastCheck;
  /// <summary>
  /// Seconds between polls of the actual screen state.
  /// </summary>
  private float m_CheckInterval = 0.5f;
  
  public void Awake()
  {
    CreateResolutionList();
    
    m_ScreenMode = ScreenModes.Idle;

    m_ScreenHight = Screen.height;
    m_ScreenWidth = Screen.width;
    m_Fullscreen = Screen.fullScreen;
  }


  public void Update()
  {
    if (m_ScreenMode == ScreenModes.Idle)
    {
      return;
    }

    // Polls the screen only while a change is in progress, giving the platform time to apply each
    // request.
    m_TimeSinceLastCheck += Time.deltaTime;
    if (m_TimeSinceLastCheck > m_CheckInterval)
    {
      m_ScreenWidth = Screen.width;
      m_ScreenHight = Screen.height;
      m_Fullscreen = Screen.fullScreen;

      if (m_ScreenMode == ScreenModes.PrepareToChangeSize || m_ScreenMode == ScreenModes.ChangingSize)
      {
        CheckResolution();
      }

      if (m_ScreenMode == ScreenModes.PrepareToToggleFullscreen || m_ScreenMode == ScreenModes.ToggleFullScreen)
      {
        CheckFullscreen();
      }

      m_TimeSinceLastCheck = 0;
    }
  }
  
  private void CheckResolution()
  {
    if (m_ScreenWidth != m_TargetScreenWidth || m_ScreenHight != m_TargetScreenHight)
    {
      if (m_ScreenMode != ScreenModes.ChangingSize)
      {
        // The request is sent once, on entering ChangingSize. After that, each poll waits until
        // the screen reports the target size.
        Screen.SetResolution(m_TargetScreenWidth, m_TargetScreenHight, m_Fullscreen);
      }
      m_ScreenMode = ScreenModes.ChangingSize;
    }
    else
    {
      // The size matches, so move on to the fullscreen step.
      m_ScreenMode = ScreenModes.PrepareToToggleFullscreen;
    }
  }


  private void CheckFullscreen()
  {
    if (m_Fullscreen != m_TargetFullScreen)
    {
      if (m_ScreenMode != ScreenModes.ToggleFullScreen)
      {
        // Sent once, on entering ToggleFullScreen. Later polls wait for Screen.fullScreen to
        // match.
        Screen.SetResolution(m_TargetScreenWidth, m_TargetScreenHight, m_TargetFullScreen);
      }
      m_ScreenMode = ScreenModes.ToggleFullScreen;
    }
    else
    {
      // Both size and fullscreen now match the target, so polling stops.
      m_ScreenMode = ScreenModes.Idle;
    }
  }
  
  //Collect the platform resolutions that we want to support
  private void CreateResolutionList()
  {
    // Only exact width and height matches are kept. The same size listed more than once by the
    // platform is added once per listing.
    Resolution[] resolutions = Screen.resolutions;
    m_ChosenResolutionList = new List<Resolution>();
    foreach (Resolution resolution in resolutions)
    {
      Vector2 currentResolution = new Vector2(resolution.width, resolution.height);
      if (ResolutionList_16x9.Contains(currentResolution))
      {
        m_ChosenResolutionList.Add(resolution);
      }
      else if (ResolutionList_16x10.Contains(currentResolution))
      {
        m_ChosenResolutionList.Add(resolution);
      }
      else if (ResolutionList_Retina.Contains(currentResolution))
      {
        m_ChosenResolutionList.Add(resolution);
      }
      else if (ResolutionList_4x3.Contains(currentResolution))
      {
        m_ChosenResolutionList.Add(resolution);
      }
    }
    // The list must be filtered before sorting, because GetBestResolution relies on the sorted
    // order.
    CleanChosenResolutions();

    //Finaly sort the list from the smallest to the bigger resolution
    m_ChosenResolutionList = m_ChosenResolutionList.OrderBy(x => x.width).ThenBy(y => y.height).ToList();

    // The settings menu gets the same list instance.
    SettingsMenu.ResolutionList = m_ChosenResolutionList;
  }

  //We want to avoid allowing the users to specify a resolution that will seriously widen or stenght the ratio. We want to keep as much of the
  //geometry as is so we want to stick to the resolutions that have the same aspect ratio what are platform resolution asking for.
  private void CleanChosenResolutions()
  {
    int countResolution16x9 = 0;
    int countResolution16x10 = 0;
    int countResolutionRetina = 0;
    foreach (Resolution resolution in m_ChosenResolutionList)
    {
      Vector2 currentResolution = new Vector2(resolution.width, resolution.height);
      if (ResolutionList_16x9.Contains(currentResolution))
      {
        countResolution16x9 += 1;
      }
      if (ResolutionList_16x10.Contains(currentResolution))
      {
        countResolution16x10 += 1;
      }
      if (ResolutionList_Retina.Contains(currentResolution))
      {
        countResolutionRetina += 1;
      }
    }
    // Iterates backwards so that RemoveAt does not skip entries.
    for (int i = m_ChosenResolutionList.Count - 1; i >= 0; i--)
    {
      Vector2 currentResolution = new Vector2(m_ChosenResolutionList[i].width, m_ChosenResolutionList[i].height);
      // Only the most common widescreen group is kept. Ties go to 16x9 first, then 16x10. 4x3
      // sizes are neither counted nor removed.
      if (countResolution16x9 >= countResolution16x10 && countResolution16x9 >= countResolutionRetina)
      {
        if (ResolutionList_16x10.Contains(currentResolution) || ResolutionList_Retina.Contains(currentResolution))
        {
          m_ChosenResolutionList.RemoveAt(i);
        }
      }
      else if (countResolution16x10 >= countResolution16x9 && countResolution16x10 >= countResolutionRetina)
      {
        if (ResolutionList_16x9.Contains(currentResolution) || ResolutionList_Retina.Contains(currentResolution))
        {
          m_ChosenResolutionList.RemoveAt(i);
        }
      }
      else if (countResolutionRetina >= countResolution16x9 && countResolutionRetina >= countResolution16x10)
      {
        if (ResolutionList_16x9.Contains(currentResolution) || ResolutionList_16x10.Contains(currentResolution))
        {
          m_ChosenResolutionList.RemoveAt(i);
        }
      }
    }
  }
  
  private Resolution CreateResolution(int width, int height)
  {
    Resolution resolution = new Resolution();
    resolution.width = width;
    resolution.height = height;
    return resolution;
  }
  
  //We sort the list before hand so we should always grab the resorces that is the biggest one in the list
  private Vector2 GetBestResolution()
  {
    // With no supported resolution, this falls back to 1366x768.
    if (m_ChosenResolutionList.Count == 0)
    {
      return ResolutionList_16x9[0];
    }
    // The last entry is the widest, and among equal widths the tallest.
    Resolution bestResolution = m_ChosenResolutionList[m_ChosenResolutionList.Count - 1];
    return new Vector2(bestResolution.width, bestResolution.height);
  }
  
  //Sets the biggest supported resolution in fullscreen. The window is resized first and
  //fullscreen is toggled afterwards, both checked step by step in Update.
  public void SetNewResolution()
  {
    m_TargetScreenWidth = (int)GetBestResolution().x;
    m_TargetScreenHight = (int)GetBestResolution().y;
    m_TargetFullScreen = true;

    // The state is only set here; Update carries out the change on its next polls.
    m_ScreenMode = ScreenModes.PrepareToChangeSize;
  }
}
