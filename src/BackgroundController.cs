/*
 * Scrolls a material's texture upward at scrollSpeed texture units per second. Each instance
 * starts from a random offset, so copies don't line up.
 */
using UnityEngine;

[System.Serializable]
public class BackgroundController : MonoBehaviour {

	public float scrollSpeed;
	public float offsetX;
	public float offsetY;

	public BackgroundController () {
		scrollSpeed = 0.5f;
	}

	public virtual void Start () {
		offsetX = Random.Range(0, 1f);
		offsetY = Random.Range(0, 1f);
		
		renderer.sharedMaterial.mainTextureOffset = new Vector2(offsetX, offsetY);
	}
	
	public virtual void Update () {
		offsetY += Time.deltaTime * scrollSpeed;

		renderer.material.mainTextureOffset = new Vector2(offsetX, offsetY);
	}
}
