/*
 * Rotates a camera root by drag with inertia, the same way as the boss rotator, and handles taps
 * on ball elements and asteroids. Three fixed steps after Start it builds the next level on the
 * Ball and starts polling the unpressed count every half second. When that count hits zero a
 * countdown runs, and its end shows the summary once; new unpressed elements cancel it.
 */
using UnityEngine;
using System.Collections;

public class RotateByDrag : MonoBehaviour {
	public Transform cameraRoot;

	private Vector2 drag = Vector2.zero;
	private Vector2 dragVelocity = Vector2.zero;
	private float dragSpeed = 0;

	private Vector3 angularVelocity = Vector3.zero;

	public float startSpeed = 10;
	public float dragFactor = 0.1f;
	public float dragAfterFactor = 0.1f;
	public float minTimeToDrag = 0.1f;

	private Vector3 rotation;

	private Vector3 targetRotation = Vector3.zero;

	private float timeDragging = 0;

	private LayerMask layer;

	public float slowdownFactor = 1.0f;

	/// <summary>
	/// Unpressed ball elements
	/// </summary>
	public int unpressed = 0;

	public TextMesh leftLabel;
	public TextMesh levelLabel;
	public TextMesh countDownLabel;

	public int power = 1;

	public GameObject touchParticles;
	public GameObject nukeParticle;
	public int smashLevel = 5;

	private float countDownLeft = 0;
	public float countDown = 5;

	private bool touchInput = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	private Vector3 lastMousePosition;
	private bool wasDragging;
	private bool spawned;
	private bool scoreScreenShowed;

    private ComboProgressBar bar;
    private Ball ball;

	public float moveDistanceMin = 0.25f;
	public float moveDistanceMax = 1.0f;
	public static float moveDistance = 0.5f;

	void Start ()
	{
		angularVelocity = Random.onUnitSphere * startSpeed;
		layer = LayerMask.GetMask(new[] {"BallElement", "UI"});
		// Initial count before the rebuild adds its own element.
		unpressed = CountUnpressed();
		DisplayUnpressed();
		DisplayLevel();

		if (!touchInput)
		{
			lastMousePosition = Input.mousePosition;
		}
		// Tap strength, read from saved preferences with a default of 1.
		power = PlayerPrefs.GetInt("Power", 1);
        bar = FindObjectOfType<ComboProgressBar>();
        ball = FindObjectOfType<Ball>();
		// Without a camera root, this object rotates itself.
		if (cameraRoot == null)
			cameraRoot = transform;

		StartCoroutine(RebuildAfterFrames());
	}

	IEnumerator RebuildAfterFrames()
	{
		// Waits three physics steps before building the level.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		Rebuild();
	}

	void Update ()
	{
		var touchHit = touchInput ? Input.touchCount > 0 : Input.GetMouseButton(0);
		if (!touchHit)
		{
			timeDragging = 0;
			drag = Vector2.zero;
		}
		else
		{
			timeDragging += Time.deltaTime;
			drag += touchInput ? Input.touches[0].deltaPosition : (Vector2)(Input.mousePosition - lastMousePosition);
		}

		if (!touchInput)
		{
			lastMousePosition = Input.mousePosition;
		}

		if (timeDragging > minTimeToDrag)
		{
			wasDragging = true;
			dragVelocity = drag / timeDragging * dragFactor / (Screen.dpi == 0 ? 2000f : Screen.dpi);
			rotation =(Quaternion.Euler(0, -dragVelocity.normalized.x, 0)*Quaternion.Euler(dragVelocity.normalized.y, 0, 0)).eulerAngles;
			if (rotation.x > 180)
				rotation.x -= 360;
			if (rotation.y > 180)
				rotation.y -= 360;
			if (rotation.z > 180)
				rotation.z -= 360;
			dragSpeed = dragVelocity.magnitude;
			cameraRoot.Rotate(rotation * Time.deltaTime * dragSpeed, Space.World);
			angularVelocity = rotation * dragSpeed;
			targetRotation = angularVelocity * dragAfterFactor;
		}
        else if (touchInput ? touchHit : (Input.GetMouseButtonUp(0) && !wasDragging))
        {
            // Same tap rule as a drag-free press: touch ended or mouse released without dragging.
            if (touchInput ? Input.touches[0].phase == TouchPhase.Ended : Input.GetMouseButtonUp(0))
            {
				RaycastHit hit;
                if (touchInput ?
                    Physics.Raycast(Camera.main.ScreenPointToRay(Input.touches[0].position), out hit, Mathf.Infinity, layer) : 
                    Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, layer))
                {
					BallElement element = hit.collider.GetComponent<BallElement>();
					if (element)
					{
						// Presses are ignored when nothing is left, no countdown runs and no level
						// was spawned; particles still appear below.
						if (unpressed <= 0 && countDownLeft <= 0 && !spawned)
						{}
						else if (bar.GetSmash() && countDownLeft <= 0)
						{
							// A full combo bar smashes around the hit element, unless the end
							// countdown is running.
							element.Smash(smashLevel);
							CheckUnpressed();
							if (nukeParticle)
							{
								var newObj = (GameObject)Instantiate(nukeParticle, hit.point, Quaternion.LookRotation(hit.normal));
								newObj.transform.parent = transform; 
								Destroy (newObj, 3);
							}
						}
						else if (!element.pressed)
						{
							// Otherwise only an unpressed element takes a press of the saved
							// power.
							element.Press(power);
							CheckUnpressed();
						}
						
						GameObject particle = GetParticle(element);
						if (particle != null)
						{
							var newObj = (GameObject)Instantiate(particle, hit.point, Quaternion.LookRotation(hit.normal));
							newObj.transform.parent = transform; 
							Destroy (newObj, 3);
						}
					}
					else if (hit.collider.tag == "Asteroid")
					{
						// Tapping an asteroid removes it and fills the combo bar.
						Asteroid asteroid = hit.collider.GetComponent<Asteroid>();
						asteroid.Deinit();
						bar.SetFull();
                        AudioPlayer.instance.Play(AudioPlayer.SoundId.AsteroidTap);
					}
                }
            }
        }

