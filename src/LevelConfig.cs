/*
 * The level table, by level name, and the labels shown for a level. Ball levels are named
 * "world_stage" ("01_2" shows as "1-2"), boss levels "bossNN" ("boss01" shows as "Boss 1").
 */
using System.Collections.Generic;

/// <summary>
/// Holds the fixed level tables. Unknown level names are not checked here, so callers that index
/// the dictionaries throw KeyNotFoundException.
/// </summary>
public class LevelConfig
{
    public enum BallSize { Small, Big }

    /// <summary>
    /// One shared table, made when the class is first used.
    /// </summary>
    public static readonly LevelConfig Instance = new LevelConfig();

    public Dictionary<string, BallLevelParam> ballLevels = new Dictionary<string, BallLevelParam>
    {
        { "01_1", new BallLevelParam { types = 4, gameplay = Ball.GamePlayType.Instant, size = BallSize.Big,
            redPentagonProbability = 0.5f, timeToActivatePentagon = 15, asteroidDuration = 8,
            minTimeToSpawnAsteroid = 20, maxTimeToSpawnAsteroid = 40 } },
        { "01_2", new BallLevelParam { types = 3, gameplay = Ball.GamePlayType.Detonation, size = BallSize.Small,
            redPentagonProbability = 0.5f, timeToActivatePentagon = 15, asteroidDuration = 8,
            minTimeToSpawnAsteroid = 20, maxTimeToSpawnAsteroid = 40 } },
    };

    public Dictionary<string, BossLevelParam> bossLevels = new Dictionary<string, BossLevelParam>
    {
        { "boss01", new BossLevelParam { types = 4, colors = 2, respawnCount = 3,
            minTimeToShuffle = 5, maxTimeToShuffle = 10, changesToShuffle = 2 } },
    };

    public static string GetLevelLabel(string levelName)
    {
        // A name with no "_" leaves parts with one entry, and parts[1] then throws
        // IndexOutOfRangeException. A non-numeric part makes int.Parse throw FormatException.
        string[] parts = levelName.Split('_');
        return int.Parse(parts[0]) + "-" + int.Parse(parts[1]);
    }

    public static string GetBossLabel(string levelName)
    {
        // Everything after the four letters of "boss" must parse as an int. "boss007" shows as
        // "Boss 7", and a bare "boss" throws FormatException.
        return "Boss " + int.Parse(levelName.Substring("boss".Length));
    }
}
