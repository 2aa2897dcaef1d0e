/*
 * Stand-in for the SampleSound2D audio player library: plays nothing. It resolves a sound key to
 * a clip through the OnKey2Audio delegates the game sets, keeps one AudioSource an effect key that
 * is playing until stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SampleSound2D
{
	public delegate string Key2Audio(string key, out float volume);

	/// <summary>Resolves a key to a clip path and its volume.</summary>
	public static Key2Audio OnKey2Audio;
	/// <summary>Resolves a key to a clip path, where no volume is wanted.</summary>
	public static Func<string, string> OnKey2AudioNoParam;

	static GameObject sRoot;
	static readonly Dictionary<string, AudioSource> sEffects = new Dictionary<string, AudioSource>();

	public static AudioSource PlayEffect(string key)
	{
		float volume = 1f;
		string clip = OnKey2Audio != null ? OnKey2Audio(key, out volume) : key;
		if (string.IsNullOrEmpty(clip)) return null;
		if (!sRoot) {
			sRoot = new GameObject("SampleSound2D");
			UnityEngine.Object.DontDestroyOnLoad(sRoot);
			sEffects.Clear();
		}
		if (!sEffects.TryGetValue(key, out var source) || !source) sEffects[key] = source = sRoot.AddComponent<AudioSource>();
		source.volume = volume;
		source.isPlaying = true;
		return source;
	}

	/// <summary>The source of a playing effect, or null.</summary>
	public static AudioSource QueryEffect(string key)
	{
		return sRoot && sEffects.TryGetValue(key, out var source) && source && source.isPlaying ? source : null;
	}

	public static void StopEffect(string key)
	{
		var source = QueryEffect(key);
		if (source) source.isPlaying = false;
	}

	public static void PlayBackground(string key)
	{
		OnKey2AudioNoParam?.Invoke(key);
	}
}
