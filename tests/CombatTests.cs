/*
 * Checks combat in a plain race. The host's fist kills a rival kept beside it, a boost wears off,
 * and shield and fever each absorb a hit. Damage slows the host, the last hit destroys it, and a
 * rival just behind the host is given a higher max rpm.
 */
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
	[Fact]
	public void TheHostsFistHitsARivalAlongsideAgainAndAgainUntilItDies()
	{
		MotorcycleHost host = StartRace().host;
		MotorcycleAI rival = Object.FindObjectOfType<MotorcycleAI>();
		// The chassis is taken before the loop because the rival is destroyed; afterwards it must
		// have its own Rigidbody.
		Transform chassis = rival.transform.Find("chassis");
		int hits = 0;
		rival.onBeAttacked += (sender, by, combo) => hits += by == host ? 1 : 0;
		for (int i = 0; i < 150 && rival; i++) {
			// Puts the rival 1 unit to the host's side every step so it stays within fist reach.
			rival.transform.position = host.transform.position + new Vector3(1f, 0, 0);
			Run(0.1f);
		}
		Assert.False(rival);
		Assert.True(hits > 1);
		Assert.NotNull(chassis.GetComponent<Rigidbody>());
	}

	[Fact]
	public void ABoostWearsOff()
	{
		MotorcycleHost host = StartRace().host;
		Run(0.5f);
		host.StartAccelerate(0.5f);
		Run(0.6f);
		// Speed is sampled just after the 0.5 s boost; 0.8 s later it must have dropped by more
		// than 1.
		float boosted = host.mainRigidbody.velocity.z;
		Run(0.8f);
		Assert.True(host.mainRigidbody.velocity.z < boosted - 1f);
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
		// Damage of the full starting HP against hp − 1 left still ends at 0, not below.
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
