/*
 * Runs the game from a console. Boot sets the screen size, opens the preferences file, registers
 * the two level builders and loads level 0, and then each input line goes to Command. Command
 * turns a verb and one argument into frames, input values, calls on the game controller or a
 * printout. The builders create the objects a scene would hold and set their fields, while
 * Engine.loading holds off every Awake until that wiring is done. Templates that the game clones
 * later are made prefabs, which takes them out of the running scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The host's part: builds the two levels from the project's classes with the references a scene
// would set, runs frames and feeds typed commands to the game as input.
public static class Host {

	/// <summary>
	/// Names that tap may call on the game controller; any other name gets a message and is never
	/// looked up.
	/// </summary>
	static readonly string[] buttons = { "CallStartGame", "ShowSettings", "DismissSettings", "ToggleMusic", "ToggleControls",
		"PauseGame", "UnpauseGame", "LaunchFaceBook", "ShowGameCenterLeaderboard" };

	public static void Main (string[] args) {
		// Exactly two arguments are read as width and height, so 600 800 gives a 600 by 800
		// screen; any other count falls back to 480 by 800, and a non-numeric argument makes
		// int.Parse throw.
		Boot(args.Length == 2 ? int.Parse(args[0]) : 480, args.Length == 2 ? int.Parse(args[1]) : 800, "PlayerPrefs.txt");
		string line;
		while ((line = Console.ReadLine()) != null) Command(line);
	}

	/// <summary>
	/// Boot can be called again to restart: LoadLevel(0) kills every live object first, and Open
	/// replaces the preference values read before.
	/// </summary>
	public static void Boot (int width, int height, string prefsFile) {
		Screen.width = width;
		Screen.height = height;
		PlayerPrefs.Open(prefsFile);
		// Order matters: index 0 is the loading screen and 1 the game, for both LoadLevel and
		// LoadLevelAsync.
		Application.levels = new List<Action> { LoadingScreen, GameLevel };
		// An asynchronous load finishes 8 game seconds after it is asked for, so a wait of 9 gets
		// past it.
		Application.loadTime = 8;
		Application.LoadLevel(0);
	}

	public static void Command (string line) {
		// A null separator splits on any whitespace, and repeated spaces leave no empty words;
		// words after the second are ignored.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		// Without an argument 0 is used, so wait alone runs no frames and tilt or key alone
		// centres the input.
		string arg = words.Length > 1 ? words[1] : "0";
		switch (words[0]) {
		case "wait":
			// Seconds become a frame count at the fixed rate: wait 1.5 runs 90 frames, wait 0.017
			// rounds 1.02 down to 1, and a negative time runs none. A frame still runs when
			// timeScale is low; only the game time it adds shrinks.
			for (int i = (int)Math.Round(Number(arg) * Time.captureFramerate); i > 0; i--) Engine.Frame();
			break;
		case "tap":
			// The controller must exist and not be destroyed; Engine.Call then finds the method by
			// name and does nothing if there is none.
			if (GlobalVars.gameController && Array.IndexOf(buttons, arg) >= 0) Engine.Call(GlobalVars.gameController, arg);
			else Console.WriteLine("no button " + arg + " on screen");
			break;
		case "tilt":
			Input.acceleration = new Vector3(0, Number(arg), 0);
			break;
		case "key":
			Input.horizontalAxis = Number(arg);
			break;
		case "suspend":
		case "resume":
			// Both words send the same broadcast with no argument, and only to scripts that have
			// started.
			Engine.Broadcast("OnApplicationPause");
			break;
		case "show":
			foreach (GameObject g in Engine.live) if (g.transform.parent == null) Console.WriteLine("  " + g.name + " " + g.transform.position);
			Console.WriteLine("  score " + GlobalVars.score);
			break;
		default:
			Console.WriteLine("commands: wait S, tap NAME, tilt Y, key X, suspend, resume, show");
			break;
		}
	}

	/// <summary>
	/// Invariant culture makes 0.5 parse alike in every locale; text that is not a number throws
	/// FormatException, which neither Command nor Main catches.
	/// </summary>
	static float Number (string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static void LoadingScreen () {
		var launch = new GameObject("AppLaunchManager").AddComponent<AppLaunchManager>();
		launch.loadingText = Make("LoadingText", null, 0, 0, 0).AddComponent<SpriteText>();
	}

	/// <summary>
	/// Every field set here is in place before any Awake, because AddComponent defers Awake while a
	/// level loads.
	/// </summary>
	static void GameLevel () {
		GameObject cameraObject = Make("Main Camera", null, 0, 0, -20);
		Camera camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<CameraController>();

		Transform gui = new GameObject("GUI").transform;
		var game = new GameObject("GameController").AddComponent<GameController>();
		game.thisCamera = camera;
		game.mainMenuPanel = Make("MainMenuPanel", gui, 0, 0, -10).AddComponent<UIPanel>();
		game.settingsPanel = Make("SettingsPanel", gui, 0, 0, -10).AddComponent<UIPanel>();
		game.pausePanel = Make("PausePanel", gui, 0, 0, -10).AddComponent<UIPanel>();
		game.pauseButtonPanel = Make("PauseButtonPanel", gui, 4, 8, -10).AddComponent<UIPanel>();
		game.scoreboard = Text("Scoreboard", gui);
		game.highScoreText = Text("HighScore", gui);
		game.aboutText = Text("AboutText", gui);
		game.pauseText = Text("PauseText", gui);
		game.musicButtonText = Text("MusicButton", gui);
		game.controlsButtonText = Text("ControlsButton", gui);
		game.fpsIndicator = Text("FPS", gui);
		game.backgroundMusic01 = new GameObject("Music").AddComponent<AudioSource>();
		game.backgroundMusic01.clip = Clip("music", 120);
		game.explosionSound01 = Clip("explosion01", 1);
		game.explosionSound02 = Clip("explosion02", 1);
		game.explosionSound03 = Clip("explosion03", 1);
		game.explosionSound04 = Clip("explosion04", 1);
		game.explosionSound05 = Clip("explosion05", 1);
		game.powerUpSoundGun = Clip("powerup_gun", 1);
		game.powerUpSoundShield = Clip("powerup_shield", 1);

		// The pause button keeps to the top right corner on any screen.
		var bias = game.pauseButtonPanel.gameObject.AddComponent<BiasController>();
		bias.thisCamera = camera;
		bias.rightJustify = true;
		bias.topJustify = true;
		var flashing = game.mainMenuPanel.gameObject.AddComponent<FlashingSpriteTextController>();
		flashing.sprite = Text("TapToPlay", game.mainMenuPanel.transform);
		var settingsButton = Make("SettingsButton", game.mainMenuPanel.transform, 5, -8, -10).AddComponent<SettingsButtonController>();
		settingsButton.modelHolder = Make("SettingsModel", settingsButton.transform, 0, 0, 0).transform;
		settingsButton.rotationZ = 90;

		var background = Make("Background", null, 0, 0, 10);
		// The Material must be set, because Renderer.material copies sharedMaterial's texture
		// offset the first time it makes its own material.
		background.AddComponent<Renderer>().sharedMaterial = new Material();
		background.AddComponent<BackgroundController>();

		var ship = Body("Player", "Player", 0.8f);
		ship.transform.position = new Vector3(0, -9, 0);
		var player = ship.AddComponent<PlayerController>();
		player.thisCamera = camera;
		player.modelHolder = Make("ModelHolder", ship.transform, 0, 0, 0).transform;
		player.playerModel = Make("PlayerModel", player.modelHolder, 0, 0, 0).transform;
		player.playerModel.gameObject.AddComponent<Renderer>();
		player.bulletSpawn = Make("BulletSpawn", ship.transform, 0, 1, 0).transform;
		player.bulletSpawn2 = Make("BulletSpawn2", ship.transform, -0.4f, 0.8f, 0).transform;
		player.bulletSpawn3 = Make("BulletSpawn3", ship.transform, 0.4f, 0.8f, 0).transform;
		player.bulletSpawn4 = Make("BulletSpawn4", ship.transform, -0.7f, 0.6f, 0).transform;
		player.bulletSpawn5 = Make("BulletSpawn5", ship.transform, 0.7f, 0.6f, 0).transform;
		player.bulletModel = Bullet("Bullet", 0);
		player.bulletModelLeftSpread = Bullet("BulletLeftSpread", -1);
		player.bulletModelRightSpread = Bullet("BulletRightSpread", 1);
		player.bulletModelLeftFan = Bullet("BulletLeftFan", -2);
		player.bulletModelRightFan = Bullet("BulletRightFan", 2);
		player.bulletSound01 = Clip("bullet", 0.2f);
		player.weaponPowerDownSound = Clip("powerdown", 0.5f);
		player.powerUpAnimation = Make("PowerUpFlash", ship.transform, 0, 0, -1).AddComponent<PackedSprite>();
		player.shieldAnimation = Make("Shield", ship.transform, 0, 0, -1).AddComponent<PackedSprite>();

		var explosion = Engine.Prefab(new GameObject("Explosion"));
		// Types in the order the enemies' slots take them: powerUp01 is type 2, powerUp03 type 4
		// and powerUp05 type 11.
		int[] types = { 2, 3, 4, 5, 11 };
		var powerUps = new Transform[5];
		for (int i = 0; i < 5; i++) {
			var powerUp = Body("PowerUp" + types[i], "PowerUp", 0.6f).AddComponent<PowerUpController>();
			powerUp.powerUpType = types[i];
			powerUp.powerUpModelHolder = Make("Model", powerUp.transform, 0, 0, 0).transform;
			// Prefab runs after the Model child exists, because it only marks the children
			// attached at that moment.
			powerUps[i] = Engine.Prefab(powerUp.gameObject);
		}
		// Each lambda sets movement fields on a template before it becomes a prefab; Instantiate
		// copies public fields, so every clone moves the same way.
		game.enemy01 = Enemy(1, explosion, powerUps, e => { e.moveDown = true; e.moveDownSpeed = 3; });
		game.enemy02 = Enemy(2, explosion, powerUps, e => { e.moveDown = true; e.moveDownSpeed = 3; e.moveSideways = true; e.moveSidewaysMaxSpeed = 2; });
		game.enemy03 = Enemy(3, explosion, powerUps, e => { e.moveDown = true; e.moveDownSpeed = 4; e.moveSinX = true; e.moveSinXMag = 6; e.moveSinXFreq = 3; });
		game.enemy04 = Enemy(4, explosion, powerUps, e => { e.moveDown = true; e.moveDownSpeed = 3; e.moveCosY = true; e.moveCosYMag = 3; e.moveCosYFreq = 2; });
		game.enemy05 = Enemy(5, explosion, powerUps, e => { e.moveSpaceInvader = true; });
		game.enemy06 = Enemy(6, explosion, powerUps, e => { e.chasePlayer = true; });
		game.enemy07 = Enemy(7, explosion, powerUps, e => { e.moveDown = true; e.moveDownSpeed = 5; e.moveSinX = true; e.moveSinXMag = 8; e.moveSinXFreq = 4; });
		game.enemy08 = Enemy(8, explosion, powerUps, e => { e.moveDown = true; e.moveDownSpeed = 4; e.moveSideways = true; e.moveSidewaysMaxSpeed = 3; e.moveCosY = true; e.moveCosYMag = 2; e.moveCosYFreq = 3; });
	}

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are offsets from the parent, or world
	/// coordinates when the parent is null.
	/// </summary>
	static GameObject Make (string name, Transform parent, float x, float y, float z) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static GameObject Body (string name, string tag, float radius) {
		var g = new GameObject(name);
		g.tag = tag;
		g.AddComponent<Collider>().radius = radius;
		return g;
	}

	static SpriteText Text (string name, Transform parent) {
		return Make(name, parent, 0, 0, -10).AddComponent<SpriteText>();
	}

	/// <summary>
	/// Only a name and a length; AudioSource.Play prints play followed by this name, which is the
	/// text the tests look for.
	/// </summary>
	static AudioClip Clip (string name, float length) {
		return new AudioClip { name = name, length = length };
	}

	static Transform Bullet (string name, float speedX) {
		var bullet = Body(name, "Weapon", 0.2f).AddComponent<BulletController>();
		bullet.speedX = speedX;
		return Engine.Prefab(bullet.gameObject);
	}

	/// <summary>
	/// Every enemy template shares the one explosion and the same five power-up templates, and the
	/// movement lambda runs before Prefab so its settings travel with each clone.
	/// </summary>
	static Transform Enemy (int type, Transform explosion, Transform[] powerUps, Action<EnemyController> movement) {
		var enemy = Body("Enemy" + type, "Enemy", 0.8f).AddComponent<EnemyController>();
		enemy.explosion = explosion;
		enemy.powerUp01 = powerUps[0];
		enemy.powerUp02 = powerUps[1];
		enemy.powerUp03 = powerUps[2];
		enemy.powerUp04 = powerUps[3];
		enemy.powerUp05 = powerUps[4];
		movement(enemy);
		return Engine.Prefab(enemy.gameObject);
	}
}
