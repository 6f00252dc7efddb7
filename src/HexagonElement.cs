/*
 * A hexagonal tile on the ball, pressed in one of two modes chosen by ball.config.gameplay. In
 * Instant mode a press counts the connected same-type group with CountCombo, presses the tile, and
 * Affect presses matching neighbours, each spreading again after a delay in Update. In Detonation
 * mode the first press makes a detonator and a second one presses a share of the flood-filled
 * group. Every press calls TriggerAlone on neighbours, which turns a surrounded tile into a rock
 * unless CalculateAlonePath finds a pressed route whose far end can take its type.
 */
using UnityEngine;
using System.Collections.Generic;

public class HexagonElement : BallElement {

	/// <summary>
	/// Seconds between a tile being pressed by Affect and it calling Spread, so a combo ripples
	/// outward one neighbour ring at a time.
	/// </summary>
	private const float spreadDelay = 0.2f;
	private const float ringDelay = 0.2f;
	/// <summary>
	/// Fractions of the press animation per second: 1.5 gives a press of about 0.67 s, 2 gives an
	/// unpress of 0.5 s.
	/// </summary>
	private const float pressSpeed = 1.5f;
	private const float unpressedSpeed = 2f;

	/// <summary>
	/// Cap on tiles CalculateAlonePath may close; past 32 it returns null, which turns the tile
	/// into a rock.
	/// </summary>
	private const int maxClosedSet = 32;

	public int type;
	private float spreadDelayLeft;
	private float ringDelayLeft;
	private int wave;
	private bool hide = true;
	/// <summary>
	/// counted stops CountCombo visiting a tile twice and is cleared only by Randomize and SetType;
	/// countToScore is cleared by any revealing RingChange and never set back here, so such tiles
	/// add 0 to combos.
	/// </summary>
	private bool counted, countToScore = true;

	/// <summary>
	/// Route of pressed tiles found by CalculateAlonePath, acted on by CheckAlonePath and dropped
	/// by Show.
	/// </summary>
	List<HexagonElement> alonePath;

	public Material rockMaterial;
	public bool isRock;
	public GameObject rockParticle;
	public GameObject rockDestroyParticle;
	private GameObject rockParticleTemp;

	public GameObject detonatorParticle;
	private GameObject detonatorParticleTemp;

	bool isOneScale = true;

	[ContextMenu("Init")]
	public override void Init() {
		base.Init();
		renderer.material = pressedMaterial;
		pressed = true;
		if (!isOnPosition) {
			transform.localPosition = diffPos;
			isOnPosition = true;
		}
		isRock = false;
		if( rockParticleTemp )
			Destroy( rockParticleTemp );
	}

	public override void Randomize() {
		// The int overload of Random.Range excludes the upper bound, so type always indexes
		// materialsForLevel; pressed is left as it was.
		type = Random.Range(0, ball.materialsForLevel.Length);
		renderer.material = ball.materialsForLevel[type];
		counted = false;
		isRock = false;
		if( rockParticleTemp )
			Destroy( rockParticleTemp );
	}

	public void SetType(int _type) {
		// Unlike Randomize this also unpresses the tile; CheckAlonePath uses it to hand this
		// tile's type to the end of a route.
		type = _type;
		renderer.material = ball.materialsForLevel[type];
		pressed = false;
		counted = false;
		isRock = false;
		if( rockParticleTemp )
			Destroy( rockParticleTemp );
	}

	public override void SetPressed(bool canTriggerRocks = true, bool isFromSameType = false, bool spawnParticles = false) {
		base.SetPressed();
		if( rockParticleTemp )
			Destroy( rockParticleTemp );
		// Pressing a rock is how it is cleared: its destroy effect plays and the flag drops.
		if( isRock )
			SpawnParticle( rockDestroyParticle );
		isRock = false;
		// Each hex neighbour is offered to TriggerAlone now that this tile is pressed; with
		// isFromSameType, neighbours of this type are skipped.
		if (canTriggerRocks) {
			foreach (BallElement el in neighbours) {
				HexagonElement hex = el as HexagonElement;
				if (hex == null) continue;
				if (isFromSameType && hex.type == type) continue;
				hex.TriggerAlone();
			}
		}
		if( spawnParticles && ball.comboParticle != null ) {
			Vector3 pos = renderer.bounds.center;
			// The effect faces outward from the ball centre, follows the tile and is destroyed
			// after 2 s.
			GameObject particle = (GameObject)Instantiate( ball.comboParticle, pos, Quaternion.LookRotation( pos - ball.transform.position ) );
			particle.transform.parent = this.transform;
			Destroy( particle, 2f );
		}
	}

