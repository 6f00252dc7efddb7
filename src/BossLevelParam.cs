// One boss level's parameters, as LevelConfig holds them.
[System.Serializable]
public class BossLevelParam
{
    public int types;
    public int colors;
    public int respawnCount;
    public float minTimeToShuffle;
    public float maxTimeToShuffle;
    public int changesToShuffle;
}
