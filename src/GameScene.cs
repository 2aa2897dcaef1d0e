/*
 * The game scene's controller. On start it sets up the current theme's environment, builds the
 * current level's map, puts the host on the selected motorcycle with the selected weapon, adds
 * the level's rivals and its boss, and plays. Completing the race stops it, moves to the next
 * level and counts the tasks that the result gives. A rocket picked up in a boss level is mounted
 * on the host's rider and its warhead sent at the boss. Treasures and boosts count toward the
 * tasks, and the main camera rides behind the host.
 */
using UnityEngine;

public class GameScene : SceneBase
{
	protected override Page page
	{
		get { return Page.GameScene; }
	}

	public GameWorldMap map { get; private set; }
	public MotorcycleHost host { get; private set; }
	public Boss boss { get; private set; }

	protected override void Start()
	{
		ThemeManager themeManager = ThemeManager.Instance;
		LevelTemplate level = themeManager.currentLevel;
		themeManager.currentTheme.SetupGlobalEnvironment();

		map = new GameObject("GameWorldMap").AddComponent<GameWorldMap>();
		map.Serialize(level.mapPath, true);
		map.onGameCompleted = OnGameCompleted;
		map.onAIBeAttacked = OnAIBeAttacked;

		ShopDataMotorcycle motorcycle = ShopManager.Instance.selectedMotorcycle;
		ShopDataWeapon weapon = ShopManager.Instance.selectedWeapon;
		host = MotorcycleHost.Create(motorcycle.template, motorcycle.level, map);
		host.player.SetWeapon(weapon.template, weapon.level);
		host.onAccelerate += OnAccelerate;
		MapElementGem.onHostGetted = TaskManager.Instance.HitTreasure;
		Camera camera = YHUtils.AddChild(new GameObject("Main Camera"), host.transform).AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 3, -6);
		map.InitPlayers(level.aiList);

		if (level.boss != null) {
			boss = Boss.Create(level.boss);
			boss.target = host.transform;
			boss.Play();
			host.onGetRocket += OnGetRocket;
		}

		map.Play();
		host.drive = true;
	}

	void OnGetRocket(Collider other)
	{
		Rocket rocket = other.GetComponentInParent<Rocket>().AppendToPlayer(host.player);
		if (boss) {
			boss.BeAttacked(rocket.warHead, host);
		}
	}

	void OnAccelerate(bool accelerating)
	{
		if (accelerating) {
			TaskManager.Instance.Accelerate();
		}
	}

	void OnAIBeAttacked(Motorcycle sender, Motorcycle aggressor, int combo)
	{
		if (aggressor == host && sender.HP <= 0) {
			TaskManager.Instance.BeatPlayer();
		}
	}

	void OnGameCompleted()
	{
		map.onGameCompleted = null;
		map.Stop();
		ThemeManager.Instance.CompleteGame();

		TaskManager.Instance.Pass();
		if (host.rank == 0) {
			TaskManager.Instance.Win();
		}
		if (host.HPProgress >= 1f) {
			TaskManager.Instance.PassWithFullBlood();
		}
		TaskManager.Instance.Save();
	}
}
