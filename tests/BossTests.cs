using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	[Fact]
	public void TheCarBossThrowsGrenadesAndFallsToFourRocketsPickedUpInTheRace()
	{
		PlayerPrefs.SetInt("gamePlayTimes", 1);
		GameApplication.StartupScene = "GameScene";
		new GameObject("GameApplication").AddComponent<GameApplication>();
		Run(0.2f);
		GameScene game = Object.FindObjectOfType<GameScene>();
		Assert.IsType<BossCar>(game.boss);
		Boss boss = game.boss;
		bool dead = false;
		boss.onDeath += () => dead = true;

		int grenades = 0;
		game.host.onBeAttacked += (host, by, combo) => grenades += by ? 0 : 1;
		game.host.StartFever(60f);
		for (int hp = 3; hp >= 0; hp--) {
			Rocket rocket = null;
			for (int i = 0; i < 100 && !(rocket = Object.FindObjectOfType<Rocket>()); i++) {
				Run(0.1f);
			}
			Collider pickup = rocket.GetComponent<Collider>();
			game.host.targetX = pickup.transform.position.x;
			for (int i = 0; i < 100 && pickup.enabled; i++) {
				Run(0.1f);
			}
			Assert.Equal(game.host.player.rockectMountPoint, pickup.transform.parent);
			for (int i = 0; i < 40 && boss && boss.HP > hp; i++) {
				Run(0.1f);
			}
			Assert.Equal(hp, boss.HP);
			Object.Destroy(rocket.gameObject);
			Run(0.1f);
		}
		Assert.True(grenades > 0);
		Assert.True(dead);
		Assert.False(boss);
	}

	[Fact]
	public void CreatePicksTheCopterFromItsTemplate()
	{
		Boss boss = Boss.Create(BossTemplate.Tem("copter"));
		Assert.IsType<BossCopter>(boss);
		Assert.Equal(new Vector3(-4f, 6f, 35f), boss.transform.position);
		Assert.Equal("copter:1", boss.attribute.key);
	}
}
