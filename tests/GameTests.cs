/*
 * Drives the whole game through Host as a player would, then checks what it printed and the state
 * it left. xUnit makes a new instance for each test, and the constructor restores every public
 * static of GlobalVars to the values seen when the class was first used, resets time scale, input
 * and the random seed, captures console output and boots with an empty temporary preferences file,
 * which Dispose deletes. Run returns only the text its own commands printed. Tests run one at a
 * time because all of this state is static.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots the game as the start does, with its own PlayerPrefs file, and drives it with
// the start's commands.
public class GameTests : System.IDisposable {
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// GetTempFileName creates the file empty, so Open starts with no keys; what a test saves is
	/// read back on its next Boot.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();

	static readonly FieldInfo[] globals = typeof(GlobalVars).GetFields(BindingFlags.Public | BindingFlags.Static);
	/// <summary>
	/// Read once, when the class is first used, before any test has changed them.
	/// </summary>
	static readonly object[] initial = globals.Select(f => f.GetValue(null)).ToArray();

	public GameTests () {
		for (int i = 0; i < globals.Length; i++) globals[i].SetValue(null, initial[i]);
		// Time is static and outlives a test; a pause left in place would otherwise crawl the next
		// test's clock.
		Time.timeScale = 1;
		// A fixed seed repeats spawn positions and random rolls from run to run.
		UnityEngine.Random.seed = 1;
		System.Console.SetOut(output);
		Host.Boot(480, 800, prefs);
		Run("tilt 0", "key 0");
	}

	public void Dispose () { File.Delete(prefs); }

	string Run (params string[] commands) {
		// Everything printed before this point is skipped, so earlier commands never satisfy an
		// assertion.
		int from = output.GetStringBuilder().Length;
		foreach (string command in commands) Host.Command(command);
		return output.ToString().Substring(from);
	}

	// A game in play, with no enemies spawning on their own.
	void Play () {
		// Nine seconds pass the eight-second load, and 3.1 more pass the intro, after which the
		// player is alive.
		Run("wait 9", "tap CallStartGame", "wait 3.1");
		// With spawns pushed 1000 seconds away, only the enemies a test places exist.
		Game.spawnDelay = 1000;
	}

	static GameController Game { get { return GlobalVars.gameController; } }
	static PlayerController Player { get { return GlobalVars.playerController; } }
	static EnemyController EnemyPrefab { get { return Game.enemy01.GetComponent<EnemyController>(); } }
	/// <summary>
	/// FindObjectsOfType builds its array with T as element type, so the cast through object to T[]
	/// holds.
	/// </summary>
	static T[] All<T> () { return (T[])(object)UnityEngine.Object.FindObjectsOfType(typeof(T)); }

	static T Put<T> (Transform prefab, float x, float y) where T : Component {
		// Instantiate returns the clone's own counterpart of the given Transform, and GetComponent
		// finds the script on that clone.
		return ((Transform)UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<T>();
	}

	static void InOrder (string text, params string[] parts) {
		int at = 0;
		foreach (string part in parts) {
			// Each search starts where the last part began, not after it, so one piece of text can
			// match two equal parts in a row.
			at = text.IndexOf(part, at);
			Assert.True(at >= 0, "missing, or out of order: " + part);
		}
	}

	[Fact]
	public void LoadingScreenShowsItsMessagesThenTheGame () {
		string first = Run("wait 2");
		Assert.Contains("SCANNERS ACTIVE", first);
		Assert.DoesNotContain("INVASION DETECTED", first);
		InOrder(Run("wait 7"), "INVASION DETECTED", "WEAPONS LOADED", "LAUNCHING DEFENSE", "MainMenuPanel in");
		Assert.Empty(All<AppLaunchManager>());
	}

	[Fact]
	public void LaunchBringsInTheMainMenuWithSavedValues () {
		// Written before a second Boot so that Open reads it.
		File.WriteAllText(prefs, "awesomeness=1200\n");
		Host.Boot(480, 800, prefs);
		InOrder(Run("wait 9"), "SettingsPanel out", "PausePanel out", "PauseButtonPanel out", "MainMenuPanel in",
			"HighScore: 1200", "MusicButton: MUSIC: ON", "ControlsButton: CONTROLS: TILT");
	}

	[Fact]
	public void StartingAGamePlaysTheIntroAndHoldsEnemiesForThreeSeconds () {
		InOrder(Run("wait 9", "tap CallStartGame", "wait 1.5"), "MainMenuPanel out", "PauseButtonPanel in", "play music", "Scoreboard: 0");
		Assert.InRange(Player.transform.position.z, -18.6f, -18.3f);
		Assert.InRange(Player.transform.position.y, 0.5f, 1f);
		Run("wait 1.45");
		// At 2.95 seconds after the tap the intro still holds the player; by 3.05 it is alive and
		// back at y = -9.
		Assert.False(GlobalVars.isAlive);
		Run("wait 0.1");
		Assert.True(GlobalVars.isAlive);
		Assert.InRange(Player.transform.position.y, -9, -8.8f);
		Assert.Equal(0, Player.transform.position.z);
		Assert.Empty(All<EnemyController>());
	}

	[Fact]
	public void EnemiesSpawnAtTheTopMoveAndLeaveBelowDestroyY () {
		Run("wait 9", "tap CallStartGame", "wait 4.05");
		EnemyController enemy = All<EnemyController>().Single();
		Assert.InRange(enemy.transform.position.y, 13, 14);
		Assert.InRange(enemy.transform.position.x, -Game.maxEnemySpawnX - 0.5f, Game.maxEnemySpawnX + 0.5f);
		Game.spawnDelay = 1000;
		float y = enemy.transform.position.y;
		Run("wait 1");
		Assert.True(enemy.transform.position.y < y - 1);
		enemy.transform.position = new Vector3(-6, -14.5f, 0);
		Run("wait 5");
		Assert.False(enemy);
	}

	[Fact]
	public void TiltSteersUpToMaxXAndTheIcadeKeyStopsOnRelease () {
		Run("wait 9", "tilt -0.1", "wait 1");
		// Held at -0.1 for one second, the ship ends near x = 1.5, which fixes both the sign and
		// the rate of tilt steering.
		Assert.InRange(Player.transform.position.x, 1.45f, 1.55f);
		Run("tilt -0.5", "wait 3");
		Assert.Equal(Player.maxX, Player.transform.position.x);
		Run("tilt 0", "tap ToggleControls", "key -1", "wait 1", "key 0");
		// From maxX 12, one second of key -1 brings the ship to about 7, five units a second, and
		// it stays there once the key reads 0.
		Assert.InRange(Player.transform.position.x, 6.9f, 7.1f);
		Run("wait 1");
		Assert.InRange(Player.transform.position.x, 6.9f, 7.1f);
	}

	[Fact]
	public void BaseWeaponFiresBurstsOfTwoAndBulletsLeaveAtTheTop () {
		Play();
		float[] shots = Run("wait 1").Split('\n').Where(l => l.EndsWith("play bullet"))
			.Select(l => float.Parse(l.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		float[] gaps = shots.Zip(shots.Skip(1), (a, b) => b - a).ToArray();
		// Gaps under 0.2 are marked s and the others L: shots come in pairs 0.1 to 0.16 apart,
		// with 0.3 to 0.36 between pairs.
		Assert.Matches("^L?(sL)+s?$", string.Concat(gaps.Select(g => g < 0.2f ? "s" : "L")));
		Assert.All(gaps, g => Assert.InRange(g < 0.2f ? g - 0.1f : g - 0.3f, 0, 0.06f));
		BulletController bullet = All<BulletController>().OrderBy(b => b.transform.position.y).First();
		float y = bullet.transform.position.y;
		Run("wait 1");
		Assert.InRange(bullet.transform.position.y - y, 4.9f, 5.1f);
		Run("wait 5");
		Assert.False(bullet);
	}

	[Fact]
	public void ShootingAnEnemyScoresExplodesAndShowsTheScore () {
		Play();
		// At x = 0 and y = -5 the enemy sits straight above the ship, in the path of its bullets.
		Put<EnemyController>(Game.enemy01, 0, -5);
		string seen = Run("wait 1");
		Assert.Equal(50, GlobalVars.score);
		Assert.Contains(Engine.live, g => g.name == "Explosion");
		Assert.Contains("play explosion0", seen);
		Assert.Equal("50", Game.scoreboard.Text);
	}

	[Fact]
	public void WeaponPowerUpSwitchesTheWeaponForTenSecondsAndAMissedOneGoes () {
		Play();
		// powerUp03 is the type 4 template, placed on the ship so it is picked up at once.
		Put<PowerUpController>(EnemyPrefab.powerUp03, 0, -9);
		InOrder(Run("wait 0.2"), "PowerUpFlash plays animation 0", "play powerup_gun");
		Assert.Equal(4, Player.weaponType);
		// Still type 4 at 9.9 seconds after pickup; the power down comes before 10.1.
		Run("wait 9.7");
		Assert.Equal(4, Player.weaponType);
		Assert.Contains("play powerdown", Run("wait 0.2"));
		Assert.Equal(1, Player.weaponType);
		// At x = 5 the power-up misses the ship at x = 0, and it lasts between 5 and 6.1 seconds.
		PowerUpController missed = Put<PowerUpController>(EnemyPrefab.powerUp01, 5, -9);
		Run("wait 5");
		Assert.True(missed);
		Run("wait 1.1");
		Assert.False(missed);
	}

	[Fact]
	public void ShieldTakesOneHitAndScoresIt () {
		Play();
		Put<PowerUpController>(EnemyPrefab.powerUp05, 0, -9);
		InOrder(Run("wait 0.2"), "Shield plays animation 0", "play powerup_shield");
		Assert.True(GlobalVars.shieldOn);
		Put<EnemyController>(Game.enemy01, 0, -9);
		// An enemy on the ship spends the shield instead of the life, and still scores its 50.
		Assert.Contains("Shield stops", Run("wait 0.1"));
		Assert.False(GlobalVars.shieldOn);
		Assert.True(GlobalVars.isAlive);
		Assert.Equal(50, GlobalVars.score);
	}

	[Fact]
	public void HitWithoutShieldEndsTheGame () {
		Play();
		GlobalVars.score = 300;
		Put<EnemyController>(Game.enemy01, -5, 10);
		// The enemy and power-up are placed away from the ship, to show that game over clears
		// both.
		Put<PowerUpController>(EnemyPrefab.powerUp01, 5, 10);
		Put<EnemyController>(Game.enemy01, 0, -9);
		InOrder(Run("wait 3"), "interstitial shown", "MainMenuPanel in", "PauseButtonPanel out", "HighScore: 300", "stop music");
		Assert.False(GlobalVars.isAlive);
		Assert.Empty(All<EnemyController>());
		Assert.Empty(All<PowerUpController>());
		Assert.Equal(-9, Player.transform.position.y);
		Assert.True(Player.playerModel.renderer.enabled);
	}

	[Fact]
	public void SettingsToggleAndAreReadBackAtTheNextLaunch () {
		InOrder(Run("wait 9", "tap ShowSettings", "tap ToggleMusic", "tap ToggleControls", "tap DismissSettings"),
			"MainMenuPanel out", "AboutText: COPYRIGHT", "SettingsPanel in", "MUSIC: OFF", "CONTROLS: ICADE", "SettingsPanel out", "MainMenuPanel in");
		// Booting again reads the same file, so the two toggled settings must have been saved.
		Host.Boot(480, 800, prefs);
		InOrder(Run("wait 9"), "MUSIC: OFF", "CONTROLS: ICADE");
		Assert.DoesNotContain("play music", Run("tap CallStartGame"));
	}

	[Fact]
	public void PauseCrawlsTimeAndSuspendPausesOnlyDuringPlay () {
		Assert.DoesNotContain("PausePanel in", Run("wait 9", "suspend"));
		Play();
		InOrder(Run("tap PauseGame"), "PauseText: ", "PauseButtonPanel out", "PausePanel in");
		float time = Time.time;
		Run("wait 1");
		// Sixty frames add under 0.01 seconds of game time, so pause cuts the time scale below a
		// hundredth.
		Assert.InRange(Time.time - time, 0, 0.01f);
		InOrder(Run("tap UnpauseGame"), "PauseButtonPanel in", "PausePanel out");
		Assert.Equal(1, Time.timeScale);
		// Suspend during play pauses the game as well as ending the session.
		InOrder(Run("suspend"), "flurry session end", "PausePanel in");
		Assert.True(GlobalVars.isPaused);
	}

	[Fact]
	public void FacebookButtonOpensItsPage () {
		Assert.Contains("open http://m.facebook.com/InvasionStrike", Run("wait 9", "tap LaunchFaceBook"));
	}

	[Fact]
	public void FpsReadoutRefreshesOncePerInterval () {
		Run("wait 9");
		Game.showFPS = true;
		Run("wait 0.1");
		// Every frame lasts 1/60 second, so the readout is exactly 60.
		Assert.Equal("60.00", Game.fpsIndicator.Text);
		Game.fpsIndicator.Text = "";
		Run("wait 0.8");
		Assert.Equal("", Game.fpsIndicator.Text);
		Run("wait 0.2");
		Assert.Equal("60.00", Game.fpsIndicator.Text);
	}

	[Fact]
	public void WiderScreenWidensThePlayAreaAndMovesAnchoredItems () {
		Run("wait 9");
		Assert.Equal(7, Game.maxEnemySpawnX);
		// At 480 pixels wide the limits are 7 and 12; at 600 both grow by about 1.73, the width of
		// 60 more half-screen pixels at depth 20 through the 60-degree camera: 60 × 20 × tan 30° /
		// 400.
		Assert.Equal(12, Player.maxX);
		Host.Boot(600, 800, prefs);
		Run("wait 9");
		Assert.InRange(Game.maxEnemySpawnX, 8.6f, 8.8f);
		Assert.InRange(Player.maxX, 13.6f, 13.8f);
		Assert.True(Game.pauseButtonPanel.transform.position.x > 4.5f);
	}

	[Fact]
	public void BackgroundTextureScrolls () {
		Run("wait 9");
		BackgroundController background = All<BackgroundController>().Single();
		float offset = background.offsetY;
		Run("wait 1");
		Assert.InRange(background.offsetY - offset, 0.49f, 0.51f);
		// The offset must reach the material the renderer holds, not only the controller's field.
		Assert.Equal(background.offsetY, background.renderer.sharedMaterial.mainTextureOffset.y);
	}

	[Fact]
	public void FlashingTextCyclesAndSettingsButtonTurns () {
		Run("wait 9");
		FlashingSpriteTextController flashing = All<FlashingSpriteTextController>().Single();
		SettingsButtonController button = All<SettingsButtonController>().Single();
		float turn = button.modelHolder.eulerAngles.z, low = 1, high = 0;
		for (int i = 0; i < 60; i++) {
			// 0.017 seconds rounds to one frame, so the loop watches sixty frames, one second of
			// play.
			Run("wait 0.017");
			low = Mathf.Clamp(flashing.sprite.Color.a, 0, low);
			high = Mathf.Clamp(flashing.sprite.Color.a, high, 1);
		}
		Assert.True(low < 0.05f && high > 0.95f);
		Assert.InRange(button.modelHolder.eulerAngles.z - turn, 89, 91);
	}

	[Fact]
	public void DifficultyCapsEnemyTypesAndStringLengths () {
		Run("wait 9");
		GlobalVars.isAlive = true;
		Game.spawnDelay = 1000;
		// A lastSpawn far in the past makes a spawn due at once; 100 seconds of play give
		// difficulty about 4 and enemy types up to 4, and 1000 seconds reach type 8.
		Game.lastSpawn = -2000;
		Game.timeThisGame = 100;
		Game.SpawnEnemies();
		Assert.InRange(Game.difficulty, 3.95f, 4.1f);
		Assert.Equal(4, Game.maxEnemyType);
		Run("wait 2.5");
		// The enemies placed number from one up to difficulty minus enemyType, rounded up.
		Assert.InRange(All<EnemyController>().Length, 1, Mathf.CeilToInt(Game.difficulty - Game.enemyType));
		Game.lastSpawn = -2000;
		Game.timeThisGame = 1000;
		Game.SpawnEnemies();
		Assert.Equal(8, Game.maxEnemyType);
	}

	[Fact]
	public void RepeatPickupRestartsTheTimerAndUnknownTypesGiveNoPowerUp () {
		Play();
		Put<PowerUpController>(EnemyPrefab.powerUp02, 0, -9);
		Run("wait 6");
		Put<PowerUpController>(EnemyPrefab.powerUp02, 0, -9);
		Run("wait 6");
		// A second pickup at 6 seconds restarts the ten-second timer: at 12 seconds the weapon is
		// still type 3, and it ends by 16.2, that is 10.2 after the second pickup.
		Assert.Equal(3, Player.weaponType);
		Run("wait 4.2");
		Assert.Equal(1, Player.weaponType);
		Put<PowerUpController>(EnemyPrefab.powerUp02, 0, -9);
		Run("wait 0.2");
		Put<PowerUpController>(EnemyPrefab.powerUp02, 0, -9).powerUpType = 7;
		// A type 7 pickup right after a type 3 one plays the gun sound but leaves weapon type 1.
		Assert.Contains("play powerup_gun", Run("wait 0.2"));
		Assert.Equal(1, Player.weaponType);
		PowerUpController unknown = Put<PowerUpController>(EnemyPrefab.powerUp05, 0, -9);
		unknown.powerUpType = 12;
		// Type 12 plays no sound and gives no shield, yet the power-up is still used up.
		Assert.DoesNotContain("powerup", Run("wait 0.2"));
		Assert.False(unknown);
		Assert.False(GlobalVars.shieldOn);
	}

	[Fact]
	public void NothingCountsWhileThePlayerIsDead () {
		Run("wait 9");
		EnemyController enemy = Put<EnemyController>(Game.enemy01, 0, 5);
		Put<BulletController>(Player.bulletModel, 0, 5);
		PowerUpController powerUp = Put<PowerUpController>(EnemyPrefab.powerUp02, 0, -9);
		Run("wait 0.1");
		// With the player dead on the menu, a bullet on an enemy and a power-up on the ship change
		// nothing.
		Assert.True(enemy && powerUp);
		Assert.Equal(0, GlobalVars.score);
		Assert.Equal(1, Player.weaponType);
	}

	[Fact]
	public void DifficultyBoostsEverySpeedAndLowersThePowerUpChance () {
		Run("wait 9");
		GlobalVars.difficulty = 0;
		EnemyController calm = Put<EnemyController>(Game.enemy02, 3.3f, 10);
		Run("wait 0.02");
		GlobalVars.difficulty = 10;
		EnemyController boosted = Put<EnemyController>(Game.enemy02, 3.3f, 5);
		EnemyController invader = Put<EnemyController>(Game.enemy05, -5, 10);
		EnemyController chaser = Put<EnemyController>(Game.enemy06, 5, 10);
		Run("wait 0.02");
		Vector3 calmFrom = calm.transform.position, boostedFrom = boosted.transform.position;
		Run("wait 0.5");
		Vector3 calmMove = calm.transform.position - calmFrom, boostedMove = boosted.transform.position - boostedFrom;
		// enemy02 moves both down and sideways; difficulty 10 doubles both speeds over difficulty
		// 0 and raises the invader's and chaser's speeds to 8.
		Assert.InRange(boostedMove.x / calmMove.x, 1.99f, 2.01f);
		Assert.InRange(boostedMove.y / calmMove.y, 1.99f, 2.01f);
		Assert.Equal(8, invader.moveSpaceInvaderSpeed);
		Assert.Equal(8, chaser.chasePlayerSpeed);

		GlobalVars.isAlive = true;
		GlobalVars.difficulty = 5;
		Put<BulletController>(Player.bulletModel, boosted.transform.position.x, boosted.transform.position.y);
		Run("wait 0.02");
		GlobalVars.difficulty = 100;
		Put<BulletController>(Player.bulletModel, calm.transform.position.x, calm.transform.position.y);
		Run("wait 0.02");
		// Killed at difficulty 5, an enemy's drop chance is 1/30, about 0.0333; killed at
		// difficulty 100, it is 1/50, or 0.02.
		Assert.InRange(boosted.powerUpSpawnChance, 0.0333f, 0.0334f);
		Assert.InRange(calm.powerUpSpawnChance, 0.0199f, 0.0201f);
	}

	[Fact]
	public void HighScoreOnlyRisesAndSettingsFallBackToDefaults () {
		Run("wait 9");
		GlobalVars.score = 500;
		Game.SaveHighScore();
		GlobalVars.score = 300;
		Game.SaveHighScore();
		Game.UpdateHighScore();
		Assert.Equal("500", Game.highScoreText.Text);
		// A missing key gives the default, while a stored 2 reads false despite a default of true.
		Assert.True(PlayerPrefsX.GetBool("missing", true));
		PlayerPrefs.SetInt("stored", 2);
		Assert.False(PlayerPrefsX.GetBool("stored", true));
	}

	[Fact]
	public void ScoreboardRefreshesAtItsRate () {
		while (All<GameController>().Length == 0) Run("wait 0.017");
		All<GameController>().Single().scoreboardUpdateRate = 0.5f;
		Run("wait 2.05");
		GlobalVars.score = 5;
		Run("wait 0.3");
		// The score set at 2.05 seconds is not shown 0.3 seconds later, but is shown by 0.55,
		// within one 0.5-second interval.
		Assert.Equal("0", Game.scoreboard.Text);
		Run("wait 0.25");
		Assert.Equal("5", Game.scoreboard.Text);
	}
}
