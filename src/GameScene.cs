/*
 * The game scene's controller. On start it sets up the current theme's environment, builds the
 * current level's map, puts the host on the selected motorcycle with the selected weapon, adds
 * the level's rivals and its boss, and plays. Completing the race stops it, moves to the next
 * level and counts the tasks that the result gives; the host's death counts a failure of the level.
 * Either end plays the current level again through the loading scene. A rocket picked up in a boss
 * level, on the road or over a jumping platform, is mounted on the host's rider and its warhead
 * sent at the boss. Treasures and boosts count toward the tasks, the main camera rides behind the
 * host, a held pointer steers it, and the canvas carries the sign-in button and the ring that
 * shows the cooldown after each gun burst.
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

	bool mPointerHeld;
	float mPointerX;

	protected override void Start()
	{
		GameObject canvas = YHUtils.RootCanvas.gameObject;
		canvas.AddComponent<CanvasScalerAdjust>();
		YHUtils.AddChild(new GameObject("SigninButton"), canvas.transform).AddComponent<GameSceneSigninButton>();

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
		host.onBeAttacked += OnHostBeAttacked;
		MapElementGem.onHostGetted = TaskManager.Instance.HitTreasure;
		Camera camera = YHUtils.AddChild(new GameObject("Main Camera"), host.transform).AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 3, -6);
		AttackCooldownTips tips = AttackCooldownTips.Create();
		host.player.onGunAttackOver = interval => tips.Show(interval, host);
		map.InitPlayers(level.aiList);

		if (level.boss != null) {
			boss = Boss.Create(level.boss);
			boss.target = host.transform;
			boss.Play();
			host.onGetRocket += other => SendRocket(other.GetComponentInParent<Rocket>());
			host.onHangTimeEnter += platform => SendRocket(platform.rocket);
		}

		map.Play();
		host.drive = true;
	}

	protected override void Update()
	{
		// A drag across the whole screen moves the host's target 8 units, the road's width.
		bool held = Input.GetMouseButton(0);
		if (held && mPointerHeld && host) {
			host.targetX += (Input.mousePosition.x - mPointerX) / Screen.width * 8f;
		}
		mPointerHeld = held;
		mPointerX = Input.mousePosition.x;
	}

	void SendRocket(Rocket rocket)
	{
		rocket.AppendToPlayer(host.player);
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

	void OnHostBeAttacked(Motorcycle sender, Motorcycle aggressor, int combo)
	{
		// onGameCompleted is cleared by either end of the race, so only the first one counts.
		if (sender.HP <= 0 && map.onGameCompleted != null) {
			map.onGameCompleted = null;
			ThemeManager.Instance.currentLevelfailedTimes++;
			Invoke("PlayCurrentLevel", 3f);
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
		Invoke("PlayCurrentLevel", 3f);
	}

	/// <summary>
	/// Invoked 3 s after the race's end, once the bikes have braked or the fallen rider has landed.
	/// </summary>
	void PlayCurrentLevel()
	{
		LoadingScene.GotoScene("GameScene", "LoadingScene");
	}
}
