/*
 * A simpler pentagon for the 3D mode. Activate always turns it red for 10 s; left unshot, it sends
 * a three-ring reveal wave through its neighbours and turns helpful. Shooting a bonus hides three
 * rings, a helpful one reveals them, and a red one is defused, cancelling its timer.
 */
using UnityEngine;

public class PentagonElement3D : BallElement3D {

	private const float activeTime = 10f;
	private const float bonusTime = 10f;
	private const int waveCount = 3;

	bool bonus;
	public bool helpful = true;
	float activeTimeLeft, bonusTimeLeft;

	public override int GetNeighbourCount() {
		return 5;
	}

	public override int Count() {
		return 0;
	}

	public override int Affect (int type) {
		return 0;
	}
	
	private void Update () {
		if (activeTimeLeft > 0) {
			activeTimeLeft -= Time.deltaTime;
			if (activeTimeLeft <= 0) {
				foreach (BallElement3D el in neighbours) {
					// Null neighbours are skipped through Unity's object truth test.
					if (el) el.RingChange(waveCount, false);
				}
				SetHelpful(true);
				AudioPlayer.instance.Stop(AudioPlayer.SoundId.PentRedAppear);
				AudioPlayer.instance.Play(AudioPlayer.SoundId.PentBlueTap);
			}
		}
		if (bonusTimeLeft > 0) {
			bonusTimeLeft -= Time.deltaTime;
			if (bonusTimeLeft <= 0) {
				SetBonus(false);
			}
		}
	}

	public void SetHelpful(bool _helpful) {
		helpful = _helpful;
		// A red pentagon reuses pressedMaterial.
		renderer.material = helpful ? helpfulMaterial : pressedMaterial;
	}
	
	public void SetBonus(bool _bonus) {
		bonus = _bonus;
		renderer.material = bonus ? bonusMaterial : helpfulMaterial;
	}

	[ContextMenu("Shoot")]
	public override void Shoot(int power) {
		if (bonus) {
			foreach(BallElement3D el in neighbours) {
				if (el) el.RingChange(waveCount, true);
			}
			AudioPlayer.instance.Play(AudioPlayer.SoundId.PentYellowTap);
			SetBonus(false);
		} else if (helpful) {
			foreach(BallElement3D el in neighbours) {
				if (el) el.RingChange(waveCount, false);
			}
			AudioPlayer.instance.Play(AudioPlayer.SoundId.PentBlueTap);
		} else {
			SetHelpful(true);
			activeTimeLeft = 0;
			AudioPlayer.instance.Stop(AudioPlayer.SoundId.PentRedAppear);
			AudioPlayer.instance.Play(AudioPlayer.SoundId.PentRedTap);
		}
	}

	public void Activate () {
			SetHelpful(false);
			AudioPlayer.instance.Play(AudioPlayer.SoundId.PentRedAppear);
			activeTimeLeft = activeTime;
	}
}
