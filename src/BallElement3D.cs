/*
 * Base of the shooter mode's tiles. Start finds the ball's Ball3D, takes the tile's centre from
 * the ball's once and gives the tile its first Reinit. The hooks below are what the ball and the
 * shots call; HexagonElement3D and PentagonElement3D override them.
 */
using UnityEngine;

public class BallElement3D : MonoBehaviour {

	public Transform ball;
	protected Ball3D ball3D;
	public BallElement3D[] neighbours;
	public Material pressedMaterial;
	public Material helpfulMaterial;
	public Material bonusMaterial;
	protected Vector3 startPos;

	void Start () {
		ball3D = ball.GetComponent<Ball3D>();
		startPos = renderer.bounds.center - ball.position;
		Reinit();
	}

	public virtual void Reinit () {
	}

	public virtual int GetNeighbourCount() {
		return 6;
	}

	public virtual int Count() {
		return 1;
	}

	public virtual void Move() {
	}

	// A killed tile has its collider off: it neither moves nor can be shot.
	public virtual bool CanMove() {
		return collider.enabled;
	}

	public virtual bool CanBeShot() {
		return collider.enabled;
	}

	public virtual void Shoot(int power) {
	}

	public virtual int Affect(int type) {
		return 0;
	}

	public virtual void RingChange(int wave, bool hide) {
	}

	public virtual int CountCombo(int type) {
		return 0;
	}
}
