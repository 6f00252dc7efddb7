// One tile ball level's parameters, as LevelConfig holds them.
[System.Serializable]
public class BallLevelParam
{
    public int types;
    public Ball.GamePlayType gameplay;
    public LevelConfig.BallSize size;
    public float redPentagonProbability;
    public float timeToActivatePentagon;
    public float asteroidDuration;
    public float minTimeToSpawnAsteroid;
    public float maxTimeToSpawnAsteroid;
}
