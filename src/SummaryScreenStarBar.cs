using UnityEngine;

// bar holding all the stars on the summary screen
public class SummaryScreenStarBar : MonoBehaviour {
	public SummaryScreenStar[] stars;
	
	private void OnEnable() {
		// tell all of the stars to animate themselves
		foreach (SummaryScreenStar star in stars) {
			star.Show();
		}
	}
}
