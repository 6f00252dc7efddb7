/*
 * A hexagon for the 3D mode that can creep across the ball, be shot, and be hidden or respawned by
 * ring waves. Shooting counts the same-type group only to pick a sound, then Affect arms a 0.1 s
 * destroy timer; when it fires in FixedUpdate the tile affects its neighbours and is killed, so
 * destruction spreads through the group. Randomize adds to and Kill removes from ball3D's
 * unpressed counter.
 */
using UnityEngine;

public class HexagonElement3D : BallElement3D {

	private const float moveSpeed = 0.02f;
	private const float destroyTime = 0.1f;
	private const float distanceToKill = 0.2f;
	private const float distanceToWarning = 0.5f;
	private const float ringDelay = 0.2f;

	public int type;
	private Material normal;
	private bool isMoving;
	public Material alertMaterial;
	float alertTime;
	
	float destroyTimeLeft;
	float ringDelayLeft;
	int wave;
	bool warning;
	bool hide = true;
	bool counted;
	private float distance = 1;

	public override void Reinit () {
		base.Reinit();
		Randomize();
	}

	public void Randomize() {
		type = Random.Range(0, ball3D.materialsForLevel.Length);
		normal = ball3D.materialsForLevel[type];
		ball3D.AddUnpressed();
		renderer.material = normal;
		distance = 1;
		transform.position = ball.position;
		collider.enabled = true;
		renderer.enabled = true;
		destroyTimeLeft = 0;
		counted = false;
	}

	public override void Move() {
		isMoving = true;
		// A material copy per tile lets Update animate _Factor on this tile alone, keeping its
		// type's texture.
		renderer.material = new Material(alertMaterial);
		renderer.material.SetTexture("_MainTex", normal.GetTexture("_MainTex"));
		alertTime = Time.time + 1.5f * Mathf.PI;
	}

	private void FixedUpdate() {
		if (isMoving) {
			// At 0.02 per second distance passes 0.5 after 25 s, raising the warning once, and
			// reaches 0.2 after 40 s, where the tile is killed; the lerp moves it from
			// ball.position toward -startPos.
			distance -= moveSpeed * Time.fixedDeltaTime;
			if (!warning && distance < distanceToWarning) {
				warning = true;
				ball3D.AddWarning();
			}
			if (distance <= distanceToKill) {
				Kill();
			} else {
				transform.position = Vector3.Lerp(-startPos, ball.position, distance);
			}
		}
		if (destroyTimeLeft > 0) {
			destroyTimeLeft -= Time.fixedDeltaTime;
			if (destroyTimeLeft <= 0) {
				foreach (BallElement3D el in neighbours) {
					if (el) el.Affect(type);
				}
				Kill();
			}
		}
		if (ringDelayLeft > 0) {
			ringDelayLeft -= Time.fixedDeltaTime;
			if (ringDelayLeft <= 0) {
				foreach (BallElement3D el in neighbours) {
					if (el) el.RingChange(wave - 1, hide);
				}
			}
		}
	}

	private void Update() {
		if (isMoving) {
			renderer.material.SetFloat("_Factor", Mathf.Sin((Time.time - alertTime)* Mathf.PI) / 2 + 0.5f);
			Debug.DrawLine(startPos , ball.position);
		}
	}

	[ContextMenu("Shoot")]
	public override void Shoot(int power) {

		base.Shoot(power);

		int combo = CountCombo(type);

		// combo only selects a sound, growing at 10, 25 and 100.
		if (combo >= 100) {
			AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex4Combo);
		} else if (combo >= 25) {
			AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex3Combo);
		} else if (combo >= 10) {
			AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex2Combo);
		}

		Affect(type);

		power--;
		// Same neighbour sampling as HexagonElement: an original power of 3 or more shoots about
		// power - 1 random neighbours at power 0.
		if (power > 1) {
			for (int j = 0, i = 0; i < neighbours.Length && j < power; i++) {
				float prob = (float)(power - j) / (neighbours.Length - i);
				if (prob > Random.value) {
					neighbours[i].Shoot(0);
					j++;
				}
			}
		}
	}

	public override int Affect(int _type) {
		if (_type != type) return 0;
		if (!CanBeShot()) return 0;
		destroyTimeLeft = destroyTime;
		return 0;
	}

	public override void RingChange(int _wave, bool _hide) {
		if (_wave == 0) return;
		hide = _hide;
		wave = _wave;

		if (hide) {
			// Hiding kills only visible tiles; revealing respawns only tiles that are hidden and
			// not moving.
			if (CanBeShot()) Kill();
		} else if (!isMoving && !collider.enabled) {
			Randomize();
		}
		ringDelayLeft = ringDelay;
	}

	public override int CountCombo(int _type) {
		// counted is reset only by Randomize, so a tile is counted once per life.
		if (counted || !collider.enabled) return 0;
		if (type != _type) return 0;
		int count = 1;
		counted = true;
		foreach (BallElement3D el in neighbours) {
			if (el) count += el.CountCombo(_type);
		}
		return count;
	}

	private void Kill() {
		collider.enabled = false;
		renderer.enabled = false;
		isMoving = false;
		destroyTimeLeft = 0;
		ringDelayLeft = 0;
		distance = 1;
		if (warning) {
			warning = false;
			ball3D.RemoveWarning();
		}
		ball3D.RemoveUnpressed();
	}

	public override bool CanMove() {
		return base.CanMove() && !isMoving;
	}

	public override bool CanBeShot() {
		return collider.enabled;
	}
}
