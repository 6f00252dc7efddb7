/*
 * Pinch zoom: moves the main camera along z by this frame's change in spacing between the first
 * two touches, clamped to the distance limits.
 */
using UnityEngine;

// pinch zoom of the camera
public class Zoom : MonoBehaviour {
    public float zoomFactor = 1.0f;
    public float maxDistance = 300.0f;
    public float minDistance = -100.0f;

    private float lastDistance;
    private float deltaDistance;

    void Update () {
        if (Input.touchCount >= 2) {
            float currentDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

            // Skip frames where a finger just landed, since lastDistance would be stale.
            if (Input.touches[0].phase != TouchPhase.Began && Input.touches[1].phase != TouchPhase.Began) {
                deltaDistance = (currentDistance - lastDistance);

                float localZ = Camera.main.transform.localPosition.z;
                // E.g. z 50, fingers 20 pixels further apart, factor 1: target 70.
                float nextZ = Mathf.Clamp(localZ + (deltaDistance * zoomFactor), minDistance, maxDistance);

                Camera.main.transform.Translate(0, 0, nextZ - localZ);
            }

            lastDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
        }
    }
}
