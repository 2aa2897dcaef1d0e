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

		Run(4.5f);
		Assert.NotNull(Object.FindObjectOfType<BossCar.Grenade>());
		for (int hp = 3; hp >= 0; hp--) {
			Rocket rocket;
			while (!(rocket = Object.FindObjectOfType<Rocket>())) {
				Run(0.1f);
			}
			game.host.SendMessage("OnTriggerEnter", rocket.GetComponent<Collider>());
			Assert.Equal(game.host.player.rockectMountPoint, rocket.transform.parent);
			Run(3f);
			Assert.Equal(hp, boss.HP);
			Object.Destroy(rocket.gameObject);
			Run(0.1f);
		}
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
