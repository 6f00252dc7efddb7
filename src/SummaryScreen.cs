// The tile ball's results screen, inactive until ShowScreen; its star bar animates on enable.
using UnityEngine;

public class SummaryScreen : MonoBehaviour
{
    public TextMesh scoreLabel;
    public TextMesh hitsLabel;
    public TextMesh rocksLabel;
    public TextMesh rockScoreLabel;
    public TextMesh timeLabel;

    public void ShowScreen(int score, int hits, int rockCount, int rockScore, float time)
    {
        scoreLabel.text = score.ToString();
        hitsLabel.text = hits.ToString();
        rocksLabel.text = rockCount.ToString();
        rockScoreLabel.text = rockScore.ToString();
        timeLabel.text = ScoreManager.GetTimeString(time);
        gameObject.SetActive(true);
    }
}
