/*
 * Plays the game's sounds by id. The scene gives one clip for each SoundId, in the enum's order;
 * Awake makes the instance reachable and gives each clip its own AudioSource, so that a sound
 * such as the PentRedAppear alarm can be stopped on its own.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer instance;

    public enum SoundId
    {
        MenuTap,
        Hex0Combo, Hex1Combo, Hex2Combo, Hex3Combo, Hex4Combo,
        StoneTap, StoneAppear,
        PentRedAppear, PentRedTap, PentBlueTap, PentYellowAppear, PentYellowTap,
        BallBuild1, BallBuild2, BallBuild3, BallBuild4, BallEndExplosion, EndCountdown,
        AsteroidAppear, AsteroidEscape, AsteroidTap,
        ShieldTap, ShieldWrongTap, BossTap, BossExplosion, BossColorChange, BossShuffle
    }

    public AudioClip[] clips;
    AudioSource[] sources;

    void Awake()
    {
        instance = this;
        sources = new AudioSource[clips.Length];
        for (int i = 0; i < clips.Length; i++)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
            sources[i].clip = clips[i];
        }
    }

    public void Play(SoundId id)
    {
        sources[(int)id].Play();
    }

    public void Stop(SoundId id)
    {
        sources[(int)id].Stop();
    }
}
