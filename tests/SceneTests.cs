/*
 * Drives a started race through simulated input and time, checking steering, the weapon cooldown
 * ring, a platform's rocket against the boss, the retry and advance flow, and the fitted canvas
 * with its signin dot.
 */
using UnityEngine;
using Xunit;

public class SceneTests : GameTest
{
	[Fact]
	public void AHeldPointerMovedAQuarterOfTheScreenSteersTheHostTwoUnitsAndTheWallStopsIt()
	{
		GameScene game = StartRace();
		Input.Pointer(true, new Vector3(960, 500));
		Run(0.1f);
		// A 480 pixel move is a quarter of the 1920 pixel width, and the target lands two units
		// over.
		Input.Pointer(true, new Vector3(1440, 500));
		Run(1f);
		Assert.Equal(2f, game.host.targetX);
		Assert.InRange(game.host.transform.position.x, 1f, 2f);
		// Another quarter would ask for x = 4, which the wall clamps.
		Input.Pointer(true, new Vector3(1920, 500));
		Run(1f);
		Input.Pointer(false, new Vector3(1920, 500));
		// The wall on the right stands at x = 4; the host's target stays 0.675 inside it.
		Assert.Equal(3.325f, game.host.targetX, 3);
	}

	[Fact]
	public void TheRingShowsForTheIntervalAfterTheHostsGunBurst()
	{
		ShopManager.Instance.selectedWeapon = ShopManager.Instance.weaponDic["pistol"];
		GameScene game = StartRace();
		MotorcycleAI rival = Object.FindObjectOfType<MotorcycleAI>();
		// The rival sits six units ahead in the host's lane so the gun has a target.
		rival.transform.position = game.host.transform.position + new Vector3(0, 0, 6);
		rival.targetX = game.host.transform.position.x;
		AttackCooldownTips tips = Object.FindObjectOfType<AttackCooldownTips>();
		float interval = game.host.player.weaponAttribute.attackInterval;
		// Waits for the ring to appear, with the clock capped at five seconds so a ring that never
		// shows cannot hang the test.
		while (tips.ccAttackCooldownTips_CanvasGroup.alpha < 1 && Time.time < 5f) {
			Run(0.1f);
		}
		Run(interval / 2);
		Assert.Equal(1, tips.ccAttackCooldownTips_CanvasGroup.alpha);
		Assert.InRange(tips.ccvalue_Image.fillAmount, 0.5f, 0.7f);
		Run(interval / 2 + 0.2f);
		Assert.Equal(0, tips.ccAttackCooldownTips_CanvasGroup.alpha);
	}

	[Fact]
	public void APlatformsRocketIsMountedOnTheHostAndSentAtTheBoss()
	{
		GameScene game = StartRace(1);
		// The boss level has no platform of its own, so one is placed ahead as the map places one.
		MapElementJumpingPlatform platform = YHUtils.Instantiate("Entities/MapElement/Accelerator/jumpingplatform", game.map.mapElementsNode).GetComponent<MapElementJumpingPlatform>();
		platform.transform.localPosition = new Vector3(0, 0, 20);
		platform.Enter();
		int hp = game.boss.HP;
		Run(2f);
		Assert.Equal(game.host.player.rockectMountPoint, platform.rocket.transform.parent);
		Run(2f);
		Assert.Equal(hp - 1, game.boss.HP);
	}

	[Fact]
	public void ALostRaceIsCountedAndPlayedAgainACompletedOneGoesOnToTheNext()
	{
		GameScene lost = StartRace();
		lost.host.BeAttacked(lost.host.HP);
		Assert.Equal(1, ThemeManager.Instance.currentLevelfailedTimes);
		// Waiting just over three seconds lets the retry replace the scene.
		Run(3.1f);
		GameScene again = Object.FindObjectOfType<GameScene>();
		Assert.NotEqual(lost, again);
		// Unity's bool conversion makes this check that the new host exists and is not destroyed.
		Assert.True(again.host);
		Assert.Equal(("city:1", 1), (ThemeManager.Instance.currentLevel.key, ThemeManager.Instance.currentLevelfailedTimes));

		Run(20f);
		GameScene next = Object.FindObjectOfType<GameScene>();
		Assert.NotEqual(again, next);
		Assert.Equal(("city:2", 0), (ThemeManager.Instance.currentLevel.key, ThemeManager.Instance.currentLevelfailedTimes));
		Assert.NotNull(next.boss);
	}

	[Fact]
	public void TheFittedCanvasCarriesTheSigninButtonWhoseDotShowsWhileASigninIsDue()
	{
		StartRace();
		Canvas canvas = YHUtils.RootCanvas;
		// A 1920x1080 screen is wider than 768x1280, so the height decides the size.
		Assert.Equal(6.4f, canvas.worldCamera.orthographicSize, 3);
		Assert.Equal(new Vector2(2276, 1280), canvas.GetComponent<RectTransform>().sizeDelta);
		Assert.Equal(Vector3.one * 0.01f, canvas.transform.localScale);
		GameObject dot = canvas.GetComponentInChildren<GameSceneSigninButton>().transform.GetChild(0).gameObject;
		Assert.True(dot.activeSelf);
		// Pushing the next signin to the coming midnight means none is due, so the dot hides.
		PlayerPrefs.SetString("nextSigninTime", GameManager.nextDay00Time.ToString());
		Run(1f);
		Assert.False(dot.activeSelf);
	}
}
