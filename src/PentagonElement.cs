/*
 * A pentagon that is never pressed out or counted and acts as a timed power-up: helpful, bonus or
 * red. Activate picks red with the configured probability for 5 s, or bonus for 10 s; an expired
 * bonus turns red, and an expired red calls RedBomb, revealing three rings and turning helpful. A
 * press with nonzero power first clears nearby rocks, then a bonus hides the surrounding rings, a
 * helpful tile reveals them and a red one is defused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PentagonElement : BallElement {
		
	private const float moveSpeed = 10f;
	private const float activeTime = 5f;
	private const float bonusTime = 10f;
	private const int waveCount = 3;
	private const int waveCountSmall = 2;
	private const int waveCountRock = 5;
	private const int waveCountRockSmall = 2;
	private const float normalScale = 1f;
	private const float bonusScale = 1.25f;
	private const float rottenScale = 1.5f;
	private const float fixPositionBonus = 5f;
	private const float fixPositionRotten = 3f;
	bool bonus;
	public bool helpful = true;
	float activeTimeLeft, bonusTimeLeft;

	public GameObject blueParticle;
	public GameObject redParticle;
	public GameObject greenParticle;

	public override int GetNeighbourCount() {
		return 5;
	}

	public override bool CanBePressed() {
		return true;
	}

	public override int Count() {
		return 0;
	}

	public override void Show() {
		// Showing is passed to the first neighbour only.
		neighbours[0].Show();
	}

	public override int Affect (int type) {
		return 0;
	}

	[ContextMenu("Init")]
	public override void Init () {
		base.Init();
		transform.localScale = normalScale * Vector3.one;
	}

	private void SetScale (float scale, float fixPosition = 1f) {
		transform.localScale = scale * Vector3.one;
		// Shifts the tile with its enlargement; scale 1 gives zero, while bonus 1.25 with factor 5
		// gives -startPos * 0.2 * 5 * 0.25 = -startPos * 0.25.
		transform.localPosition = -startPos * (1 - 1/scale) * fixPosition * (scale - 1);
	}

	protected override void Update () {
		if (pressed && progress < 1) {
			// At speed 10 the press animation takes about 0.1 s.
			progress += Time.deltaTime * moveSpeed;
			transform.localPosition = Vector3.Lerp(Vector3.zero, diffPos, progress);
		} else if (!pressed && progress > 0) {
			progress -= Time.deltaTime * moveSpeed;
			transform.localPosition = Vector3.Lerp(Vector3.zero, diffPos, progress);
		}
		if (showTimeLeft > 0) {
			showTimeLeft -= Time.deltaTime;
			if (showTimeLeft <= 0) {
				foreach (BallElement el in neighbours) {
					el.Show();
				}
			}
		}
		if (activeTimeLeft > 0) {
			activeTimeLeft -= Time.deltaTime;
			if (activeTimeLeft <= 0) {
				RedBomb();
			}
		}
		if (bonusTimeLeft > 0) {
			bonusTimeLeft -= Time.deltaTime;
			if (bonusTimeLeft <= 0) {
				SetBonus(false);
				SetHelpful(false);
				AudioPlayer.instance.Play(AudioPlayer.SoundId.PentRedAppear);
				activeTimeLeft = activeTime;
			}
		}
	}

	[ContextMenu("SetHelpful")]
	public void SetHelpful(bool _helpful = true) {
		helpful = _helpful;
		renderer.material = helpful ? helpfulMaterial : pressedMaterial;
		if (ball.config.size == LevelConfig.BallSize.Big) {
			SetScale(_helpful ? normalScale : rottenScale, _helpful ? 1f : fixPositionRotten);
		}
	}
	
	[ContextMenu("SetBonus")]
	public void SetBonus(bool _bonus = true) {
		bonus = _bonus;
		renderer.material = bonus ? bonusMaterial : helpfulMaterial;
		if (ball.config.size == LevelConfig.BallSize.Big) {
			SetScale(bonus ? bonusScale : normalScale, bonus ? fixPositionBonus : 1f);
		}

		if( bonus )
			AudioPlayer.instance.Play(AudioPlayer.SoundId.PentYellowAppear);
	}

	public override void Press (int power) {
		// Power 0 presses, as hexagons send to random neighbours, are ignored.
		if (power == 0) return;
		KillRocks();
		if (bonus) {
			BonusHit();
		} else if (helpful) {
			PenaltyHit();
		} else {
			RedTurnOff();
		}
		ball.AddHitCount();
	}

	public void RedBomb() {
		foreach(BallElement el in neighbours) {
			// Wave 3 on each neighbour reveals tiles out to three rings, each hop passing one
			// less.
			el.RingChange(waveCount, false);
		}
		SetHelpful();
		AudioPlayer.instance.Stop(AudioPlayer.SoundId.PentRedAppear);
		AudioPlayer.instance.Play(AudioPlayer.SoundId.PentBlueTap);
	}

	public void PenaltyHit() {
		List<BallElement> els = GetElementsInRings(GetWaveCount());
		foreach(BallElement el in els) {
			// A one-step wave per listed element changes just the tiles in the rings.
			el.RingChange(1, false);
		}
		AudioPlayer.instance.Play(AudioPlayer.SoundId.PentBlueTap);
		SpawnParticle( blueParticle );
	}

	public void RedTurnOff() {
		SetHelpful();
		activeTimeLeft = 0;
		AudioPlayer.instance.Stop(AudioPlayer.SoundId.PentRedAppear);
		AudioPlayer.instance.Play(AudioPlayer.SoundId.PentRedTap);
		SpawnParticle( redParticle );
	}

	public void BonusHit() {
		List<BallElement> els = GetElementsInRings(GetWaveCount());
		foreach(BallElement el in els) {
			el.RingChange(1, true);
		}
		AudioPlayer.instance.Play(AudioPlayer.SoundId.PentYellowTap);
		SetBonus(false);
		activeTimeLeft = 0;
		bonusTimeLeft = 0;
		SpawnParticle( greenParticle );
	}

	public void KillRocks() {
		List<BallElement> els = GetElementsInRings( GetWaveRockCount() );
		foreach( BallElement el in els ) {
			HexagonElement hex = el as HexagonElement;
			// Pressing a rock without triggering neighbours clears its flag and plays its destroy
			// effect.
			if( hex != null && hex.isRock )
				hex.SetPressed( false, false, false );
		}
	}

	public void Activate () {
		if (UnityEngine.Random.value < ball.config.redPentagonProbability) {	// Red
			SetHelpful(false);
			AudioPlayer.instance.Play(AudioPlayer.SoundId.PentRedAppear);
			activeTimeLeft = activeTime;
		} else {	// Bonus
			SetBonus(true);
			bonusTimeLeft = bonusTime;
		}
	}

	int GetWaveCount() {
		// ballType 0 uses 3 effect rings and 5 rock rings; any other uses 2 of each.
		return ball.ballType == 0 ? waveCount : waveCountSmall;
	}

	int GetWaveRockCount() {
		return ball.ballType == 0 ? waveCountRock : waveCountRockSmall;
	}

}
