/*
 * Drives the boss scene, where 42 shields of four colours surround the boss and a colour bar shows
 * which colours may be tapped. A right tap fades the shield and adds to the combo bar, while a
 * wrong tap brings the shields back. With the bar full, a tap takes every shield of its colour;
 * Smash repeats this until the colours run out. Once half the shields are gone the boss shuffles
 * colours faster, and with none left it pulses and takes three taps to explode before the summary.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Scene boss: the boss battle and the boss's drag turn, and the rules they rest on.
public class BossTests
{
    static BossBall boss { get { return One<BossBall>(); } }
    static BossComboProgressBar bar { get { return One<BossComboProgressBar>(); } }
    static BossElement[] Shields { get { return All<BossElement>(); } }

    // The active shield nearest the camera whose colour is, or is not, shown.
    static BossElement Front(bool good)
    {
        // Orders by z, lowest first, and throws if no active shield of the wanted kind is left.
        return Shields.Where(s => s.IsActive && boss.IsGoodType(s.type) == good).OrderBy(s => s.transform.position.z).First();
    }

    // Fills the bar and taps a shield, which takes every shield of its colour.
    static string Smash()
    {
        bar.SetFull();
        // The 0.6 s wait gives the taken shields time to fade out before the next check.
        return Do("tap " + Shields.Where(s => s.IsActive).OrderBy(s => s.transform.position.z).First().name, "wait 0.6");
    }

    [Fact]
    public void ShownColourTappedFadesOutAndWrongColourBringsShieldsBack()
    {
        Start("boss");
        Do("wait 1");
        Assert.Equal(42, Shields.Length);
        Assert.All(Shields, s => Assert.InRange(s.type, 0, 3));
        int[] shown = Enumerable.Range(0, 4).Where(boss.IsGoodType).ToArray();
        Assert.InRange(shown.Length, 1, 2);
        // The colour bar's colour must be one of the shown colours, found by its index in
        // boss.materials.
        Assert.Contains(Array.IndexOf(boss.materials, boss.colorBar.renderer.sharedMaterial.color), shown);
        float barWidth = boss.colorBar.transform.localScale.x;
        BossElement good = Front(true);
        string tap = Do("tap " + good.name);
        Assert.Contains("sound: ShieldTap", tap);
        Assert.Contains("left: 41", tap);
        // One right tap fills one comboToFill-th of the bar, while the colour bar itself shrinks.
        Assert.Equal(bar.width / bar.comboToFill, bar.transform.localScale.x, 3);
        Assert.True(boss.colorBar.transform.localScale.x < barWidth);
        Do("wait 0.6");
        Assert.False(good.gameObject.activeSelf);
        // A wrong colour restores every shield, so "left" is back at 42 and the faded shield is
        // active again.
        string wrong = Do("tap " + Front(false).name);
        Assert.Contains("sound: ShieldWrongTap", wrong);
        Assert.Contains("left: 42", wrong);
        Assert.True(good.IsActive);
    }

    [Fact]
    public void FullBarTapTakesTheColourAndHalfGoneEnragesTheBossWhoShufflesFaster()
    {
        Start("boss");
        Do("wait 1");
        string smashes = "";
        while (!smashes.Contains("BossShuffle"))
        {
            // No shuffle is expected while more than half of the shields are still active.
            Assert.True(Shields.Count(s => s.IsActive) * 2 > Shields.Length);
            int type = Shields.Where(s => s.IsActive).OrderBy(s => s.transform.position.z).First().type;
            smashes += Smash();
            Assert.DoesNotContain(Shields, s => s.IsActive && s.type == type);
            // A taken colour is never shown again.
            Assert.False(boss.IsGoodType(type));
        }
        Assert.True(Shields.Count(s => s.IsActive) * 2 <= Shields.Length);
        // First waits for one colour change so the count below covers a whole interval.
        while (!Do("wait 0.02").Contains("BossColorChange")) { }
        int frames = 1;
        while (!Do("wait 0.02").Contains("BossColorChange")) frames++;
        // Counted in 0.02 s steps, the gap between colour changes must be 2.5 to 5 seconds.
        Assert.InRange(frames * 0.02f, 2.5f, 5);
    }

    [Fact]
    public void BareBossPulsesShakesOnTapsExplodesOnTheThirdAndShowsTheSummary()
    {
        Start("boss");
        Do("wait 1");
        while (!boss.IsDead())
        {
            Smash();
            // While the boss lives, no colour without active shields may be shown.
            if (!boss.IsDead()) Assert.All(Enumerable.Range(0, 4).Where(t => !Shields.Any(s => s.IsActive && s.type == t)), t => Assert.False(boss.IsGoodType(t)));
        }
        Material material = boss.bossRenderer.sharedMaterial;
        float alert = material.GetColor("_AlertColor").r;
        Do("wait 0.1");
        // The red channel of the alert colour changes within 0.1 s, so the bare boss is pulsing.
        Assert.NotEqual(alert, material.GetColor("_AlertColor").r);
        // The first two taps only shake the boss; the completion flag stays 0 until the third.
        Assert.Equal(2, Count(Do("tap boss", "wait 0.2", "tap boss"), "sound: BossTap"));
        Assert.Equal(0, PlayerPrefs.GetInt("boss01_completed"));
        Assert.Contains("sound: BossExplosion", Do("tap boss"));
        Assert.False(boss.bossRenderer.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("boss01_completed"));
        // Once the boss has exploded, further taps play no boss sound.
        Assert.DoesNotContain("sound: Boss", Do("tap boss"));
        // The summary is not up 2.8 s after the explosion but is by 3.1 s.
        Assert.DoesNotContain("summaryLevel", Do("wait 2.8"));
        Assert.Contains("summaryLevel: Boss 1", Do("wait 0.3"));
    }

    [Fact]
    public void DragTurnsTheBossWhichKeepsTurningSlowerAndTapsNothing()
    {
        Start("boss");
        Do("wait 5");
        Assert.DoesNotContain("Shield", DragTurns(boss.transform, "drag 0 200"));
        // The drag took no shield, so all 42 are still left.
        Assert.Equal(42, boss.CalculateLeft());
    }
}