	public void Detonate() {
		float detonation = ball.GetDetonation();
		List<HexagonElement> hexes = GetFillHexes();
		// GetFillHexes lists tiles nearest first, so the nearest share is pressed: detonation 0.3
		// over 7 tiles gives ceil(2.1) = 3, this tile and two closest matches.
		int count = Mathf.CeilToInt(detonation * hexes.Count);
		for(int i = 0; i < count; i++) {
			hexes[i].SetPressed( true, true, true );
		}
		ball.ComboParticle(count);
		ball.ApplyCombo(count);
	}

	/// <summary>
	/// Breadth-first flood fill over pressable neighbours of this tile's type; the start tile is
	/// listed first whether or not it can be pressed.
	/// </summary>
	List<HexagonElement> GetFillHexes() {
		List<HexagonElement> result = new List<HexagonElement>();
		List<HexagonElement> open = new List<HexagonElement>();
		open.Add( this );
		while( open.Count > 0 ) {
			HexagonElement h = open[0];
			result.Add( h );
			open.Remove( h );
			foreach( BallElement el in h.neighbours ) {
				HexagonElement nh = el as HexagonElement;
				if( nh == null || !nh.CanBePressed() )
					continue;
				if( result.Contains( nh ) || open.Contains( nh ) )
					continue;
				if( nh.type != type )
					continue;
				open.Add( nh );
			}
		}
		return result;
	}

	[ContextMenu("Press")]
	public override void Press(int power = 1) {

		if (isRock) {
			AudioPlayer.instance.Play(AudioPlayer.SoundId.StoneTap);
		}

		switch( ball.config.gameplay ) {
		case Ball.GamePlayType.Instant:
			PressInstantVersion( power );
			break;
		case Ball.GamePlayType.Detonation:
			PressDetonationVersion( power );
			break;
		}

	}

	void PressDetonationVersion(int power) {
		// A second press on the current detonator fires the stored source; any other press makes
		// this tile the new source.
		if( ball.detonator == this )
			ball.detonationSource.Detonate();
		else {
			ball.SetDetonator();
			ball.detonationSource = this;
			ball.ComboParticle(1);
		}
	}

	void PressInstantVersion(int power) {
		if( !CanBePressed() )
			return;

		// CountCombo must run before SetPressed, since it returns 0 for pressed tiles.
		int combo = CountCombo(type);
		ball.ComboParticle(combo);
		ball.ApplyCombo(combo);
		SetPressed( true, true, true );
		Spread();

		// Only the direct press counts as a hit; the neighbour presses below use power 0, so they
		// neither count nor cascade.
		if (power > 0) {
			ball.AddHitCount();
		}

		power--;
		// Only an original power of 3 or more reaches here. Each neighbour is picked with
		// probability still-needed over still-left, so power 4 picks about 3, the first with
		// chance 3/6 on six neighbours.
		if (power > 1) {
			for (int j = 0, i = 0; i < neighbours.Length && j < power; i++) {
				float prob = (float)(power - j) / (neighbours.Length - i);
				if (prob > Random.value) {
					neighbours[i].Press(0);
					j++;
				}
			}
		}

	}

	/// <summary>
	/// Returns 0 in every case, so Spread's sum carries no count.
	/// </summary>
	public override int Affect(int _type) {
		if (type != _type) return 0;
		if (pressed) return 0;
		if (isRock) return 0;
		SetPressed(true,false,true);
		RotateByDrag rotate = Object.FindObjectOfType<RotateByDrag>();
		rotate.unpressed--;
		rotate.DisplayUnpressed();
		spreadDelayLeft = spreadDelay;
		return 0;
	}

	private int Spread () {
		int val = 0;
		foreach (BallElement el in neighbours) {
			val += el.Affect(type);
		}
		return val;
	}

