/*
 * Runs an arcade game's session loop: menus, starting and ending a game, timed enemy spawning, the
 * score display, sounds, music and saved settings. Start registers the instance in GlobalVars and
 * starts timers that poll flags and the score that other scripts write there. CallStartGame resets
 * the score and, three seconds later, sets GlobalVars.isAlive, which lets Update raise difficulty
 * over timeThisGame and launch SpawnEnemyString waves. EndGame clears isAlive first, which halts
 * both the spawn loop and any running wave, then removes enemies and power-ups, saves the high
 * score and returns to the main menu. Pausing shrinks Time.timeScale rather than stopping it.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class GameController : MonoBehaviour
{

	public bool slowDevice = false;

	public float difficulty = 0;

	public float timeThisGame = 0;

	public int enemyType = 0;

	public int maxEnemyType = 0;

	/// <summary>
	/// Upper bound for maxEnemyType; SpawnEnemies and SpawnEnemyString only handle types 1 through
	/// 8.
	/// </summary>
	public int numberOfEnemyTypes = 8;

	public Transform enemy01;

	public Transform enemy02;

	public Transform enemy03;

	public Transform enemy04;

	public Transform enemy05;

	public Transform enemy06;

	public Transform enemy07;

	public Transform enemy08;

	/// <summary>
	/// Half-width of the spawn x range in world units; ResizePlayArea overwrites it at Awake.
	/// </summary>
	public float maxEnemySpawnX = 7;

	public float enemySpawnY = 14;

	public SpriteText scoreboard;

	public float scoreboardUpdateRate = 0.1f;

	// how often does the Scoreboard update

	[HideInInspector]

	public float lastScoreboardUpdate = 0;

	// UIPanels

	public UIPanel mainMenuPanel;

	public UIPanel settingsPanel;

	public UIPanel pausePanel;

	public UIPanel pauseButtonPanel;

	public AudioClip explosionSound01;

	public AudioClip explosionSound02;

	public AudioClip explosionSound03;

	public AudioClip explosionSound04;

	public AudioClip explosionSound05;

	public AudioClip powerUpSoundGun;

	public AudioClip powerUpSoundShield;

	public float difficulyTimeScale = 2.3f; // increases difficulty

	public float difficultyLinearMult = 0.01f; // linear component of difficulty growth

	public float difficultySinMult = 2.0f; // amplitude of 1st oscillating component of difficulty growth

	public float difficultySinXMult = 0.02f; // frequency of 1st oscillating component of difficulty growth

	public float difficulty2ndSinMult = 1.0f; // amplitude of 2nd oscillating component of difficulty growth

	public float difficulty2ndSinXMult = 0.04f; // frequency of 2nd oscillating component of difficulty growth

	public SpriteText aboutText;

	public int highScore = 0;

	public SpriteText highScoreText;

	public SpriteText pauseText;

	public AudioSource backgroundMusic01;

	public float fadeTime = 4;

	public bool musicOn = true;

	public SpriteText musicButtonText;

	public SpriteText controlsButtonText;

	/// <summary>
	/// Seconds between spawn waves; lastSpawn holds the Time.time of the latest wave.
	/// </summary>
	public float spawnDelay = 1;

	public float lastSpawn;

	public Camera thisCamera;

	/// <summary>
	/// Holds the inspector value of maxEnemySpawnX, so ResizePlayArea adds its margin to the base
	/// width instead of to an already resized one.
	/// </summary>
	public float initialGameWidth;

	public float designScreenHeight = 800;

	public float designScreenWidth = 480;

	public float updateInterval = 1.0f;

	private float accum = 0; // FPS accumulated over the interval

	private int frames = 0; // Frames drawn over the interval

	private float timeleft; // Left time for current interval

	public bool showFPS = false;

	public SpriteText fpsIndicator;

	public virtual void Awake()
	{
		// Must run before ResizePlayArea, which reads initialGameWidth.
		initialGameWidth = maxEnemySpawnX;
		ResizePlayArea();
		SetRenderQuality();
		// Only the main menu is left to show; Start brings it in.
		settingsPanel.Dismiss();
		pausePanel.Dismiss();
		pauseButtonPanel.Dismiss();
	}
	
	public virtual void Start()
	{
		// From here on, other scripts can reach this controller through GlobalVars.
		GlobalVars.gameController = this;
		GlobalVars.isPaused = false;
		mainMenuPanel.BringIn();
		// The scoreboard text refreshes on a fixed timer, starting after two seconds, rather than
		// every frame.
		InvokeRepeating("UpdateScoreboard", 2, scoreboardUpdateRate);
		// Sounds are requested by setting GlobalVars flags; polling every 0.1 s means that several
		// requests within one tick play a single sound.
		InvokeRepeating("PlayExplosionSound", 2, 0.1f);
		InvokeRepeating("PlayPowerUpSound", 2, 0.1f);
		PlayerPrefs.Save();
		UpdateHighScore();
		LoadSettings();
		SetMusicButtonText();

		// initialize Chartboost
		ChartBoostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
		ChartBoostAndroid.cacheInterstitial(null);
	}
	
	/// <summary>
	/// StartGame runs up to its first yield right away, so the menus swap and the score resets
	/// during this call, while play begins three seconds later.
	/// </summary>
	public virtual void CallStartGame()
	{
		StartCoroutine(StartGame());
		GlobalVars.playerController.StartGame();
		FlurryAndroid.logEvent("Games", false);
	}

	public virtual IEnumerator StartGame()
	{
		// -1 is SleepTimeout.NeverSleep, which keeps the screen on during play.
		Screen.sleepTimeout = -1;
		mainMenuPanel.Dismiss();
		pauseButtonPanel.BringIn();
		GlobalVars.isPaused = false;
		if (musicOn) {
			backgroundMusic01.volume = 1f;
			backgroundMusic01.Play();
		}
		GlobalVars.score = 0;
		UpdateScoreboard();
		// Grace period: isAlive stays false, so Update neither counts time nor spawns until it
		// ends.
		yield return new WaitForSeconds(3);
		difficulty = 0;
		lastScoreboardUpdate = Time.time;
		timeThisGame = 0;
		GlobalVars.isAlive = true;
		// Resets the spawn clock, so the first wave comes spawnDelay after play starts instead of
		// at once.
		lastSpawn = Time.time;
	}
	
	public virtual IEnumerator EndGame()
	{
		// Cleared first so that Update stops spawning and every running SpawnEnemyString loop
		// exits at its next check.
		GlobalVars.isAlive = false;
		GlobalVars.isPaused = false;
		// Shared by both loops below: after every third object the coroutine waits 0.016 s,
		// spreading the teardown over several frames. The count carries over from one loop to the
		// next.
		int thingsKilled = 0;
		var enemyControllers = FindObjectsOfType(typeof(EnemyController)) as EnemyController[];
		foreach(EnemyController enemyController in enemyControllers) {
			if(enemyController)
				enemyController.EndGame();
			thingsKilled++;
			if (thingsKilled > 2) {
				yield return new WaitForSeconds(0.016f);
				thingsKilled = 0;
			}
		}
		var powerUpControllers = FindObjectsOfType(typeof(PowerUpController)) as PowerUpController[];
		foreach(PowerUpController powerUpController in powerUpControllers) {
			if(powerUpController)
				powerUpController.EndGame();
			thingsKilled++;
			if (thingsKilled > 2) {
				yield return new WaitForSeconds(0.016f);
				thingsKilled = 0;
			}
		}
		GlobalVars.playerController.StartCoroutine(GlobalVars.playerController.EndGame());
		// When an interstitial is cached, it is shown and, two seconds later, another is requested
		// for the next game.
		if (ChartBoostAndroid.hasCachedInterstitial(null)) {
			ChartBoostAndroid.showInterstitial(null);
			yield return new WaitForSeconds(2f);
			ChartBoostAndroid.cacheInterstitial(null);
		}
		mainMenuPanel.BringIn();
		pauseButtonPanel.Dismiss();
		// Saving first lets UpdateHighScore read back the new maximum for the menu label.
		SaveHighScore();
		UpdateHighScore();
		if (musicOn)
			StartCoroutine(FadeAudio(0.5f, Fade.Out));
		yield return new WaitForSeconds(2f);
	}
	
	public virtual void Update()
	{
		if (GlobalVars.isAlive) {
			// Game time only advances while alive, so the grace period and the time after death
			// don't raise difficulty.
			timeThisGame += Time.deltaTime;
			SpawnEnemies();
		}
		if(showFPS) {
			timeleft -= Time.deltaTime;
			// Adds each frame's FPS scaled by timeScale; dividing by frames gives the mean. For
			// example, 60 frames of 1/60 s at timeScale 1 sum to 3600, shown as 60.00. timeleft
			// starts at 0, so the first frame shows a value at once.
			accum += Time.timeScale / Time.deltaTime;
			++frames;
			// Interval ended - update GUI text and start new interval
			if( timeleft <= 0.0f ) {
				fpsIndicator.Text = "" + (accum/frames).ToString("f2");
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
		}
	}
	
	public virtual void UpdateScoreboard()
	{
		scoreboard.Text = GlobalVars.score.ToString();
	}
	
	/// <summary>
	/// Stores the larger of the saved value and the current score under the high-score key,
	/// creating the key if it is absent.
	/// </summary>
	public virtual void SaveHighScore()
	{
		if (PlayerPrefs.HasKey("awesomeness")) {
			if (PlayerPrefs.GetInt("awesomeness") < GlobalVars.score) {
				PlayerPrefs.SetInt("awesomeness", GlobalVars.score);
			}
		}
		else {
			PlayerPrefs.SetInt("awesomeness", GlobalVars.score);
		}
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Reads the saved high score into highScore and its label; a missing key is created as 0.
	/// </summary>
	public virtual void UpdateHighScore()
	{
		if (PlayerPrefs.HasKey("awesomeness")) {
			highScore = PlayerPrefs.GetInt("awesomeness");
		}
		else {
			PlayerPrefs.SetInt("awesomeness", 0);
			highScore = 0;
		}
		highScoreText.Text = highScore.ToString();
	}
	
	public virtual void SpawnEnemies()
	{
		// Runs at most one wave per spawnDelay; difficulty is only recalculated here, not every
		// frame.
		if (Time.time >= (lastSpawn + spawnDelay)) {
			// A linear rise plus two sine waves over scaled game time. At timeThisGame 0 it is
			// 3.5; at 100 s it is 3.5 + 2.3 + 2·sin(4.6) + sin(9.2) ≈ 3.5 + 2.3 − 1.99 + 0.22 ≈
			// 4.03.
			difficulty = (3.5f + timeThisGame * difficulyTimeScale * difficultyLinearMult) + (difficultySinMult * Mathf.Sin(timeThisGame * difficulyTimeScale * difficultySinXMult)) + (difficulty2ndSinMult * Mathf.Sin(timeThisGame * difficulyTimeScale * difficulty2ndSinXMult));
			GlobalVars.difficulty = difficulty;
			// Flooring means a difficulty of 4.03 allows types 1 to 4.
			maxEnemyType = Mathf.FloorToInt(difficulty);
			if (maxEnemyType > numberOfEnemyTypes) {
				maxEnemyType = numberOfEnemyTypes;
			}
			lastSpawn = Time.time;
			// Choose the enemyType based on the difficulty.  Higher difficulty means
			// more enemyTypes can be available for spawning
			enemyType = Random.Range(1, maxEnemyType + 1);
			int countMin = 1;
			// Lower types get longer waves. At difficulty 3.5, type 1 gives countMax ceil(2.5) + 1
			// = 4, so Random.Range(1, 4) yields 1 to 3 enemies, while type 3 gives countMax 2 and
			// exactly one enemy. Because enemyType never exceeds floor(difficulty), countMax is at
			// least 1 and the count is at least 1.
			int countMax = Mathf.CeilToInt(difficulty - enemyType) + 1;
			// The last argument, set per type, is the number of seconds between enemies in the
			// wave.
			switch (enemyType) {
				case 1:
					StartCoroutine(SpawnEnemyString(1, Random.Range(countMin, countMax), 0.75f));
					break;
				case 2:
					StartCoroutine(SpawnEnemyString(2, Random.Range(countMin, countMax), 0.5f));
					break;
				case 3:
					StartCoroutine(SpawnEnemyString(3, Random.Range(countMin, countMax), 0.3f));
					break;
				case 4:
					StartCoroutine(SpawnEnemyString(4, Random.Range(countMin, countMax), 0.3f));
					break;
				case 5:
					StartCoroutine(SpawnEnemyString(5, Random.Range(countMin, countMax), 0.75f));
					break;
				case 6:
					StartCoroutine(SpawnEnemyString(6, Random.Range(countMin, countMax), 0.4f));
					break;
				case 7:
					StartCoroutine(SpawnEnemyString(7, Random.Range(countMin, countMax), 0.75f));
					break;
				case 8:
					StartCoroutine(SpawnEnemyString(8, Random.Range(countMin, countMax), 0.75f));
					break;
			}
		}
	}
	
	public virtual IEnumerator SpawnEnemyString(int type, int count, float delay)
	{
		// The whole wave spawns at one random x within ±maxEnemySpawnX, at the fixed top y.
		Vector3 enemySpawnPosition = new Vector3(Random.Range(-maxEnemySpawnX, maxEnemySpawnX), enemySpawnY, 0);
		// Stops early when the player dies; a type outside 1 to 8 instantiates nothing but still
		// waits delay for each count.
		while (count > 0 && GlobalVars.isAlive) {
			switch (type) {
				case 1:
					Instantiate(enemy01, enemySpawnPosition, Quaternion.identity);
					break;
				case 2:
					Instantiate(enemy02, enemySpawnPosition, Quaternion.identity);
					break;
				case 3:
					Instantiate(enemy03, enemySpawnPosition, Quaternion.identity);
					break;
				case 4:
					Instantiate(enemy04, enemySpawnPosition, Quaternion.identity);
					break;
				case 5:
					Instantiate(enemy05, enemySpawnPosition, Quaternion.identity);
					break;
				case 6:
					Instantiate(enemy06, enemySpawnPosition, Quaternion.identity);
					break;
				case 7:
					Instantiate(enemy07, enemySpawnPosition, Quaternion.identity);
					break;
				case 8:
					Instantiate(enemy08, enemySpawnPosition, Quaternion.identity);
					break;
			}
			yield return new WaitForSeconds(delay);
			// The count drops after the wait, so a wave lasts about count × delay seconds.
			count--;
		}
	}
	
	public virtual void ShowGameCenterLeaderboard()
	{
	}
	
	public virtual void ShowSettings()
	{
		mainMenuPanel.Dismiss();
		aboutText.Text = "COPYRIGHT 2012 TELTENOR, INC.\n\nGAME DESIGN, MUSIC AND SFX\nBY PRIVIRA\n\n\"INVASION STRIKE\" NAME\nBY ALEX SAMPLE\n\n\n\nQUIT READING! GO PLAY!";
		settingsPanel.BringIn();
	}
	
	public virtual void DismissSettings()
	{
		settingsPanel.Dismiss();
		mainMenuPanel.BringIn();
	}
	
	public virtual void PlayExplosionSound()
	{
		if (GlobalVars.playExplosion) {
			// Cleared before playing, so one request yields one sound.
			GlobalVars.playExplosion = false;
			// The integer Random.Range excludes its upper bound, giving 1 to 5, one case per clip.
			int rand = Random.Range(1, 6);
			switch (rand) {
				case 1:
					PlaySound(explosionSound01, GlobalVars.mainCameraTransform);
					break;
				case 2:
					PlaySound(explosionSound02, GlobalVars.mainCameraTransform);
					break;
				case 3:
					PlaySound(explosionSound03, GlobalVars.mainCameraTransform);
					break;
				case 4:
					PlaySound(explosionSound04, GlobalVars.mainCameraTransform);
					break;
				case 5:
					PlaySound(explosionSound05, GlobalVars.mainCameraTransform);
					break;
			}
		}
	}
	
	public virtual void PlayPowerUpSound()
	{
		// The gun and shield flags are checked separately, so both sounds can play in the same
		// tick.
		if (GlobalVars.playPowerUpSoundGun) {
			GlobalVars.playPowerUpSoundGun = false;
			PlaySound(powerUpSoundGun, GlobalVars.mainCameraTransform);
		}
		if (GlobalVars.playPowerUpSoundShield) {
			GlobalVars.playPowerUpSoundShield = false;
			PlaySound(powerUpSoundShield, GlobalVars.mainCameraTransform);
		}
	}
	
	public virtual void PlaySound(AudioClip sound, Transform tf)
	{
		if (GlobalVars.soundOn) {
			// Each call makes its own object, parented to tf so that the sound follows it, and
			// overlapping sounds don't cut each other off.
			var newGO = new GameObject("Temporary GameObject (Sound)");
			var asr = newGO.AddComponent(typeof(AudioSource)) as AudioSource;
			asr.clip = sound;
			asr.volume = 0.5f;
			// A slight random pitch varies repeated sounds.
			asr.pitch = Random.Range(0.9f, 1.1f);
			newGO.transform.parent = tf;
			newGO.transform.position = tf.position;
			asr.Play();
			// The temporary object outlives the clip by 0.1 s so playback is not cut off. A pitch
			// below 1 slows playback, so the clip's length is divided by it.
			Destroy(newGO, sound.length / asr.pitch + 0.1f);
		}
	}//end PlaySound
	
	public virtual void LaunchFaceBook()
	{
		Application.OpenURL("http://m.facebook.com/InvasionStrike");
	}
	
	public virtual void UpdateiCloud()
	{
		UpdateHighScore();
	}
	
	public virtual void SetRenderQuality()
	{
		slowDevice = false;
	}
	
	public virtual IEnumerator FadeAudio(float timer, Fade fadeType)
	{
		// Volume goes from start to end as i rises from 0 to 1 at 1/timer per second; with timer
		// 0.5 the fade takes about half a second. Mathf.Lerp clamps i, so the last overshooting
		// step still lands on end.
		float start = fadeType == Fade.In ? 0f : 1.0f;
		float end = fadeType == Fade.In ? 1.0f : 0.0f;
		float i = 0.0f;
		float step = 1.0f / timer;
		while (i <= 1.0f) {
			i += step * Time.deltaTime;
			backgroundMusic01.volume = Mathf.Lerp(start, end, i);
			yield return null;
		}
		// Only a fade-out stops playback.
		if (fadeType == Fade.Out)
			backgroundMusic01.Stop();
	}
	
	public virtual void ToggleMusic()
	{
		// Saved at once so the choice persists; music that is already playing is not changed here,
		// and StartGame reads musicOn.
		musicOn = !musicOn;
		SetMusicButtonText();
		PlayerPrefsX.SetBool("musicOn", musicOn);
		PlayerPrefs.Save();
	}
	
	public virtual void SetMusicButtonText()
	{
		if (musicOn)
			musicButtonText.Text = "MUSIC: ON";
		else
			musicButtonText.Text = "MUSIC: OFF";
	}
	
	public virtual void ToggleControls()
	{
		// Any nonzero value counts as tilt, so toggling maps it to 0, and 0 to 1.
		if (GlobalVars.controlsTilt != 0)
			GlobalVars.controlsTilt = 0;
		else
			GlobalVars.controlsTilt = 1;
		SetControlsButtonText();
		PlayerPrefs.SetInt("controlsTilt", GlobalVars.controlsTilt);
		PlayerPrefs.Save();
	}
	
	public virtual void SetControlsButtonText()
	{
		if (GlobalVars.controlsTilt != 0)
			controlsButtonText.Text = "CONTROLS: TILT";
		else
			controlsButtonText.Text = "CONTROLS: ICADE";
	}
	
	public virtual void LoadSettings()
	{
		// Missing keys are written with defaults (music on, tilt controls), so later reads find
		// them.
		if (PlayerPrefs.HasKey("musicOn")) {
			musicOn = PlayerPrefsX.GetBool("musicOn");
		}
		else {
			musicOn = true;
			PlayerPrefsX.SetBool("musicOn", true);
			PlayerPrefs.Save();
		}
		SetMusicButtonText();
		if (PlayerPrefs.HasKey("controlsTilt")) {
			GlobalVars.controlsTilt = PlayerPrefs.GetInt("controlsTilt");
		}
		else {
			GlobalVars.controlsTilt = 1;
			PlayerPrefs.SetInt("controlsTilt", 1);
			PlayerPrefs.Save();
		}
		SetControlsButtonText();
	}
	
	public virtual void PauseGame()
	{
		// Range 1 to 16 picks one of the sixteen messages.
		int rand = Random.Range(1, 17);
		switch (rand) {
			case 1:
				pauseText.Text = "THERE'S NO QUITTING IN INVASION STRIKE!";
				break;
			case 2:
				pauseText.Text = "TOO ROUGH FOR YA?";
				break;
			case 3:
				pauseText.Text = "NO, THERE ISN'T A PAUSE SCREEN MINI GAME.";
				break;
			case 4:
				pauseText.Text = "THIS IS A PAUSE SCREEN.";
				break;
			case 5:
				pauseText.Text = "TOUCH THE SCREEN.  NOW.";
				break;
			case 6:
				pauseText.Text = "THE ENEMIES DON'T STOP WHEN YOU HIT PAUSE.\n\nJUST KIDDING.";
				break;
			case 7:
				pauseText.Text = "THE GAME IS PAUSED.\nAS IF YOU DIDN'T KNOW THAT.";
				break;
			case 8:
				pauseText.Text = "IT IS COOL HOW THE EXPLOSIONS KEEP GOING WHILE THE GAME IS PAUSED?";
				break;
			case 9:
				pauseText.Text = "THIS IS NOT THE PAUSE SCREEN YOU ARE LOOKING FOR.";
				break;
			case 10:
				pauseText.Text = "INTERMISSION.\n\nYOU SHOULD LIKE US ON FACEBOOK.";
				break;
			case 11:
				pauseText.Text = "DON'T YOU DARE THINK ABOUT READING YOUR EMAIL.";
				break;
			case 12:
				pauseText.Text = "WHILE YOU'RE TAKING A BREAK, PLAY SOME AIR HOCKEY BY TELTENOR";
				break;
			case 13:
				pauseText.Text = "HELLO, WORLD.";
				break;
			case 14:
				pauseText.Text = "ALL YOUR INVASION ARE\nBELONG TO US.";
				break;
			case 15:
				pauseText.Text = "I HEARD \"RUSH CITY\" IS A SUPER FUN ENDLESS RUNNER.";
				break;
			case 16:
				pauseText.Text = "THANKS FOR TELLING YOUR FRIENDS ABOUT INVASION STRIKE!";
				break;
		}
		// A tiny positive scale rather than 0; OnApplicationPause tells a running game from a
		// paused one by comparing timeScale with 0.1.
		Time.timeScale = 0.001f;
		pauseButtonPanel.Dismiss();
		pausePanel.BringIn();
		GlobalVars.isPaused = true;
	}
	
	public virtual void UnpauseGame()
	{
		pauseButtonPanel.BringIn();
		pausePanel.Dismiss();
		Time.timeScale = 1f;
		GlobalVars.isPaused = false;
	}
	
	public virtual void OnApplicationPause()
	{
		// Pauses only a live game that is not already paused; in any other state it starts an
		// analytics session.
		if (Time.timeScale > 0.1f && GlobalVars.isAlive) {
			FlurryAndroid.onEndSession();
			PauseGame();
		}
		else {
			FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
		}
	}

	//	Resize the play area based on the available screen space
	public virtual void ResizePlayArea()
	{
		float scale = 1.0f;
		float scaleh = 1.0f;
		float offX = 0;
		float offY = 0;
		
		// scale fits the design height to the screen. For a 768×1024 screen, scale is 1.28, the
		// 480-wide design becomes 614.4 px, and offX is (768 − 614.4)/2 = 76.8 px of side margin.
		scale = Screen.height / designScreenHeight;
		scaleh = Screen.width / designScreenWidth;
		
		offX = (Screen.width - designScreenWidth * scale) * 0.5f;
		offY = (Screen.height - designScreenHeight * scaleh) * 0.5f;
		
		// The world width of one screen pixel at depth 20 turns the pixel margin into world units
		// added to the base spawn half-width.
		Vector3 gameAreaSize = thisCamera.ScreenToWorldPoint(new Vector3(1,1,20)) - thisCamera.ScreenToWorldPoint(new Vector3(0,0,20));
		maxEnemySpawnX = initialGameWidth + offX  * gameAreaSize.x;
	}
}
