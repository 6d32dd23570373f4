/*
 * Moves the player ship sideways from tilt and keyboard input, keeps it inside a play width, and
 * fires bullets on a timer according to the active weapon type. FixedUpdate writes inputX, and
 * Update turns it into position and yaw each frame, calls AutoFire while alive, and counts down a
 * power-up that falls back to weapon 1 when it expires. Awake sizes maxX from the screen aspect,
 * and then Start publishes this controller through GlobalVars. StartGame resets the weapon and
 * runs an intro coroutine that flies the ship to centre with two rolls.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {
	
	private Transform thisTransform;
		
	public Transform playerModel;
	public Transform modelHolder;
	
	/// <summary>
	/// EndGame drops the ship to offScreenY and raises it until it reaches onScreenY.
	/// </summary>
	public float onScreenY	= -9.0f;
	public float offScreenY = -12.0f;
	
	public Transform bulletSpawn;
	public Transform bulletSpawn2;
	public Transform bulletSpawn3;
	public Transform bulletSpawn4;
	public Transform bulletSpawn5;
	
	public float moveSpeed = 5.0f;
	/// <summary>
	/// Update reads this as the sideways speed factor; it is the filtered tilt plus the keyboard
	/// axis.
	/// </summary>
	public float inputX;
	public float inputXRaw;
	public float inputXFiltered;
	public float inputXRawOld;
	public float inputFilterAmount = 0.1f;
	public int inputXSign = 1;
	/// <summary>
	/// Half-width of the play area: Update clamps x to [-maxX, maxX]. Awake replaces the inspector
	/// value with the resized width, and Start sets it to 8 on iPad.
	/// </summary>
	public float maxX = 12.0f;
	/// <summary>
	/// Tilt is clamped to ±maxAccelerationInput and then scaled, so the defaults give raw input
	/// within ±1.5.
	/// </summary>
	public float maxAccelerationInput = 0.5f;
	public float accelerationInputScale = 3.0f;
	public bool allowInput = true;
	public float inputDeadZone = 0.03f;
	
	public int weaponType = 1; // 1. single (bursts with reload)
								// 2. single
								// 3. triple
								// 4. spread
								// 5. spread with fan
								
	public float bulletFireRate  = 0.1f;
	/// <summary>
	/// This is the Time.time of the last volley; the next volley is allowed once bulletFireRate has
	/// passed, and weapon 1's reload is timed from here too.
	/// </summary>
	public float bulletLastFireTime;
	public int bulletBurstSize = 2;
	public float bulletReloadTime = 0.5f;
	
	public Transform bulletModel;
	public Transform bulletModelLeftSpread;
	public Transform bulletModelRightSpread;
	public Transform bulletModelLeftFan;
	public Transform bulletModelRightFan;
	/// <summary>
	/// Each volley takes one from this, and reaching zero sets reloading. Only weapon 1 checks
	/// reloading and refills to bulletBurstSize.
	/// </summary>
	public int bulletsLoaded = 0;
	public bool reloading = false;
	
	/// <summary>
	/// Seconds left on a power-up weapon: SwitchWeaponType sets 10 for types 2 to 5, and Update
	/// counts down and reverts at zero.
	/// </summary>
	public float powerUpGunTimer = 0.0f;
	public AudioClip bulletSound01;
	public AudioClip weaponPowerDownSound;
	
	public PackedSprite powerUpAnimation;
	
	public PackedSprite shieldAnimation;
	
	/// <summary>
	/// Scalar Kalman state for tilt: P is the estimate variance, Q the process noise, R the
	/// measurement noise, K the gain and X the estimate. With R = 0, each step gives P = 1 and K =
	/// 1, so X equals the raw input with no smoothing.
	/// </summary>
	public float kalmanK		= 0;
	public float kalmanP		= 0;
	public float kalmanQ		= 1.0f;
	public float kalmanR		= 0;
	public float kalmanX;
	
	public Camera thisCamera;
	/// <summary>
	/// This is maxX as set in the inspector. ResizePlayArea adds its margin to this fixed base
	/// rather than to an already widened maxX.
	/// </summary>
	public float initialGameWidth;
	public float designScreenHeight = 800.0f;
	public float designScreenWidth = 480.0f;
	
	void Awake() {
		thisTransform = this.transform;
		// This must be captured before ResizePlayArea overwrites maxX.
		initialGameWidth = maxX;
		ResizePlayArea();
	}
	
	// Use this for initialization
	void Start () {
		GlobalVars.playerTransform = thisTransform;
		GlobalVars.playerController = this;
		
		// This runs after Awake, so on iPad it replaces the resized width.
		if( GlobalVars.iPad ) maxX = 8.0f;
	}
	
	// The player ship always gets "StartGame" anytime there is a new game started.
	// From the main menu, resetting the current game, etc.
	public void StartGame() {
		// Weapon 1 also clears the power-up timer. Refilling the burst lets the first volley start
		// at once.
		SwitchWeaponType( 1 );
		
		bulletsLoaded = bulletBurstSize;
		
		StartCoroutine( AnimateShipForStartGame() );
	}
	
	/// <summary>
	/// Hides the ship and parks it at offScreenY. After half a second it shows the ship and raises
	/// it 0.1 every ~1/60 s with x pinned to 0; the defaults take about 30 steps from -12 to -9.
	/// </summary>
	public IEnumerator EndGame() {
		playerModel.renderer.enabled = false;
		
		thisTransform.position = new Vector3( thisTransform.position.x, offScreenY, thisTransform.position.z );
		
		yield return new WaitForSeconds( 0.5f );
		playerModel.renderer.enabled = true;
		
		while( thisTransform.position.y < onScreenY ) {
			thisTransform.position = new Vector3( thisTransform.position.x, thisTransform.position.y + 0.1f, thisTransform.position.z );
			thisTransform.position = new Vector3( 0, thisTransform.position.y, thisTransform.position.z );
			
			yield return new WaitForSeconds( 0.0167f );
		}
		
		// The 0.1 steps can overshoot, so the final y is snapped.
		thisTransform.position = new Vector3(  thisTransform.position.x, onScreenY, thisTransform.position.z );
	}
	
	// Update is called once per frame
	void Update () {
		if( !GlobalVars.isPaused ) {
			if( allowInput ) {
				// Scaling by deltaTime keeps the speed independent of frame rate: inputX 1 with
				// moveSpeed 5 moves 5 units per second.
				float newX = thisTransform.position.x + (inputX * moveSpeed * Time.deltaTime);
				thisTransform.position = new Vector3( newX, thisTransform.position.y, thisTransform.position.z );
					
				// Banks the model against the motion: inputX 0.5 gives a yaw of -15 degrees.
				float curY = (inputX * -30.0f); 
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, curY, modelHolder.eulerAngles.z );
	
			}
			
			// The clamp runs even when input is disabled. At either edge the yaw is set to zero,
			// because inputX times 0 is 0.
			if( thisTransform.position.x > maxX ) {
				thisTransform.position = new Vector3( maxX, thisTransform.position.y, thisTransform.position.z );
				float curY = (inputX * 0.0f); 
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, curY, modelHolder.eulerAngles.z );
			} else if( thisTransform.position.x < -maxX ) {
				thisTransform.position = new Vector3( -maxX, thisTransform.position.y, thisTransform.position.z );
				float curY = (inputX * 0.0f); 
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, curY, modelHolder.eulerAngles.z );
			}
			
			// fire automatically while alive
			if( GlobalVars.isAlive ) AutoFire();
			
			// if we have a powerup and it's timed, count down
			if( powerUpGunTimer > 0 ) {
				powerUpGunTimer -= Time.deltaTime;
			} else {
				powerUpGunTimer = 0;
				
				// Because this sets weaponType to 1, the revert and its sound happen once per
				// expiry.
				if( weaponType != 1 ) {
					SwitchWeaponType( 1 );
					if( GlobalVars.isAlive ) PlaySoundPowerDown( weaponPowerDownSound, thisTransform );
				}
			}
		}
			
	}
	
	
	// Get player input
	void FixedUpdate() {
	// Kalman
	
		if( GlobalVars.controlsTilt != 0 ) {
			// We want -Y pan to move left, +Y pan to move right
			inputXRaw = Mathf.Clamp( -Input.acceleration.y, -maxAccelerationInput, maxAccelerationInput ) * accelerationInputScale;
			
			// Flipped so the same physical tilt still moves the ship the same way on screen.
			if( Screen.orientation == ScreenOrientation.PortraitUpsideDown ) inputXRaw *= -1;
			
	        // Predict step: variance grows by Q.
	        kalmanP			= kalmanP + kalmanQ;
	        // Gain, then the estimate moves by K times the gap to the new reading.
	        kalmanK			= kalmanP / ( kalmanP + kalmanR );
	        kalmanX			= kalmanX + kalmanK * ( inputXRaw - kalmanX );
	        // Variance shrinks by the share the measurement was trusted.
	        kalmanP			= ( 1 - kalmanK ) * kalmanP;
	
	        inputX = kalmanX;
		 } else {
			// With tilt off, the Kalman state is left untouched and only the keyboard contributes.
			inputX = 0;
		 }
		
		// Add keyboard input for PC play testing
        inputX += Input.GetAxis("Horizontal");
	}
	
	/// <summary>
	/// Each call fires at most one volley, once bulletFireRate has elapsed since the last one.
	/// </summary>
	public void AutoFire() {
		if( weaponType == 1 ) {
			// With burst 2, rate 0.1 and reload 0.3, shots come at 0 and 0.1. The reload branch
			// refills at 0.4, and a later call fires, so the next shots come near 0.4 and 0.5.
			if( Time.time >= bulletLastFireTime + bulletFireRate && !reloading ) {
				bulletLastFireTime = Time.time;
				Instantiate( bulletModel, bulletSpawn.position, Quaternion.identity );
			
				bulletsLoaded -= 1;
				PlaySound( bulletSound01, thisTransform );
				
				if( bulletsLoaded <= 0 ) reloading = true;
				
			} else if ( reloading && ( Time.time >= bulletLastFireTime + bulletReloadTime )) {
				reloading = false;
				bulletsLoaded = bulletBurstSize;
			}
		 } else if( weaponType == 2 ) {
			// Types 2 to 5 ignore reloading and fire at every interval. After a revert to type 1,
			// any reload they left pending is served from the last shot.
			if( Time.time >= bulletLastFireTime + bulletFireRate ) {
				bulletLastFireTime = Time.time;
				Instantiate( bulletModel, bulletSpawn.position, Quaternion.identity );
			
				bulletsLoaded -= 1;
				PlaySound( bulletSound01, thisTransform );
				
				if( bulletsLoaded <= 0 ) reloading = true;
			}
			
		} else if( weaponType == 3 ) {
			// Three straight bullets come from three spawn points, with one sound per volley.
			if( Time.time >= bulletLastFireTime + bulletFireRate ) {
				bulletLastFireTime = Time.time;
				Instantiate( bulletModel, bulletSpawn.position, Quaternion.identity );
				Instantiate( bulletModel, bulletSpawn2.position, Quaternion.identity );
				Instantiate( bulletModel, bulletSpawn3.position, Quaternion.identity );
			
				bulletsLoaded -= 1;
				PlaySound( bulletSound01, thisTransform );
				
				if( bulletsLoaded <= 0 ) reloading = true;
			}
			
		} else if( weaponType == 4 ) {
			if( Time.time >= bulletLastFireTime + bulletFireRate ) {
				bulletLastFireTime = Time.time;
				
				// The centre bullet is straight, and the side spawns use the left and right spread
				// prefabs.
				Instantiate( bulletModel, bulletSpawn.position, Quaternion.identity );
				Instantiate( bulletModelLeftSpread, bulletSpawn2.position, Quaternion.identity );
				Instantiate( bulletModelRightSpread, bulletSpawn3.position, Quaternion.identity );
			
				bulletsLoaded -= 1;
				PlaySound( bulletSound01, thisTransform );
				
				if( bulletsLoaded <= 0 ) reloading = true;
			}
			
		} else if( weaponType == 5 ) {
			if( Time.time >= bulletLastFireTime + bulletFireRate ) {
				bulletLastFireTime = Time.time;
				
				Instantiate( bulletModel, bulletSpawn.position, Quaternion.identity );
				Instantiate( bulletModelLeftSpread, bulletSpawn2.position, Quaternion.identity );
				Instantiate( bulletModelRightSpread, bulletSpawn3.position, Quaternion.identity );
				// The fan prefabs at spawns 4 and 5 make five bullets per volley.
				Instantiate( bulletModelLeftFan, bulletSpawn4.position, Quaternion.identity );
				Instantiate( bulletModelRightFan, bulletSpawn5.position, Quaternion.identity );
			
				bulletsLoaded -= 1;
				PlaySound( bulletSound01, thisTransform );
				
				if( bulletsLoaded <= 0 ) reloading = true;
			}
		}
	}
	
	/// <summary>
	/// Types 2 to 5 set the rate, start a 10-second timer and play the power-up animation. Any
	/// other value, including 1, gives weapon 1 with a 0.3 reload and no timer or animation.
	/// </summary>
	public void SwitchWeaponType( int type ) {
		if( type == 2 ) {
			weaponType = 2;
			bulletFireRate = 0.15f;
			powerUpGunTimer = 10.0f;
			powerUpAnimation.PlayAnim( 0 );
			
		} else if( type == 3 ) {
			weaponType = 3;
			bulletFireRate = 0.15f;
			powerUpGunTimer = 10.0f;
			powerUpAnimation.PlayAnim( 0 );
			
		} else if( type == 4 ) {
			weaponType = 4;
			bulletFireRate = 0.1f;
			powerUpGunTimer = 10.0f;
			powerUpAnimation.PlayAnim( 0 );
			
		} else if( type == 5 ) {
			weaponType = 5;
			bulletFireRate = 0.1f;
			powerUpGunTimer = 10.0f;
			powerUpAnimation.PlayAnim( 0 );
			
		} else {
			weaponType = 1;
			bulletFireRate = 0.10f;
			bulletReloadTime = 0.3f;
			powerUpGunTimer = 0;
		}
	}
	
	public void TurnOnShield() {
		// The shield animation starts only when the shield is not already on, so repeat pickups
		// don't restart it. The power-up animation plays on every call.
		if( !GlobalVars.shieldOn ) {
			GlobalVars.shieldOn = true;
			
			shieldAnimation.PlayAnim( 0 );
			shieldAnimation.SetSize( 2.0f, 2.0f );
		}
		
		powerUpAnimation.PlayAnim( 0 );
	}
	
	public void TurnOffShield() {
		GlobalVars.shieldOn = false;
		
		shieldAnimation.StopAnim(); 
	}
	
	/// <summary>
	/// Creates a temporary GameObject with an AudioSource, parented to tf so it follows it, and
	/// destroys it 0.1 s after the clip ends. Nothing plays when sound is off.
	/// </summary>
	public void PlaySound( AudioClip sound, Transform tf ) {
		if( GlobalVars.soundOn ) {
			GameObject soundHolder = new GameObject("Temporary GameObject (Sound)");
			AudioSource aSource = (AudioSource)soundHolder.AddComponent(typeof(AudioSource));
			aSource.clip = sound;
			aSource.volume = 0.15f;
			aSource.pitch = 1.0f;
			aSource.rolloffMode = AudioRolloffMode.Linear;
			soundHolder.transform.parent = tf;
			soundHolder.transform.position = tf.position;
			aSource.Play();
			
			Destroy( soundHolder, sound.length + 0.1f );
		}
	}
	
		/// <summary>
		/// Same as PlaySound but at volume 0.5.
		/// </summary>
		public void PlaySoundPowerDown( AudioClip sound, Transform tf ) {
		if( GlobalVars.soundOn ) {
			GameObject soundHolder = new GameObject("Temporary GameObject (Sound)");
			AudioSource aSource = (AudioSource)soundHolder.AddComponent(typeof(AudioSource));
			aSource.clip = sound;
			aSource.volume = 0.5f;
			aSource.pitch = 1.0f;
			aSource.rolloffMode = AudioRolloffMode.Linear;
			soundHolder.transform.parent = tf;
			soundHolder.transform.position = tf.position;
			aSource.Play();
			
			Destroy( soundHolder, sound.length + 0.1f );
		}
	}

	public IEnumerator AnimateShipForStartGame() {
		float timeStartGame = Time.time;
		float timeToMoveUp = 1.5f;
		float timeStartRoll1 = 0.75f;
		float timeStartRoll2 = 2.25f;
		float timeToRoll = 0.75f;
		float bottomZ = thisTransform.position.z;
		float topZ = -18.5f;
		
		float startX = thisTransform.position.x;
		
		// Runs for 2 × 1.5 = 3 s, once per frame. z follows half a cosine period per 1.5 s, so it
		// reaches topZ at 1.5 s and returns to bottomZ at 3 s.
		while( Time.time < (timeStartGame + (timeToMoveUp*2)) ) {
			// move player from starting position to the middle
			if( Time.time < timeStartGame + timeToMoveUp ) {
				// x moves linearly to 0 over 1.5 s: startX 6 gives 3 at 0.75 s.
				thisTransform.position = new Vector3( startX + ((Time.time - timeStartGame) * (-startX/timeToMoveUp) ), thisTransform.position.y, thisTransform.position.z );
			} else {
				thisTransform.position = new Vector3( 0, thisTransform.position.y, thisTransform.position.z );
			}
			
			// parabola towards fight scene with cosine
			// z = bottomZ + ( topZ - bottomZ) * -0.5 * (cos(PI/movetime*(current time) - startGameTime)-1)
			thisTransform.position = new Vector3( thisTransform.position.x, thisTransform.position.y, bottomZ + (topZ - bottomZ) * -0.5f * (Mathf.Cos(3.14159f/timeToMoveUp * ( Time.time - timeStartGame) )-1 ));
			
			// rise, then sink back down
			if( Time.time < timeStartGame + timeToMoveUp ) {
				// y rises from -9 to 0.9 over 1.5 s, then falls back at the same rate to -9 at 3
				// s.
				thisTransform.position = new Vector3( thisTransform.position.x, -9 + (9.9f/timeToMoveUp * (Time.time - timeStartGame)), thisTransform.position.z );
			} else {
				thisTransform.position = new Vector3( thisTransform.position.x, 0.9f - (9.9f/timeToMoveUp * (Time.time - timeStartGame - timeToMoveUp)), thisTransform.position.z );
			}
				
				
			// stop for a spin during move
			if( Time.time > (timeStartGame + timeStartRoll1) && Time.time < (timeStartGame + timeStartRoll1 + timeToRoll) ) {
				// The first roll takes the yaw from 0 to -180 between 0.75 and 1.5 s.
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, 90.0f*( Mathf.Cos( 3.14159f/timeToRoll * (Time.time - timeStartGame - timeStartRoll1)) -1), modelHolder.eulerAngles.z );
			} else if( Time.time > (timeStartGame + timeStartRoll1 + timeToRoll) && Time.time < (timeStartGame + timeStartRoll2)) {
				// The yaw holds at 180, the same heading as -180, until 2.25 s.
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, 180, modelHolder.eulerAngles.z );
			} else if( Time.time > (timeStartGame + timeStartRoll2) && Time.time < (timeStartGame + timeStartRoll2 + timeToRoll)) {
				// The second roll takes the yaw from 180 back to 0 by 3 s.
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, 90.0f*( Mathf.Cos( 3.14159f/timeToRoll * (Time.time - timeStartGame - timeStartRoll2)) -1) + 180, modelHolder.eulerAngles.z );
			} else {
				// This covers times outside the rolls and the exact window boundaries, because the
				// comparisons are strict.
				modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, 0, modelHolder.eulerAngles.z );
			
			}
		yield return null;
		}
		
		// The loop exits just before 3 s, so z and yaw are snapped to their end values.
		thisTransform.position = new Vector3( thisTransform.position.x, thisTransform.position.y, bottomZ );
		modelHolder.eulerAngles = new Vector3( modelHolder.eulerAngles.x, 0, modelHolder.eulerAngles.z );
	}
	
	// Widen the play area to match the screen's aspect ratio
	public void ResizePlayArea() {
		float xScale = 1.0f;
		float yScale = 1.0f;
		float xMod = 0.0f;
		float yMod = 0.0f;
		
		yScale = Screen.height/designScreenHeight;
		xScale = Screen.width/designScreenWidth;
		
		// Pixel margin on each side when the design width, scaled by the height ratio, is narrower
		// than the screen. For example, 1440×1920 gives yScale 2.4, a design width of 1152 and a
		// margin of 144.
		xMod = (Screen.width - (designScreenWidth * yScale))/2.0f;
		yMod = (Screen.height - (designScreenHeight * xScale))/2.0f;
		
		// World size of one pixel at depth 20, so the margin in pixels converts to world units
		// added to maxX.
		Vector3 screenOffset = thisCamera.ScreenToWorldPoint( new Vector3( 1, 1, 20 )) - thisCamera.ScreenToWorldPoint( new Vector3( 0, 0, 20 ));
		maxX = initialGameWidth + (xMod * screenOffset.x);
	}
}
