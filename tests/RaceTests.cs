/*
 * Plays a race to the finish and checks what finishing leaves behind, then round-trips a level map
 * through its JSON form.
 */
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
	[Fact]
	public void TheHostPassesTheTerminalAndTheNextLevelFollows()
	{
		GameScene game = StartRace();
		Assert.Equal("city:1", ThemeManager.Instance.currentLevel.key);
		MotorcycleAI rival = Object.FindObjectOfType<MotorcycleAI>();
		Assert.NotNull(rival.host);
		MapElement terminal = Object.FindObjectOfType<MapElementTerminal>();
		Assert.False(terminal.isRunning);

		Run(20f);
		Assert.True(terminal.isRunning);
		// The host ranks 1 when the rival ends further along z and 0 otherwise, so the assertion
		// holds whoever wins.
		Assert.Equal(rival.transform.position.z > game.host.transform.position.z ? 1 : 0, game.host.rank);
		Assert.Equal(1f, game.map.gameProgress);
		Assert.True(game.host.transform.position.z > game.map.length);
		Assert.Equal(1, ThemeManager.Instance.playTimes);
		Assert.Equal("city:2", ThemeManager.Instance.currentLevel.key);
		// After the finish the completion callback is expected to be cleared.
		Assert.Null(game.map.onGameCompleted);
	}

	[Fact]
	public void ToJsonWritesTheMapThatSerializeReadsBack()
	{
		GameWorldMap map = new GameObject("map").AddComponent<GameWorldMap>();
		map.Serialize("Levels/level1", false);
		LitJson.JsonData json = map.ToJson();

		GameWorldMap copy = new GameObject("copy").AddComponent<GameWorldMap>();
		copy.Serialize(json, false);
		Assert.Equal(map.mapLength, copy.mapLength);
		Assert.Equal(map.length, copy.length);
		// Comparing the JSON text checks every field, not only the two lengths above.
		Assert.Equal(json.ToJson(), copy.ToJson().ToJson());
	}
}
