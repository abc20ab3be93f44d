/*
 * Routes single-touch pointer events to game objects, picking the target by asking registered
 * SortedRaycast instances in ascending z order and taking the first hit. Each Update compares the
 * hit with the previous frame's target. It then sends OnSorted enter, exit, over, down, up and
 * click messages through SendMessage with DontRequireReceiver, so receivers need no handler for
 * messages they ignore. A lock set by pinching, a second touch or a drag onto another object stops
 * targeting until all touches lift. InteractWith and InteractWithGui report whether an object, or
 * any object on the Gui layer, is engaged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortedRaycastManager : Singleton<SortedRaycastManager> {

  #region Private Parameters

  /// <summary>
  /// Re-sorted by m_Comparer when a second or later entry is added. The order uses z positions at
  /// that moment and is not redone when a raycaster moves.
  /// </summary>
  private List<SortedRaycast> m_Raycasts = new List<SortedRaycast>();
  private GameObject m_ActiveObject;
  private GameObject m_LastActiveObject;
  private GameObject m_MouseDownObject;

  private string m_OnMouseEnterMessage = "OnSortedMouseEnter";
  private string m_OnMouseExitMessage = "OnSortedMouseExit";
  private string m_OnMouseOverMessage = "OnSortedMouseOver";
  private string m_OnMouseDownMessage = "OnSortedMouseDown";
  private string m_OnMouseUpMessage = "OnSortedMouseUp";
  private string m_OnMouseUpAsButtonMessage = "OnSortedMouseUpAsButton";
  private SendMessageOptions m_MessageOptions = SendMessageOptions.DontRequireReceiver;
  private IComparer<SortedRaycast> m_Comparer;

  private CameraPinch m_CameraPinch;
  /// <summary>
  /// Once set, stays set until a frame with no touches clears it.
  /// </summary>
  private bool m_Lock;

  #endregion

  #region Public Parameters

  #endregion

  #region Unity Functions

  public override void Awake() {
    if (m_Comparer == null) {
      m_Comparer = new SortRaycast();
    }

    m_CameraPinch = FindObjectOfType<CameraPinch>();
  }

  private void Start() {
    m_ActiveObject = null;
    m_LastActiveObject = null;
    m_MouseDownObject = null;
  }

  public void Add(SortedRaycast raycast) {
    if (m_Raycasts.Contains(raycast)) {
      return;
    }

    m_Raycasts.Add(raycast);

    if (m_Raycasts.Count > 1) {
      m_Raycasts.Sort(m_Comparer);
    }
  }

  public void Remove(SortedRaycast raycast) {
    m_Raycasts.Remove(raycast);
  }

  #endregion

  #region Public Functions

  /// <summary>
  /// True for the current target, the previous frame's target or the pressed object, so an object
  /// just left still counts for one frame.
  /// </summary>
  public bool InteractWith(GameObject gameObject) {
    if (m_ActiveObject == gameObject) {
      return true;
    }
    if (m_LastActiveObject == gameObject) {
      return true;
    }
    if (m_MouseDownObject == gameObject) {
      return true;
    }

    return false;
  }

  public bool InteractWithGui() {
    if (m_ActiveObject != null && m_ActiveObject.layer == LayerMask.NameToLayer("Gui")) {
      return true;
    }

    if (m_LastActiveObject != null && m_LastActiveObject.layer == LayerMask.NameToLayer("Gui")) {
      return true;
    }

    if (m_MouseDownObject != null && m_MouseDownObject.layer == LayerMask.NameToLayer("Gui")) {
      return true;
    }

    return false;
  }

  #endregion

  #region Private Functions

  private void Update() {
    if (Input.touchCount == 0) {
      m_Lock = false;
    }
    if (m_CameraPinch != null && m_CameraPinch.IsPinching) {
      m_Lock = true;
    }
    if (Input.touchCount > 1) {
      m_Lock = true;
    }

    bool mouseButtonDown = Input.GetMouseButtonDown(0);
    bool mouseButtonUp = Input.GetMouseButtonUp(0);
    bool rightMouseButtonUp = Input.GetMouseButtonUp(1);

    // Set the object if it is the only touch we are having
    m_LastActiveObject = m_ActiveObject;
    // Hit testing only happens with exactly one touch and no lock; with zero touches or several,
    // the target is null.
    if (Input.touchCount == 1 && !m_Lock) {
      m_ActiveObject = Raycast();
    }
    else {
      m_ActiveObject = null;
    }

    // Sliding a finger from one object onto another, or off one, locks input. The lock also blocks
    // the press record below until every finger lifts.
    if (m_ActiveObject != m_LastActiveObject && Input.touchCount > 0) {
      if (Input.GetTouch(0).phase == TouchPhase.Moved) {
        m_Lock = true;
        m_ActiveObject = null;
      }
    }

    // Send messages
    if (m_LastActiveObject != m_ActiveObject) {
      if (m_LastActiveObject != null) {
        m_LastActiveObject.SendMessage(m_OnMouseExitMessage, m_MessageOptions);
      }

      if (m_ActiveObject != null) {
        m_ActiveObject.SendMessage(m_OnMouseEnterMessage, m_MessageOptions);
      }
    }

    if (mouseButtonDown && !m_Lock) {
      m_MouseDownObject = m_ActiveObject;
    }

    // Works without any target: a right-button release removes the last chain entry.
    if (rightMouseButtonUp) {
      ChainManager.Instance.RemoveLastFromChainList();
    }

    if (m_ActiveObject != null) {
      m_ActiveObject.SendMessage(m_OnMouseOverMessage, m_MessageOptions);

      if (mouseButtonDown) {
        m_ActiveObject.SendMessage(m_OnMouseDownMessage, m_MessageOptions);
      } else if (mouseButtonUp) {
        m_ActiveObject.SendMessage(m_OnMouseUpMessage, m_MessageOptions);

        // A click needs the press and the release on the same object.
        if (m_ActiveObject == m_MouseDownObject) {
          m_ActiveObject.SendMessage(m_OnMouseUpAsButtonMessage, m_MessageOptions);
        }
      }
    }

    // Any release ends the press, also one lifted off the pressed object.
    if (mouseButtonUp) {
      m_MouseDownObject = null;
    }
  }

  /// <summary>
  /// Returns the first hit in list order. With raycasters at z -5 and 0 that both hit, the one at
  /// -5 wins.
  /// </summary>
  private GameObject Raycast() {
    foreach (SortedRaycast raycast in m_Raycasts) {
      GameObject hit = raycast.Raycast();
      if (hit != null) {
        return hit;
      }
    }

    return null;
  }

  #endregion

  #region Inner Classes

  /// <summary>
  /// Orders by ascending z. Equal z gives 0, so List.Sort, which is unstable, leaves the relative
  /// order of such entries unfixed.
  /// </summary>
  public class SortRaycast : IComparer<SortedRaycast> {
    public int Compare(SortedRaycast raycast1, SortedRaycast raycast2) {
      float z1 = raycast1.transform.position.z;
      float z2 = raycast2.transform.position.z;

      if (z1 > z2) {
        return 1;
      } else if (z1 < z2) {
        return -1;
      }

      return 0;
    }
  }

  #endregion
}
