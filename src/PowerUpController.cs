/*
 * Moves a pickup down at moveDownSpeed units per second while its model holder spins about z, and
 * removes it on contact with the live player or once it falls below destroyY. Types under 10
 * switch the player's weapon, type 11 turns on the shield, and GlobalVars flags request the
 * matching sound.
 */
using UnityEngine;

public class PowerUpController : MonoBehaviour {
	public Transform thisTransform;
	
	public int rewardPoints = 50;
	
	private Vector2 lastPosition;
	private float movementAngle;
	private float spawnTime;
	
	public bool moveDown = true;
	public float moveDownSpeed = 4f;
	
	public float destroyY = -14f;
	
	public int powerUpType;
	
	public Transform powerUpModelHolder;
	
	public float powerUpModelRotation = 90f;
	
	void Start () {
		thisTransform = transform;
		// Checks every second, starting five seconds after spawn, rather than every frame.
		InvokeRepeating ("CheckForDestroy", 5, 1);
	}
	
	public void EndGame () {
		Destroy (gameObject);
	}
	
	void Update () {
		
		if (moveDown) {
			// For example, at speed 4 and 60 fps the pickup drops about 0.067 units a frame.
			thisTransform.position = new Vector3 (thisTransform.position.x, thisTransform.position.y - moveDownSpeed * Time.deltaTime, thisTransform.position.z);
		}
		
		powerUpModelHolder.eulerAngles = new Vector3 (powerUpModelHolder.eulerAngles.x, powerUpModelHolder.eulerAngles.y, powerUpModelHolder.eulerAngles.z + powerUpModelRotation * Time.deltaTime);
	}
	
	void OnTriggerEnter ( Collider other ) {

		if (other.gameObject.CompareTag ("Player") && GlobalVars.isAlive) {
			if (powerUpType < 10) {
				GlobalVars.playerController.GetComponent <PlayerController> ().SwitchWeaponType (powerUpType);
				GlobalVars.playPowerUpSoundGun = true;
			} else if (powerUpType == 11) {
				GlobalVars.playerController.GetComponent <PlayerController> ().TurnOnShield ();
				GlobalVars.playPowerUpSoundShield = true;
			}
			
			// Any other type, such as 10 or 12, is still consumed with no effect.
			Destroy (gameObject);
		}
	}
	
	void CheckForDestroy () {
		if (thisTransform.position.y < destroyY) {
			Destroy (gameObject);
		}
	}
}
