using System.Linq;
using UnityEngine;
using Xunit;

public class MapElementTests : GameTest
{
	[Fact]
	public void EveryElementTypeLoadsFromTheLevelAndEntersAsTheHostNears()
	{
		GameApplication.StartupScene = "GameScene";
		new GameObject("GameApplication").AddComponent<GameApplication>();
		Run(0.2f);
		GameScene game = Object.FindObjectOfType<GameScene>();
		MapElement[] elements = game.map.mapElementsNode.GetComponentsInChildren<MapElement>();
		Assert.Equal(System.Enum.GetValues(typeof(MapElementType)).Length - 1, elements.Select(e => e.type).Distinct().Count());
		MapElementGem gem = Object.FindObjectOfType<MapElementGem>();
		MapElementAnimated balloon = Object.FindObjectOfType<MapElementAnimated>();
		Assert.False(balloon.isRunning);

		Run(2f);
		Assert.True(gem.isRunning);
		Run(5f);
		Assert.False(gem);
		Assert.True(balloon.isRunning);
		Assert.NotNull(Object.FindObjectOfType<MapElementJumpingPlatform>().rocket);
		Assert.False(Object.FindObjectOfType<MapElementObstacle>().GetComponentInChildren<Collider>().isTrigger);
	}

	[Fact]
	public void TheHostCollectsTheGemKnocksDownTheWalkerAndWrecksTheVehicle()
	{
		GameWorldMap map = new GameObject("map").AddComponent<GameWorldMap>();
		map.Serialize("Levels/level1", false);
		MotorcycleHost host = MotorcycleHost.Create(MotorcycleTemplate.Tem("street"), 1, map);
		Collider body = host.GetComponentsInChildren<Collider>().First(c => c.name == "body");
		foreach (MapElement element in map.mapElementsNode.GetComponentsInChildren<MapElement>()) {
			if (element.type == MapElementType.Gem || element.type == MapElementType.Walker || element.type == MapElementType.Vehicle) {
				element.Enter();
			}
		}
		bool got = false;
		MapElementGem.onHostGetted = () => got = true;
		MapElementGem gem = Object.FindObjectOfType<MapElementGem>();
		gem.SendMessage("OnTriggerEnter", body);
		gem.SendMessage("OnTriggerEnter", body);
		Assert.True(got);
		Assert.False(gem.isRunning);
		Assert.False(gem.GetComponent<Collider>().enabled);

		MapElementWalker walker = Object.FindObjectOfType<MapElementWalker>();
		host.mainRigidbody.velocity = (walker.transform.position - host.transform.position).normalized * 10f;
		walker.SendMessage("OnTriggerEnter", body);
		Assert.False(walker.isRunning);
		Assert.True(host.mainRigidbody.velocity.magnitude < 10f);

		MapElementVehicle truck = Object.FindObjectOfType<MapElementVehicle>();
		truck.SendMessage("OnCollisionEnter", new Collision { gameObject = host.gameObject });
		Run(0.1f);
		Assert.False(truck);
		Assert.NotNull(GameObject.Find("body").GetComponent<Rigidbody>());
	}
}
