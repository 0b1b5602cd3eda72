// Stand-in for ClockStone Audio Toolkit's AudioController: the component holding the audio setup,
// and the static API that plays sounds by id. No sound is made; the state is kept: category
// volumes, the current music playlist and ambience sound, and whether everything is paused.
// Readbacks marked "stand-in's own" are not in the toolkit.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class AudioController : MonoBehaviour
{
	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	static AudioObject currentMusic;
	static AudioObject currentAmbience;

	static AudioController()
	{
		Host.Resetting += () =>
		{
			categoryVolumes.Clear();
			currentMusic = null;
			currentAmbience = null;
			IsPausedAll = false;
			LastPlayed = null;
		};
	}

	/// <summary>Stand-in's own: true between PauseAll and UnpauseAll.</summary>
	public static bool IsPausedAll { get; private set; }

	/// <summary>Stand-in's own: the id of the last sound started by Play.</summary>
	public static string LastPlayed { get; private set; }

	public static AudioObject Play(string audioID)
	{
		LastPlayed = audioID;
		return new AudioObject(audioID);
	}

	/// <summary>Replaces the ambience sound that is playing.</summary>
	public static AudioObject PlayAmbienceSound(string audioID, float volume)
	{
		return PlayAmbienceSound(audioID, volume, 0f, 0f);
	}

	public static AudioObject PlayAmbienceSound(string audioID, float volume, float delay, float startTime)
	{
		if (currentAmbience != null)
		{
			currentAmbience.Stop();
		}
		currentAmbience = new AudioObject(audioID);
		return currentAmbience;
	}

	/// <summary>Replaces the music that is playing with the named playlist.</summary>
	public static AudioObject PlayMusicPlaylist(string playlistName)
	{
		if (currentMusic != null)
		{
			currentMusic.Stop();
		}
		currentMusic = new AudioObject(playlistName);
		return currentMusic;
	}

	public static void PauseAll(float fadeOut)
	{
		IsPausedAll = true;
	}

	public static void UnpauseAll(float fadeIn)
	{
		IsPausedAll = false;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}

	/// <summary>The category's volume; 1 until set.</summary>
	public static float GetCategoryVolume(string name)
	{
		float volume;
		return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
	}
}
