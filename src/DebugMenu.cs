using UnityEngine;

/// <summary>
/// QA overlay that IngameMenu adds for gold profiles. It has no tools of its own yet; the QA
/// tools live in QAToolsManager.
/// </summary>
public class DebugMenu : MonoBehaviour
{
}
