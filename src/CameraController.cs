/*
 * Publishes this camera's transform to GlobalVars on Awake.
 */
using UnityEngine;

[System.Serializable]
public class CameraController : MonoBehaviour {

	public virtual void Awake () {
		GlobalVars.mainCameraTransform = transform;
	}
}
