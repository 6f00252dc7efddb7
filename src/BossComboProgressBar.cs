// The boss battle's combo bar: each good shield tap advances it by one.
public class BossComboProgressBar : ComboProgressBar
{
    public void BossBattleProgress()
    {
        ApplyCombo(1);
    }
}
