/*
 * Theme wraps a template with its position and a link to the next theme, and applies the theme's
 * fog colour and skybox. ThemeManager builds the themes into a ring, counts all their levels, and
 * maps the persisted play count onto a current theme and level, cycling back to the first level
 * after the last.
 */
using System.Collections.Generic;
using UnityEngine;

public class Theme
{
	public Theme(ThemeTemplate t, int indexInThemeList)
	{
		template = t;
		index = indexInThemeList;
	}

	public Theme next { get; set; }
	public int index { get; private set; }
	public ThemeTemplate template { get; private set; }

	public void SetupGlobalEnvironment()
	{
		RenderSettings.fogColor = new Color32((byte)template.fogR, (byte)template.fogG, (byte)template.fogB, 255);
		RenderSettings.skybox = Resources.Load<Material>(template.skybox);
	}
}

public class ThemeManager
{
	static ThemeManager sInstance;
	public static ThemeManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				new ThemeManager();
			}

			return sInstance;
		}
	}

	int mTotalLevelCount;

	ThemeManager()
	{
		sInstance = this;

		themes = new List<Theme>();

		var tts = ThemeTemplate.Lis();

		for (int i = 0, count = tts.Count; i < count; i++)
		{
			themes.Add(new Theme(tts[i], i));
		}

		for (int i = 0, count = themes.Count; i < count; i++)
		{
			// The modulo links the last theme back to the first.
			themes[i].next = themes[(i + 1) % count];
			mTotalLevelCount += themes[i].template.levelList.Count;
		}

		playTimes = PlayerPrefs.GetInt("gamePlayTimes", 0);
		GameApplication.Instance.SetKeyValue2NativeCode("play_lev", (playTimes + 1).ToString());
		RefreshData();
	}

	public int currentLevelfailedTimes
	{
		get
		{
			// The key includes playTimes, so each play count keeps its own failure counter.
			return PlayerPrefs.GetInt(string.Format("failedTimes_{0}", playTimes), 0);
		}

		set
		{
			PlayerPrefs.SetInt(string.Format("failedTimes_{0}", playTimes), value);
			PlayerPrefs.Save();
		}
	}

	public int playTimes { get; private set; }
	public Theme currentTheme { get; private set; }
	public LevelTemplate currentLevel { get; private set; }
	public int currentLevelIndexInTheme { get; private set; }

	public void CompleteGame()
	{
		// This is sent before the increment, so playTimes + 2 equals the new playTimes + 1 that
		// the constructor would send.
		GameApplication.Instance.SetKeyValue2NativeCode("play_lev", (playTimes + 2).ToString());	//W count already up to next level

		PlayerPrefs.SetInt("gamePlayTimes", playTimes += 1);
		PlayerPrefs.Save();

		RefreshData();
	}

	List<Theme> themes { get; set; }

	void RefreshData()
	{
		// With themes of 3 and 4 levels, playTimes 12 gives index 5, which is past the first
		// theme's 3 levels, so the result is level 2 of the second theme.
		int levelIndex = playTimes % mTotalLevelCount;

		foreach (var theme in themes)
		{
			var levelCount = theme.template.levelList.Count;

			if (levelIndex < levelCount)
			{
				currentTheme = theme;
				currentLevel = theme.template.levelList[levelIndex];
				currentLevelIndexInTheme = levelIndex;
				break;
			}

			levelIndex -= levelCount;
		}
	}
}
