/*
 * Keeps one looping music source, a set of looping ambient sources keyed by id and a list of
 * one-shot effect sources, all added as AudioSource components to this GameObject. Awake copies
 * the mutes and volumes from SaveManager, so SaveManager must exist first. Each setter reapplies
 * levels through UpdateVolumes, which reaches music and ambient; an effect takes its level once,
 * when PlayFX starts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music, ambient loops, voice-overs and effects by id, with the volumes and mutes of the
/// current profile. Clips are loaded from Resources/Audio/&lt;id&gt;.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	private AudioSource m_Music;
	private string m_MusicId;
	private float m_MusicBaseVolume = 1f;
	private Dictionary<string, AudioSource> m_Ambient = new Dictionary<string, AudioSource>();
	private List<AudioSource> m_FX = new List<AudioSource>();

	private bool m_MuteMusic, m_MuteFX, m_MuteAmbient, m_MuteVO;
	private float m_VolumeMusic, m_VolumeVO, m_VolumeFX, m_VolumeAmbient;

	public override void Awake()
	{
		base.Awake();
		SaveManager sm = Singleton<SaveManager>.Instance;
		m_MuteMusic = sm.IsMuteMusic;
		m_MuteFX = sm.IsMuteFX;
		m_MuteAmbient = sm.IsMuteAmbient;
		m_MuteVO = sm.IsMuteVO;
		m_VolumeMusic = sm.MusicVolume;
		m_VolumeVO = sm.VoVolume;
		m_VolumeFX = sm.FXVolume;
		m_VolumeAmbient = sm.AmbientVolume;
	}

	public bool MuteMusic { get { return m_MuteMusic; } set { m_MuteMusic = value; UpdateVolumes(); } }
	public bool MuteFX { get { return m_MuteFX; } set { m_MuteFX = value; UpdateVolumes(); } }
	public bool MuteAmbient { get { return m_MuteAmbient; } set { m_MuteAmbient = value; UpdateVolumes(); } }
	public bool MuteVO { get { return m_MuteVO; } set { m_MuteVO = value; UpdateVolumes(); } }
	public float VolumeMusic { get { return m_VolumeMusic; } set { m_VolumeMusic = value; UpdateVolumes(); } }
	public float VolumeVO { get { return m_VolumeVO; } set { m_VolumeVO = value; UpdateVolumes(); } }
	public float VolumeFX { get { return m_VolumeFX; } set { m_VolumeFX = value; UpdateVolumes(); } }
	public float VolumeAmbient { get { return m_VolumeAmbient; } set { m_VolumeAmbient = value; UpdateVolumes(); } }

	/// <summary>The music that plays now, or null.</summary>
	public string MusicId { get { return m_MusicId; } }

	/// <summary>
	/// Each clip is loaded from Resources at Audio/&lt;id&gt;.
	/// </summary>
	private AudioSource CreateSource(string id, bool loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Audio/" + id);
		source.loop = loop;
		return source;
	}

	public void SetMusic(string id, float volume = 1f, float fade = 1f)
	{
		// Asking again for the music already playing keeps it running and ignores the new volume.
		if (m_MusicId == id && m_Music != null)
		{
			return;
		}
		if (m_Music != null)
		{
			Destroy(m_Music);
		}
		m_MusicId = id;
		m_MusicBaseVolume = volume;
		m_Music = CreateSource(id, true);
		m_Music.Play();
		UpdateVolumes();
	}

	public void SetAmbient(string id, float fade)
	{
		SetAmbient(new string[] { id }, fade);
	}

	public void SetAmbient(string[] ids, float fade)
	{
		// Keys are copied first because removing from the dictionary while enumerating it would
		// throw; ambient ids missing from the new list are destroyed, and ids already playing keep
		// running.
		foreach (string id in new List<string>(m_Ambient.Keys))
		{
			if (System.Array.IndexOf(ids, id) < 0)
			{
				Destroy(m_Ambient[id]);
				m_Ambient.Remove(id);
			}
		}
		foreach (string id in ids)
		{
			// Null or empty ids are skipped, and a duplicate id starts one source.
			if (!string.IsNullOrEmpty(id) && !m_Ambient.ContainsKey(id))
			{
				m_Ambient[id] = CreateSource(id, true);
				m_Ambient[id].Play();
			}
		}
		UpdateVolumes();
	}

	public void ClearAmbient(float fade)
	{
		SetAmbient(new string[0], fade);
	}

	public void PlayFX(string id, float volume = 1f)
	{
		PlayFX(id, null, volume);
	}

	public void PlayFX(string id, Transform at, float volume = 1f)
	{
		// Finished or destroyed sources leave the list before a new one joins it.
		m_FX.RemoveAll(s => s == null || !s.isPlaying);
		AudioSource source = CreateSource(id, false);
		// E.g. volume 0.5 with an effect volume of 0.8 plays at 0.4; later mute or volume changes
		// do not reach it.
		source.volume = m_MuteFX ? 0f : volume * m_VolumeFX;
		source.Play();
		m_FX.Add(source);
	}

	public bool IsPlayingFX(string id)
	{
		return m_FX.Exists(s => s != null && s.isPlaying && s.clip != null && s.clip.name == id);
	}

	public void StopFX(string id)
	{
		// Only the first playing effect whose clip name equals the id is stopped.
		AudioSource source = m_FX.Find(s => s != null && s.isPlaying && s.clip != null && s.clip.name == id);
		if (source != null)
		{
			source.Stop();
			m_FX.Remove(source);
			Destroy(source);
		}
	}

	private void UpdateVolumes()
	{
		if (m_Music != null)
		{
			// E.g. SetMusic at 0.5 with a music volume of 0.6 gives 0.3; ambient takes the ambient
			// volume alone.
			m_Music.volume = m_MuteMusic ? 0f : m_MusicBaseVolume * m_VolumeMusic;
		}
		foreach (AudioSource a in m_Ambient.Values)
		{
			a.volume = m_MuteAmbient ? 0f : m_VolumeAmbient;
		}
	}
}
