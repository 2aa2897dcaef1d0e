/*
 * Restarts runs on one saved PlayerPrefs file to check progression. Themes step through their
 * levels and wrap around, and the play count persists. The shop offers items by progress and gems
 * and keeps purchases, upgrades and selection. Ad watches count across weapons. Daily tasks are
 * dealt, counted, saved and refreshed after the refresh time, and the signin dot follows the
 * remaining signins.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressionTests : GameTest
{
	[Fact]
	public void ThemesPlayTheirLevelsInTurnAndThePlayCountSurvivesARestart()
	{
		Restart();
		ThemeManager themes = ThemeManager.Instance;
		Assert.Equal(("city", "city:1", 0), (themes.currentTheme.template.key, themes.currentLevel.key, themes.currentLevelIndexInTheme));
		themes.currentLevelfailedTimes = 2;
		// Completing a level moves to the next level in the theme and resets the failed count to
		// 0.
		themes.CompleteGame();
		Assert.Equal(("city", "city:2", 1, 0), (themes.currentTheme.template.key, themes.currentLevel.key, themes.currentLevelIndexInTheme, themes.currentLevelfailedTimes));
		themes.CompleteGame();
		// After city's two levels comes desert:1, and desert's next theme is city, so the themes
		// loop.
		Assert.Equal(("desert", "desert:1", 0), (themes.currentTheme.template.key, themes.currentLevel.key, themes.currentLevelIndexInTheme));
		Assert.Equal("city", themes.currentTheme.next.template.key);

		Restart();
		themes = ThemeManager.Instance;
		// The two completions before the restart come back as playTimes 2.
		Assert.Equal((2, "desert:1"), (themes.playTimes, themes.currentLevel.key));
		themes.CompleteGame();
		// Completing desert:1 returns to city:1; completion also sends play_lev to the native side
		// as a key-value.
		Assert.Equal("city:1", themes.currentLevel.key);
		Assert.Contains("SetKeyValue2NativeCode play_lev 4", YHAPI.Recorder.calls);
	}

	[Fact]
	public void ShopOffersUnlockedItemsWithinTheGemsAndKeepsWhatIsGotUpgradedAndSelectedAcrossRuns()
	{
		Restart();
		ShopManager shop = ShopManager.Instance;
		Assert.Equal(new[] { "street", "thunder" }, shop.motorcycles.Select(motorcycle => motorcycle.key));
		Assert.Equal(new[] { "fist", "bat", "pistol" }, shop.weapons.Select(weapon => weapon.key));
		Assert.Equal(("street", "fist"), (shop.selectedMotorcycle.key, shop.selectedWeapon.key));
		// With the starting gems no weapon is purchasable; with 600 gems bat is, but a motorcycle
		// becomes purchasable only after a completed game.
		Assert.Null(shop.purchasableWeapon);
		GameManager.gem = 600;
		Assert.Null(shop.purchasableMotorcycle);
		Assert.Equal("bat", shop.purchasableWeapon.key);
		ThemeManager.Instance.CompleteGame();
		ShopDataMotorcycle thunder = shop.purchasableMotorcycle;
		Assert.Equal("thunder", thunder.key);
		thunder.Get("gem");
		shop.selectedMotorcycle = thunder;
		thunder.Upgrade("shop");
		// One upgrade takes thunder to level 2, its second attribute row and max level; a further
		// Upgrade leaves it at 2.
		Assert.Equal((2, thunder.template.attributeList[1], true), (thunder.level, thunder.attribute, thunder.isMaxLevel));
		thunder.Upgrade("shop");
		Assert.Equal(2, thunder.level);
		// Saves pistol's index while pistol is not got; the next run is expected to select fist
		// instead.
		PlayerPrefs.SetInt("selected_weapon_index", 2);
		PlayerPrefs.Save();

		Restart();
		shop = ShopManager.Instance;
		Assert.Equal(("thunder", true, 2), (shop.selectedMotorcycle.key, shop.selectedMotorcycle.getted, shop.selectedMotorcycle.level));
		Assert.Equal("fist", shop.selectedWeapon.key);
	}

	[Fact]
	public void AdsWatchedForAnyWeaponCountTowardEachWeapon()
	{
		Restart();
		ShopDataWeapon bat = ShopManager.Instance.weaponDic["bat"];
		ShopDataWeapon pistol = ShopManager.Instance.weaponDic["pistol"];
		// Three ads watched on pistol get bat but not pistol; two more on bat get pistol. The
		// motorcycle is unaffected, so the count is shared only among weapons.
		for (int i = 0; i < 3; i++) pistol.WatchAds();
		Assert.Equal((true, false), (bat.getted, pistol.getted));
		Assert.False(ShopManager.Instance.motorcycleDic["thunder"].getted);
		bat.WatchAds();
		bat.WatchAds();
		Assert.True(pistol.getted);
	}

	[Fact]
	public void TasksAreDealtCountedSavedAndRefreshedAfterTheNextMidnight()
	{
		Restart();
		TaskManager tasks = TaskManager.Instance;
		Assert.Equal(new[] { "task1", "task2", "task3" }, tasks.taskNodes.Select(task => task.template.key));
		tasks.Pass();
		tasks.BeatPlayer();
		// One Pass makes task1 half done, so it needs two; after a third Pass the count stays at
		// the target 2.
		Assert.Equal((0.5f, TaskNode.State.processing), (tasks.taskNodes[0].progress, tasks.taskNodes[0].state));
		Assert.False(tasks.hasCompletedTask);
		tasks.Pass();
		tasks.Pass();
		Assert.Equal((2, TaskNode.State.completed), (tasks.taskNodes[0].instanceValue, tasks.taskNodes[0].state));
		Assert.True(tasks.hasCompletedTask);
		tasks.Save();

		Restart();
		tasks = TaskManager.Instance;
		Assert.Equal(new[] { TaskNode.State.completed, TaskNode.State.processing, TaskNode.State.processing }, tasks.taskNodes.Select(task => task.state));
		// Progress saved before the restart comes back: task3 stands at one third.
		Assert.Equal(1f / 3f, tasks.taskNodes[2].progress);
		foreach (TaskNode task in tasks.taskNodes) {
			task.CompleteImmediate();
			task.Get();
		}
		Assert.True(tasks.allTaskGetted);
		tasks.ResetRefreshTime();
		// The next refresh is between 1 s and 24 h away, so no refresh is possible yet.
		Assert.InRange(tasks.refreshRemainingTimes, 1, 24 * 3600);
		Assert.False(tasks.canRefresh);
		// A refresh time one second in the past makes the next run see it as due.
		PlayerPrefs.SetString("task_refresh_time", (GameManager.nowTime - 1).ToString());
		tasks.Save();

		Restart();
		tasks = TaskManager.Instance;
		Assert.True(tasks.canRefresh);
		tasks.ResetTask();
		// The new deal starts from task3: task3, task4, task5.
		Assert.Equal(new[] { "task3", "task4", "task5" }, tasks.taskNodes.Select(task => task.template.key));
	}

	[Fact]
	public void SigninButtonShowsItsDotWhileADaysSigninIsLeft()
	{
		GameObject button = new GameObject("SigninButton");
		button.AddComponent<GameSceneSigninButton>();
		Run(0.1f);
		// The dot is the button's first child, shown while a signin is left.
		GameObject dot = button.transform.GetChild(0).gameObject;
		Assert.True(dot.activeSelf);
		// Setting signinTimes to the number of signin rows uses up every day, so the dot hides
		// within a second.
		PlayerPrefs.SetInt("signinTimes", SigninTemplate.Lis().Count);
		Run(1f);
		Assert.False(dot.activeSelf);
	}
}
