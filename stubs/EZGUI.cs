// Stand-in for the EZ GUI classes that src/ uses (SpriteText, UIPanel, PackedSprite): components
// that print each change a player would see instead of drawing it.
using UnityEngine;

public class SpriteText : MonoBehaviour {
	public string text = "";
	public Color color = new Color(1, 1, 1, 1);

	public string Text {
		get { return text; }
		set { if (value != text) Engine.Show(gameObject.name + ": " + value.Replace("\n", " / ")); text = value; }
	}

	public Color Color {
		get { return color; }
		set { color = value; }
	}
}

public class UIPanel : MonoBehaviour {
	public void BringIn () { Engine.Show(gameObject.name + " in"); }
	public void Dismiss () { Engine.Show(gameObject.name + " out"); }
}

public class PackedSprite : MonoBehaviour {
	public void PlayAnim (int index) { Engine.Show(gameObject.name + " plays animation " + index); }
	public void StopAnim () { Engine.Show(gameObject.name + " stops"); }
	public void SetSize (float width, float height) { Engine.Show(gameObject.name + " size " + width + " x " + height); }
}
