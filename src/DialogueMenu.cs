using UnityEngine;

/// <summary>
/// Dialogue box of a level: the lang text of the dialogue id on the first label, closed with a tap
/// or skipped with the back key. What follows depends on the dialogue: after the intro the first
/// briefing opens, after the outro the level finishes, and after a dialogue triggered in play the
/// paused game goes on.
/// </summary>
public class DialogueMenu : MonoBehaviour
{
	private enum DialogueKind
	{
		Intro,
		Triggered,
		Outro
	}

	private TMPro.TextMeshPro m_Label;
	private bool m_Active = false;
	private string m_DialogueId;
	private DialogueKind m_Kind;
	private bool m_IntroPlayed = false;
	private bool m_IgnoredCollisions;
	private int m_ShownFrame = -1;

	public bool IsDialogueActive
	{
		get { return m_Active; }
	}

	void Awake()
	{
		m_Label = GetComponentInChildren<TMPro.TextMeshPro>();
		ShowComponents(m_Active);
	}

	void Update()
	{
		if (m_Active && Time.frameCount != m_ShownFrame && Input.GetMouseButtonUp(0))
		{
			EndDialogue(false);
		}
	}

	public void PlayDialogue(string id)
	{
		// A dialogue still open is ended first, as if skipped.
		if (m_Active)
		{
			EndDialogue(true);
		}

		LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
		GameWorld world = GameWorld.Instance;
		if (world != null && world.IsLevelFinished && id == level.OutroDialogue)
		{
			m_Kind = DialogueKind.Outro;
		}
		else if (!m_IntroPlayed && (world == null || !world.IsLevelStarted) && id == level.IntroDialogue)
		{
			m_Kind = DialogueKind.Intro;
			m_IntroPlayed = true;
		}
		else
		{
			m_Kind = DialogueKind.Triggered;
		}

		m_DialogueId = id;
		if (m_Label != null)
		{
			m_Label.text = Singleton<LangManager>.Instance.GetTextWithNewLines(id);
		}

		// The level objects take no taps while someone speaks.
		m_IgnoredCollisions = ObjectBase.IgnoreCollisionsOnObjects;
		ObjectBase.IgnoreCollisionsOnObjects = true;

		m_Active = true;
		m_ShownFrame = Time.frameCount;
		ShowComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	public void SkipAction()
	{
		if (m_Active)
		{
			EndDialogue(true);
		}
	}

	private void EndDialogue(bool skipped)
	{
		m_Active = false;
		ShowComponents(false);

		switch (m_Kind)
		{
			case DialogueKind.Intro:
				IngameMenu.Instance.showBriefingMenu(true);
				break;
			case DialogueKind.Outro:
				GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
				break;
			default:
				ObjectBase.IgnoreCollisionsOnObjects = m_IgnoredCollisions;
				if (GameWorld.Instance != null)
				{
					GameWorld.Instance.Play();
					GameWorld.Instance.OnSpecialDialogueEnd(m_DialogueId, skipped);
				}
				break;
		}
	}

	private void ShowComponents(bool show)
	{
		Utils.SetInteractive(gameObject, show);
	}
}
