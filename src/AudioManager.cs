using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays the background music and sound effects from the "audio" asset bundle on its two audio
/// sources; the two volumes are kept in PlayerPrefs.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	const string PREF_BGM_VOLUME = "BGMVolume";
	const string PREF_SE_VOLUME = "SEVolume";
	const string BUNDLE = "audio";
	static readonly Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();

	public AudioSource BGMSource;
	public AudioSource SESource;

	public static float BGMVolume {
		get { return PlayerPrefs.GetFloat(PREF_BGM_VOLUME, 1f); }
		set {
			PlayerPrefs.SetFloat(PREF_BGM_VOLUME, value);
			PlayerPrefs.Save();
			if (Instance != null && Instance.BGMSource != null) {
				Instance.BGMSource.volume = value;
			}
		}
	}

	public static float SEVolume {
		get { return PlayerPrefs.GetFloat(PREF_SE_VOLUME, 1f); }
		set {
			PlayerPrefs.SetFloat(PREF_SE_VOLUME, value);
			PlayerPrefs.Save();
			if (Instance != null && Instance.SESource != null) {
				Instance.SESource.volume = value;
			}
		}
	}

	/// <summary>
	/// Loops the named music; the music already playing is left as it is.
	/// </summary>
	public static void PlayBGM(string name) {
		if (Instance == null || Instance.BGMSource == null) {
			return;
		}
		var src = Instance.BGMSource;
		if (src.clip != null && src.clip.name == name && src.isPlaying) {
			return;
		}
		GetClip(name, clip => {
			if (clip == null) {
				return;
			}
			src.clip = clip;
			src.loop = true;
			src.volume = BGMVolume;
			src.Play();
		});
	}

	public static void PlaySE(string name) {
		if (Instance == null || Instance.SESource == null) {
			return;
		}
		var src = Instance.SESource;
		GetClip(name, clip => {
			if (clip == null) {
				return;
			}
			src.PlayOneShot(clip, SEVolume);
		});
	}

	/// <summary>
	/// The clip, asked of the bundle once (a missing one is remembered as null).
	/// </summary>
	static void GetClip(string name, UnityAction<AudioClip> OnEnd) {
		AudioClip clip;
		if (Clips.TryGetValue(name ?? string.Empty, out clip)) {
			OnEnd(clip);
			return;
		}
		AssetBundleManager.GetAsset<AudioClip>(BUNDLE, name, (t, found) => {
			Clips[name ?? string.Empty] = t ? found : null;
			OnEnd(t ? found : null);
		});
	}
}
