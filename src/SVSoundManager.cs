using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound events (ProtoSound records) by group, fx or music, each of which can be
/// muted (kept in PlayerPrefs). Looping sounds play until stopped. Sounds raised through
/// SVEngineNotifications.RaiseSound play here. Nothing is heard: the engine stand-in has no audio,
/// so a played sound is only noted.
/// </summary>
public class SVSoundManager : MonoBehaviour
{
	private const string kMutePrefix = "SVSoundManager_Mute_";

	public static SVSoundManager Instance { get; private set; }

	private readonly Dictionary<ProtoSoundGroup, HashSet<string>> looping = new Dictionary<ProtoSoundGroup, HashSet<string>>();

	private void Awake()
	{
		Instance = this;
		SVEngineNotifications.Sound += PlaySoundEvent;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.Sound -= PlaySoundEvent;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public bool GetGroupMute(ProtoSoundGroup group)
	{
		return PlayerPrefs.GetInt(kMutePrefix + group, 0) == 1;
	}

	/// <summary>Mutes or unmutes a group; muting stops its looping sounds.</summary>
	public void SetGroupMute(ProtoSoundGroup group, bool mute)
	{
		PlayerPrefs.SetInt(kMutePrefix + group, mute ? 1 : 0);
		if (mute)
		{
			Looping(group).Clear();
		}
	}

	/// <summary>Plays the sound event, following the source object when one is given.</summary>
	public void PlaySoundEvent(string soundId, GameObject source = null)
	{
		ProtoSound sound = SVProtoDatabase.GetDataByTypeAndId<ProtoSound>(soundId);
		if (sound == null || GetGroupMute(sound.group))
		{
			return;
		}
		if (sound.loop)
		{
			Looping(sound.group).Add(soundId);
		}
		Debug.Log("Sound: " + soundId);
	}

	/// <summary>Plays the sound event after the delay in seconds, fading in over fadeIn seconds.</summary>
	public void QueueSoundEvent(string soundId, float delay, GameObject source, float fadeIn)
	{
		StartCoroutine(PlayLater(soundId, delay, source));
	}

	public void StopLoopingSound(ProtoSoundGroup group, string soundId)
	{
		Looping(group).Remove(soundId);
	}

	private IEnumerator PlayLater(string soundId, float delay, GameObject source)
	{
		yield return new WaitForSeconds(delay);
		PlaySoundEvent(soundId, source);
	}

	private HashSet<string> Looping(ProtoSoundGroup group)
	{
		HashSet<string> sounds;
		if (!looping.TryGetValue(group, out sounds))
		{
			sounds = new HashSet<string>();
			looping.Add(group, sounds);
		}
		return sounds;
	}
}
