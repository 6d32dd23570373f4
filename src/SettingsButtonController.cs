using UnityEngine;

public class SettingsButtonController : MonoBehaviour {
	public Transform modelHolder;
	
	public float rotationX = 0;
	public float rotationY = 0;
	public float rotationZ = 0;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// The rotation fields are degrees per second, and Time.deltaTime keeps the spin rate
		// independent of frame rate.
		modelHolder.eulerAngles = modelHolder.eulerAngles + (new Vector3( rotationX, rotationY, rotationZ ) * Time.deltaTime);
	}
	
}
