/*
 * Shows a loading screen: Start begins loading the scene at build index 1 in the background.
 * Meanwhile Update steps a text label through four messages, at one, three, five and seven seconds
 * after this scene loaded.
 */
using UnityEngine;

[System.Serializable]
public class AppLaunchManager : MonoBehaviour {

	public SpriteText loadingText;
	public int textStep;
	public AsyncOperation async;

	public virtual void Awake (){

	}


	public virtual void Start () {
		async = Application.LoadLevelAsync(1);
	}
	
	public virtual void Update () {
		
		// changing text
		if(textStep == 0 && Time.timeSinceLevelLoad > 1)
		{
			textStep = 1;
			loadingText.Text = "SCANNERS ACTIVE";
		}
		else if(textStep == 1 && Time.timeSinceLevelLoad > 3)
		{
			textStep = 2;
			loadingText.Text = "INVASION DETECTED";
		}
		else if(textStep == 2 && Time.timeSinceLevelLoad > 5)
		{
			textStep = 3;
			loadingText.Text = "WEAPONS LOADED";
		}
		else if(textStep == 3 && Time.timeSinceLevelLoad > 7)
		{
			textStep = 4;
			loadingText.Text = "LAUNCHING DEFENSE";
		}
	}
}
