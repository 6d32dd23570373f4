/*
 * Fades a text sprite's alpha up and down between 0 and 1 along a cosine that repeats about every
 * 1 / frequency seconds.
 */
using UnityEngine;

[System.Serializable]
public class FlashingSpriteTextController : MonoBehaviour {

	public SpriteText sprite;
	public float frequency;
	public float alpha;

	public FlashingSpriteTextController () {
		frequency = 1f;
	}

	public virtual void Update () {
		// flashing alpha of the text
		alpha = 0.5f + 0.5f * Mathf.Cos(Time.time * frequency * 6.28f);
		
		Color tmpColor = sprite.Color;
		tmpColor.a = alpha;
		sprite.Color = tmpColor;
	}
}
