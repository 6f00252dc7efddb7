// Formats times for the labels and keeps which levels are completed in PlayerPrefs.
using UnityEngine;

public class ScoreManager
{
    public static string GetTimeString(float seconds)
    {
        int s = (int)seconds;
        return s / 60 + ":" + (s % 60).ToString("00");
    }

    public static void SetCompleted(string levelName)
    {
        PlayerPrefs.SetInt(levelName + "_completed", 1);
    }
}
