/*
 * Moves a screen-anchored object once on Awake so it keeps its distance to a chosen screen edge
 * when the screen's aspect ratio differs from the 480x800 design size. ResizeGUI works out the
 * pixel margin left over after scaling the design to fit, turns it into world units and offsets
 * the stored starting position by it.
 */
using UnityEngine;

[System.Serializable]
public class BiasController : MonoBehaviour {

	public bool rightJustify;
	public bool leftJustify;
	public bool topJustify;
	public bool bottomJustify;
	public Camera thisCamera;
	public Vector2 initialPosition;

	public float designScreenHeight;
	public float designScreenWidth;
	
	public bool showDebug;

	public BiasController () {
		designScreenHeight = 800f;
		designScreenWidth = 480f;
	}

	public virtual void Awake () {
		initialPosition = new Vector2(transform.position.x, transform.position.y);
		ResizeGUI();
	}

	public virtual void ResizeGUI () {

		float resizeRatio = 1;
		float resizer = 1;
		float needsX = 0;
		float needsY = 0;
		
		// used to oversize or undersize things
		resizeRatio = ( Screen.height / designScreenHeight );
		resizer = ( Screen.width / designScreenWidth );

		// Half the leftover pixels on each axis; e.g. a 1080x1600 screen gives resizeRatio 2,
		// needsX (1080 - 960) * 0.5 = 60, resizer 2.25 and needsY (1600 - 1800) * 0.5 = -100.
		needsX = ( Screen.width - designScreenWidth * resizeRatio) * .5f;
		needsY = ( Screen.height - designScreenHeight * resizer) * .5f;

		
		// World-space size of one screen pixel at depth 10 in front of the camera, used to convert
		// the pixel margins into world units.
		Vector3 correctionVector = thisCamera.ScreenToWorldPoint(new Vector3(1,1,10)) - thisCamera.ScreenToWorldPoint(new Vector3(0,0,10));
		// Right takes priority over left, and top over bottom, if both flags of a pair are set.
		if(rightJustify)
		{
			Vector3 tmpPosition = transform.position;
			tmpPosition.x = initialPosition.x + needsX* correctionVector.x;
			transform.position = tmpPosition;
		}
		else if (leftJustify) {
			Vector3 tmpPosition = transform.position;
			tmpPosition.x = initialPosition.x - (needsX* correctionVector.x);
			transform.position = tmpPosition;
		}

		if (topJustify) {
			Vector3 tmpPosition = transform.position;
			tmpPosition.y = initialPosition.y + needsY * correctionVector.y;
			transform.position = tmpPosition;
		}
		else if(bottomJustify)
		{
			Vector3 tmpPosition = transform.position;
			tmpPosition.y = initialPosition.y - needsY* correctionVector.y;
			transform.position = tmpPosition;
		}

		if(showDebug) Debug.Log("Screen height/width: " + Screen.height + " " + Screen.width + " Bias x/y: " + transform.position.x + " " + transform.position.y);

	}
}
