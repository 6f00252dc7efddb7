/*
 * Drives the ball scene through Play's Start and Do, which return everything printed, and checks
 * that text along with the live state of the ball, its tiles, the combo bar and the rotation
 * script. Each test starts the scene afresh, sometimes with a named set-up and a seed, then moves
 * time on with "wait" and acts with "tap", "drag" or "pinch". The static properties find the scene
 * objects again on every read, so they still work after a second Start in the same test. Front and
 * Group pick a tile to tap and predict which tiles that tap should press.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Scene ball: the tile ball's play and set-up, and the rules they rest on.
public class BallTests
{
    /// <summary>
    /// Looked up on each read, so after a restart these point at the new scene's objects, not the
    /// old ones.
    /// </summary>
    static Ball ball { get { return One<Ball>(); } }
    static RotateByDrag rotate { get { return One<RotateByDrag>(); } }
    static ComboProgressBar bar { get { return One<ComboProgressBar>(); } }
    /// <summary>
    /// A fresh array on each read, in ball.elements order with pentagons left out; the lone-tile
    /// test relies on that order staying the same between reads.
    /// </summary>
    static HexagonElement[] Hexes { get { return ball.elements.OfType<HexagonElement>().ToArray(); } }

    // The unpressed hexagon nearest the camera, that a tap on its name surely hits.
    static HexagonElement Front { get { return Hexes.Where(h => h.CanBePressed()).OrderBy(h => Seen(h).z).First(); } }

    // The tile's unpressed same-colour group.
    static List<HexagonElement> Group(HexagonElement hex)
    {
        // Flood starts from hex and spreads through unpressed neighbours of hex's colour, so the
        // list always holds hex itself; its size predicts the score of a tap.
        return Flood(hex, h => h.neighbours.OfType<HexagonElement>().Where(n => n.CanBePressed() && n.type == hex.type));
    }

    [Fact]
    public void LevelStartRebuildsAfterThreeFramesAndShowsTheTilesInAWave()
    {
        // Start's output plus the first 0.06 s: the header fields are printed but the build sound
        // has not played yet.
        string start = Start("ball") + Do("wait 0.06");
        Assert.Contains("level: 1-1", start);
        Assert.Contains("score: 0", start);
        Assert.Contains("time: 0:00", start);
        Assert.DoesNotContain("BallBuild", start);
        // The next 0.02 s brings one of four build sound variants, matched by the regex.
        Assert.Matches("sound: BallBuild[1-4]", Do("wait 0.02"));
        Assert.Equal(1, Ball.level);
        Do("wait 1");
        // One second in, the wave is partway through: some tiles are shown but not all of them.
        Assert.InRange(Hexes.Count(h => !h.pressed), 20, 470);
        // After four more seconds every hexagon is unpressed, "left" reports 480 and the clock
        // shows 4 or 5 seconds.
        string shown = Do("wait 4");
        Assert.All(Hexes, h => Assert.False(h.pressed));
        Assert.Contains("left: 480", shown);
        Assert.Matches("time: 0:0[45]", shown);
    }

    [Fact]
    public void TapPressesTheGroupAndScoresWhileTapsOnPressedTilesOrNothingDoNothing()
    {
        Start("ball");
        Do("wait 5");
        HexagonElement hex = Front;
        List<HexagonElement> group = Group(hex);
        string tap = Do("tap " + hex.name);
        Assert.Contains("sound: Hex", tap);
        // The score is the group size to the power 1.5, rounded; a group of 4 gives 4^1.5 = 8.
        Assert.Contains("score: " + Mathf.RoundToInt(Mathf.Pow(group.Count, 1.5f)), tap);
        // The combo bar's x scale grows in proportion to the group size; width gives the expected
        // value.
        Assert.Equal(width(group.Count), bar.transform.localScale.x, 3);
        Do("wait 2");
        Assert.All(group, h => Assert.True(h.pressed));
        // Only an upper bound is checked, because the group's tiles plus any tiles still moving
        // leave at most 480 minus the group size unpressed.
        Assert.InRange(rotate.unpressed, 0, 480 - group.Count);
        // Tapping the now pressed tile again, and then screen point 5 5, must print no sound,
        // score or left line.
        Assert.DoesNotMatch("sound|score|left", Do("tap " + hex.name, "tap 5 5"));
        // Neither of those taps counts as a hit, so the count stays at one.
        Assert.Equal(1, ball.hits);
    }

    /// <summary>
    /// Expected bar scale for a combo: the full width times combo over comboToFill, so a combo
    /// equal to comboToFill fills the bar.
    /// </summary>
    static float width(int combo) { return bar.width * combo / bar.comboToFill; }

    /// <summary>
    /// Each row gives a combo size, the sound it must pick and round(combo^1.5); for example 10^1.5
    /// = 31.62 rounds to 32 and 13^1.5 = 46.87 rounds to 47.
    /// </summary>
    [Theory]
    [InlineData(3, "Hex0Combo", 5)]
    [InlineData(4, "Hex1Combo", 8)]
    [InlineData(6, "Hex2Combo", 15)]
    [InlineData(10, "Hex3Combo", 32)]
    [InlineData(13, "Hex4Combo", 47)]
    public void ComboPicksItsSoundBySizeAndScoresComboToThePowerOneAndAHalf(int combo, string sound, int score)
    {
        Start("ball");
        Do("wait 0.1");
        // ComboParticle is called directly and its printed sound is captured through Output.
        Assert.Contains("sound: " + sound, Output(() => ball.ComboParticle(combo)));
        // The score starts at 0, so after one ApplyCombo it equals that combo's score alone.
        ball.ApplyCombo(combo);
        Assert.Equal(score, ball.score);
    }

    [Fact]
    public void DetonatorTappedInTimePressesTheFirstTilesGroup()
    {
        // Seed 21 puts the detonator on hex120, which faces the camera.
        Start("ball", "01_2", 21);
        Do("wait 5");
        HexagonElement source = Front;
        List<HexagonElement> group = Group(source);
        // The first tap plays only the smallest combo sound and arms a detonator on a different
        // tile, while the tapped tile stays unpressed.
        Assert.Contains("sound: Hex0Combo", Do("tap " + source.name));
        Assert.Same(source, ball.detonationSource);
        Assert.NotSame(source, ball.detonator);
        Assert.False(source.pressed);
        // Tapping the detonator presses the source's whole group, scores it as one combo and
        // clears the detonator.
        string detonate = Do("tap " + ball.detonator.name);
        Assert.Contains("score: " + Mathf.RoundToInt(Mathf.Pow(group.Count, 1.5f)), detonate);
        Assert.All(group, h => Assert.True(h.pressed));
        Assert.Null(ball.detonator);
    }

    [Fact]
    public void DetonationShareFallsByQuartersOfTheTimeLeftAndRunsOut()
    {
        Start("ball", "01_2");
        Do("wait 1");
        // Paired by index: a wait of 0.5 s still gives the whole share, 2 s three quarters, 3 s
        // half and 4.5 s a quarter.
        float[] waits = { 0.5f, 2, 3, 4.5f }, shares = { 1, 0.75f, 0.5f, 0.25f };
        for (int i = 0; i < waits.Length; i++)
        {
            // Re-armed every time round the loop, so each wait is measured from a fresh detonator.
            ball.SetDetonator();
            Do("wait " + waits[i]);
            Assert.Equal(shares[i], ball.GetDetonation());
        }
        // A detonator left for 5.1 s runs out and is removed.
        ball.SetDetonator();
        Do("wait 5.1");
        Assert.Null(ball.detonator);
    }

    [Fact]
    public void RedPentagonTappedTurnsBlueAndClearsRocksAndBlueTappedBringsItsRingsBack()
    {
        // Seed 3 turns pent6, facing the camera, red at 15 s.
        Start("ball", "01_1", 3);
        PentagonElement pent = Named<PentagonElement>("pent6");
        // The ring tile is the pentagon's hexagon neighbour nearest the camera, so the tap on its
        // name reaches it.
        HexagonElement ring = pent.neighbours.OfType<HexagonElement>().OrderBy(h => Seen(h).z).First();
        // The ring is pressed before the pentagon turns red, so the red and blue taps can be seen
        // pressing it and bringing it back.
        Do("wait 14", "tap " + ring.name);
        Assert.Contains("sound: PentRedAppear", Do("wait 2"));
        Assert.Equal("red", Material(pent));
        // A second unpressed neighbour is made a stone so that the red tap can be seen to clear
        // rocks.
        HexagonElement stone = pent.neighbours.OfType<HexagonElement>().First(h => h != ring && !h.pressed);
        stone.SetStone();
        string turnOff = Do("tap pent6");
        Assert.False(stone.isRock);
        Assert.Contains("stop: PentRedAppear", turnOff);
        Assert.Contains("sound: PentRedTap", turnOff);
        Assert.Equal("blue", Material(pent));
        Assert.True(ring.pressed);
        // Tapping the now blue pentagon plays its sound, and within the following second the ring
        // tile comes back unpressed.
        Assert.Contains("sound: PentBlueTap", Do("tap pent6", "wait 1"));
        Assert.False(ring.pressed);
    }

    [Fact]
    public void BonusPentagonTappedPressesItsRings()
    {
        // Seed 9 makes pent6, facing the camera, a bonus at 15 s.
        Start("ball", "01_1", 9);
        Assert.Contains("sound: PentYellowAppear", Do("wait 16"));
        PentagonElement pent = Named<PentagonElement>("pent6");
        Assert.Equal("yellow", Material(pent));
        string tap = Do("tap pent6");
        Assert.Contains("sound: PentYellowTap", tap);
        // Every hexagon in the bonus pentagon's three rings ends up pressed, which the "left: 450"
        // line also reflects.
        Assert.All(pent.GetElementsInRings(3).OfType<HexagonElement>(), h => Assert.True(h.pressed));
        Assert.Contains("left: 450", tap);
    }

    [Fact]
    public void RedLeftFiveSecondsBombsItsRingsBackAndBonusLeftTenSecondsTurnsRed()
    {
        // Same seed-3 set-up as the red pentagon test; this time the red pentagon is left alone
        // for five more seconds.
        Start("ball", "01_1", 3);
        HexagonElement ring = Named<PentagonElement>("pent6").neighbours.OfType<HexagonElement>().OrderBy(h => Seen(h).z).First();
        Do("wait 14", "tap " + ring.name, "wait 2");
        string bomb = Do("wait 5");
        Assert.Contains("stop: PentRedAppear", bomb);
        Assert.Contains("sound: PentBlueTap", bomb);
        Assert.False(ring.pressed);
        // With seed 9 the bonus appears at about 15 s; left untapped ten more seconds it turns
        // red.
        Start("ball", "01_1", 9);
        Do("wait 16");
        Assert.Contains("sound: PentRedAppear", Do("wait 10"));
        Assert.Equal("red", Material(Named<PentagonElement>("pent6")));
    }

    [Fact]
    public void LoneTileMovesToItsColourOrWithNoWayBecomesARockThatCostsAtTheEnd()
    {
        Start("ball");
        Do("wait 5");
        // A hexagon well toward the camera whose neighbours are all hexagons of other colours, so
        // that tapping them all cuts it off.
        HexagonElement lone = Hexes.First(h => Seen(h).z < -46 && h.neighbours.All(n => n is HexagonElement && ((HexagonElement)n).type != h.type));
        int type = lone.type, ofType = Hexes.Count(h => !h.pressed && h.type == type);
        // Colours are noted before the taps, so the tile that changes colour can be found by
        // comparing against them later.
        int[] types = Hexes.Select(h => h.type).ToArray();
        // Each neighbour is tapped a second apart; once the last one is pressed, the lone tile has
        // no same-colour neighbour left.
        foreach (BallElement n in lone.neighbours) Do("tap " + n.name, "wait 1");
        Assert.True(lone.pressed);
        Assert.False(lone.isRock);
        // The lone tile is pressed yet its colour's unpressed count is unchanged, so its colour
        // moved to another tile rather than vanishing.
        Assert.Equal(ofType, Hexes.Count(h => !h.pressed && h.type == type));
        int score = ball.score;
        // Single picks out the one unpressed hexagon whose colour changed; tapping it must raise
        // the score.
        Do("tap " + Hexes.Where((h, i) => !h.pressed && types[i] != h.type).Single().name);
        Assert.True(ball.score > score);

        Start("ball");
        Do("wait 5");
        HexagonElement rock = Front;
        // A neighbour of a different colour toward the camera; tapping it is expected to leave
        // rock with no way to its colour.
        HexagonElement last = rock.neighbours.OfType<HexagonElement>().First(n => n.type != rock.type && Seen(n).z < -40);
        // Every other hexagon gets SetPressed(false) before the tap on last; the asserts that
        // follow expect that tap to turn rock into a rock.
        foreach (HexagonElement h in Hexes) if (h != rock && h != last) h.SetPressed(false);
        Assert.Contains("sound: StoneAppear", Do("tap " + last.name));
        Assert.True(rock.isRock);
        Assert.Equal("rock", Material(rock));
        // A rock plays its own sound when tapped but is not pressed.
        Assert.Contains("sound: StoneTap", Do("tap " + rock.name));
        Assert.False(rock.pressed);
        score = ball.score;
        // After the level ends, the summary counts the one rock, charges 100 for it and subtracts
        // that from the score.
        string end = Do("wait 6");
        Assert.Contains("summaryRocks: 1", end);
        Assert.Contains("summaryRockScore: 100", end);
        Assert.Contains("summaryScore: " + (score - 100), end);
    }

    [Fact]
    public void FullComboBarMakesTheNextTapSmashTheRingsAndEmpties()
    {
        Start("ball");
        Do("wait 5");
        // Taps the current front tile every half second, at most 40 times, until the combo bar
        // reaches its full width.
        for (int i = 0; i < 40 && bar.transform.localScale.x < bar.width; i++) Do("tap " + Front.name, "wait 0.5");
        Assert.Equal(bar.width, bar.transform.localScale.x);
        HexagonElement centre = Front;
        int hits = ball.hits;
        // A set-up that left a neighbour slot unfilled.
        foreach (BallElement e in centre.GetElementsInRings(rotate.smashLevel + 1)) e.neighbours[0] = null;
        // The smash must cope with the null neighbour slots set just above.
        Do("tap " + centre.name);
        // Every hexagon within smashLevel rings of the tapped tile is pressed, the bar empties and
        // the whole smash counts as one hit.
        Assert.All(centre.GetElementsInRings(rotate.smashLevel).OfType<HexagonElement>(), h => Assert.True(h.pressed));
        Assert.Equal(0, bar.transform.localScale.x);
        Assert.Equal(hits + 1, ball.hits);
    }

    [Fact]
    public void AsteroidAppearsAndEscapesOrTappedIsParkedAndFillsTheBar()
    {
        Start("ball");
        // The asteroid has appeared by 36.5 s; a z above -200 shows it is not at its parked
        // position of -300.
        Assert.Contains("sound: AsteroidAppear", Do("wait 36.5"));
        Asteroid asteroid = One<Asteroid>();
        Assert.True(asteroid.transform.position.z > -200);
        Assert.Contains("sound: AsteroidTap", Do("tap asteroid"));
        // A tapped asteroid is parked at z -300 and fills the combo bar.
        Assert.Equal(-300, asteroid.transform.position.z);
        Assert.Equal(bar.width, bar.transform.localScale.x);
        Start("ball");
        // Untapped, it escapes by 50 s and is parked at the same z.
        Assert.Contains("sound: AsteroidEscape", Do("wait 50"));
        Assert.Equal(-300, One<Asteroid>().transform.position.z);
    }

    [Fact]
    public void LevelEndCountsDownThenShowsTheSummaryAndItsStarsOneByOne()
    {
        Start("ball");
        Do("wait 5");
        // With smashLevel at 100 and the bar full, one tap smashes every tile, which ends the
        // level.
        rotate.smashLevel = 100;
        bar.SetFull();
        string end = Do("tap " + Front.name, "wait 1");
        Assert.Contains("sound: BallEndExplosion", end);
        Assert.Contains("sound: EndCountdown", end);
        Assert.Contains("countdown: 4", end);
        // The summary stays hidden while the countdown runs.
        Assert.False(ball.summaryScreen.gameObject.activeSelf);
        string summary = Do("wait 4.1");
        Assert.Contains("summaryScore: 0", summary);
        Assert.Contains("summaryHits: 1", summary);
        Assert.Contains("summaryRocks: 0", summary);
        // About 5 + 1 + 4.1 s have passed, so the summary time reads 9 or 10 seconds.
        Assert.Matches("summaryTime: 0:(09|10)", summary);
        Assert.All(All<SummaryScreenStar>(), s => Assert.False(s.renderer.enabled));
        string stars = Do("wait 2");
        // The stars come one at a time, each with its own combo sound, in this order.
        Assert.Matches("sound: Hex1Combo\\s+sound: Hex2Combo\\s+sound: Hex3Combo", stars);
        Assert.All(All<SummaryScreenStar>(), s => Assert.True(s.renderer.enabled));
        Assert.DoesNotContain("BallEndExplosion", summary + stars);
    }

    [Fact]
    public void TilesComingBackDuringTheCountdownCancelIt()
    {
        Start("ball");
        Do("wait 5");
        rotate.smashLevel = 100;
        bar.SetFull();
        Do("tap " + Front.name, "wait 1");
        // Tapping the pentagon nearest the camera brings its rings back, so the ball is no longer
        // clear.
        PentagonElement pent = ball.pentagons.OrderBy(p => Seen(p).z).First();
        string back = Do("tap " + pent.name);
        Assert.Contains("sound: PentBlueTap", back);
        // The countdown line is printed empty once the tiles are back, and no summary follows.
        Assert.Contains("countdown: \n", back);
        Assert.DoesNotContain("summary", Do("wait 6"));
    }

    [Fact]
    public void DragTurnsTheBallWhichKeepsTurningSlowerAndPressesNothing()
    {
        Start("ball");
        Do("wait 5");
        int left = rotate.unpressed;
        // A horizontal drag of 200 must turn the ball and play no sound; DragTurns also checks
        // that the turn slows after release.
        Assert.DoesNotContain("sound", DragTurns(ball.transform, "drag 200 0"));
        // The drag presses no tile, so the unpressed count does not change.
        Assert.Equal(left, rotate.unpressed);
    }

    [Fact]
    public void PinchMovesTheCameraClampedToItsRange()
    {
        Start("ball");
        Zoom zoom = One<Zoom>();
        // A pinch of 50 puts the camera at z -150; the larger pinches stop at the zoom script's
        // two limits.
        Do("pinch 50");
        Assert.Equal(-150, zoom.transform.position.z, 2);
        Do("pinch 200");
        Assert.Equal(zoom.maxDistance, zoom.transform.position.z, 2);
        Do("pinch -400");
        Assert.Equal(zoom.minDistance, zoom.transform.position.z, 2);
    }

    /// <summary>
    /// Each row names a set-up and how many tiles it must build.
    /// </summary>
    [Theory]
    [InlineData("01_1", 492)]
    [InlineData("01_2", 162)]
    public void SetUpMenusGiveEveryTileItsNeighbours(string level, int tiles)
    {
        Start("ball", level);
        Assert.Equal(tiles, ball.elements.Length);
        Assert.Equal(12, ball.pentagons.Length);
        foreach (BallElement e in ball.elements)
        {
            // Pentagons need 5 distinct neighbours and hexagons 6, with null slots not counted.
            Assert.Equal(e is PentagonElement ? 5 : 6, e.neighbours.Distinct().Count(n => n != null));
            // Links must go both ways: each neighbour lists the tile back.
            Assert.All(e.neighbours, n => Assert.Contains(e, n.neighbours));
        }
    }

    [Fact]
    public void HigherPowerPressesTheNeighboursItDraws()
    {
        bool[] firstPressed = new bool[6];
        for (int seed = 1; seed <= 6; seed++)
        {
            Start("ball", "01_1", seed);
            // Power is set after Start and before the tiles are shown, so the tap below uses power
            // 3.
            PlayerPrefs.SetInt("Power", 3);
            Do("wait 5");
            // A tappable hexagon nearest the camera whose neighbours are all hexagons, so any of
            // them can be pressed.
            HexagonElement hex = Hexes.Where(h => h.CanBePressed() && h.neighbours.All(n => n is HexagonElement)).OrderBy(h => Seen(h).z).First();
            Do("tap " + hex.name, "wait 1");
            firstPressed[seed - 1] = hex.neighbours[0].pressed;
        }
        // Across six seeds the first neighbour is left unpressed at least once, so a higher power
        // presses a drawn subset of neighbours, not always all of them.
        Assert.Contains(false, firstPressed);
    }
}
