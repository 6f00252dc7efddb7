/*
 * Holds one round's state for the tile ball: score, hit count, elapsed time, the pentagon
 * activation timer and the detonator bonus. Awake loads the level config by the static levelName
 * key and finds the drag rotator and combo bar. Tiles report back through ApplyCombo, AddHitCount,
 * SetDetonator and GetDetonation. Update ticks the pentagon timer, decays the detonator and
 * advances the clock. DisplaySummaryScreen stops the clock and subtracts the rock penalty before
 * showing results.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Ball : MonoBehaviour 
{
    const int sets = 1;
    const int tilesPerSet = 14;
    public BallLevelParam config;
    public BallElement[] elements;
    public PentagonElement[] pentagons;
    public static int level = 0;
    public AnimationCurve timeToActive;
    float offTimeLeft;
    public static string levelName = "01_1";
    RotateByDrag rotate;
    public Material[] materialsForLevel;
    public bool debugMaterials;
    public int score;
    public TextMesh scoreLabel;
	public TextMesh timeLabel;
    ComboProgressBar bar;
    public SummaryScreen summaryScreen;
    public int hits;
    public GameObject[] comboParticles;
    public GameObject comboParticle;
    public enum GamePlayType {Instant, Detonation}
    /// <summary>
    /// Indexes BallElement's neighbour dot thresholds and offsets the tile material folder in
    /// ResetMaterials.
    /// </summary>
    public int ballType;
    float detonateLeft;
    public HexagonElement detonator;
    public HexagonElement detonationSource;
    float time;
    public bool isTimeRunning;
    public float activeTime = 5;
    public float timeToDetonate = 5;

    const float powerComboFactor = 1.5f;
    const int rockFoulScoreFactor = 100;

	[ContextMenu("SetElements")]
	public void SetElements()
	{
		elements = FindObjectsOfType<BallElement>();
        pentagons = FindObjectsOfType<PentagonElement>();
	}

	void Awake()
	{
        Debug.Log(levelName);
        config = LevelConfig.Instance.ballLevels[levelName];
        rotate = GetComponent<RotateByDrag>();
        bar = FindObjectOfType<ComboProgressBar>();
        DisplayScore();
        DisplayTime();
	}

    void CalculatePositions()
    {
        foreach(BallElement element in elements)
        {
            element.Init();
        }
    }
	
	public void NextLevel()
	{
        level++;
        hits = 0;
        CalculatePositions();
	}

    public void ApplyCombo(int combo)
    {
        // Points grow as combo^1.5 times level: combo 4 at level 2 gives 8 × 2 = 16. Level 0
        // scores nothing.
        score += Mathf.RoundToInt(Mathf.Pow(combo, powerComboFactor) * level);
        DisplayScore();
        bar.ApplyCombo(combo);
    }

    public void DisplayScore()
    {
        if(scoreLabel == null) return;
        scoreLabel.text = score.ToString();
    }

	void DisplayTime()
	{
		if(timeLabel == null) return;
		timeLabel.text = ScoreManager.GetTimeString(time);
	}
    public void AddHitCount()
    {
        hits++;
    }

    public void DisplaySummaryScreen()
    {
        isTimeRunning = false;
        int rockCount = GetRockCount();
		// Each leftover rock costs 100, so 3 rocks remove 300. Nothing clamps the result, so the
		// score can go negative.
		int rockScore = rockCount * rockFoulScoreFactor;
        score -= rockScore;
        DisplayScore();
        summaryScreen.ShowScreen(score, hits, rockCount, rockScore, time);
    }

    public int GetRockCount()
    {
        int count = 0;
        foreach(BallElement element in elements)
        {
            HexagonElement hex = element as HexagonElement;
            if(hex != null && hex.isRock) count++;
        }
        return count;
    }

	void Update ()
	{
        // The pentagon timer only runs while it is positive and the rotator reports unpressed
        // tiles. When it expires, a random pentagon activates and the delay restarts from config.
        if(offTimeLeft > 0 &&rotate.unpressed>0)
        {
            offTimeLeft -= Time.deltaTime;
            if(offTimeLeft <= 0)
            {
                pentagons[UnityEngine.Random.Range(0, pentagons.Length)].Activate();
                ResetOfftime();
            }
        }
        if(detonateLeft > 0 )
        {
            // detonateLeft is a fraction from 1 to 0, used up over timeToDetonate seconds.
            detonateLeft -= Time.deltaTime / timeToDetonate;
            if(detonateLeft <= 0)
            {
                if(detonator) detonator.TurnOffDetonator();
                detonator = null;
                detonationSource = null;
            }
        }
		if(isTimeRunning)
		{
			time += Time.deltaTime;
			DisplayTime();
		}
	}

    public void SetDetonator()
    {
        if(detonator) detonator.TurnOffDetonator();
        List<HexagonElement> hexs = new List<HexagonElement>();
        foreach(BallElement element in elements)
        {
            HexagonElement hex = element as HexagonElement;
            // Needs at least one pressable hexagon. With none, indexing the empty list throws.
            if(hex != null && hex.CanBePressed()) hexs.Add(hex);
        }
        detonator = hexs[UnityEngine.Random.Range(0, hexs.Count)];
        detonateLeft = 1;
        detonator.SetDetonator();
    }
    public float GetDetonation()
    {
        float f = 0;
        // Quarters the remaining fraction, so 0.6 yields 0.75 and 0.1 yields 0.25. The call then
        // uses up the detonator, which must be set because it is turned off unconditionally.
        if(detonateLeft >=0.75f) f = 1f;
        else if(detonateLeft >=0.5f) f = 0.75f;
        else if(detonateLeft >=0.25f) f = 0.5f;
        else if(detonateLeft > 0) f = 0.25f;
        detonateLeft = 0;
        detonator.TurnOffDetonator();
        detonator = null;
        detonationSource =null;
        return f;
    }
    public void ResetOfftime()
    {
        offTimeLeft = config.timeToActivatePentagon;
    }

	public void ResetMaterials()
	{
        if(debugMaterials) return;
		int types = config.types;
		// Picks config.types materials by selection sampling, so exactly that many are chosen in
		// order. With sets at 1, maxSet is types/14+1, so the one set is always taken. For types
		// 5, tile j=0 is kept with probability 5/14, and later tiles use the count still needed
		// over the slots left.
		int maxSet = types / tilesPerSet + 1;
		materialsForLevel = new Material[types];
		int usedSets = 0;
		for(int i=0; i<sets; ++i)
		{
			if(UnityEngine.Random.value < (float)(maxSet - usedSets) / (sets - i))
			{
				int usedTiles = 0;
				for(int j=0; j<tilesPerSet; ++j)
				{
					if(UnityEngine.Random.value < (float)(types - usedSets * tilesPerSet - usedTiles) / (tilesPerSet - j))
					{
                        string path = "Tiles/" + (i + 2 - ballType) + "_" + (j+1);
                        materialsForLevel[usedSets * tilesPerSet + usedTiles] = (Material)Resources.Load(path);
						usedTiles++;
					}
				}
				usedSets++;
			}
		}
	}

    public void ComboParticle(int combo)
    {
        // Thresholds pick the sound and the particle. Combos of 10 or more share index 3. The
        // particle is only stored in comboParticle here, not spawned.
        if(combo >= 13)
        {
            AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex4Combo);
            comboParticle = comboParticles[3];
        }
        else if(combo >= 10)
        {
            AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex3Combo);
            comboParticle = comboParticles[3];
        }
        else if(combo >= 6)
        {
            AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex2Combo);
            comboParticle = comboParticles[2];
        }
        else if(combo >= 4)
        {
            AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex1Combo);
            comboParticle = comboParticles[1];
        }
        else
        {
            AudioPlayer.instance.Play(AudioPlayer.SoundId.Hex0Combo);
            comboParticle = comboParticles[0];
        }
    }
}
