/*
 * Runs an image carousel. The selected image sits at the first image's starting position, with its
 * neighbours one width to each side, and it advances every m_ScrollInterval seconds of unscaled
 * time or follows a mouse drag. Update is a three-state machine: Static counts time, Manual moves
 * the image with the pointer, and Automatic eases it back to the main position before returning to
 * Static. Only the selected image and its two neighbours stay active, and the slot buttons' frames
 * mark the selection.
 */
using UnityEngine;

public class ScrollImagesPanel : MonoBehaviour {
	public float m_ScrollInterval = 4f;

	private enum ScrollModes {
		Automatic,
		Manual,
		Static
	}

	private enum ScrollDir {
		Left,
		Static,
		Right
	}
	
	private ScrollModes m_Mode;
	private ScrollDir m_Direction;
	private ScrollDir m_CurrentDir;

	public Transform[] m_Images;
	public Transform[] m_SlotButtons;
	private FrameAssist[] m_ButtonsFrames;

	private int m_SelectedImageIdx;

	private Vector3 m_MainPosition;
	private Vector3 m_ImageOffset;

	private float m_TimeSinceLastScroll;

	private Vector3 m_MouseStartPosition;
	private Vector3 m_LastMousePosition;

	private void Awake() {
		m_SelectedImageIdx = 0;
		m_MainPosition = m_Images[0].position;
		// Every neighbour is spaced by the first image's width, so the images are expected to
		// share a width.
		m_ImageOffset = new Vector3(m_Images[0].renderer.bounds.size.x, 0f, 0f);

		m_Mode = ScrollModes.Static;
		m_Direction = ScrollDir.Static;
		m_CurrentDir = ScrollDir.Static;

		HideImages();

		SelectedImage.transform.position = m_MainPosition;
		
		ShowUsedImages();

		// Filled here, before Start calls UpdateButtons; that method indexes this array by image
		// index, so it needs a slot button for each image.
		m_ButtonsFrames = new FrameAssist[m_SlotButtons.Length];

		for(int i = 0; i < m_SlotButtons.Length; ++i) {
			m_ButtonsFrames[i] = m_SlotButtons[i].GetComponent<FrameAssist>();
		}
	}

	private void Start() {
		// Init buttons
		UpdateButtons();
	}

	private int SelectedImageIdx {
		get {
			return m_SelectedImageIdx;
		}
		set {
			// Wraps both ways: with 5 images, 5 becomes 0, and -1 gives -1 % 5 = -1, then 5 + -1 =
			// 4.
			int newValue = value % m_Images.Length;

			if(newValue < 0) {
				newValue = m_Images.Length + newValue;
			}

			m_SelectedImageIdx = newValue;
		}
	}

	private Transform SelectedImage {
		get {
			return m_Images[m_SelectedImageIdx];
		}
	}

	private Transform NextImage {
		get {
			int value = m_SelectedImageIdx + 1;
			return m_Images[value % m_Images.Length];
		}
	}

	private Transform PrevImage {
		get {
			int value = m_SelectedImageIdx - 1;
			
			if(value < 0) {
				value = m_Images.Length - 1;
			}

			return m_Images[value];
		}
	}

	private Transform NextNextImage {
		get {
			int value = m_SelectedImageIdx + 2;
			return m_Images[value % m_Images.Length];
		}
	}

	private Transform PrevPrevImage {
		get {
			int value = m_SelectedImageIdx - 2;
			
			if(value < 1) {
				value = m_Images.Length - 2;
			}

			if(value < 0) {
				value = m_Images.Length - 1;
			}
			return m_Images[value % m_Images.Length];
		}
	}

	private void HideImages() {
		foreach(Transform image in m_Images) {
			image.gameObject.SetActive(false);
		}
	}

