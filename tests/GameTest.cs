using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own PlayerPrefs file, the config tables loaded and
/// the game's managers not yet made.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string mPrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", mPrefsFile);
		foreach (var setting in new[] { "YH_CHANNEL", "YH_ANTI_ADDICTION", "YH_REAL_NAME_VERIFIED", "UNITY_WWW_HOSTS" }) {
			Environment.SetEnvironmentVariable(setting, null);
		}
		PlayerPrefs.Reload();
		Engine.Reset();
		YHAPI.Recorder.calls.Clear();
		GameApplication.StartupScene = string.Empty;
		GameManager.Init();
		ForgetManagers();
	}

	static void ForgetManagers()
	{
		foreach (var singleton in new[] { typeof(ThemeManager), typeof(ShopManager), typeof(TaskManager) }) {
			foreach (var field in singleton.GetFields(BindingFlags.Static | BindingFlags.NonPublic)) {
				if (field.FieldType == singleton) field.SetValue(null, null);
			}
		}
	}

	/// <summary>A new run on the same saved PlayerPrefs: the engine, the values in memory and the managers start over, then GameApplication.</summary>
	protected static void Restart()
	{
		Engine.Reset();
		PlayerPrefs.Reload();
		ForgetManagers();
		new GameObject("GameApplication").AddComponent<GameApplication>();
	}

	/// <summary>Starts the game scene on the level that many plays reach, as the start does, and runs its first frames.</summary>
	protected static GameScene StartRace(int playTimes = 0)
	{
		PlayerPrefs.SetInt("gamePlayTimes", playTimes);
		GameApplication.StartupScene = "GameScene";
		new GameObject("GameApplication").AddComponent<GameApplication>();
		Run(0.2f);
		return UnityEngine.Object.FindObjectOfType<GameScene>();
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