	protected override void Update () {
		// progress runs 0 to 1 while pressing and back while unpressing, lerping between zero and
		// diffPos; the pressed material appears after the first 5%.
		if (pressed && progress < 1) {
			progress += Time.deltaTime * pressSpeed;
			transform.localPosition = Vector3.Lerp(Vector3.zero, diffPos, progress);
			if (progress > 0.05f)
				renderer.material = pressedMaterial;
			if( !this.isOneScale ) {
				transform.localScale = Vector3.one;
				isOneScale = true;
			}
		} else if (!pressed && progress > 0) {
			progress -= Time.deltaTime * unpressedSpeed;
			transform.localPosition = Vector3.Lerp(Vector3.zero, diffPos, progress);
			if( !this.isOneScale ) {
				transform.localScale = Vector3.one;
				isOneScale = true;
			}
		}
		// Once fully pressed the tile sits at zero and shrinks to 1 - dist, written once thanks to
		// isOneScale.
		if (pressed && progress >= 1 && this.isOneScale ) {
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one * ( 1 - dist );
			isOneScale = false;
		}
		// A pending alone route is acted on only after the tile has fully unpressed.
		if (!pressed && progress <= 0) {
			CheckAlonePath();
		}
		if (showTimeLeft > 0) {
			showTimeLeft -= Time.deltaTime;
			if (showTimeLeft <= 0) {
				foreach (BallElement el in neighbours) {
					el.Show();
				}
			}
		}
		if (spreadDelayLeft > 0) {
			spreadDelayLeft -= Time.deltaTime;
			if (spreadDelayLeft <= 0) {
				Spread();
			}
		}
		if (ringDelayLeft > 0) {
			ringDelayLeft -= Time.deltaTime;
			// Each hop passes wave - 1 and RingChange ignores 0, so a wave of 3 reaches three
			// rings.
			if (ringDelayLeft <= 0) {
				foreach (BallElement el in neighbours) {
					el.RingChange(wave - 1, hide);
				}
			}
		}
	}

	private void CheckAlonePath() {
		// Presses this tile and hands its type to the route's last tile. If that tile came
		// unpressed meanwhile the route is recomputed; with none the tile becomes a rock and stays
		// unpressed, without SetStone's sound or effect.
		if (alonePath == null || alonePath.Count == 0) return;
		SetPressed();
		HexagonElement last = alonePath[alonePath.Count-1];
		if (!last.pressed) {
			alonePath = CalculateAlonePath();
			if (alonePath == null || alonePath.Count == 0) {
				isRock = true;
				pressed = false;
				renderer.material = rockMaterial;
				ball.GetComponent<RotateByDrag>().CheckUnpressed();
			} else {
				SetPressed();
				HexagonElement back = alonePath[alonePath.Count-1];
				alonePath.Remove(back);
				back.SetType(type);
				alonePath = null;
			}
		} else {
			alonePath.Remove(last);
			last.SetType(type);
			alonePath = null;
		}
	}

	public override void RingChange(int _wave, bool _hide) {
		if (_wave == 0) return;
		// A tile already in the requested state stops the wave instead of passing it back.
		if (this.pressed == _hide) return;
		hide = _hide;
		wave = _wave;
		pressed = hide;
		countToScore &= _hide;
		if (!pressed) {
			Randomize();
		}
		else {
			SetPressed();
		}
		ringDelayLeft = ringDelay;
	}

	public override int CountCombo(int _type) {
		if (counted || pressed) return 0;
		if (type != _type) return 0;
		if (isRock) return 0;
		// Depth-first count of connected unpressed, non-rock tiles of _type: three in a row,
		// pressed at one end, give 3, less any with countToScore cleared.
		int count = countToScore ? 1 : 0;
		counted = true;
		foreach (BallElement el in neighbours) {
			count += el.CountCombo(_type);
		}
		return count;
	}

	/// <summary>
	/// Skips nulls, and pentagons when hexOnly; true when every remaining neighbour is pressed,
	/// including when none remain.
	/// </summary>
	public bool IsAlone (bool hexOnly) {
		foreach (BallElement el in neighbours) {
			if ( el == null || hexOnly && el is PentagonElement )
				continue;
			if (!el.pressed)
				return false;
		}
		return true;
	}

