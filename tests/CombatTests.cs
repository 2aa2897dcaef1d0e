using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
	static GameScene StartRace()
	{
		GameApplication.StartupScene = "GameScene";
		new GameObject("GameApplication").AddComponent<GameApplication>();
		Run(0.5f);
		return Object.FindObjectOfType<GameScene>();
	}

	[Fact]
	public void TheHostShootsARivalUntilItDies()
	{
		GameScene game = StartRace();
		MotorcycleAI rival = Object.FindObjectOfType<MotorcycleAI>();
		game.host.player.SetWeapon(WeaponTemplate.Tem("pistol"), 1);
		int hp = rival.HP;
		game.host.Attack(rival);
		Run(1.5f);
		Assert.True(rival.HP < hp);
		while (rival.HP > 0) {
			game.host.Attack(rival);
			Run(1.5f);
		}
		Transform chassis = rival.transform.Find("chassis");
		Run(0.1f);
		Assert.False(rival);
		Assert.NotNull(chassis.GetComponent<Rigidbody>());
	}

	[Fact]
	public void FeverAndShieldAbsorbHitsAndTheLastHitKills()
	{
		GameScene game = StartRace();
		MotorcycleHost host = game.host;
		int hp = host.HP;
		host.AppendShield();
		host.BeAttacked(1);
		Assert.Equal(hp, host.HP);
		Assert.False(host.hasShield);

		host.StartFever(1f);
		host.BeAttacked(1);
		Assert.Equal(hp, host.HP);
		Run(1.5f);
		Assert.False(host.isFever);

		float speed = host.mainRigidbody.velocity.z;
		host.BeAttacked(1);
		Assert.Equal(hp - 1, host.HP);
		Assert.True(host.mainRigidbody.velocity.z < speed);
		host.BeAttacked(hp);
		Assert.Equal(0, host.HP);
		Run(0.1f);
		Assert.False(host);
		Assert.False(host.GetComponent<Rigidbody>());
	}

	[Fact]
	public void ARivalJustBehindTheHostSprintsPastItsSpeed()
	{
		GameScene game = StartRace();
		MotorcycleAI rival = Object.FindObjectOfType<MotorcycleAI>();
		rival.transform.position = game.host.transform.position - new Vector3(0, 0, 2f);
		Run(1f / 60f);
		Assert.True(rival.mcf_max_rpm > game.host.attribute.mcf_max_rpm);
	}
}
