/*
 * Static state shared between scripts: GameController, the player and other objects read and write
 * these fields directly. The sound flags are one-shot requests that GameController's polling
 * clears as it plays each sound.
 */
using UnityEngine;

[System.Serializable]
public class GlobalVars : MonoBehaviour
{

	[System.NonSerialized]
	public static bool soundOn = true;

	[System.NonSerialized]
	public static int score;

	[System.NonSerialized]
	public static GameController gameController;

	[System.NonSerialized]
	public static Transform playerTransform;

	[System.NonSerialized]
	public static PlayerController playerController;

	[System.NonSerialized]
	public static Transform mainCameraTransform;

	[System.NonSerialized]
	public static bool isAlive;

	[System.NonSerialized]
	public static bool isPaused;

	[System.NonSerialized]
	public static bool shieldOn;

	[System.NonSerialized]
	public static bool playExplosion;

	[System.NonSerialized]
	public static bool playPowerUpSoundGun;

	[System.NonSerialized]
	public static bool playPowerUpSoundShield;

	[System.NonSerialized]
	public static float difficulty = 1;

	/// <summary>
	/// A nonzero value selects tilt controls, and 0 the other scheme; LoadSettings replaces it with
	/// the saved setting.
	/// </summary>
	[System.NonSerialized]
	public static int controlsTilt = 1;

	[System.NonSerialized]
	public static bool iPad;
}
