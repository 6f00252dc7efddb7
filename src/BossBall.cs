/*
 * Runs a boss fight in which the player clears coloured shield pieces from a ball, then taps the
 * bare ball several times to finish it. A random subset of the colour types still present forms
 * the target set. That set is pushed to three shader colour slots and reshuffled on a timer, or
 * whenever the set of present types changes. Taps arrive through ReceiveTouch and end in
 * CheckRestColors, which refreshes the present types and may switch on rage mode, a faster timer
 * that also recolours pieces. With no type left, Update shakes the ball and flashes an alert
 * colour until the final tap brings the explosion and summary screen.
 */
using UnityEngine;
using System.Collections;

public class BossBall : MonoBehaviour {

    /// <summary>
    /// Static, so it can be set before this scene loads; Awake uses it as the key into the boss
    /// level table, and the same name is marked completed and passed to the summary screen.
    /// </summary>
    public static string levelName = "boss01";

    /// <summary>
    /// Caps the target set at three, matching the three shader slots _ColorR, _ColorG and _ColorB
    /// that ShuffleColors fills.
    /// </summary>
    private const int maxTypesConcurrently = 3;

    public Color[] materials;
    /// <summary>
    /// Types the player must hit now; a press is good only if the piece's type is in here.
    /// </summary>
    private int[] typesToHit;
    /// <summary>
    /// Distinct types still carried by active pieces; empty means the shield is gone and the boss
    /// itself can be tapped.
    /// </summary>
    private int[] typesAvailable;
    private int materialsCount;
    private float timeToShuffleColors;

    public Renderer bossRenderer;
    private Material bossMaterial;
    private BossElement[] elements;
    private BossComboProgressBar bar;

    private bool rageMode;
    private int changesToShuffleAllLeft;
    /// <summary>
    /// Boss taps still needed; counts down from touchesToDestroy and is held at zero at the end.
    /// </summary>
    private int touchedToDestroyLeft;
    public int touchesToDestroy = 3;
    public GameObject touchParticles;
    private Vector3 normalPosition;

    public float normalPositionForce = 10;
    public float shakeXAmplitude = 10;
    public float shakeYAmplitude = 10;
    public float shakeXSpeed = 10;
    public float shakeYSpeed = 3;
    public float shakeCooldownSpeed = 1;
    /// <summary>
    /// Shake strength, set to 1 on each boss tap and eased back toward 0 in FixPosition.
    /// </summary>
    private float shakeFactor;

    public GameObject particleExplosion;

    public float timeToLoadNewLevel = 3f;

    private int left;
    public TextMesh leftLabel;
    public AnimationCurve[] alertLevels;

    public Color alertColor = Color.red;

    public BossLevelParam config;

    public TextMesh levelLabel;

    public AnimationCurve alphaByTime;

    /// <summary>
    /// Every scene object's Awake runs before any Start, so typesAvailable is ready when pieces
    /// call GetRandomType from their own Start.
    /// </summary>
    void Awake () {
        Debug.Log(levelName);
        config = LevelConfig.Instance.bossLevels[levelName];
        // The material is copied so colour changes reach only this renderer.
        bossMaterial = new Material(bossRenderer.material);
        bossRenderer.material = bossMaterial;
        // Uses only as many types as both the config and the colour array allow, e.g. 5 configured
        // with 4 colours gives types 0 to 3.
        materialsCount = Mathf.Min(config.types, materials.Length);
        elements = FindObjectsOfType<BossElement>();
        bar = FindObjectOfType<BossComboProgressBar>();
        typesAvailable = new int[materialsCount];
        for (int i = 0; i < materialsCount; i++)
        {
            typesAvailable[i] = i;
        }
        touchedToDestroyLeft = touchesToDestroy;
        // Rest point that FixPosition pulls the shaking ball back to.
        normalPosition = transform.position;
    }

    void Start()
    {
        ShuffleColors();
        UpdateLeft();
        levelLabel.text = LevelConfig.GetBossLabel(BossBall.levelName);
    }

    public bool IsDead()
    {
        // True once SetAvailableTypes has found no active piece.
        return typesAvailable.Length == 0;
    }

    public void UpdateLeft()
    {
        CalculateLeft();
        leftLabel.text = left.ToString();
    }

    public int CalculateLeft()
    {
        // Counts active pieces, caches the count in left and returns it.
        left = 0;
        foreach (BossElement element in elements)
        {
            if (element.IsActive)
            {
                left++;
            }
        }
        return left;
    }

