/*
 * Checks the map elements a level places. All element types but one appear, and elements start as
 * the host comes near. The gem, accelerator, walker and vehicle each take effect when the host
 * meets them, and a vehicle hit by a body with several colliders is struck once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapElementTests : GameTest
{
	[Fact]
	public void EveryElementTypeLoadsFromTheLevelAndEntersAsTheHostNears()
	{
		GameScene game = StartRace();
		MapElement[] elements = game.map.mapElementsNode.GetComponentsInChildren<MapElement>();
		// The distinct types found number one fewer than MapElementType's values.
		Assert.Equal(System.Enum.GetValues(typeof(MapElementType)).Length - 1, elements.Select(e => e.type).Distinct().Count());
		MapElementGem gem = Object.FindObjectOfType<MapElementGem>();
		MapElementAnimated balloon = Object.FindObjectOfType<MapElementAnimated>();
		// The balloon is still idle at start and only runs after about 7 s, while the gem runs
		// after 2 s; elements enter at different distances.
		Assert.False(balloon.isRunning);

		Run(2f);
		Assert.True(gem.isRunning);
		Run(2f);
		Assert.NotNull(Object.FindObjectOfType<MapElementJumpingPlatform>().rocket);
		Run(3f);
		// By then the gem has been collected and destroyed.
		Assert.False(gem);
		Assert.True(balloon.isRunning);
		// Obstacles collide solidly, not as triggers.
		Assert.False(Object.FindObjectOfType<MapElementObstacle>().GetComponentInChildren<Collider>().isTrigger);
	}

	[Fact]
	public void InTheRaceTheHostMeetsTheGemTheAcceleratorTheWalkerTheVehicle()
	{
		MotorcycleHost host = StartRace().host;
		int gems = 0, boosts = 0;
		MapElementGem.onHostGetted += () => gems++;
		host.onAccelerate += on => boosts += on ? 1 : 0;
		Run(3.5f);
		Assert.Equal(1, gems);
		Assert.Equal(1, boosts);

		MapElementWalker walker = Object.FindObjectOfType<MapElementWalker>();
		// The host is put 3 units behind the walker, in its lane, so they meet within 0.5 s.
		host.transform.position = walker.transform.position - new Vector3(0, 0, 3);
		host.targetX = walker.transform.position.x;
		Run(0.5f);
		Assert.False(walker.isRunning);

		MapElementVehicle truck = Object.FindObjectOfType<MapElementVehicle>();
		Transform part = truck.transform.GetChild(0);
		host.transform.position = truck.transform.position - new Vector3(0, 0, 4);
		host.targetX = truck.transform.position.x;
		Run(0.5f);
		// The struck truck is destroyed, while its first part is left with a Rigidbody.
		Assert.False(truck);
		Assert.NotNull(part.GetComponent<Rigidbody>());
	}

	[Fact]
	public void AVehicleHitByABodyOfSeveralCollidersIsStruckOnce()
	{
		StartRace();
		MapElementVehicle truck = Object.FindObjectOfType<MapElementVehicle>();
		truck.Enter();
		int strikes = 0;
		// Assignment replaces whatever handler the static field held, so earlier handlers cannot
		// add strikes.
		MapElementVehicle.onBeStriked = (vehicle, collision) => strikes++;
		GameObject wreck = new GameObject("wreck");
		wreck.layer = GameWorldUtils.Layer_Motor;
		wreck.AddComponent<Rigidbody>();
		// Two box colliders under one Rigidbody make one body with two contacts; only one strike
		// is expected.
		for (int i = 0; i < 2; i++) {
			YHUtils.AddChild(new GameObject("part"), wreck.transform).AddComponent<BoxCollider>();
		}
		// Placed at the truck collider's centre so the two overlap at once.
		wreck.transform.position = truck.GetComponent<Collider>().bounds.center;
		Run(0.1f);
		Assert.False(truck);
		Assert.Equal(1, strikes);
	}
}
