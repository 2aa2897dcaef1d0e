using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own PlayerPrefs file and the config tables loaded.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string mPrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", mPrefsFile);
		PlayerPrefs.Reload();
		Engine.Reset();
		YHAPI.Recorder.calls.Clear();
		GameApplication.StartupScene = string.Empty;
		GameManager.Init();
	}

	/// <summary>Runs the frame loop for the given seconds of game time at 60 frames a second.</summary>
	protected static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 60f) {
			Engine.Tick(1f / 60f);
		}
	}

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(mPrefsFile);
	}
}