    /// <summary>
    /// A piece hit either smashes every piece of its colour, when the combo bar reports a smash, or
    /// presses that one piece, advancing the bar only on a good colour. Any other hit counts only
    /// on the object tagged Boss after the shield is gone.
    /// </summary>
    public void ReceiveTouch(RaycastHit hit)
    {
        var element = hit.collider.gameObject.GetComponent<BossElement>();
        if (element)
        {
            if (bar.GetSmash())
            {
                DestroyAllOfType(element.type);
                // A good press refreshes colours inside Press, so only the smash path needs this
                // call.
                CheckRestColors();
            }
            else if (element.Press())
            {
                bar.BossBattleProgress();
            }
            UpdateLeft();
        }
        else
        {
            if (hit.collider.tag == "Boss" && IsDead() && touchedToDestroyLeft > 0)
            {
                // With touchesToDestroy 3, the first two taps shake the ball and the third
                // destroys it.
                if (--touchedToDestroyLeft <= 0)
                {
                    ScoreManager.SetCompleted(levelName);
                    StartCoroutine(ShowScreenAfterTime());
                    AudioPlayer.instance.Play(AudioPlayer.SoundId.BossExplosion);
                    bossRenderer.enabled = false;

                    if (particleExplosion)
                    {
                        Instantiate(particleExplosion, transform.position, Quaternion.identity);
                    }
                    // Held at zero so the guard above rejects every later tap.
                    touchedToDestroyLeft = 0;
                }
                else
                {
                    shakeFactor = 1;
                    AudioPlayer.instance.Play(AudioPlayer.SoundId.BossTap);
                    if (touchParticles)
                    {
                        Instantiate(touchParticles, hit.point, Quaternion.LookRotation(hit.normal));
                    }
                }

            }
        }
    }

    public BossSummaryScreen summaryScreen;
    private IEnumerator ShowScreenAfterTime()
    {
        yield return new WaitForSeconds(timeToLoadNewLevel);
        summaryScreen.ShowScreen(levelName);
    }

    public int GetRandomType()
    {
        return typesAvailable[Random.Range(0, typesAvailable.Length)];
    }

    public void ShuffleColors()
    {
        // Target count is the smallest of three, the configured types, the configured colours and
        // the present types, but at least 1; with no type present the loop below adds nothing and
        // the array stays a single 0.
        typesToHit = new int[Mathf.Max(1, Mathf.Min(maxTypesConcurrently, config.types, config.colors, typesAvailable.Length))];
        // Selection sampling: each present type is taken with chance (slots still open)/(types not
        // yet looked at), keeping the picks in order; e.g. 2 slots over 4 types gives 2/4 for the
        // first, then 1/3 or 2/3 for the second depending on that outcome.
        for (int j = 0, i = 0; i < typesAvailable.Length && j < typesToHit.Length; i++)
        {
            float prob = (float)(typesToHit.Length - j) / (typesAvailable.Length - i);
            if (prob > Random.value)
            {
                typesToHit[j++] = typesAvailable[i];
            }
        }

        // All three shader slots are written; slots past the target count repeat the first target
        // colour, so with one target the ball shows a single colour.
        for (int i = 0; i < maxTypesConcurrently; i++)
        {
            int index = i < typesToHit.Length ? i : 0;
            string paramName = "_ColorR";
            switch (i)
            {
                case 1:
                    paramName = "_ColorG";
                    break;
                case 2:
                    paramName = "_ColorB";
                    break;
                default:
                    break;
            }
            bossMaterial.SetColor(paramName, materials[typesToHit[index]]);
        }

        AudioPlayer.instance.Play(AudioPlayer.SoundId.BossColorChange);

        // Restarts the timer after each shuffle, which in rage mode also counts toward a full
        // piece recolour.
        ResetTimeToShuffleColors();
        // The timer bar takes the first target's colour.
        colorBar.SetColor(materials[typesToHit[0]]);
    }