	public bool IsAloneExcept (bool hexOnly, BallElement el) {
		foreach (BallElement neighbour in neighbours) {
			if ( hexOnly && neighbour is PentagonElement)
				continue;
			if (!neighbour.pressed && el != neighbour)
				return false;
		}
		return true;
	}
	
	public void TriggerAlone () {
		// No check while a spread or ring timer is pending. A found route waits in alonePath for
		// CheckAlonePath; only a failed search makes a stone.
		if (spreadDelayLeft > 0 || ringDelayLeft > 0) return;
		if (!pressed && !isRock && IsAlone(true)) {
			alonePath = CalculateAlonePath();
			if (alonePath == null) {
				SetStone();
			}
		}
	}

	public void SetStone () {
		isRock = true;
		renderer.material = rockMaterial;
		ball.GetComponent<RotateByDrag>().CheckUnpressed();
		AudioPlayer.instance.Play(AudioPlayer.SoundId.StoneAppear);
		if( rockParticle ) {
			if( rockParticleTemp )
				Destroy( rockParticleTemp );
			Vector3 pos = renderer.bounds.center;
			rockParticleTemp = (GameObject)Instantiate( rockParticle, pos, Quaternion.LookRotation( pos - ball.transform.position ) );
			rockParticleTemp.transform.parent = this.transform;
		}
	}

	public bool HasNeighbourOfType (int type, BallElement except = null) {
		foreach (BallElement neighbour in neighbours) {
			// The type parameter hides the field; except lets CalculateAlonePath ignore the tile
			// that started the search.
			if (except == neighbour) continue;
			HexagonElement hex = neighbour as HexagonElement;
			if (hex == null) continue;
			if (!hex.pressed && hex.type == type) return true;
		}
		return false;
	}

	/// <summary>
	/// Breadth-first search through pressed, non-rock hex tiles from this one, ending at the first
	/// other tile touching an unpressed tile of this type besides this one. The route, rebuilt
	/// backward through cameFrom, runs from this tile's neighbour to that tile; null when the
	/// region or the 32-tile cap is exhausted.
	/// </summary>
	List<HexagonElement> CalculateAlonePath() {
		List<HexagonElement> closed = new List<HexagonElement>();
		List<HexagonElement> open = new List<HexagonElement>();
		Dictionary<HexagonElement, HexagonElement> cameFrom = new Dictionary<HexagonElement, HexagonElement>();
		open.Add( this );
		while( open.Count > 0 && closed.Count < maxClosedSet ) {
			HexagonElement x = open[0];
			if( x != this && x.HasNeighbourOfType( type, this ) ) {
				List<HexagonElement> p = new List<HexagonElement>();
				while( x != null && x != this ) {
					p.Insert( 0, x );
					try {
						x = cameFrom[x];
					} catch (System.Collections.Generic.KeyNotFoundException) {
						x = null;
					}
				}
				return p;
			}
			closed.Add( x );
			open.Remove( x );
			foreach(BallElement el in x.neighbours) {
				HexagonElement nh = el as HexagonElement;
				if( nh == null )
					continue;
				if( !nh.pressed )
					continue;
				if( nh.isRock )
					continue;
				if( closed.Contains( nh ) || open.Contains( nh ) )
					continue;
				cameFrom[nh] = x;
				open.Add( nh );
			}
		}
		return null;
	}

	public override void Smash(int levels) {
		base.Smash(levels);
	}

	public override int Count() {
		return ( pressed || isRock ) ? 0 : 1;
	}

	public override bool CanBePressed() {
		return base.CanBePressed() && !isRock;
	}

	public override void Show() {
		base.Show();
		alonePath = null;
	}

	public void SetDetonator() {
		// Replaces any existing detonator effect so only one stays attached.
		if( detonatorParticleTemp )
			Destroy( detonatorParticleTemp );
		if( detonatorParticle ) {
			Vector3 pos = renderer.bounds.center;
			detonatorParticleTemp = (GameObject)Instantiate( detonatorParticle, pos, Quaternion.LookRotation( pos - ball.transform.position ) );
			detonatorParticleTemp.transform.parent = this.transform;
		}

	}

	public void TurnOffDetonator() {
		if( detonatorParticleTemp )
			Destroy( detonatorParticleTemp );
	}

}
