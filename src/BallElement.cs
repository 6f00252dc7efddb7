/*
 * Base behaviour for a tile on the ball. It records where the tile sits relative to the ball
 * centre, shrinks while pressed and regrows after release, finds neighbours by direction, and
 * gathers rings of tiles for Smash. Subclasses override the press, count and combo hooks. Init
 * must run before SetNeighbours, because the neighbour search compares the diffPosNormalized
 * values Init computes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallElement : MonoBehaviour 
{
	
	const float distance = 0.5f;
	protected Vector3 startPos = Vector3.zero;
	Vector3 endPos;
	protected Vector3 diffPos;
	[HideInInspector]
    public Vector3 diffPosNormalized;
	public bool pressed;
	protected float progress = 0;
	public Ball ball;
	public BallElement[] neighbours;
    public Material pressedMaterial;
    public Material helpfulMaterial;
    public Material bonusMaterial;
    const float showTime = 0.172f;
    protected float showTimeLeft = 0;
    protected bool isOnPosition;
    readonly float[] maxDot = {0.98f, 0.94f, 0.98f};
    protected float dist;
    public GameObject nukeParticle;
	[ContextMenu("Init")]
	public virtual void Init()
	{
        dist = RotateByDrag.moveDistance;
        // startPos is the tile centre in ball space, and endPos pushes it outward by the dist
        // fraction. diffPos is therefore -startPos·dist and points inward: startPos (0,0,5) with
        // dist 0.2 gives endPos (0,0,6) and diffPos (0,0,-1).
        startPos = ball.transform.InverseTransformPoint(renderer.bounds.center);
        endPos = startPos + startPos * dist;
        diffPos = startPos - endPos;
        diffPosNormalized = diffPos.normalized;
	}
	
	protected virtual void Update ()
	{
		// progress moves between 0 and 1 at one unit per second. Lerp clamps it, so the scale
		// stays between 1 and 1-dist even when progress steps slightly past either end.
		if(pressed && progress < 1)
		{
			progress += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * (1 -  dist), progress);
		}
		else if(!pressed && progress > 0)
		{
			progress -= Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * (1 -  dist), progress);
		}
	}

    public virtual int GetNeighbourCount()
    {
        return 6;
    }

    public virtual void Randomize()
    {
    }

	[ContextMenu("SetNeighbours")]
	public void SetNeighbours()
	{
		BallElement[] elements = ball.elements;
        neighbours = new BallElement[GetNeighbourCount()];
		int count = 0;
		foreach(BallElement elem in elements)
		{
			if(elem == this) continue;
            // Tiles whose inward directions are nearly parallel count as neighbours, with the
            // threshold chosen by ballType. The first matches fill the array, and unfilled slots
            // stay null.
            if(Vector3.Dot(elem.diffPosNormalized, diffPosNormalized) > maxDot[ball.ballType])
            {
				neighbours[count++] = elem;
                if(count == GetNeighbourCount()) break;
			}
		}
	}

	public virtual void Press(int power)
	{
		SetPressed(true);
	}

    public virtual int Affect(int type)
    {
        SetPressed(true);
        return 1;
    }

    public virtual void SetPressed(bool canTriggerRocks = true, bool isFromSameType = false, bool spawnParticles = false)
    {
        pressed = true;
    }

    public virtual bool CanBePressed()
    {
        // Pressable only once the tile is released and has fully regrown.
        return !pressed && progress <= 0;
    }
	
	public virtual void Show()
	{
		// Only a pressed tile is restored. It is randomised, released, counted back into the
		// rotator's unpressed total, and given showTime.
		if(!pressed) return;
        Randomize();
		pressed = false;
        RotateByDrag rotate = FindObjectOfType<RotateByDrag>();
        rotate.unpressed++;
        rotate.DisplayUnpressed();
        showTimeLeft = showTime;
	}

    public virtual int Count()
    {
        return 1;
    }

    public virtual void RingChange(int wave, bool hide) 
    {
    }

    public virtual int CountCombo(int _type)
    {
        return 0;
    }

    public virtual void Smash(int levels)
    {
		// Presses every unpressed hexagon in the rings with a nuke particle, and counts as a
		// single hit.
		List<BallElement> elements = GetElementsInRings(levels);
        for(int i=0; i<elements.Count; ++i)
        {
            HexagonElement hex = elements[i] as HexagonElement;
            if(hex == null || hex.pressed) continue;
            hex.SetPressed(true);
            hex.SpawnParticle(nukeParticle);
        }
        ball.AddHitCount();
    }

    public List<BallElement> GetElementsInRings(int levels)
    {
		List<BallElement> sels = new List<BallElement>();
		List<BallElement> added = new List<BallElement>();
		List<BallElement> next = new List<BallElement>();
		added.Add(this);
		// Runs levels+1 breadth-first passes: 0 selects only this tile, and 1 adds its neighbours.
		// The three lists keep any tile from being added twice.
		while(levels-- >= 0)
		{
			while(added.Count > 0)
			{
				BallElement be = added[0];
				sels.Add(be);
				added.Remove(be);
				foreach(BallElement n in be.neighbours)
				{
					if(n == null || sels.Contains(n) || added.Contains(n) || next.Contains(n)) continue;
					next.Add(n);
				}
			}
			added = next;
			next = new List<BallElement>();
		}
        return sels;
    }

    public void SpawnParticle(GameObject particle)
    {
        if(particle == null) return;
        Vector3 v = renderer.bounds.center;
        // The particle faces outward from the ball centre, follows the tile, and is destroyed
        // after 3 seconds.
        GameObject part = (GameObject)Instantiate(particle, v, Quaternion.LookRotation(v - ball.transform.position));
        part.transform.parent = transform;
        Destroy(part, 3);
    }
}
