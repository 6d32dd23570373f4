/*
 * Drives one enemy. Each frame Update applies every enabled movement mode, adding their
 * displacements together, then turns the sprite along the path it actually moved since the last
 * frame. Start raises the speeds with GlobalVars.difficulty and schedules an off-screen check. A
 * weapon hit awards points, spawns an explosion and maybe a random power-up. Touching the player
 * either ends the game through the game controller or uses up the player's shield. Score,
 * difficulty, alive and shield flags and the player's transform are shared through GlobalVars.
 */
using UnityEngine;

[System.Serializable]
public class EnemyController : MonoBehaviour {

	public Transform thisTransform;
	public int rewardPoints;
	/// <summary>
	/// Position at the end of the previous Update, used to find the facing angle; it starts at (0,
	/// 0), so the first frame faces away from the origin.
	/// </summary>
	private Vector2 lastPosition;
	private float movementAngle;


	/// <summary>
	/// Time.time at Start; the sine and cosine curves measure time from here, so each enemy's curve
	/// starts at phase zero.
	/// </summary>
	private float spawnTime;
	
	// moving
	public bool moveDown;
	public float moveDownSpeed;
	
	public bool moveSideways;
	public float moveSidewaysMaxSpeed;
	/// <summary>
	/// Picked once in Start from plus or minus moveSidewaysMaxSpeed; a positive value moves the
	/// enemy toward -x.
	/// </summary>
	private float moveSidewaysSpeed;
	
	// curvy movement
	public bool moveSinX;         // horizontal curves start on spawn
	public float moveSinXMag;
	public float moveSinXFreq;
	
	public bool moveCosY;         // vertical curves start on spawn
	public float moveCosYMag;
	public float moveCosYFreq;
	
	// space invader movement (down a bit and sideways a bit)
	public bool moveSpaceInvader;
	public float moveSpaceInvaderSpeed;
	public float moveSpaceInvaderYAmount;
	public bool moveSpaceInvaderHorizontal;
	/// <summary>
	/// Y where the current drop began; Start overwrites the default with the spawn height.
	/// </summary>
	public float moveSpaceInvaderLastHorizontal;
	public bool moveSpaceInvaderGoLeft;
	public float moveSpaceInvaderMaxX;
	
	// chase player
	public bool chasePlayer;
	/// <summary>
	/// Heading in degrees measured from straight down; positive values move the enemy toward -x.
	/// </summary>
	public float chaseAngle;
	public float chaseTargetAngle;
	public float chasePlayerSpeed;	
	public float chaseTurnVelocity;
	public float chasePlayerTurnSmooth;
	/// <summary>
	/// Chasers are held within this many degrees of straight down, so they can never turn back
	/// upward.
	/// </summary>
	public float chasePlayerMaxTurnAngle;
	
	// destroy
	public float destroyY;
	
	// explosion
	public Transform explosion;
	
	// powerup
	public float powerUpSpawnChance;
	public Transform powerUp01;
	public Transform powerUp02;
	public Transform powerUp03;
	public Transform powerUp04;
	public Transform powerUp05;
	
	
	// speed and spawn chance adjustment
	public float maxBoostRatio;
	public float maxBoostDifficulty;
	/// <summary>
	/// Power-up chance falls by p * (1 - minPowerUpChanceRatio) / (minPowerUpChanceDifficulty - 1)
	/// per difficulty; with the defaults that is p / 15, reaching the 0.4 * p floor at difficulty
	/// 9.
	/// </summary>
	public float minPowerUpChanceRatio;
	public float minPowerUpChanceDifficulty;
	
	
	
	public EnemyController () {
		rewardPoints = 50;
		moveSpaceInvaderSpeed = 4f;
		moveSpaceInvaderYAmount = 3f;
		moveSpaceInvaderLastHorizontal = 14f;
		moveSpaceInvaderMaxX = 7f;
		
		chasePlayerSpeed = 4f;
		chasePlayerTurnSmooth = .5f;
		chasePlayerMaxTurnAngle = 60f;
		
		destroyY = -14f;
		
		powerUpSpawnChance = .05f;
		maxBoostRatio = 2f;
		maxBoostDifficulty = 10f;
		minPowerUpChanceRatio = .4f;
		minPowerUpChanceDifficulty = 10f;
	}