	private void ShowUsedImages() {
		SelectedImage.gameObject.SetActive(true);
		NextImage.gameObject.SetActive(true);
		PrevImage.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	private void Update () {
		if(m_Mode == ScrollModes.Manual) {
			Vector3 currentMousePosition = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 0f);

			// Dragging the pointer left makes offset.x positive and marks a move to the next
			// image; within 10 units of the start no change is marked.
			Vector3 offset = m_MouseStartPosition - currentMousePosition;

			SelectedImage.transform.position = m_MainPosition - offset;

			if(offset.x > 10.0f) {
				m_Direction = ScrollDir.Right;
			}else if(offset.x < -10.0f) {
				m_Direction = ScrollDir.Left;
			}else {
				m_Direction = ScrollDir.Static;
			}

			// Tracks the latest frame's motion so that a release only commits if the pointer was
			// not heading back: after a drag left of 30 units, a nudge right leaves the image in
			// place.
			Vector3 diff = currentMousePosition - m_LastMousePosition;

			if(diff.x < 0.0f) {
				m_CurrentDir = ScrollDir.Right;
			}else if(diff.x > 0.0f) {
				m_CurrentDir = ScrollDir.Left;
			}

			m_LastMousePosition = currentMousePosition;
		}else if(m_Mode == ScrollModes.Automatic) {
			if(Vector3.Distance(SelectedImage.transform.position, m_MainPosition) < 0.5f) {
				SelectedImage.transform.position = m_MainPosition;
				m_Mode = ScrollModes.Static;
			}else {
				// Frame-rate independent ease: the factor is 1 - e^(-5·dt), about 0.08 at 60 fps.
				SelectedImage.transform.position = Vector3.Lerp(SelectedImage.transform.position, m_MainPosition, 1f - Mathf.Exp(-10f * Time.unscaledDeltaTime / 2f));
			}
		}else if(m_Mode == ScrollModes.Static) {
			m_TimeSinceLastScroll += Time.unscaledDeltaTime;

			// The new selection sits where the old next image was, one width right, so Automatic
			// slides it in.
			if(m_TimeSinceLastScroll > m_ScrollInterval) {
				SelectNextImage();

				m_TimeSinceLastScroll = 0f;

				m_Mode = ScrollModes.Automatic;
			}
		}

		UpdatePositions();

		// Release is polled from Input, so letting go anywhere ends the drag.
		if(Input.GetMouseButtonUp(0)) {
			OnMouseUp();
		}
	}
	
	private void OnSortedMouseDown() {
		SetClosestImage();

		m_MouseStartPosition = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 0f);

		// Subtracting the image's current displacement lets a drag resume from where the image
		// sits instead of snapping it under the pointer.
		Vector3 offset = SelectedImage.transform.position - m_MainPosition;

		m_MouseStartPosition -= offset;

		m_LastMousePosition = m_MouseStartPosition;

		m_Mode = ScrollModes.Manual;
		m_TimeSinceLastScroll = 0f;
	}
	
	private void OnMouseUp() {
		if(m_Direction == ScrollDir.Left && m_CurrentDir != ScrollDir.Right) {
			SelectPrevImage();
		}else if(m_Direction == ScrollDir.Right && m_CurrentDir != ScrollDir.Left) {
			SelectNextImage();
		}

		m_Direction = ScrollDir.Static;
		m_CurrentDir = ScrollDir.Static;

		m_Mode = ScrollModes.Automatic;
	}

	private void SelectNextImage() {
		// Once the index moves, the outgoing previous image is two steps away, so it is hidden
		// first while PrevImage can still reach it.
		PrevImage.gameObject.SetActive(false);
		SelectedImageIdx ++;
		ShowUsedImages();

		UpdateButtons();
	}

	private void SelectPrevImage() {
		NextImage.gameObject.SetActive(false);
		SelectedImageIdx--;
		ShowUsedImages();

		UpdateButtons();
	}

	private void SetClosestImage() {
		
		float distanceToPrevImage = Vector3.Distance(PrevImage.transform.position, m_MainPosition);
		float distanceToCurrentImage = Vector3.Distance(SelectedImage.transform.position, m_MainPosition);
		float distanceToNexImage = Vector3.Distance(NextImage.transform.position, m_MainPosition);

		// The image nearest the main position becomes the selection before a drag starts.
		if(distanceToCurrentImage < distanceToPrevImage && 
		   distanceToCurrentImage < distanceToNexImage) {
			// Do nothing.
		}else if(distanceToPrevImage < distanceToCurrentImage) {
			SelectPrevImage();
		}else {
			SelectNextImage();
		}
	}

	private void UpdatePositions() {
		// Move the other images
		NextImage.transform.position = SelectedImage.transform.position + m_ImageOffset;
		PrevImage.transform.position = SelectedImage.transform.position - m_ImageOffset;

		if(m_Mode == ScrollModes.Automatic) {
			return;
		}

		// Swap selected image if
		if(PrevImage.transform.position.x >= m_MainPosition.x) {
			OnMouseUp();
			OnSortedMouseDown();
		}else if(NextImage.transform.position.x <= m_MainPosition.x) {
			OnMouseUp();
			OnSortedMouseDown();
		}
	}

	private void UpdateButtons() {
		foreach(FrameAssist frame in m_ButtonsFrames) {
			frame.Frame = 0;
		}

		m_ButtonsFrames[m_SelectedImageIdx].Frame = 1;
	}
}
