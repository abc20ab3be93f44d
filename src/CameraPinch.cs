/*
 * Moves and zooms an orthographic camera from touches: one finger drags the view, two fingers
 * pinch-zoom around the world point between them, and ZoomOut eases back to the origin at full
 * size. Each frame, Update picks a mode from the touch count, and it takes the starting touches,
 * size and position only when the mode changes, so later frames measure against that snapshot.
 * Every change goes through SetCameraPosition, which clamps the size and keeps the view inside the
 * area seen at full size.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraPinch : MonoBehaviour {
	private enum CameraModes {
		Zoom,
		Move,
		Normal,
	}
	
	private CameraModes m_CameraMode;

	private Camera m_Camera;
	private Transform m_CameraTransform;

	private Vector2 m_TargetPosition;
	/// <summary>
	/// Taken from the camera's size in Awake, so the starting zoom is the widest allowed and also
	/// bounds panning.
	/// </summary>
	private float m_MaxOrthographicSize;
	public float MinOrthographicSize = 220f;
	/// <summary>
	/// SetCameraPosition clamps with this copy from Awake, while the pinch test in Update reads
	/// MinOrthographicSize directly.
	/// </summary>
	private float m_MinOrthographicSize;

	// Last touch to remove jitter from pinch
	private Touch m_LastTouch;

	// From touch
	private Touch m_TouchFirst;
	private Touch m_TouchSecond;
	private float m_StartOrthographicSize;
	private Vector3 m_StartPosition;
	private Vector2 m_StartCenter;

	private bool m_IsPinching = false;
	public bool IsPinching {
		get {
			return m_IsPinching;
		}
	}

	private bool m_IsZoomingOut = false;

	private void Awake() {
		m_Camera = GetComponent<Camera>();

		if(m_Camera == null) {
			Debug.LogError("CameraPinch::Awake can not find camera component");
			return;
		}

		m_CameraTransform = m_Camera.transform;

		// Set zoom limits
		m_MaxOrthographicSize = m_Camera.orthographicSize;
		m_MinOrthographicSize = MinOrthographicSize;

		m_StartPosition = new Vector3(0.0f, 0.0f, -1.0f);
		m_StartOrthographicSize = 0.0f;

		m_CameraMode = CameraModes.Normal;
	}

	private void HideChoiceMenu() {
		if(IngameMenu.Instance == null) {
			return;
		}
		
		if(IngameMenu.Instance.ChoiceMenu == null) {
			return;
		}

		if(Input.touchCount > 0
		&& Input.GetTouch(0).phase == TouchPhase.Moved) {
			// don't close if there is a tutorial
			if(Tutorial.Instance != null
			&& Tutorial.Instance.IsBlocking)
				return;

			IngameMenu.Instance.ChoiceMenu.Hide();
		}
	}

	private void Update() {
		m_IsPinching = false;

		bool isTouchingExtraGui = false;

		// animate to zero.
		if(m_IsZoomingOut) {
			float speed = 5.0f;

			// Unscaled time keeps the zoom-out running when Time.timeScale is 0; at 60 fps each
			// frame closes about 8% of the remaining gap.
			Vector3 newPosition = Vector3.Lerp(
				m_Camera.transform.position, 
				Vector3.zero, 
				Time.unscaledDeltaTime * speed);
			
			if(Vector3.Distance(newPosition, Vector3.zero) <= 5.0f) {
				newPosition = Vector3.zero;
			}

			float newSize = Mathf.Lerp(
				m_Camera.orthographicSize, 
				m_MaxOrthographicSize, 
				Time.unscaledDeltaTime * speed);

			// Lerp alone only approaches the target, so snapping within 5 units lets the equality
			// test below end the animation.
			if(m_MaxOrthographicSize - newSize < 5.0f) {
				newSize = m_MaxOrthographicSize;
			}

			SetCameraPosition(newPosition, newSize);

			if(m_Camera.orthographicSize == m_MaxOrthographicSize) {
				m_IsZoomingOut = false;
			}
			return;
		}

		if(IngameMenu.Instance != null
		   && IngameMenu.Instance.MenuVisible) {
			return;
		}
		
		if(Tutorial.Instance != null
			&& Tutorial.Instance.Shown) {
			return;
		}
		
		if(MobileUtils.IsTablet) {
			return;
		}

		// Find if finger is on gui
		if(Singleton<SortedRaycastManager>.Instance.InteractWithGui() == true) {
			isTouchingExtraGui = true;
		}
		
		// Decide the camera mode
		if(Input.touchCount == 2) {
			if(m_CameraMode != CameraModes.Zoom) {
				m_TouchFirst = Input.GetTouch(0);
				m_TouchSecond = Input.GetTouch(1);
				m_StartOrthographicSize = m_Camera.orthographicSize;
				m_StartCenter = (Vector2)(m_Camera.ScreenToWorldPoint(m_TouchFirst.position) + m_Camera.ScreenToWorldPoint(m_TouchSecond.position)) / 2.0f;
				m_StartPosition = m_CameraTransform.position;
				
				m_CameraMode = CameraModes.Zoom;
			}
		}else if(Input.touchCount == 1) {
			if(m_CameraMode != CameraModes.Move) {
				m_TouchFirst = Input.GetTouch(0);
				m_StartPosition = m_CameraTransform.position;
				
				m_CameraMode = CameraModes.Move;
			}
		}else if(Input.touchCount == 0) {
			m_CameraMode = CameraModes.Normal;
		}

		// The mode and snapshot still update over GUI, so once the touch leaves the GUI the camera
		// moves relative to where the gesture began.
		if(isTouchingExtraGui) {
			return;
		}
		
		if(m_CameraMode == CameraModes.Zoom) {
			Touch touchFirst = Input.GetTouch(0);
			Touch touchSecond = Input.GetTouch(1);

			if(touchFirst.phase == TouchPhase.Moved || 
			   touchSecond.phase == TouchPhase.Moved) {
				float distance = Vector2.Distance(touchFirst.position, touchSecond.position);
				
				float startDistance = Vector2.Distance(m_TouchFirst.position, m_TouchSecond.position);
				
				// Above 1 when the fingers close, so the size grows and the view zooms out;
				// fingers that start 200 apart and reach 400 give 0.5, which halves the size.
				float distanceRatio = startDistance / distance;

				// Position target
				Vector2 middlePoint = (Vector2)(m_Camera.ScreenToWorldPoint(touchFirst.position) + m_Camera.ScreenToWorldPoint(touchSecond.position)) / 2.0f;

				Vector2 startMiddlePoint = m_StartCenter - (Vector2)m_StartPosition;

				// Moves the camera toward the world point between the starting fingers in
				// proportion to the zoom, so that point stays under them. A midpoint 100 right of
				// the start position at a ratio of 0.5 adds 50.
				Vector2 offset = startMiddlePoint * (1 - distanceRatio);
				Vector2 startPosition = new Vector2(m_StartPosition.x, m_StartPosition.y);

				// Below the minimum the position stays put while SetCameraPosition holds the size
				// at the limit, so the view does not drift toward the fingers.
				if(m_StartOrthographicSize * distanceRatio >= MinOrthographicSize) {
					SetCameraPosition(startPosition + offset, m_StartOrthographicSize * distanceRatio);
				}else {
					SetCameraPosition(m_CameraTransform.position, m_StartOrthographicSize * distanceRatio);
				}
			}
		}

		if(m_CameraMode == CameraModes.Move) {
			Touch touch = Input.GetTouch(0);
			
			Vector2 offset = m_Camera.ScreenToWorldPoint(touch.position) - m_Camera.ScreenToWorldPoint(m_TouchFirst.position);

			// Drags of 15 world units or less, measured at the current zoom, neither move the
			// camera nor close the choice menu.
			if(offset.magnitude <= 15.0f) {
				return;
			}

			HideChoiceMenu();

			Vector2 startPosition = new Vector2(m_StartPosition.x, m_StartPosition.y);
			SetCameraPosition(startPosition - offset, m_Camera.orthographicSize);
		}
	}

	public void ZoomOut() {
		m_IsZoomingOut = true;
	}

	private void SetCameraPosition(Vector2 position, float orthographicSize) {
		// A ratio of 0/0, when both touches sit on one point at the start and now, yields NaN;
		// such frames leave the camera unchanged.
		if(float.IsNaN(orthographicSize)
		   || float.IsNaN(position.x)
		   || float.IsNaN(position.y)) {
			return;
		}

		m_Camera.orthographicSize = 
			Mathf.Clamp(orthographicSize, m_MinOrthographicSize, m_MaxOrthographicSize);
		
		// With a full size of 400, size 200 and aspect 1.5, this gives (-300, -200), so x stays
		// within [-300, 300]; at full size the camera is held at the origin.
		Vector2 clampPosition = new Vector2(m_Camera.orthographicSize * m_Camera.aspect - m_MaxOrthographicSize * m_Camera.aspect, 
		                                    m_Camera.orthographicSize - m_MaxOrthographicSize);

		m_CameraTransform.position = new Vector3(Mathf.Clamp(position.x, clampPosition.x, -clampPosition.x),
		                                         Mathf.Clamp(position.y, clampPosition.y, -clampPosition.y),
		                                         m_CameraTransform.position.z);
	}

	private float pinchSize() {
		return 1 - (m_Camera.orthographicSize - m_MinOrthographicSize) / (m_MaxOrthographicSize - m_MinOrthographicSize);
	}
}