	public virtual void Start () {
		thisTransform = transform;
		
		// difficulty adjustments
		float newMoveDownSpeed = moveDownSpeed + GlobalVars.difficulty * 
			(moveDownSpeed - moveDownSpeed * maxBoostRatio) / (1 - maxBoostDifficulty);
		moveDownSpeed = Mathf.Clamp(newMoveDownSpeed, moveDownSpeed, maxBoostRatio * moveDownSpeed);
		float newMoveSidewaysMaxSpeed = moveSidewaysMaxSpeed + GlobalVars.difficulty * 
			(moveSidewaysMaxSpeed - moveSidewaysMaxSpeed * maxBoostRatio) / (1 - maxBoostDifficulty);
		moveSidewaysMaxSpeed = Mathf.Clamp(newMoveSidewaysMaxSpeed, moveSidewaysMaxSpeed, maxBoostRatio * moveSidewaysMaxSpeed);
		float newMoveSpaceInvaderSpeed = moveSpaceInvaderSpeed + GlobalVars.difficulty * 
			(moveSpaceInvaderSpeed - moveSpaceInvaderSpeed * maxBoostRatio) / (1 - maxBoostDifficulty);
		moveSpaceInvaderSpeed = Mathf.Clamp(newMoveSpaceInvaderSpeed, moveSpaceInvaderSpeed, maxBoostRatio * moveSpaceInvaderSpeed);
		
		float newChasePlayerSpeed = chasePlayerSpeed + GlobalVars.difficulty * 
			(chasePlayerSpeed - chasePlayerSpeed * maxBoostRatio) / (1 - maxBoostDifficulty);
		chasePlayerSpeed = Mathf.Clamp(newChasePlayerSpeed, chasePlayerSpeed, maxBoostRatio * chasePlayerSpeed);
		
		// setting Random seed to X*1000
		Random.seed = Mathf.FloorToInt(Mathf.Abs(thisTransform.position.x * 1000));
		moveSidewaysSpeed = Random.Range(-moveSidewaysMaxSpeed, moveSidewaysMaxSpeed);
		
		spawnTime = Time.time;
		moveSpaceInvaderLastHorizontal = thisTransform.position.y;
		
		
		// powerups
		Random.seed = Mathf.FloorToInt(Time.time * 10);
		
		// First check five seconds after spawn, then once per second.
		InvokeRepeating("CheckForDestroy", 5, 1);
	}

	public virtual void EndGame () {
		// destroy, could also animate first
		Destroy(gameObject);
	}

	public virtual void Update () {
		
		
		// down
		if (moveDown)
		{
			thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y - moveDownSpeed * Time.deltaTime, thisTransform.position.z);
		}
		
		// across
		if (moveSideways)
		{
			thisTransform.position = new Vector3(thisTransform.position.x - moveSidewaysSpeed * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
		}
		
		// sin curves
		if (moveSinX)
		{
			// Stepping by mag * sin(f * t) each frame traces x = x0 + (mag / f)(1 - cos(f * t)),
			// swinging between the spawn x and 2 * mag / f to one side.
			thisTransform.position = new Vector3(thisTransform.position.x + moveSinXMag * 
				Mathf.Sin((Time.time - spawnTime) * moveSinXFreq) * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
		}
		
		// cos curves
		if (moveCosY)
		{
			// Likewise y = y0 + (mag / f) sin(f * t), swinging mag / f above and below the spawn
			// height.
			thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y + moveCosYMag *
				Mathf.Cos((Time.time - spawnTime) * moveCosYFreq) * Time.deltaTime, thisTransform.position.z);
		}
		
		// space invader
		if (moveSpaceInvader){
			// Sweeps sideways until x reaches plus or minus moveSpaceInvaderMaxX, records y, drops
			// by moveSpaceInvaderYAmount, then sweeps the other way. If the horizontal flag starts
			// false, the enemy first drops from its spawn height.
			if (moveSpaceInvaderHorizontal){
				if (moveSpaceInvaderGoLeft){ // go left
					thisTransform.position = new Vector3(thisTransform.position.x + -moveSpaceInvaderSpeed * Time.deltaTime, 
						thisTransform.position.y, thisTransform.position.z);
					
					if(thisTransform.position.x <= -moveSpaceInvaderMaxX){
						// go down
						moveSpaceInvaderLastHorizontal = thisTransform.position.y;
						moveSpaceInvaderHorizontal = false;
						moveSpaceInvaderGoLeft = false;
					}
				}else{ // go right
					thisTransform.position = new Vector3(thisTransform.position.x + moveSpaceInvaderSpeed * Time.deltaTime, 
						thisTransform.position.y, thisTransform.position.z);
					if(thisTransform.position.x >= moveSpaceInvaderMaxX){
						// go down 
						moveSpaceInvaderLastHorizontal = thisTransform.position.y;
						moveSpaceInvaderHorizontal = false;
						moveSpaceInvaderGoLeft = true;
					}
				}
			}else{ // go down
				thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y + -moveSpaceInvaderSpeed * Time.deltaTime, 
					thisTransform.position.z);
				
				// E.g. a turn at y = 6 with the default amount of 3 resumes sweeping once y <= 3.
				if(thisTransform.position.y <= moveSpaceInvaderLastHorizontal - moveSpaceInvaderYAmount){
					// go back horizontal
					moveSpaceInvaderHorizontal = true;
				}
			}

		}

