/*
 * Shows a localized problem banner that fades in and out during a level, and, before the level
 * starts, turns a click or touch into the level start. Start finds the child parts by name, loads
 * every message from LangManager into an array indexed by SubtitleType, builds eight resource
 * frames, and leaves the object inactive and fully transparent. show and showWithResources set the
 * text, resize the middle sprite through positionFrame and fade in. Update then counts
 * m_TimePassed and calls hide after m_FadeOutDelay unless notAProblem was passed. The same timer
 * also delays the start click, and each show resets it.
 */
using System.Linq;
using UnityEngine;

public class IngameSubtitles:MonoBehaviour
{
	/// <summary>
	/// Values index m_Subtitles and Count sizes that array. None marks that no message has been
	/// shown yet, which keeps Update from treating a click as the level start.
	/// </summary>
	public enum SubtitleType
	{
		None = -1,
		NoAcess,
		CantOpen,
		NoActors,
		NoWood,
		NoSeed,
		NoTool,
		NoRock,
		NoCash,
		NoAll,
		LevelCompleted,
		ClickToStart,
		NoTNT,
		MaxTNT,
		NoO2,
		MaxO2,
		Busy,
		NoStand,
		UnloadSailboat,
		Count
	}

	private static int ResourceCount = 21;
	/// <summary>
	/// Horizontal gap in local units added after each visible resource frame in showWithResources;
	/// half of the last gap is taken back afterwards.
	/// </summary>
	private static float ResourceFrameInterval = 6f;

	public Vector2 m_SubtitlePosition;
	public float m_FadeInTime;
	public float m_FadeOutTime;
	public float m_FadeOutDelay;

	/// <summary>
	/// X shift of the text for Japanese or Chinese, applied in show.
	/// </summary>
	public float m_AsianSubtitleOffset = 5f;
	/// <summary>
	/// Y shift of the text for Russian, applied in show.
	/// </summary>
	public float m_RussianSubtitleOffset = 2f;
	public Object m_ResourcePrefab;

	Transform m_EastPart;
	Transform m_WestPart;
	TMPro.TextMeshPro m_SubtitleText;
	Renderer m_Renderer;
	/// <summary>
	/// Half-width of the east end sprite with y and z zeroed, so positionFrame moves each end piece
	/// sideways by exactly that amount.
	/// </summary>
	Vector3 m_SideExtents;

	/// <summary>
	/// Eight frames; the last three are used for water, TNT and oxygen, the first five for the
	/// matching entries of the lacking-resources array.
	/// </summary>
	private int[] m_Costs = new int[ResourceCount];
	private GuiBehavior[] m_ResourceFrames = new GuiBehavior[8];
	/// <summary>
	/// Sprite frame index given to each of the eight resource frames in order; the last three
	/// entries serve the water, TNT and oxygen frames.
	/// </summary>
	private int[] m_ResourceFrameMap = new int[] { 0, 1, 2, 3, 9, 4, 14, 17 };
	/// <summary>
	/// Set by a show call whose message should disappear by itself; Update clears it once the delay
	/// has elapsed.
	/// </summary>
	private bool m_IsFadeNeeded;
	/// <summary>
	/// Lets hide return early so a second call does not restart the fade-out tween.
	/// </summary>
	private bool m_IsHidden;
	private float m_TimePassed;
	private string[] m_Subtitles;
	/// <summary>
	/// Once true, Update stops waiting for the starting click; only levelStarted sets it.
	/// </summary>
	private bool m_hasLevelStarted;
	private SubtitleType m_CurrentSubtitleType;

	void Start()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		m_IsFadeNeeded = false;
		m_TimePassed = 0;
		m_IsHidden = true;
		m_hasLevelStarted = false;
		m_CurrentSubtitleType = SubtitleType.None;

		gameObject.transform.position = new Vector3(m_SubtitlePosition.x, m_SubtitlePosition.y, 0);

		m_SubtitleText = gameObject.GetComponentInChildren<TMPro.TextMeshPro>();
		m_SubtitleText.text = string.Empty;

