using UnityEngine;
using System.Collections;

// star that appears on the summary screen after a delay
public class SummaryScreenStar : MonoBehaviour {
	public GameObject particle;
	public AudioPlayer.SoundId sound;
	public float delay;
	
	public void Show() {
		// hide the star and wait
		renderer.enabled = false;
		StartCoroutine(ShowCoroutine());
	}
	
	private IEnumerator ShowCoroutine() {
		yield return new WaitForSeconds(delay);
		
		// create the star
		if(particle){
			GameObject part = (GameObject) Instantiate(particle, transform.position, Quaternion.identity);
			Destroy(part, 3f);
		}
		
		AudioPlayer.instance.Play(sound);
		
		// show star mesh
		renderer.enabled = true;
	}
}
