// The boss battle's results screen, inactive until ShowScreen.
using UnityEngine;

public class BossSummaryScreen : MonoBehaviour
{
    public TextMesh levelLabel;

    public void ShowScreen(string levelName)
    {
        levelLabel.text = LevelConfig.GetBossLabel(levelName);
        gameObject.SetActive(true);
    }
}
