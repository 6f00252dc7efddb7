using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{
	public Transform target;
	public float rotateSpeed = 1;

	void Update() {
		// Eases toward facing away from the target, by deltaTime times rotateSpeed of the gap each
		// frame.
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(transform.position - target.position), Time.deltaTime * rotateSpeed);
	}
}
