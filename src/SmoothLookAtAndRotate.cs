using UnityEngine;

public class SmoothLookAtAndRotate : MonoBehaviour {
    public Transform target;
    public float axisRotation;
    public Vector3 axis;
    public float rotateSpeed = 1;

    float angle = 0;

    void Update()
    {
        // Spin angle grows by axisRotation degrees per second.
        angle += Time.deltaTime * axisRotation;
        // The axis spin is applied on top of the away-from-target rotation, and the result is
        // eased toward as in a plain smooth look.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(angle, axis) * Quaternion.LookRotation(transform.position - target.position), Time.deltaTime * rotateSpeed);
    }
}
