/*
 * Drives races at one play, whose level brings the car boss. It checks the boss's grenades hitting
 * the host, the boss dying after four rocket hits, the warhead's spin, and the copter made from
 * its template.
 */
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	static GameScene StartCarBossRace()
	{
		GameScene game = StartRace(1);
		Assert.IsType<BossCar>(game.boss);
		return game;
	}

	[Fact]
	public void TheCarBossesGrenadesHitAHostThatKeepsItsLine()
	{
		GameScene game = StartCarBossRace();
		// Rivals are removed so that any hit reported without an attacker can only be a grenade.
		for (MotorcycleAI rival; rival = Object.FindObjectOfType<MotorcycleAI>();) {
			Object.DestroyImmediate(rival.gameObject);
		}
		int grenades = 0;
		game.host.onBeAttacked += (host, by, combo) => grenades += by ? 0 : 1;
		// Runs up to 10 s of game time and stops at the first grenade hit; exactly one is expected
		// by then.
		for (int i = 0; i < 100 && grenades == 0; i++) {
			Run(0.1f);
		}
		Assert.Equal(1, grenades);
	}

	[Fact]
	public void TheCarBossFallsToFourRocketsPickedUpInTheRace()
	{
		GameScene game = StartCarBossRace();
		Boss boss = game.boss;
		bool dead = false;
		boss.onDeath += () => dead = true;
		// A 60 s fever absorbs hits, so the host stays alive while the four rockets are gathered.
		game.host.StartFever(60f);
		// hp is the boss HP expected after each rocket: 3, 2, 1, 0. So a boss starting at 4 loses
		// one per rocket.
		for (int hp = 3; hp >= 0; hp--) {
			// A pickup that the host has already passed is left behind.
			Rocket rocket = null;
			for (int i = 0; i < 100 && !((rocket = Object.FindObjectOfType<Rocket>()) && rocket.transform.position.z > game.host.transform.position.z); i++) {
				if (rocket) Object.DestroyImmediate(rocket.gameObject);
				Run(0.1f);
			}
			Collider pickup = rocket.GetComponent<Collider>();
			// The user keeps steering onto the pickup, whatever nudges the host aside.
			for (int i = 0; i < 100 && pickup.enabled; i++) {
				game.host.targetX = pickup.transform.position.x;
				Run(0.1f);
			}
			// A picked-up rocket is reparented to the rider's rocket mount point, which is how the
			// pickup is recognised.
			Assert.Equal(game.host.player.rockectMountPoint, pickup.transform.parent);
			for (int i = 0; i < 40 && boss && boss.HP > hp; i++) {
				Run(0.1f);
			}
			Assert.Equal(hp, boss.HP);
			// The spent rocket is removed so the next search finds a fresh pickup.
			Object.Destroy(rocket.gameObject);
			Run(0.1f);
		}
		Assert.True(dead);
		Assert.False(boss);
	}

	[Fact]
	public void AWarheadSpinsAroundItsPathToTheBoss()
	{
		GameScene game = StartCarBossRace();
		game.boss.BeAttacked(new GameObject("warhead").transform, game.host);
		Transform spin = game.boss.transform.Find("warheadRoot/warheadRotateNode");
		float start = spin.localEulerAngles.z;
		Run(0.125f);
		// Repeat wraps the angle change into 0–360, so a pass through 360 still counts. About
		// 0.125 s of frames must give 60–120 degrees.
		Assert.InRange(Mathf.Repeat(spin.localEulerAngles.z - start, 360f), 60f, 120f);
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
