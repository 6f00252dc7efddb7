/*
 * Runs a separate ball mode. It draws tile materials for the current level, activates a random
 * helpful pentagon on a level-based delay, and marks one as bonus every 30 seconds. It counts
 * warnings to start and stop the alarm sound, and counts unpressed tiles so that pressing the last
 * one raises the level, redraws materials and reinitialises every element. Awake resets the static
 * level to 0.
 */
using UnityEngine;

public class Ball3D : MonoBehaviour 
{
	const int maxTypes = 10;
	const int addToLevel = 2;
    const float timeToBonus = 30;
	const int sets = 9;
	const int tilesPerSet = 4;
    public BallElement3D[] elements;
    PentagonElement3D[] pentagons;
	public static int level = 0;
	public AnimationCurve timeToActive;
	float offTimeLeft;
	public float activeTime = 5;
	public Material[] materialsForLevel;
    float timeToBonusLeft;
    int warnings;
    int unpressed;

	[ContextMenu("SetElements")]
	public void SetElements()
	{
        elements = FindObjectsOfType<BallElement3D>();
	}

	void Awake()
	{
        level = 0;
        pentagons = FindObjectsOfType<PentagonElement3D>();
		ResetMaterials();
		ResetOfftime();
        timeToBonusLeft = timeToBonus;
	}
	
	public void ResetMaterials()
	{
		// Types grow with level. At level 3 there are 5 types, so maxSet is 5/4+1 = 2. The first
		// chosen set then keeps all 4 tiles (probability 5/4) and the second keeps 1.
		int types = Mathf.Min(addToLevel + level, maxTypes);
		int maxSet = types / tilesPerSet + 1;
		materialsForLevel = new Material[types];
		int usedSets = 0;
		for(int i=0; i<sets; ++i)
		{
			if(Random.value < (float)(maxSet - usedSets) / (sets - i))
			{
				int usedTiles = 0;
				for(int j=0; j<tilesPerSet; ++j)
				{
					if(Random.value < (float)(types - usedSets * tilesPerSet - usedTiles) / (tilesPerSet - j))
					{
						materialsForLevel[usedSets * tilesPerSet + usedTiles] = (Material)Resources.Load("Tiles/" + (i + 1) + "_" + (j+1));
						usedTiles++;
					}
				}
				usedSets++;
			}
		}
	}

	void Update ()
	{
		if(offTimeLeft > 0)
		{
			offTimeLeft -= Time.deltaTime;
			if(offTimeLeft <= 0)
			{
				PentagonElement3D pent = pentagons[Random.Range(0, pentagons.Length)];
                // If the chosen pentagon is not helpful, nothing activates on this tick, but the
                // delay still restarts.
                if(pent.helpful) pent.Activate();
				ResetOfftime();
			}
		}
        if(timeToBonusLeft > 0)
        {
            timeToBonusLeft -= Time.deltaTime;
            if(timeToBonusLeft <= 0)
            {
                PentagonElement3D pent = pentagons[Random.Range(0, pentagons.Length)];
                if(pent.helpful) pent.SetBonus(true);
                timeToBonusLeft = timeToBonus;
            }
        }
	}
	
	public void ResetOfftime()
	{
		// The delay comes from the animation curve evaluated at the current level.
		offTimeLeft = timeToActive.Evaluate(level);
	}

    public void AddWarning()
    {
        // The alarm starts only on the first warning and stops when the count returns to zero, so
        // Add and Remove calls must be paired.
        if(warnings++ == 0) AudioPlayer.instance.Play(AudioPlayer.SoundId.PentRedAppear);
    }

    public void RemoveWarning()
    {
        if(--warnings == 0) AudioPlayer.instance.Stop(AudioPlayer.SoundId.PentRedAppear);
    }

    public void AddUnpressed()
    {
        unpressed++;
    }
    public void RemoveUnpressed()
    {
        // Reaching zero unpressed tiles triggers the next level.
        if(--unpressed == 0) Reconstruct();
    }

	public void Reconstruct()
	{
        level++;
        ResetMaterials();
        foreach(BallElement3D el in elements)
        {
            el.Reinit();
        }
	}
}
