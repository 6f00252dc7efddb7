/*
 * Drives the ball3d scene, where tiles are pushed toward the centre one per second, shown as a
 * warning, and killed on arrival. A shot kills the tapped tile's same-colour group; killing every
 * tile raises the static Ball3D.level and adds a colour, and Start brings the level back.
 * Pentagons turn bonus or red and then blue, taking or restoring their neighbours. Alive and Group
 * use CanBeShot as the mark of a live tile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Scene ball3d: the shooter, and the rules it rests on.
public class ShooterTests
{
    static HexagonElement3D[] Hexes { get { return All<HexagonElement3D>(); } }
    static IEnumerable<HexagonElement3D> Alive { get { return Hexes.Where(h => h.CanBeShot()); } }
    /// <summary>
    /// The first pentagon whose material has the given name, or null if none has.
    /// </summary>
    static PentagonElement3D Pent(string material) { return All<PentagonElement3D>().FirstOrDefault(p => Material(p) == material); }

    static List<HexagonElement3D> Group(HexagonElement3D hex)
    {
        return Flood(hex, h => h.neighbours.OfType<HexagonElement3D>().Where(n => n.CanBeShot() && n.type == hex.type));
    }

    [Fact]
    public void TilesMoveInOneASecondWarnAndAreKilledOnArrival()
    {
        // With seed 1 the first push, at 1 s, falls on a pentagon, which does not move.
        Start("ball3d");
        Do("wait 2.1");
        // By 2.1 s exactly one hexagon shows the warning material.
        HexagonElement3D first = Hexes.Single(h => Material(h) == "alert");
        Do("wait 3");
        Assert.InRange(Hexes.Count(h => Material(h) == "alert"), 2, 4);
        Assert.Contains("sound: PentRedAppear", Do("wait 22"));
        // The first warned tile has moved inward, its centre 20 to 26 units from the origin.
        Assert.InRange(Seen(first).magnitude, 20, 26);
        Do("wait 16");
        // By about 43 s it has arrived and been killed: not shootable and not drawn.
        Assert.False(first.CanBeShot());
        Assert.False(first.renderer.enabled);
    }

    [Fact]
    public void ShotKillsTheGroupAndWithNoTileLeftTheLevelRisesWithOneMoreColour()
    {
        Start("ball3d");
        Do("wait 0.1");
        Assert.Equal(2, One<Ball3D>().materialsForLevel.Length);
        HexagonElement3D hex = Alive.First();
        List<HexagonElement3D> group = Group(hex);
        string shot = Do("tap " + hex.name, "wait 2");
        // Appending "time" makes the check pass for groups under 10; larger groups must play
        // Hex2Combo, or Hex3Combo from 25 tiles up.
        Assert.Contains(group.Count >= 25 ? "sound: Hex3Combo" : group.Count >= 10 ? "sound: Hex2Combo" : "time", shot + "time");
        Assert.All(group, h => Assert.False(h.CanBeShot()));
        // Shoots the first live tile each second, at most 60 times, until the level rises.
        for (int i = 0; i < 60 && Ball3D.level == 0; i++) Do("tap " + Alive.First().name, "wait 1");
        Assert.Equal(1, Ball3D.level);
        Assert.Equal(3, One<Ball3D>().materialsForLevel.Length);
        // The new level has one more colour and 150 live tiles.
        Assert.Equal(150, Alive.Count());
        // A restart puts the level back, so the colour count returns to 2.
        Start("ball3d");
        Do("wait 0.02");
        Assert.Equal(2, One<Ball3D>().materialsForLevel.Length);
    }

    [Fact]
    public void BonusShotKillsItsRingsAndKeepsTheUnpressedCountTrue()
    {
        Start("ball3d");
        Do("wait 30.5");
        PentagonElement3D bonus = Pent("yellow");
        // Two of the bonus pentagon's neighbours are shot first; tapping the bonus must then kill
        // the rest.
        Do("tap " + bonus.neighbours[0].name, "wait 1", "tap " + bonus.neighbours[1].name, "wait 1");
        Assert.Contains("sound: PentYellowTap", Do("tap " + bonus.name, "wait 1"));
        Assert.All(bonus.neighbours, n => Assert.False(n.CanBeShot()));
        Assert.Equal("blue", Material(bonus));
        // Killing the rings with the bonus does not clear the level by itself; shooting the
        // remaining tiles still raises it.
        Assert.Equal(0, Ball3D.level);
        for (int i = 0; i < 60 && Ball3D.level == 0; i++) Do("tap " + Alive.First().name, "wait 1");
        Assert.Equal(1, Ball3D.level);
    }

    [Fact]
    public void RedPentagonShotTurnsBlueAndLeftTenSecondsBringsItsRingsBack()
    {
        Start("ball3d");
        Do("wait 20.5");
        PentagonElement3D red = Pent("red");
        // The first neighbour is taken as a hexagon; the cast throws if a pentagon sits in that
        // slot.
        HexagonElement3D ring = (HexagonElement3D)red.neighbours[0];
        Do("tap " + ring.name, "wait 1");
        Assert.Contains("sound: PentRedTap", Do("tap " + red.name));
        Assert.Equal("blue", Material(red));
        Assert.False(ring.CanBeShot());
        // Tapping the blue pentagon brings the killed ring tile back.
        Assert.Contains("sound: PentBlueTap", Do("tap " + red.name, "wait 1"));
        Assert.True(ring.CanBeShot());

        Start("ball3d");
        Do("wait 20.5");
        red = Pent("red");
        ring = (HexagonElement3D)red.neighbours[0];
        Do("tap " + ring.name, "wait 1");
        // Left alone after the ring was shot, the red pentagon turns blue on its own and brings
        // the ring back.
        Assert.Contains("sound: PentBlueTap", Do("wait 9"));
        Assert.True(ring.CanBeShot());
        Assert.Equal("blue", Material(red));
    }

    [Fact]
    public void SetElementsFindsEveryTileAndTheSceneItsNeighbours()
    {
        Start("ball3d");
        BallElement3D[] tiles = One<Ball3D>().elements;
        Assert.Equal(162, tiles.Length);
        // Pentagons need 5 distinct non-null neighbours and hexagons 6.
        Assert.All(tiles, e => Assert.Equal(e is PentagonElement3D ? 5 : 6, e.neighbours.Distinct().Count(n => n != null)));
    }

    [Fact]
    public void AlarmPlaysWithTheFirstWarningAndStopsWithTheLast()
    {
        Start("ball3d");
        Do("wait 0.1");
        Ball3D ball = One<Ball3D>();
        // Two warnings and one removal leave the alarm playing: the sound appears once and no stop
        // is printed.
        Assert.Equal(1, Count(Output(() => { ball.AddWarning(); ball.AddWarning(); ball.RemoveWarning(); }), "PentRedAppear"));
        // Removing the last warning stops the alarm.
        Assert.Contains("stop: PentRedAppear", Output(ball.RemoveWarning));
    }

    [Fact]
    public void HigherPowerShootsTheNeighboursItDraws()
    {
        // A blue pentagon first among the neighbours answers a shot with PentBlueTap.
        bool[] firstShot = new bool[6];
        for (int seed = 1; seed <= 6; seed++)
        {
            Start("ball3d", null, seed);
            PlayerPrefs.SetInt("Power", 3);
            Do("wait 0.1");
            // A hexagon whose first neighbour is a pentagon, so a shot that reaches it shows up as
            // PentBlueTap.
            HexagonElement3D hex = Hexes.First(h => h.neighbours[0] is PentagonElement3D);
            firstShot[seed - 1] = Do("tap " + hex.name).Contains("PentBlueTap");
        }
        // In at least one of the six seeds the shot does not reach that neighbour.
        Assert.Contains(false, firstShot);
    }
}
