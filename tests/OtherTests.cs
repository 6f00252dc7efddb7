/*
 * Steps through the tutorial with its arrow buttons and with direct NextStep and PrevStep calls,
 * checking which step and arrows are shown. Also checks that the ball scene's label turns smoothly
 * to face away from the camera, and that the boss scene's label does the same while also rolling.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The tutorial (scene tutorial) and the facing scripts (in scenes ball and boss).
public class OtherTests
{
    static bool Shown(string name) { return Named<Transform>(name).gameObject.activeInHierarchy; }

    /// <summary>
    /// Encodes which of step0 to step2 are shown as a three-character string, for example "010"
    /// when only the middle step is shown.
    /// </summary>
    static string Steps() { return string.Concat(Enumerable.Range(0, 3).Select(i => Shown("step" + i) ? "1" : "0")); }

    [Fact]
    public void ArrowsStepThroughTheTutorialOneStepAtATime()
    {
        Start("tutorial");
        Do("wait 0.1");
        Assert.Equal("100", Steps());
        Assert.False(Shown("prev"));
        Assert.False(Shown("close"));
        Assert.Contains("sound: MenuTap", Do("tap next"));
        Assert.Equal("010", Steps());
        Assert.True(Shown("prev") && Shown("next"));
        Do("tap next");
        Assert.Equal("001", Steps());
        Assert.False(Shown("next"));
        Assert.True(Shown("close"));
        // With next hidden, the tap command reports that no active object has that name.
        Assert.Contains("no active object named next", Do("tap next"));
        // NextStep on the last step and PrevStep on the first change nothing.
        One<TutorialScreen>().NextStep();
        Assert.Equal("001", Steps());
        Assert.Equal(2, Count(Do("tap prev", "tap prev"), "sound: MenuTap"));
        Assert.Equal("100", Steps());
        One<TutorialScreen>().PrevStep();
        Assert.Equal("100", Steps());
    }

    [Fact]
    public void LabelsTurnSmoothlyToFaceAwayFromTheCamera()
    {
        Start("ball");
        Transform label = One<SmoothLookAt>().transform;
        // The direction from the camera to the label, which the label should come to face.
        Vector3 away = (label.position - Camera.main.transform.position).normalized;
        Do("wait 0.2");
        float early = Turn(label.forward, away);
        Do("wait 5");
        // After 0.2 s it is still more than 5 degrees off; after five more seconds it is within
        // half a degree.
        Assert.InRange(Turn(label.forward, away), 0, 0.5f);
        Assert.True(early > 5);

        Start("boss");
        label = One<SmoothLookAtAndRotate>().transform;
        away = (label.position - Camera.main.transform.position).normalized;
        Do("wait 8");
        Vector3 up = label.rotation * Vector3.up;
        Assert.InRange(Turn(label.forward, away), 0, 2);
        Do("wait 1");
        Assert.InRange(Turn(label.forward, away), 0, 2);
        // While still facing away, this label rolls about its forward axis: its up direction turns
        // 20 to 40 degrees in one second.
        Assert.InRange(Turn(up, label.rotation * Vector3.up), 20, 40);
    }
}
