/*
 * Boots GameApplication straight into the race scene and checks, through the SDK call record, that
 * login and notification setup happen at start and that a loading scene comes before the race.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void GameApplicationBootsThroughTheLoadingSceneIntoARace()
	{
		GameApplication.StartupScene = "GameScene";
		new GameObject("GameApplication").AddComponent<GameApplication>();
		Assert.Contains("Login", YHAPI.Recorder.calls);
		Assert.Contains("RegisterLocalNotification", YHAPI.Recorder.calls);
		Assert.Equal("Sounds/1001", SampleSound2D.OnKey2AudioNoParam("1001"));

		// One frame is enough for the loading scene to exist; the race is looked for only after a
		// further 0.1 s.
		Engine.Tick(1f / 60f);
		Assert.NotNull(Object.FindObjectOfType<LoadingScene>());
		Run(0.1f);
		GameScene game = Object.FindObjectOfType<GameScene>();
		Assert.NotNull(game.host);
		Assert.Equal("street", game.host.template.key);
		Assert.Equal(WeaponTemplate.Tem("fist"), game.host.player.weapon);

		// Losing focus queues the three reminder texts, which the recorder joins with "|".
		Engine.Focus(false);
		Assert.Contains("AddCommonLocalNotifications Your bike is waiting for you!|New rivals are on the road.|Come back for a race today.", YHAPI.Recorder.calls);
	}
}