		// Children are matched by exact name, so a renamed child leaves its field unset, and show
		// and positionFrame rely on these fields.
		foreach(Transform child in gameObject.transform)
		{
			switch(child.name)
			{
				case "ingameProblemMid":
				{
					m_Renderer = child.renderer;
					break;
				}
				case "ingameProblemE":
				{
					m_EastPart = child;
					m_SideExtents = m_EastPart.renderer.bounds.extents;
					// Only the x half-width is kept, so the end pieces shift sideways and not up
					// or down.
					m_SideExtents.z = m_SideExtents.y = 0;
					break;
				}
				case "ingameProblemW":
				{
					m_WestPart = child;
					break;
				}
				case "ingameSubtitlesText":
				{
					m_SubtitleText = child.gameObject.GetComponent<TMPro.TextMeshPro>();
					m_SubtitleText.text = string.Empty;
					break;
				}
			}
		}

		// The array is sized by Count, so each value from NoAcess to UnloadSailboat is a valid
		// index, and all of them are filled below. None is -1 and is not a usable index.
		m_Subtitles = new string[(int)SubtitleType.Count];
		m_Subtitles[(int)SubtitleType.CantOpen] = lang.GetText("problemCantOpen");
		if(MobileUtils.IsTablet)
		{
			m_Subtitles[(int)SubtitleType.ClickToStart] = lang.GetText("clickToStart");
		}
		else
		{
			m_Subtitles[(int)SubtitleType.ClickToStart] = lang.GetText("clickToStart");
		}
		m_Subtitles[(int)SubtitleType.LevelCompleted] = lang.GetText("levelCompleted");
		m_Subtitles[(int)SubtitleType.NoAcess] = lang.GetText("problemNoAccess");
		m_Subtitles[(int)SubtitleType.NoActors] = lang.GetText("problemNoActors");
		m_Subtitles[(int)SubtitleType.NoCash] = lang.GetText("problemNoManaCash");
		m_Subtitles[(int)SubtitleType.NoRock] = lang.GetText("problemNoManaRock");
		m_Subtitles[(int)SubtitleType.NoSeed] = lang.GetText("problemNoManaSeed");
		m_Subtitles[(int)SubtitleType.NoTool] = lang.GetText("problemNoManaTool");
		m_Subtitles[(int)SubtitleType.NoWood] = lang.GetText("problemNoManaWood");
		m_Subtitles[(int)SubtitleType.NoTNT] = lang.GetText("problemNoManaTNT");
		m_Subtitles[(int)SubtitleType.MaxTNT] = lang.GetText("problemMaximumTNT");
		m_Subtitles[(int)SubtitleType.NoO2] = lang.GetText("problemNoManaO2");
		m_Subtitles[(int)SubtitleType.MaxO2] = lang.GetText("problemMaximumO2");
		m_Subtitles[(int)SubtitleType.Busy] = lang.GetText("problemBusy");
		m_Subtitles[(int)SubtitleType.NoStand] = lang.GetText("problemNoManaStand");
		m_Subtitles[(int)SubtitleType.UnloadSailboat] = lang.GetText("problemUnloadSailboat");
		m_Subtitles[(int)SubtitleType.NoAll] = lang.GetText("problemNoManaAll");

		// Stays inactive until the first show call activates it.
		gameObject.SetActive(false);

		int i = 0;
		// Each frame becomes a child of this object, starts invisible and takes its sprite from
		// m_ResourceFrameMap at the same index.
		for(i = 0; i < m_ResourceFrames.Length; i++)
		{
			GameObject frame = Object.Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			frame.transform.parent = transform;
			frame.transform.localScale = Vector3.one;
			Utils.SetVisible(frame, false);
			m_ResourceFrames[i] = frame.GetComponent<GuiBehavior>();
			m_ResourceFrames[i].FrameGlobal = m_ResourceFrameMap[i];
		}

