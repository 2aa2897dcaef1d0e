/*
 * Opens the motorcycle and weapon change panels on the root canvas. It checks their labels, their
 * ad counters, and that an item is got only on the last needed ad. It also checks the close
 * button, a preview bike with no physics that seats a dressed rider, and the attack cooldown tip
 * hiding when its rival is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests : GameTest
{
	[Fact]
	public void ChangePanelsGetTheItemAfterEnoughWatchedAds()
	{
		new GameObject("GameApplication").AddComponent<GameApplication>();
		Transform canvas = YHUtils.RootCanvas.transform;
		int closed = 0;
		ShopDataMotorcycle thunder = ShopManager.Instance.motorcycleDic["thunder"];
		ShopDataWeapon pistol = ShopManager.Instance.weaponDic["pistol"];
		MotorChangePanel.Create(thunder, canvas, () => closed++);
		WeaponChangePanel.Create(pistol, canvas, () => closed++);
		foreach (ItemChangePanel panel in new ItemChangePanel[] { Object.FindObjectOfType<MotorChangePanel>(), Object.FindObjectOfType<WeaponChangePanel>() }) {
			ShopData item = panel.shopData;
			Assert.Equal(item.name, YHUtils.FindComponent<Text>(panel.gameObject, "Name").text);
			Assert.NotNull(YHUtils.FindComponent<Image>(panel.gameObject, "Icon").sprite);
			// The counter reads "watched/needed" and starts at 0.
			Assert.Equal("0/" + item.getAdsTimes, YHUtils.FindComponent<Text>(panel.gameObject, "AdsTimes").text);
			Button ads = YHUtils.FindComponent<Button>(panel.gameObject, "AdsButton");
			// Rewarded ads always finish as watched, so N − 1 clicks leave the counter at N − 1
			// without the item; for N = 3, two clicks show "2/3".
			for (int i = 1; i < item.getAdsTimes; i++) ads.onClick.Invoke();
			Assert.False(item.getted);
			Assert.Equal(item.getAdsTimes - 1 + "/" + item.getAdsTimes, YHUtils.FindComponent<Text>(panel.gameObject, "AdsTimes").text);
			ads.onClick.Invoke();
			Assert.True(item.getted);
		}
		// Each panel calls its close callback once, after the item is got.
		Assert.Equal(2, closed);
		Engine.Tick(1f / 60f);
		// The panels are gone only after the next frame, not at the moment of closing.
		Assert.False(Object.FindObjectOfType<ItemChangePanel>());
		// The weapon panel shows its ads under the reward_change_weapon tag.
		Assert.Contains("ShowRewardedAds reward_change_weapon", YHAPI.Recorder.calls);
	}

	[Fact]
	public void CloseButtonClosesThePanelWithoutGettingTheItem()
	{
		new GameObject("GameApplication").AddComponent<GameApplication>();
		bool closed = false;
		ShopDataMotorcycle thunder = ShopManager.Instance.motorcycleDic["thunder"];
		MotorChangePanel.Create(thunder, YHUtils.RootCanvas.transform, () => closed = true);
		YHUtils.FindComponent<Button>(Object.FindObjectOfType<MotorChangePanel>().gameObject, "CloseButton").onClick.Invoke();
		Engine.Tick(1f / 60f);
		Assert.True(closed);
		Assert.False(thunder.getted);
		Assert.False(Object.FindObjectOfType<MotorChangePanel>());
	}

	[Fact]
	public void PreviewMotorcycleIsDisplayOnlyAndSeatsADressedRider()
	{
		PreviewMotorcycle preview = PreviewMotorcycle.Create(MotorcycleTemplate.Tem("thunder"), new GameObject("Stage").transform);
		// The preview has no colliders and no Rigidbody, so it takes no part in physics.
		Assert.Empty(preview.GetComponentsInChildren<Collider>());
		Assert.Null(preview.GetComponent<Rigidbody>());
		preview.PutInPlayer(HatTemplate.Tem("hat2"), WeaponTemplate.Tem("bat"), SuitTemplate.Tem("suit2"));
		Assert.Equal(preview.transform, preview.player.transform.parent);
		Assert.Equal("bat", preview.player.weapon.key);
		Assert.Equal("suit2", preview.player.suit.key);
		// The hat is found by its key under the hat mount point, because copies are named after
		// their prefab.
		Assert.NotNull(YHUtils.FindGameObjectByNameInAllChildren(preview.player.hatMountPoint.gameObject, "hat2"));
	}

	[Fact]
	public void AttackCooldownTipsHidesWhenItsTargetIsGone()
	{
		StartRace();
		MotorcycleAI rival = Object.FindObjectOfType<MotorcycleAI>();
		AttackCooldownTips tips = Object.FindObjectOfType<AttackCooldownTips>();
		tips.Show(1f, rival);
		Run(0.3f);
		// After 0.3 s the tip is fully shown; once the rival is destroyed, its alpha drops to 0
		// within 0.1 s.
		Assert.Equal(1, tips.ccAttackCooldownTips_CanvasGroup.alpha);
		Object.Destroy(rival.gameObject);
		Run(0.1f);
		Assert.Equal(0, tips.ccAttackCooldownTips_CanvasGroup.alpha);
	}
}
