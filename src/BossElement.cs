/*
 * A shield piece whose type picks its colour from the ball and is tested against the ball's
 * targets when pressed. Setting IsActive starts a fade, which Update runs each frame through the
 * ball's alpha curve, disabling the object at the end of a fade out.
 */
using UnityEngine;

public class BossElement : MonoBehaviour {

    private const float fadeOutTime = 0.5f;

    private BossBall ball;
    public int type;
    private bool isActive;
    private Color color;

    private float fadeOutProgress = 0;
    private bool isFadingOut, isFadingIn;

    void Awake()
    {
        // Found in Awake so Start can already ask the ball for a type.
        ball = FindObjectOfType<BossBall>();
    }

	void Start () {
        ShuffleColor();
        Init();
	}
    
    public void Init()
    {
        // isActive starts false, so this passes the change check and fades the piece in.
        this.IsActive = true;
    }

    public void ShuffleColor()
    {
        type = ball.GetRandomType();
        color = ball.materials[type];
        this.renderer.material.color = color;
    }

    void Show()
    {
        gameObject.SetActive(true);
        FadeIn();
    }

    /// <summary>
    /// A good colour deactivates the piece and lets the ball refresh its targets; a wrong one makes
    /// the ball revive some target-coloured pieces.
    /// </summary>
    public bool Press()
    {
        if (ball.IsGoodType(type))
        {
            IsActive = false;
            ball.CheckRestColors();
            AudioPlayer.instance.Play(AudioPlayer.SoundId.ShieldTap);
            return true;
        }
        else
        {
            ball.RespawnColors();
            AudioPlayer.instance.Play(AudioPlayer.SoundId.ShieldWrongTap);
            return false;
        }
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            // Only a real change starts a fade, so repeated sets are ignored.
            if (isActive != value)
            {
                isActive = value;
                if (isActive)
                    Show();
                else
                {
                    FadeOut();
                }
            }
        }
    }

    void FadeOut()
    {
        isFadingOut = true;
        isFadingIn = false;
        fadeOutProgress = 0;
        // Each fade swaps in a fresh material copy before alpha changes.
        this.renderer.material = new Material(this.renderer.material);
    }

    void FadeIn()
    {
        isFadingIn = true;
        isFadingOut = false;
        fadeOutProgress = 1;
        this.renderer.material = new Material(this.renderer.material);
    }

    void Update()
    {
        if (isFadingOut)
        {
            // Progress runs 0 to 1 over fadeOutTime, e.g. rising 0.2 per 0.1 s frame; at 1 the
            // object is disabled.
            fadeOutProgress += Time.deltaTime / fadeOutTime;
            color.a = ball.alphaByTime.Evaluate(fadeOutProgress);
            this.renderer.material.color = color;
            if (fadeOutProgress >= 1)
            {
                gameObject.SetActive(false);
                isFadingOut = false;
            }
        }

        if (isFadingIn)
        {
            // Fading in runs the same curve backwards from 1 to 0.
            fadeOutProgress -= Time.deltaTime / fadeOutTime;
            color.a = ball.alphaByTime.Evaluate(fadeOutProgress);
            this.renderer.material.color = color;
            if (fadeOutProgress <= 0)
            {
                isFadingIn = false;
            }
        }
    }
}
