/*
 * Fires from the "head" transform on each tap or click at the ball element straight ahead, and
 * nudges a random movable element every timeToPush seconds.
 */
using UnityEngine;

public class ShootableBall : MonoBehaviour
{
    public float timeToPush = 1f;

	public int power = 1;

    private LayerMask layer;
    private float timeToPushLeft;
    private Ball3D ball;

	private Transform head;

	public GameObject touchParticles;

    void Awake()
    {
        layer = LayerMask.GetMask(new[] { "BallElement" });
        ball = GetComponent<Ball3D>();
        timeToPushLeft = timeToPush;
		head = GameObject.Find("head").transform;
		power = PlayerPrefs.GetInt("Power", 1);
    }

    void Update()
    {
        // The && pair binds first, so this is a new touch or a mouse press.
        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began || Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            // The ray follows the head's forward direction, not the screen point touched.
            if (Physics.Raycast(head.position, head.forward, out hit, Mathf.Infinity, layer))
            {
                var element = hit.collider.GetComponent<BallElement3D>();
				element.Shoot(power);

				if (touchParticles != null)
				{
					GameObject particleInst = (GameObject)Instantiate(touchParticles, hit.point, Quaternion.identity);
					Destroy(particleInst, 3f);
				}
            }
        }

        // The timer restarts at timeToPush after each push, so a value of zero or less stops
        // pushes after the first check.
        if (timeToPushLeft > 0)
        {
            timeToPushLeft -= Time.deltaTime;
            if (timeToPushLeft <= 0)
            {
                this.MoveRandom();
                timeToPushLeft = timeToPush;
            }
        }
    }

    void MoveRandom()
    {
        int i = Random.Range(0, ball.elements.Length);
        // Scans circularly from the element after a random start and moves the first movable one,
        // e.g. 4 elements starting at 2 check 3, 0, 1, then 2 last.
        for (int ii = (i + 1) % ball.elements.Length; i != ii; ii = (ii + 1) % ball.elements.Length)
        {
            if (ball.elements[ii].CanMove())
            {
                ball.elements[ii].Move();
                return;
            }
        }
        if (ball.elements[i].CanMove()) ball.elements[i].Move();
    }
}