		// chase player
		if (chasePlayer)
		{

			// calc angle target
			chaseTargetAngle = Mathf.Atan2 (thisTransform.position.x - GlobalVars.playerTransform.position.x, 
				               thisTransform.position.y - GlobalVars.playerTransform.position.y) * Mathf.Rad2Deg;

			// Eases the heading toward the target over about chasePlayerTurnSmooth seconds;
			// chaseTurnVelocity carries the turn rate between frames and must persist.
			chaseAngle = Mathf.SmoothDampAngle(chaseAngle, chaseTargetAngle, ref chaseTurnVelocity, chasePlayerTurnSmooth);
			
			// clamp angle
			chaseAngle = Mathf.Clamp(chaseAngle, -chasePlayerMaxTurnAngle, chasePlayerMaxTurnAngle);

			// Cosine and sine of the heading split the speed into y and x; at heading 0 the enemy
			// moves straight down.
			thisTransform.position = new Vector3(thisTransform.position.x, 
				                                thisTransform.position.y + -chasePlayerSpeed * Time.deltaTime * 
				                                      Mathf.Cos(chaseAngle * Mathf.Deg2Rad), thisTransform.position.z);
			
			thisTransform.position = new Vector3(thisTransform.position.x + -chasePlayerSpeed * Time.deltaTime *
				                                      Mathf.Sin(chaseAngle* Mathf.Deg2Rad), thisTransform.position.y, thisTransform.position.z);
		}
		
		
		
		
		// rotate to movement angle
		movementAngle = (Mathf.Atan2 (thisTransform.position.x - lastPosition.x, lastPosition.y - thisTransform.position.y)
		               * Mathf.Rad2Deg);
		Vector3 tmpAngle = transform.eulerAngles;
		tmpAngle.z = movementAngle;
		transform.eulerAngles = tmpAngle;
		
		lastPosition = new Vector2 (thisTransform.position.x, thisTransform.position.y);
		
	}

	public virtual void OnTriggerEnter (Collider other) {
		Quaternion newExplosionRot = new Quaternion();
		
		// Weapon hits count only while the player is alive; player contact is handled whether or
		// not that flag is set.
		if (other.gameObject.CompareTag("Weapon") && GlobalVars.isAlive)
		{
			// Removes the projectile that hit.
			Destroy(other.gameObject);
			GlobalVars.score += rewardPoints;
			GlobalVars.playExplosion = true;
			// Random roll so explosions don't all look the same.
			newExplosionRot.eulerAngles = new Vector3(0, 0, Random.Range(-180f, 180f));
			// Explosion placed 0.5 lower in z than the enemy.
			Instantiate(explosion, new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z-.5f), newExplosionRot);
			
			// lower powerup spawn chance with difficulty
			float newPowerUpSpawnChance = powerUpSpawnChance + GlobalVars.difficulty * 
				(powerUpSpawnChance - powerUpSpawnChance * minPowerUpChanceRatio) / (1 - minPowerUpChanceDifficulty); 
			// E.g. the default 0.05 at difficulty 3 becomes 0.05 - 3 * 0.05 / 15 = 0.04.
			powerUpSpawnChance = Mathf.Clamp(newPowerUpSpawnChance, minPowerUpChanceRatio * powerUpSpawnChance, powerUpSpawnChance);
			
			if(Random.Range(0f, 1f) < powerUpSpawnChance)
			{
				// spawn power up
				int randomPowerUp = Random.Range(1, 6);
				switch (randomPowerUp)
				{
				case 1:
					Instantiate(powerUp01, thisTransform.position, Quaternion.identity);
					break;
				case 2:
					Instantiate(powerUp02, thisTransform.position, Quaternion.identity);
					break;
				case 3:
					Instantiate(powerUp03, thisTransform.position, Quaternion.identity);
					break;
				case 4:
					Instantiate(powerUp04, thisTransform.position, Quaternion.identity);
					break;
				case 5:
					Instantiate(powerUp05, thisTransform.position, Quaternion.identity);
					break;
				default:
					break;
				}
			}
			
			Destroy(gameObject);
		}
		else if (other.gameObject.CompareTag("Player") )
		{
			if(!GlobalVars.shieldOn){
				// The coroutine runs on the game controller, so it keeps going after this enemy is
				// destroyed below.
				GlobalVars.gameController.StartCoroutine_Auto(GlobalVars.gameController.EndGame());
				
				GlobalVars.playExplosion = true;
				Instantiate(explosion, thisTransform.position, Quaternion.identity);
				Destroy(gameObject);
			}else{
				// The shield soaks up the hit: it is switched off, and the enemy is destroyed and
				// scored as if shot.
				GlobalVars.playerController.TurnOffShield();
				
				GlobalVars.score += rewardPoints;
				GlobalVars.playExplosion = true;
				newExplosionRot.eulerAngles = new Vector3(0, 0, Random.Range(-180f, 180f));
				Instantiate(explosion, new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z), newExplosionRot);
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Only the bottom edge is checked; called by the repeat scheduled in Start.
	/// </summary>
	public virtual void CheckForDestroy () {
		// destroy
		if ((thisTransform.position.y < destroyY))
		{
			Destroy(gameObject);
		}
	}
}
