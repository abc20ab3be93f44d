/*
 * Holds only prefab references and static state for a snapped window layout: border objects,
 * cameras, the starting size and the solved aspect, all shared by every instance.
 */
using UnityEngine;

public class MetroSnapWindowResize : MonoBehaviour
{
    public Object m_SnapCamPrefab;
    public Object m_BlackBorderPrefab;

    private static GameObject m_TopBorder;
    private static GameObject m_BottomBorder;
    private static GameObject m_LeftBorder;
    private static GameObject m_RightBorder;

    public static bool m_Snapped = false;

    public static Camera m_SnapCam;
    private static Camera m_MainCamera;
    private static Camera m_GuiCamera;
    private static int m_startWidth;
    private static int m_startHeight;
    public static float m_SnapCamOrtoSize;
    public static float m_SolvedAspect;
}
