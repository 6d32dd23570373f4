/*
 * Moves a projectile in a straight line at (speedX, speedY) units per second and turns it to face
 * its heading. It destroys itself once it goes above destroyY or past plus or minus destroyX.
 */
using UnityEngine;

[System.Serializable]
public class BulletController : MonoBehaviour {

	public Transform thisTransform;
	public float speedX;
	public float speedY;
	public float destroyX;
	public float destroyY;

	public BulletController () {
		speedY = 5;
		destroyX = 15f;
		destroyY = 15f;
	}

	public virtual void Start () {
		thisTransform = transform;
		
		// rotate
		Vector3 tmpAngle = thisTransform.eulerAngles;
		// Subtracting 90 degrees makes the sprite's up axis its front: straight up (0, 5) gives
		// atan2 = 90, so z = 0.
		tmpAngle.z = (Mathf.Atan2 (speedY, speedX) * Mathf.Rad2Deg) - 90;
		thisTransform.eulerAngles = tmpAngle;
	}

	public virtual void Update () {
		thisTransform.position = new Vector3(thisTransform.position.x + speedX * Time.deltaTime, thisTransform.position.y, thisTransform.position.z);
		thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y + speedY * Time.deltaTime, thisTransform.position.z);

		// Destroy
		if ((thisTransform.position.y > destroyY) || (thisTransform.position.x > destroyX) || (thisTransform.position.x < -destroyX))
		{
			Destroy(gameObject);
		}

	}
}
