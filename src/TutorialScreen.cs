/*
 * Pages through tutorial steps, keeping only the step at the screen index active. TutorialArrow
 * clicks call NextStep or PrevStep, which move the index, clamp it to the step range and redraw.
 * The arrows and close button are then toggled so only the moves that make sense are offered.
 */
using UnityEngine;

public class TutorialScreen : MonoBehaviour {
	public TutorialArrow NextTutArrow;
	public TutorialArrow PrevTutArrow;
	public GameObject closeButton;
	
	public GameObject[] steps;

	public int screen;
	
	void Start () {
		ShowScreen();
	}
	
	public void NextStep() {
		screen++;
		// Clamping keeps the last page on a repeated next, e.g. with 4 steps index 3 becomes 4,
		// then 3 again.
		screen = Mathf.Min(screen, steps.Length-1);
		ShowScreen ();
	}
	
	public void PrevStep() {
		screen--;
		screen = Mathf.Max(screen, 0);
		ShowScreen ();
	}
	
	private void ShowScreen() {
		for(int i=0;i<steps.Length;i++){
			steps[i].SetActive(i == screen);
		}
		
		// show and hide arrows and buttons as needed
		if(screen == 0){
			NextTutArrow.gameObject.SetActive(true);
			PrevTutArrow.gameObject.SetActive(false);
			closeButton.SetActive(false);
		} else if(screen == steps.Length-1){
			NextTutArrow.gameObject.SetActive(false);
			PrevTutArrow.gameObject.SetActive(true);
			closeButton.SetActive(true);
		} else {
			NextTutArrow.gameObject.SetActive(true);
			PrevTutArrow.gameObject.SetActive(true);
			closeButton.SetActive(false);
		}
		
		
	}
}
