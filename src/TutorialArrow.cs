using UnityEngine;

// used to advance the tutorial screens when you hit one of the arrows
public class TutorialArrow : MonoBehaviour {
	public TutorialScreen tutscreen;
	public bool next_tutorial = true;
	
	void OnMouseDown() {
		if(next_tutorial){
			tutscreen.NextStep();
		} else {
			tutscreen.PrevStep();
		}
		
		AudioPlayer.instance.Play(AudioPlayer.SoundId.MenuTap);

	}
}