    public bool IsGoodType(int type)
    {
        foreach (int goodType in typesToHit)
        {
            if (goodType == type)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Revives inactive pieces of a target colour, in element order, up to config.respawnCount; the
    /// count is checked only after a revival, so a count of zero or less still revives one if any
    /// qualifies.
    /// </summary>
    public void RespawnColors()
    {
        int respawnLeft = config.respawnCount;
        foreach (BossElement element in elements)
        {
            if (IsGoodType(element.type) && !element.IsActive)
            {
                element.IsActive = true;
                if (--respawnLeft <= 0)
                    break;
            }
        }
    }

    public void DestroyAllOfType(int type)
    {
        foreach (BossElement element in elements)
        {
            if (element.type == type)
            {
                element.IsActive = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds typesAvailable from the active pieces and returns whether the set of types is
    /// unchanged regardless of order; e.g. {0,2} against {2,0} is equal, {0,2} against {0,1,2} is
    /// not. The array is replaced either way.
    /// </summary>
    public bool SetAvailableTypes()
    {
        System.Collections.Generic.List<int> types = new System.Collections.Generic.List<int>();
        foreach (BossElement element in elements)
        {
            if (element.IsActive && !types.Contains(element.type))
            {
                types.Add(element.type);
            }
        }
        bool equal = types.Count == typesAvailable.Length;

        if (equal)
        {
            for (int i = 0; i < types.Count && equal; i++)
            {
                bool found = false;
                for (int j = 0; j < typesAvailable.Length && !found; j++)
                {
                    if (types[i] == typesAvailable[j])
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    equal = false;
                }
            }
        }
        typesAvailable = types.ToArray();
        return equal;
    }

    [ContextMenu("CheckRestColors")]
    public void CheckRestColors()
    {
        // Targets are reshuffled only when the set of present types changed, so a colour that has
        // just vanished leaves the targets.
        if (!SetAvailableTypes())
        {
            ShuffleColors();
        }
        CheckRage();
    }

    void ResetTimeToShuffleColors()
    {
        // Random duration between the configured bounds, scaled in rage mode, e.g. 4 s at factor
        // 0.5 becomes 2 s.
        timeToShuffleColors = Random.Range(config.minTimeToShuffle, config.maxTimeToShuffle) * (rageMode ? rageTimeFoShuffleColorsFactor : 1f);
        // Kept as the full length so Update can draw the bar as a fraction.
        timeToShuffleColorsStart = timeToShuffleColors;
        // In rage mode every shuffle counts down changesToShuffleAllLeft; at zero all active
        // pieces get new colours and the counter is refilled.
        if (rageMode && --changesToShuffleAllLeft <= 0)
        {
            ShuffleColorElements();
        }
    }

    void Update()
    {
        if (!IsDead())
        {
            timeToShuffleColors -= Time.deltaTime;
            if (timeToShuffleColors <= 0)
            {
                ShuffleColors();
            }
            // Bar width follows the remaining fraction, e.g. 1 s left of 4 gives 0.25.
            colorBar.SetProgress(timeToShuffleColors / timeToShuffleColorsStart);
        }
        else
        {
            FixPosition();
            ShowAlert();
            colorBar.SetProgress(0);
        }
    }

    public BossColorBar colorBar;
    public float rageTimeFoShuffleColorsFactor = 0.5f;
    private float timeToShuffleColorsStart = 1;
    void ShowAlert()
    {
        // The curve index is the number of boss taps so far, 0 before the first, so each tap moves
        // to the next alert curve, evaluated over game time for the red channel.
        alertColor.r = alertLevels[touchesToDestroy - touchedToDestroyLeft].Evaluate(Time.time);
        bossMaterial.SetColor("_AlertColor", alertColor);
    }

    void FixPosition()
    {
        // Adds a sine wobble scaled by shakeFactor, then pulls toward normalPosition by
        // normalPositionForce times the frame time, so the offset dies out as the shake fades.
        transform.position += new Vector3(
            Mathf.Sin(Time.time * shakeXSpeed) * shakeXAmplitude,
            Mathf.Sin(Time.time * shakeYSpeed) * shakeYAmplitude,
            0) * shakeFactor;
        transform.position = Vector3.Lerp(transform.position, normalPosition, normalPositionForce * Time.deltaTime);
        shakeFactor = Mathf.Lerp(shakeFactor, 0, Time.deltaTime * shakeCooldownSpeed);
    }

    void CheckRage()
    {
        if (rageMode)
        {
            return;
        }

        int active = 0;
        int passive = 0;
        foreach (BossElement element in elements)
        {
            if (element.IsActive)
            {
                active++;
            }
            else
            {
                passive++;
            }
        }

        // Rage starts once inactive pieces are at least as many as active ones, e.g. 5 of 10
        // cleared; nothing here switches it off.
        if (passive >= active)
        {
            rageMode = true;
            ShuffleColorElements();
        }
    }

    /// <summary>
    /// Gives every active piece a random type from typesAvailable and refills the rage counter.
    /// </summary>
    void ShuffleColorElements()
    {
        foreach (BossElement element in elements)
        {
            if (!element.IsActive)
                continue;
            element.ShuffleColor();
        }

        changesToShuffleAllLeft = config.changesToShuffle;

        AudioPlayer.instance.Play(AudioPlayer.SoundId.BossShuffle);
    }

}
