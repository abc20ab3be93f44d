using UnityEngine;
using System.Collections;

public class OBBDownloader : MonoBehaviour
{
    private bool m_IsWaitingForOBB;
    private bool m_DownloadFailed;

    private void Start()
    {
        GotoMainMenu();
    }

    private void GotoMainMenu()
    {
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        // Without an expansion path, nothing is loaded and the scene stays as it is.
        if (expPath == null)
        {
        }
        else
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

            // The main expansion file is missing, or the last one couldn't be read, so a fetch starts
            // and the path is polled until the file appears.
            if (mainPath == null || m_DownloadFailed)
            {
                GooglePlayDownloader.FetchOBB();
                StartCoroutine(WaitForOBB(expPath));
            }
            else
            {
                LoadingMenu.LoadLevel("mainMenu", string.Empty);
            }
        }

    }

    private IEnumerator WaitForOBB(string expansionPath)
    {
        m_IsWaitingForOBB = true;
        m_DownloadFailed = false;

        string mainPath;

        do
        {
            mainPath = GooglePlayDownloader.GetMainOBBPath(expansionPath);

            // Polls every half second, with no time limit.
            yield return new WaitForSeconds(0.5f);

        } while (mainPath == null);

        // The local path becomes a file URI so WWW can read it.
        string uri = "file://" + mainPath;
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;

        if (www.error != null)
        {
            m_DownloadFailed = true;
        }
        else
        {
            // Finally jump to the actual game
            Application.LoadLevel("splashScreen");
        }

        m_IsWaitingForOBB = false;

        if (m_DownloadFailed)
        {
            GotoMainMenu();
        }
    }
}