		// Opacity starts at 0 so the first show fades in from transparent.
		Utils.SetOpacity(gameObject, 0, true);
	}

	private void OnDestroy()
	{
	}

	//
	// Update is called once per frame
	//
	void Update()
	{
		// Auto-hide timer. It only runs after a show with notAProblem false, and it calls hide
		// once before clearing the flag.
		if(m_IsFadeNeeded)
		{
			m_TimePassed += Time.deltaTime;
			if(m_TimePassed >= m_FadeOutDelay)
			{
				m_IsFadeNeeded = false;
				hide();
			}
		}

		// Before the level starts, any message that has been shown lets the next click or touch
		// start the level.
		if(!m_hasLevelStarted && m_CurrentSubtitleType != SubtitleType.None)
		{
			if(m_CurrentSubtitleType == SubtitleType.ClickToStart)
			{
				// Escape is passed to the in-game menu only while the start prompt waits and no
				// dialogue menu is open.
				if(Input.GetKeyUp(KeyCode.Escape) && !IngameMenu.Instance.IsDialogueMenuActive)
				{
					IngameMenu.Instance.OnEscPressed();
				}

				m_TimePassed += Time.deltaTime;

				// Clicks are ignored until the fade-in time has passed on the timer that show
				// reset. For example, with m_FadeInTime 0.5, a click 0.3 s after show does
				// nothing.
				if(m_TimePassed > m_FadeInTime)
				{
					if(Input.GetMouseButtonUp(0) || Input.touchCount > 0)
					{

						// A click that hits the GUI, or one made while the pause menu is visible,
						// does not start the level.
						if(!Singleton<SortedRaycastManager>.Instance.InteractWithGui() && !IngameMenu.Instance.MenuButton.PauseMenu.Visible)
						{
							// levelStarted sets m_hasLevelStarted, so this branch and the event
							// run only once.
							levelStarted();
							Singleton<EventManager>.Instance.Trigger(GameEvent.LevelStarted, null);
						}
					}
				}
			}
			else
			{
				// Other messages shown before the start also let a click start the level, but
				// without waiting for the fade-in.
				if(Input.GetMouseButtonUp(0) || Input.touchCount > 0)
				{

					if(!Singleton<SortedRaycastManager>.Instance.InteractWithGui() && !IngameMenu.Instance.MenuButton.PauseMenu.Visible)
					{
						levelStarted();
						Singleton<EventManager>.Instance.Trigger(GameEvent.LevelStarted, null);
					}
				}
			}
		}
	}

	//
	// shows a subtitle message
	//
	public void show(SubtitleType type, bool notAProblem = false)
	{
		//make resource frames hidden first, so they don't glitch out.
		for(int i = 0; i < m_ResourceFrames.Length; i++)
		{
			Utils.SetVisible(m_ResourceFrames[i].gameObject, false);
		}

		//reset subtitle text position, so that setting special ing frames doesn't stack offsets.
		m_SubtitleText.transform.localPosition = new Vector3(0, 0, 0);

		// Each language shift replaces the zero position set just above rather than adding to it;
		// Spanish, French and Portuguese move the text 2 units down.
		if(Singleton<LangManager>.Instance.IsJapanese || Singleton<LangManager>.Instance.IsChinese)
		{
			m_SubtitleText.transform.localPosition = new Vector3(m_AsianSubtitleOffset, 0, 0);
		}
		else if(Singleton<LangManager>.Instance.IsRussian)
		{
			m_SubtitleText.transform.localPosition = new Vector3(0, m_RussianSubtitleOffset, 0);
		}
		else if(Singleton<LangManager>.Instance.IsSpanish || Singleton<LangManager>.Instance.IsFrench || Singleton<LangManager>.Instance.IsPortuguese)
		{
			m_SubtitleText.transform.localPosition = new Vector3(0, -2,  0);
		}
		// type indexes m_Subtitles directly, so it must lie between NoAcess and UnloadSailboat.
		m_SubtitleText.text = m_Subtitles[(int)type];
		gameObject.SetActive(true);

		// This must follow the text change, because positionFrame measures the new text mesh.
		positionFrame();
		// With notAProblem true the message stays until hide or another show is called.
		m_IsFadeNeeded = !notAProblem;
		m_TimePassed = 0.0f;

		m_CurrentSubtitleType = type;
		m_IsHidden = false;
		// A running tween, such as a fade-out from hide, is cancelled so it cannot fight the new
		// fade-in.
		if(LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
		Utils.LeanFadeTo(gameObject, 1f, m_FadeInTime, true, true, LeanTweenType.linear);
	}

	public void showWithResources(ObjectBase obj, SubtitleType type, bool notAProblem = false)
	{
		//reset subtitle text position, so that setting special ing frames doesn't stack offsets.
		m_SubtitleText.transform.localPosition = Vector3.zero;

		// One lacking amount per resource index; only indices 0 to 4 are read below, one for each
		// ordinary frame.
		int[] resources = Singleton<ResourceManager>.Instance.GetLackingResources(obj.getObjectCosts());

		// The text is always the NoAll message, whatever type is; type is only stored for Update.
		m_SubtitleText.text = m_Subtitles[(int)SubtitleType.NoAll];
		gameObject.SetActive(true);

		int activeFrames = 0;
		float totalSize = 0;
		// Shown frames are laid out left to right after the text. Each one is placed at totalSize,
		// the sum of the earlier frames' widths and gaps.
		for(int i = 0; i < m_ResourceFrames.Length; i++)
		{
			GuiBehavior resFrame = m_ResourceFrames[i];
			Utils.SetVisible(resFrame.gameObject, false);

			int tntAmount = 0;
			int oxyAmount = 0;

			// The third-to-last frame shows water, the second-to-last TNT and the last oxygen,
			// using special costs rather than the lacking-resources array.
			if(i == m_ResourceFrames.Length - 3)
			{
				if(obj.getObjectSpecialCosts()[(int)SpecialResourceType.Water] == 0 || resFrame.transform.parent == null)
				{
					continue;
				}
				// The value shown is the negated cost minus the amount held; for example, a stored
				// cost of -5 with 2 held shows 3.
				resFrame.TMProLabel.text = (-obj.getObjectSpecialCosts()[(int)SpecialResourceType.Water] - Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Water)).ToString();
			}
			else if(i == m_ResourceFrames.Length - 2)
			{
				if(obj.getObjectSpecialCosts()[(int)SpecialResourceType.Tnt] == 0)
				{
					continue;
				}
				if(resFrame.transform.parent == null)
				{
					continue;
				}
				tntAmount = -obj.getObjectSpecialCosts()[(int)SpecialResourceType.Tnt] - Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Tnt);
				resFrame.TMProLabel.text = tntAmount.ToString();
			}
			else if(i == m_ResourceFrames.Length - 1)
			{
				if(obj.getObjectSpecialCosts()[(int)SpecialResourceType.Oxygen] == 0)
				{
					continue;
				}
				if(resFrame.transform.parent == null)
				{
					continue;
				}
				oxyAmount = -obj.getObjectSpecialCosts()[(int)SpecialResourceType.Oxygen] - Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Oxygen);
				resFrame.TMProLabel.text = oxyAmount.ToString();
			}
			else
			{
				if(resources[i] == 0)
				{
					continue;
				}
				if(resFrame.transform.parent == null)
				{
					continue;
				}
				resFrame.TMProLabel.text = resources[i].ToString();
			}

			// Refreshes the mesh so the label bounds match the new text before its width is
			// measured.
			resFrame.TMProLabel.ForceMeshUpdate();
			
			// Width of the icon plus its label, turned into local units by dividing by the
			// banner's x scale.
			float frameSize = resFrame.renderer.bounds.size.x + resFrame.TMProLabel.renderer.bounds.size.x;
			frameSize /= transform.localScale.x;

			m_SubtitleText.ForceMeshUpdate();
			// Starts half the text width right of center, plus this frame's own width, minus 8
			// units.
			float fromSubText = (m_SubtitleText.renderer.bounds.size.x / transform.localScale.x) * 0.5f + frameSize - 8;
			Vector3 frameInResourcePosition = new Vector3(fromSubText, 0);
			frameInResourcePosition += new Vector3(totalSize, 0);
			resFrame.transform.localPosition = frameInResourcePosition;
			// With an interval of 6, two frames 20 wide sit at offsets 0 and 26 past that start,
			// and totalSize ends at 52.
			totalSize += frameSize + ResourceFrameInterval;

			Utils.SetVisible(resFrame.gameObject, true);
			activeFrames++;
		}

		// Removes half the trailing gap, so the 52 above becomes 49.
		totalSize -= ResourceFrameInterval / 2.0f;
		// Every frame, hidden ones too, and the text then move left by half the total, which
		// centers the group.
		foreach (var frame in m_ResourceFrames)
		{
			frame.transform.localPosition -= new Vector3(totalSize / 2.0f, 0);
		}
		//offset the text from frames so it stays centered
		m_SubtitleText.transform.localPosition -= new Vector3(totalSize / 2.0f, 0);


		// positionFrame widens the middle sprite by totalSize local units to cover the frames.
		positionFrame(totalSize);
		m_IsFadeNeeded = !notAProblem;
		m_TimePassed = 0.0f;

		m_CurrentSubtitleType = type;
		m_IsHidden = false;
		if(LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
		Utils.LeanFadeTo(gameObject, 1f, m_FadeInTime, true, true, LeanTweenType.linear);
	}

	//
	// hides the subtitle
	//
	public void hide()
	{
		// Repeated calls return here, so a fade-out already running is not restarted.
		if(m_IsHidden)
		{
			return;
		}

		m_IsHidden = true;
		if(LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
		Utils.LeanFadeTo(gameObject, 0f, m_FadeOutTime, true, true, LeanTweenType.linear);
	}

	//
	// places the east and west subtitle frames correctly in space
	//
	void positionFrame(float offset = 0)
	{
		// Measures the current text; offset is in local units and is scaled to world units before
		// it is added.
		m_SubtitleText.ForceMeshUpdate();
		float width = m_SubtitleText.renderer.bounds.size.x + offset * transform.localScale.x;
		// Rounds an odd width up to an even one: 37 becomes 38, while 37.5 becomes 39.
		width += width % 2;

		// The middle sprite's current scale is multiplied by the ratio of target width to its
		// current width, so its world width ends equal to the text width.
		float textScale = width / m_Renderer.bounds.size.x;
		Vector3 scale = m_Renderer.transform.localScale;
		scale.x *= textScale;
		m_Renderer.transform.localScale = scale;

		Vector3 extents = m_Renderer.bounds.extents;
		extents.y = extents.z = 0;
		Vector3 center = m_Renderer.bounds.center;
		// The end pieces sit just outside the middle sprite's edges, each moved out by its own
		// half-width.
		m_EastPart.position = center + extents + m_SideExtents;
		m_WestPart.position = center - extents - m_SideExtents;
	}

	//
	// testing function to show all text
	//
	void showComponents(bool isTrue)
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			renderer.enabled = isTrue;
		}
	}

	private void levelStarted()
	{
		m_hasLevelStarted = true;
		// Resets the shared timer, so a pending auto-hide counts from the start rather than from
		// the show.
		m_TimePassed = 0;

		// Only the start prompt fades out here; other messages keep their own hide timer.
		if(m_CurrentSubtitleType == SubtitleType.ClickToStart)
		{
			Utils.LeanFadeTo(this.gameObject, 0f, m_FadeOutTime, true, true, LeanTweenType.linear);
		}

		// When ThiefMode, ExploraMode or CoinFrenzy is set, or there is no GameWorld, the Van's
		// triggerResgen is not called.
		if(GameWorld.Instance != null
		    && !GameWorld.Instance.ThiefMode && !GameWorld.Instance.ExploraMode && !GameWorld.Instance.CoinFrenzy
		  )
		{
			var van = FindObjectOfType<Van>();
			if(van != null)
			{
				van.triggerResgen();
			}
		}
	}
}
