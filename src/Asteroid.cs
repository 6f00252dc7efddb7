/*
 * Flies the asteroid around the root ball on a wobbling orbit for a set time, then sends it off on
 * a wider path until it passes escapeZ, where it is parked and waits a random delay before flying
 * again. Awake parks it through Deinit. Start draws the delay again and takes the flight duration
 * from the ball's level config. Update either advances the flight or counts down to the next Init.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour 
{
	float progress = 0;
	public float duration = 5;
	public Transform root;
	public int rounds = 3;
	public float radius = 200;
	public float yAmplitude = 100;
	public float ySpeed = 2;
	public float rotateSpeed = 5;
	public float escapeZ = -100;
	public float escapeSide = 500;
	bool isMoving = false;
	public float minTimeToActivate = 30;
	public float maxTimeToActivate = 60;
	float timeToActivateLeft;
    Ball ball;
	
	void Awake()
	{
       ball = root.GetComponent<Ball>();
		Deinit();
	}

    void Start()
    {
        ResetTimeToActivate();
        duration = ball.config.asteroidDuration;
    }
	
	void ResetTimeToActivate()
	{
		timeToActivateLeft = Random.Range(ball.config.minTimeToSpawnAsteroid, ball.config.maxTimeToSpawnAsteroid);
	}
	
	void Update ()
	{
		if(isMoving)
		{
			progress+=Time.deltaTime;
			// Angle in radians: rounds full turns over duration, offset by the root's yaw. With
			// rounds 3 and duration 5, progress 2.5 gives 1.5 turns (3π) plus the yaw.
			float p = (progress * rounds / duration * 2 * Mathf.PI) + root.localEulerAngles.y * Mathf.PI / 180;
			if(progress < duration)
			{
				transform.position = root.position + new Vector3(Mathf.Sin(p) * radius, Mathf.Sin(Time.time * ySpeed) * yAmplitude, Mathf.Cos(p) * radius);
			}
			else
			{
				// Once duration has passed, the path's centre moves halfway toward escapeZ and its
				// z reach widens, so the orbit carries the asteroid back past the escape line.
				transform.position = (root.position + new Vector3(0, 0, escapeZ + radius)) * 0.5f + new Vector3(Mathf.Sin(p) * radius, Mathf.Sin(Time.time * ySpeed) * yAmplitude, Mathf.Cos(p) * (root.position.z + radius - escapeZ) * 0.5f);
			}
			transform.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);
			// Leaves 20 units of margin before escapeZ, so the reset happens just before the
			// asteroid reaches the parked position Deinit uses.
			if(transform.position.z < escapeZ + 20)
			{
				Deinit();
				AudioPlayer.instance.Play(AudioPlayer.SoundId.AsteroidEscape);
			}
		}
		else
		{
			timeToActivateLeft -= Time.deltaTime;
			if(timeToActivateLeft < 0)
			{
				Init();
			}
		}
	}
	
	[ContextMenu("Init")]
	public void Init()
	{
		isMoving = true;
		progress = 0;
		AudioPlayer.instance.Play(AudioPlayer.SoundId.AsteroidAppear);
	}
	
	public void Deinit()
	{
		isMoving = false;
		// Parked on the escape line until the next Init.
		transform.position = new Vector3(0, 0, escapeZ);
		ResetTimeToActivate();
	}
}
