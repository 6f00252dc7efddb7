// The host's part: each scene built in code as Unity would load it. Only scene data lives here
// (objects, components, the public fields a scene sets, blank placeholder art, and the editor's
// set-up menus run as the level's author would); what the game does, its own classes do.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every builder starts from the world Load has just emptied. Each one makes its objects through
/// the Make, Solid, Label and Prefab helpers below and ends with Audio, so every scene has one
/// AudioPlayer.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Tile meshes sit this far from the ball's centre. Tile collider radius is
    /// ballRadius·0.6/frequency: frequency 7 gives about 4.29 and frequency 4 gives 7.5, so denser
    /// balls get smaller taps.
    /// </summary>
    const float ballRadius = 50;
    /// <summary>
    /// Read once, when the class is first used. With the stub's layer table, "BallElement" is layer
    /// 8. Tiles, the boss and its shields all go on it.
    /// </summary>
    static readonly int tileLayer = LayerMask.NameToLayer("BallElement");

    /// <summary>
    /// Reset and the reseed run before the name is checked. An unknown scene name therefore returns
    /// false and leaves an empty world. The same seed gives the same Random draws while building
    /// and after.
    /// </summary>
    public static bool Load(string scene, string level, int seed)
    {
        EngineHost.Reset();
        Random.InitState(seed);
        switch (scene)
        {
            // A level name that LevelConfig.ballLevels lacks throws KeyNotFoundException from the
            // dictionary indexer when ballType is read below.
            case "ball": BallScene(level ?? "01_1"); return true;
            case "ball3d": Ball3DScene(); return true;
            case "boss": BossScene(level ?? "boss01"); return true;
            case "tutorial": TutorialScene(); return true;
        }
        return false;
    }

    /// <summary>
    /// The three passes over the elements run in order, each over every tile before the next
    /// starts. The elements list is read only after SetElements, once every tile has its
    /// BallElement.
    /// </summary>
    static void BallScene(string level)
    {
        // The game's statics as at the program's start.
        Ball.levelName = level;
        Ball.level = 0;
        Camera camera = MainCamera();
        // With the camera at z -200, the distances -300 to -100 put the start halfway between the
        // limits.
        Zoom zoom = camera.gameObject.AddComponent<Zoom>();
        zoom.minDistance = -300;
        zoom.maxDistance = -100;

        // Both are inactive, parentless objects. The same two are handed to every particle field
        // below.
        GameObject fx = Prefab("particle"), detonator = Prefab("detonator");
        GameObject ballObject = Make("ball", Vector3.zero, null);
        Ball ball = ballObject.AddComponent<Ball>();
        RotateByDrag rotate = ballObject.AddComponent<RotateByDrag>();
        // "01_1" is Big, so ballType 0 and frequency 7 give 10·49+2 = 492 tiles. "01_2" is Small,
        // so ballType 1 and frequency 4 give 162.
        ball.ballType = LevelConfig.Instance.ballLevels[level].size == LevelConfig.BallSize.Big ? 0 : 1;
        ball.comboParticles = new[] { fx, fx, fx, fx };
        ball.scoreLabel = Label("score", new Vector3(-80, 60, 0), null);
        ball.timeLabel = Label("time", new Vector3(80, 60, 0), null);
        rotate.leftLabel = Label("left", new Vector3(-80, -60, 0), null);
        // Level and countdown labels sit at z -60, nearer the camera than the ball's centre.
        rotate.levelLabel = Label("level", new Vector3(0, 60, -60), null);
        rotate.countDownLabel = Label("countdown", new Vector3(0, 0, -60), null);
        rotate.levelLabel.gameObject.AddComponent<SmoothLookAt>().target = camera.transform;
        rotate.touchParticles = rotate.nukeParticle = fx;
        rotate.dragFactor = 250;
        rotate.smashLevel = 3;

        Material pressed = new Material("pressed"), red = new Material("red"), blue = new Material("blue");
        Material yellow = new Material("yellow"), rock = new Material("rock");
        int frequency = ball.ballType == 0 ? 7 : 4;
        List<Vector3> points = Sphere(frequency);
        for (int i = 0; i < points.Count; i++)
        {
            GameObject tile = Tile(i, points[i], frequency, ballObject.transform);
            BallElement element;
            // Sphere lists the 12 icosahedron corners first, and only those points have five
            // neighbours, so indices 0 to 11 become pentagons.
            if (i < 12)
            {
                PentagonElement pent = tile.AddComponent<PentagonElement>();
                pent.blueParticle = pent.redParticle = pent.greenParticle = fx;
                element = pent;
            }
            else
            {
                HexagonElement hex = tile.AddComponent<HexagonElement>();
                hex.rockMaterial = rock;
                hex.rockParticle = hex.rockDestroyParticle = fx;
                hex.detonatorParticle = detonator;
                element = hex;
            }
            element.ball = ball;
            // Each pentagon gets the shared red material as its pressed look; each hexagon gets
            // the shared pressed one.
            element.pressedMaterial = i < 12 ? red : pressed;
            element.helpfulMaterial = blue;
            element.bonusMaterial = yellow;
            element.nukeParticle = fx;
        }
        ball.SetElements();
        foreach (BallElement e in ball.elements) e.Init();
        foreach (BallElement e in ball.elements) e.SetNeighbours();

        // ComboProgressBar sets scale.x to width·combo/comboToFill, so an x of 0 matches its
        // starting combo of 0.
        Make("combo", new Vector3(0, -60, 0), null).AddComponent<ComboProgressBar>().transform.localScale = new Vector3(0, 1, 1);

        // Its layer is UI (5 in the stub's table), not the tile layer.
        GameObject asteroidObject = Solid("asteroid", Vector3.zero, null, "asteroid", 12);
        asteroidObject.tag = "Asteroid";
        asteroidObject.layer = LayerMask.NameToLayer("UI");
        Asteroid asteroid = asteroidObject.AddComponent<Asteroid>();
        asteroid.root = ballObject.transform;
        // radius and escapeSide are both set to 100.
        asteroid.radius = asteroid.escapeSide = 100;
        asteroid.yAmplitude = 20;
        asteroid.escapeZ = -300;

        GameObject summaryObject = Make("summary", new Vector3(0, 0, -100), null);
        SummaryScreen summary = summaryObject.AddComponent<SummaryScreen>();
        summary.scoreLabel = Label("summaryScore", new Vector3(0, 0, -100), summaryObject.transform);
        summary.hitsLabel = Label("summaryHits", new Vector3(0, -10, -100), summaryObject.transform);
        summary.rocksLabel = Label("summaryRocks", new Vector3(0, -20, -100), summaryObject.transform);
        summary.rockScoreLabel = Label("summaryRockScore", new Vector3(0, -30, -100), summaryObject.transform);
        summary.timeLabel = Label("summaryTime", new Vector3(0, -40, -100), summaryObject.transform);
        SummaryScreenStarBar starBar = Make("stars", new Vector3(0, 20, -100), summaryObject.transform).AddComponent<SummaryScreenStarBar>();
        starBar.stars = new SummaryScreenStar[3];
        for (int i = 0; i < 3; i++)
        {
            // The stars land at x -20, 0 and 20 with radius 0, so they have no collider and take
            // no taps. Delays are 0.5, 1 and 1.5 seconds, and sounds are Hex1Combo to Hex3Combo by
            // enum arithmetic.
            starBar.stars[i] = Solid("star" + i, new Vector3(20 * i - 20, 20, -100), starBar.transform, "star", 0).AddComponent<SummaryScreenStar>();
            starBar.stars[i].delay = 0.5f * (i + 1);
            starBar.stars[i].sound = AudioPlayer.SoundId.Hex1Combo + i;
            starBar.stars[i].particle = fx;
        }
        // The summary is deactivated only after its children exist. SummaryScreen.ShowScreen turns
        // it back on.
        summaryObject.SetActive(false);
        ball.summaryScreen = summary;
        Audio();
    }

    /// <summary>
    /// No camera is made here. Program.Tap finds the object named "head" and aims through it
    /// instead of projecting through Camera.main.
    /// </summary>
    static void Ball3DScene()
    {
        GameObject ballObject = Make("ball", Vector3.zero, null);
        Ball3D ball = ballObject.AddComponent<Ball3D>();
        ball.timeToActive = new AnimationCurve(new Keyframe(0, 20), new Keyframe(10, 5));
        ballObject.AddComponent<ShootableBall>().touchParticles = Prefab("particle");
        Make("head", Vector3.zero, null);

        Material red = new Material("red"), blue = new Material("blue"), yellow = new Material("yellow");
        Material alert = new Material("alert");
        // Frequency 4 gives 162 points: 12 PentagonElement3D tiles and 150 HexagonElement3D tiles.
        List<Vector3> points = Sphere(4);
        BallElement3D[] tiles = new BallElement3D[points.Count];
        for (int i = 0; i < points.Count; i++)
        {
            GameObject tile = Tile(i, points[i], 4, ballObject.transform);
            if (i < 12) tile.AddComponent<PentagonElement3D>();
            else tile.AddComponent<HexagonElement3D>().alertMaterial = alert;
            // Both added component types are read back through their BallElement3D base.
            tiles[i] = tile.GetComponent<BallElement3D>();
            tiles[i].ball = ballObject.transform;
            tiles[i].pressedMaterial = red;
            tiles[i].helpfulMaterial = blue;
            tiles[i].bonusMaterial = yellow;
        }
        // Each tile's neighbours are the nearest points of the sphere.
        for (int i = 0; i < points.Count; i++)
        {
            List<int> order = new List<int>();
            for (int j = 0; j < points.Count; j++) if (j != i) order.Add(j);
            Vector3 p = points[i];
            // On the unit sphere a larger dot product means a nearer point, so this sorts the
            // other 161 points nearest first.
            order.Sort((a, b) => Vector3.Dot(points[b], p).CompareTo(Vector3.Dot(points[a], p)));
            // The length comes from the tile's own GetNeighbourCount, which is 6 in BallElement3D
            // unless overridden. Each tile then takes that many of the nearest points.
            tiles[i].neighbours = new BallElement3D[tiles[i].GetNeighbourCount()];
            for (int k = 0; k < tiles[i].neighbours.Length; k++) tiles[i].neighbours[k] = tiles[order[k]];
        }
        // By the time SetElements runs, every tile already has its neighbours.
        ball.SetElements();
        Audio();
    }

    static void BossScene(string level)
    {
        BossBall.levelName = level;
        Camera camera = MainCamera();
        GameObject fx = Prefab("particle");
        // Its collider has radius 0, so the colour bar takes no taps.
        BossColorBar colorBar = Solid("colorBar", new Vector3(0, 60, 0), null, "colorBar", 0).AddComponent<BossColorBar>();
        colorBar._renderer = colorBar.renderer;
        BossComboProgressBar bar = Make("combo", new Vector3(0, -60, 0), null).AddComponent<BossComboProgressBar>();
        // BossBattleProgress adds 1 per good shield tap, so five such taps fill this bar.
        bar.comboToFill = 5;
        bar.transform.localScale = new Vector3(0, 1, 1);

        // The boss's collider has radius 20. Shields centred 30 out with radius 10 span 20 to 40
        // from the centre, so they cover the boss's surface.
        GameObject bossObject = Solid("boss", Vector3.zero, null, "boss", 20);
        bossObject.tag = "Boss";
        bossObject.layer = tileLayer;
        // The shields start before the boss, which counts them at its start.
        List<Vector3> points = Sphere(2);
        // Sphere(2) gives 10·4+2 = 42 shields, named shield0 to shield41.
        for (int i = 0; i < points.Count; i++)
        {
            GameObject shield = Solid("shield" + i, points[i] * 30, bossObject.transform, "shield", 10);
            shield.layer = tileLayer;
            shield.AddComponent<BossElement>();
        }
        BossBall boss = bossObject.AddComponent<BossBall>();
        bossObject.AddComponent<RotateBossByDrag>().dragFactor = 250;
        boss.materials = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0) };
        boss.bossRenderer = bossObject.GetComponent<Renderer>();
        boss.touchParticles = boss.particleExplosion = fx;
        boss.colorBar = colorBar;
        boss.leftLabel = Label("left", new Vector3(-80, -60, 0), null);
        boss.levelLabel = Label("level", new Vector3(0, 60, -60), null);
        SmoothLookAtAndRotate facing = boss.levelLabel.gameObject.AddComponent<SmoothLookAtAndRotate>();
        facing.target = camera.transform;
        // The label is at (0,60,-60) and the camera at (0,0,-200). The difference is (0,60,140),
        // which normalises to about (0,0.394,0.919).
        facing.axis = (boss.levelLabel.transform.position - camera.transform.position).normalized;
        facing.axisRotation = 30;
        boss.alphaByTime = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        // One pulse for each tap taken, faster each time; the last for the exploded boss.
        boss.alertLevels = new AnimationCurve[boss.touchesToDestroy + 1];
        for (int i = 0; i < boss.alertLevels.Length; i++)
        {
            // Periods are 1, 0.5, 0.333… seconds. Each curve rises from 0 to 1 at half its period
            // and back to 0, and Loop repeats it.
            float period = 1f / (i + 1);
            boss.alertLevels[i] = new AnimationCurve(new Keyframe(0, 0), new Keyframe(period / 2, 1), new Keyframe(period, 0));
            boss.alertLevels[i].postWrapMode = WrapMode.Loop;
        }

        GameObject summaryObject = Make("summary", new Vector3(0, 0, -100), null);
        boss.summaryScreen = summaryObject.AddComponent<BossSummaryScreen>();
        boss.summaryScreen.levelLabel = Label("summaryLevel", new Vector3(0, 0, -100), summaryObject.transform);
        // It stays hidden until BossSummaryScreen.ShowScreen activates it.
        summaryObject.SetActive(false);
        Audio();
    }

    static void TutorialScene()
    {
        MainCamera();
        GameObject screenObject = Make("tutorial", Vector3.zero, null);
        TutorialScreen screen = screenObject.AddComponent<TutorialScreen>();
        screen.steps = new GameObject[3];
        // The steps have radius 0, so they carry no collider. Only the arrows and the close
        // button, with radius 10, can be tapped.
        for (int i = 0; i < 3; i++) screen.steps[i] = Solid("step" + i, Vector3.zero, screenObject.transform, "step" + i, 0);
        // The arrow at x 60 is built with next set to true, and the one at -60 with false.
        screen.NextTutArrow = Arrow("next", 60, screen, true);
        screen.PrevTutArrow = Arrow("prev", -60, screen, false);
        screen.closeButton = Solid("close", new Vector3(60, 50, 0), screenObject.transform, "close", 10);
        Audio();
    }

    static TutorialArrow Arrow(string name, float x, TutorialScreen screen, bool next)
    {
        TutorialArrow arrow = Solid(name, new Vector3(x, -50, 0), screen.transform, name, 10).AddComponent<TutorialArrow>();
        arrow.tutscreen = screen;
        arrow.next_tutorial = next;
        return arrow;
    }

    // A tile of the ball: its transform at the ball's centre, its mesh on the sphere.
    static GameObject Tile(int index, Vector3 point, int frequency, Transform ball)
    {
        // The transform sits at the ball's centre and is parented to it, while the mesh centre is
        // offset by point·ballRadius. Turning the ball therefore swings the tile's bounds centre
        // around the sphere. Pentagons are named pent0 to pent11 and hexagons hex0 onward.
        GameObject tile = Solid(index < 12 ? "pent" + index : "hex" + (index - 12), ball.position, ball,
            index < 12 ? "blue" : "pressed", ballRadius * 0.6f / frequency, point * ballRadius);
        tile.layer = tileLayer;
        return tile;
    }

    // The vertices of a geodesic sphere: an icosahedron's 20 faces cut into frequency² triangles
    // and pushed out to the unit sphere, the 12 corners first (10·frequency²+2 in all).
    public static List<Vector3> Sphere(int frequency)
    {
        // The golden ratio, about 1.618. The points (0,±1,±phi) and their cyclic permutations are
        // an icosahedron's corners.
        float phi = (1 + (float)System.Math.Sqrt(5)) / 2;
        List<Vector3> corners = new List<Vector3>();
        for (int i = 0; i < 4; i++)
        {
            float a = i % 2 == 0 ? 1 : -1, b = i < 2 ? phi : -phi;
            corners.Add(new Vector3(0, a, b));
            corners.Add(new Vector3(a, b, 0));
            corners.Add(new Vector3(b, 0, a));
        }
        // Only the copies in points are normalised. The raw corners, of length about 1.902, are
        // still used for the face interpolation.
        List<Vector3> points = corners.ConvertAll(c => c.normalized);
        // All 220 unordered triples of corners are checked, each once.
        for (int i = 0; i < 12; i++)
            for (int j = i + 1; j < 12; j++)
                for (int k = j + 1; k < 12; k++)
                {
                    Vector3 a = corners[i], b = corners[j], c = corners[k];
                    // Adjacent corners lie exactly 2 apart and the next nearest about 3.24. The
                    // 2.01 limit keeps just the 20 triples that form faces.
                    if (Vector3.Distance(a, b) > 2.01f || Vector3.Distance(b, c) > 2.01f || Vector3.Distance(a, c) > 2.01f) continue;
                    // Each face gives (frequency+1)(frequency+2)/2 candidate points, 6 for
                    // frequency 2, including its corners and edge points.
                    for (int u = 0; u <= frequency; u++)
                        for (int v = 0; u + v <= frequency; v++)
                        {
                            Vector3 q = (a + (b - a) * u / frequency + (c - a) * v / frequency).normalized;
                            // Corners and edge points recur on neighbouring faces. They are
                            // dropped when within 1e-3 of a kept point, leaving 10·frequency²+2:
                            // for frequency 2, the 12 corners plus 30 edge midpoints make 42.
                            if (!points.Exists(p => Vector3.Distance(p, q) < 1e-3f)) points.Add(q);
                        }
                }
        return points;
    }

    static GameObject Make(string name, Vector3 position, Transform parent)
    {
        GameObject o = new GameObject(name);
        o.transform.position = position;
        // The position is assigned before the parent is set.
        if (parent != null) o.transform.parent = parent;
        return o;
    }

    // An object with a renderer of a blank material, its mesh at meshCentre, and a collider of
    // the given radius for taps (none where it is 0).
    static GameObject Solid(string name, Vector3 position, Transform parent, string material, float radius, Vector3 meshCentre = default(Vector3))
    {
        GameObject o = Make(name, position, parent);
        Renderer r = o.AddComponent<Renderer>();
        // Every Solid gets its own new Material, even where names repeat, so changing one object's
        // material leaves the others unchanged.
        r.sharedMaterial = new Material(material);
        // A zero radius gives zero-size bounds and, below, no collider.
        r.localBounds = new Bounds(meshCentre, Vector3.one * radius * 2);
        if (radius > 0) o.AddComponent<Collider>().radius = radius;
        return o;
    }

    static TextMesh Label(string name, Vector3 position, Transform parent)
    {
        return Make(name, position, parent).AddComponent<TextMesh>();
    }

    static GameObject Prefab(string name)
    {
        GameObject o = new GameObject(name);
        o.SetActive(false);
        return o;
    }

    static Camera MainCamera()
    {
        // In the stub camera, one screen pixel spans 2·70/Screen.height world units. With a screen
        // 700 pixels high that is 0.2.
        Camera camera = Make("camera", new Vector3(0, 0, -200), null).AddComponent<Camera>();
        camera.orthographicSize = 70;
        return camera;
    }

    // The sounds: a placeholder clip named after each id.
    static void Audio()
    {
        // GetNames lists names in value order. SoundId uses default values, so clips[i] matches
        // (int)id, which AudioPlayer.Play indexes by.
        string[] ids = System.Enum.GetNames(typeof(AudioPlayer.SoundId));
        AudioPlayer player = new GameObject("audio").AddComponent<AudioPlayer>();
        player.clips = new AudioClip[ids.Length];
        for (int i = 0; i < ids.Length; i++) player.clips[i] = new AudioClip(ids[i]);
    }
}
