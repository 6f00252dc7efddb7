/*
 * Spins the boss by mouse or touch drag with inertia, and turns a short press into a raycast
 * forwarded to BossBall.ReceiveTouch.
 */
using UnityEngine;

public class RotateBossByDrag : MonoBehaviour
{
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

    private BossBall ball;

    private bool touchInput = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

    private Vector3 lastMousePosition;
    private bool wasDragging;

    public GameObject touchParticles;

    void Start()
    {
        // Starts with a random spin of startSpeed in any direction.
        angularVelocity = Random.onUnitSphere * startSpeed;
        layer = LayerMask.GetMask(new[] { "BallElement", "UI" });
        ball = GetComponent<BossBall>();
    }

    void Update()
    {
        // Touch on mobile platforms, mouse elsewhere; drag accumulates only while held and resets
        // on release.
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
            // Drag per second is scaled by dragFactor and divided by screen dpi, using 2000 when
            // dpi is reported as 0.
            dragVelocity = drag / timeDragging * dragFactor / (Screen.dpi == 0 ? 2000f : Screen.dpi);
            // Only the drag direction sets the axis, yaw by minus x and pitch by y, at most one
            // degree each; Euler angles are wrapped into -180..180, e.g. 359.5 becomes -0.5.
            rotation = ((Quaternion.Euler(0, -dragVelocity.normalized.x, 0) * Quaternion.Euler(dragVelocity.normalized.y, 0, 0)).eulerAngles);
            if (rotation.x > 180)
                rotation.x -= 360;
            if (rotation.y > 180)
                rotation.y -= 360;
            if (rotation.z > 180)
                rotation.z -= 360;
            dragSpeed = dragVelocity.magnitude;
            transform.Rotate(rotation * Time.deltaTime * dragSpeed, Space.World);
            angularVelocity = rotation * dragSpeed;
            // After release the spin eases toward dragAfterFactor times the last drag spin instead
            // of stopping.
            targetRotation = angularVelocity * dragAfterFactor;
        }
        else if (touchInput ? touchHit : (Input.GetMouseButtonUp(0) && !wasDragging))
        {
            // A tap is a touch that ends before minTimeToDrag, or a mouse release with no drag
            // during the press.
            if (touchInput ? Input.touches[0].phase == TouchPhase.Ended : Input.GetMouseButtonUp(0))
            {
                RaycastHit hit;
                if (touchInput ?
                    Physics.Raycast(Camera.main.ScreenPointToRay(Input.touches[0].position), out hit, Mathf.Infinity, layer) :
                    Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, layer))
                {
                    ball.ReceiveTouch(hit);
                }
            }
        }

        // Cleared after the tap check, so the release frame that ends a drag is not read as a tap.
        if (!touchHit)
            wasDragging = false;

        // Eases angularVelocity toward targetRotation at slowdownFactor per second.
        angularVelocity = Vector3.Lerp(angularVelocity, targetRotation, Time.deltaTime * slowdownFactor);
        transform.Rotate(angularVelocity * Time.deltaTime, Space.World);
    }
}
