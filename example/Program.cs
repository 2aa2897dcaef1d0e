// Does the engine's part: creates the start component, GameApplication, and runs the frame loop at
// 60 frames a second for the given number of frames (600 by default), printing what the game
// reports; on boss levels it holds the pointer as a user would. The channel and other settings
// come from the stand-ins' settings (README).
using System;
using UnityEngine;

int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
GameScene shown = null;
int playTimes = -1;
float pointerX = Screen.width / 2;
Collider[] found = new Collider[1];

Engine.onSceneLoaded += scene => Console.WriteLine("scene loaded: " + scene);
MapElementWalker.onBeStriked = (walker, rider) => Console.WriteLine("a walker is struck");
MapElementVehicle.onBeStriked = (vehicle, rider) => Console.WriteLine("a vehicle is struck");
new GameObject("GameApplication").AddComponent<GameApplication>();

for (int frame = 1; frame <= frames; frame++) {
	Engine.Tick(1f / 60f);
	GameScene game = UnityEngine.Object.FindObjectOfType<GameScene>();
	if (!game || !game.map) continue;
	if (game != shown) {
		shown = game;
		playTimes = ThemeManager.Instance.playTimes;
		Console.WriteLine("level: " + ThemeManager.Instance.currentLevel.key + " (play " + (playTimes + 1) + ")");
		MapElementGem.onHostGetted += () => Console.WriteLine("host gets a gem");
		game.host.onAccelerate += on => { if (on) Console.WriteLine("host boosts"); };
		game.host.onBeAttacked += (host, by, combo) => Console.WriteLine("host is hit" + (by ? " by " + by.name : "") + ", HP " + host.HP);
		game.map.onAIBeAttacked += (rival, by, combo) => Console.WriteLine("a rival is hit" + (by == game.host ? " by the host" : "") + ", HP " + rival.HP);
		if (game.boss) game.boss.onDeath += () => Console.WriteLine("the boss is destroyed");
	}
	// Plays as a user would on a boss level: the held pointer drags the host's target a lane aside from a grenade
	// coming at it, else over a rocket pickup ahead.
	float? target = null;
	if (game.host && Physics.OverlapSphereNonAlloc(game.host.transform.position + Vector3.forward * 8, 8, found, YHUtils.NameToLayer("Grenade")) > 0) {
		target = game.host.transform.position.x + (found[0].transform.position.x < game.host.transform.position.x ? 2 : -2);
	} else if (game.host && Physics.OverlapSphereNonAlloc(game.host.transform.position + Vector3.forward * 30, 30, found, YHUtils.NameToLayer("Rocket")) > 0) {
		target = found[0].transform.position.x;
	}
	if (target.HasValue) pointerX += (target.Value - game.host.targetX) * Screen.width / 8f;
	Input.Pointer(target.HasValue, new Vector3(pointerX, Screen.height / 2));
	if (ThemeManager.Instance.playTimes != playTimes) {
		playTimes = ThemeManager.Instance.playTimes;
		Console.WriteLine("completed, rank " + (game.host.rank + 1) + "; next level: " + ThemeManager.Instance.currentLevel.key);
	}
	if (frame % 60 == 0 && game.host) {
		Console.WriteLine(string.Format("t={0:0}s progress {1:P0} rank {2} HP {3}", Time.time, game.map.gameProgress, game.host.rank + 1, game.host.HP)
			+ (game.boss ? ", boss HP " + game.boss.HP : ""));
	}
}