		if (!touchHit)
			wasDragging = false;

		angularVelocity = Vector3.Lerp(angularVelocity, targetRotation, Time.deltaTime * slowdownFactor);


		cameraRoot.Rotate(angularVelocity * Time.deltaTime, Space.World);

		CountDown();
	}

	private void Rebuild()
    {
		// Counts the element shown at the end of this method.
		unpressed++;
		spawned = true;
        ball.isTimeRunning = true;
		ball.NextLevel();
		ball.ResetMaterials();
        ball.ResetOfftime();
		RebuildVisuals();
		DisplayLevel();
		ball.elements[Random.Range(0, ball.elements.Length)].Show();

		// Polls every 0.5 s after a 0.5 s delay, so the count also follows changes outside taps.
		InvokeRepeating("CheckUnpressed", 0.5f, 0.5f);
    }

	private void RebuildVisuals()
	{
		Handheld.Vibrate();
		// Integer Random.Range excludes the upper bound, so one of the four sounds is chosen with
		// equal chance.
		switch (Random.Range(0, 4))
		{
			case 0:
				AudioPlayer.instance.Play(AudioPlayer.SoundId.BallBuild1);
				break;
			case 1:
				AudioPlayer.instance.Play(AudioPlayer.SoundId.BallBuild2);
				break;
			case 2:
				AudioPlayer.instance.Play(AudioPlayer.SoundId.BallBuild3);
				break;
			case 3:
				AudioPlayer.instance.Play(AudioPlayer.SoundId.BallBuild4);
				break;
			default:
				break;
		}
	}

	void CountDown()
	{
		if (!scoreScreenShowed && countDownLeft > 0)
		{
			countDownLeft -= Time.deltaTime;
			// Label shows whole seconds, e.g. 4.6 s left shows 5.
			countDownLabel.text = Mathf.RoundToInt(countDownLeft).ToString();
			if (countDownLeft <= 0)
            {
                // Runs once; scoreScreenShowed then stops further counting.
                ball.DisplaySummaryScreen();
				scoreScreenShowed = true;
                countDownLabel.text = string.Empty;
            }
		}
	}

	public GameObject GetParticle(BallElement element)
	{
		return touchParticles;
	}

	public void CheckUnpressed()
    {
        unpressed = CountUnpressed();

        if (unpressed <= 0)
        {
            // Starts the countdown only if none is running and the summary is not yet shown.
            if (countDownLeft <= 0 && !scoreScreenShowed)
            {
				countDownLeft = countDown;
				AudioPlayer.instance.Play(AudioPlayer.SoundId.BallEndExplosion);
				AudioPlayer.instance.Play(AudioPlayer.SoundId.EndCountdown);
            }
			// Any zero or negative sum is shown as 0.
			unpressed = 0;
		}
		else
		{
			// Elements becoming unpressed again cancel a running countdown.
			countDownLeft = 0;
			countDownLabel.text = string.Empty;
		}

        DisplayUnpressed();
	}

	public void DisplayUnpressed()
	{
		if (leftLabel == null)
			return;
		leftLabel.text = unpressed.ToString();
	}

	private void DisplayLevel()
	{
		if (levelLabel == null)
			return;

		levelLabel.text = LevelConfig.GetLevelLabel(Ball.levelName);
	}

	private int CountUnpressed()
	{
        int count = 0;
        // Sums Count over the Ball on this same object, not the one found in Start.
        var ball = GetComponent<Ball>();
        foreach (BallElement e in ball.elements)
        {
            count += e.Count();
        }
        return count;
	}
}
