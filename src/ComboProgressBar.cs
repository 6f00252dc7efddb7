/*
 * The combo bar: combos fill it, its scale shows how full it is, as BossColorBar shows its
 * progress, and once full the next tap takes it as a smash and empties it.
 */
using UnityEngine;

public class ComboProgressBar : MonoBehaviour
{
    public float width = 10;
    public int comboToFill = 25;
    private int combo;

    public void ApplyCombo(int value)
    {
        combo = Mathf.Min(combo + value, comboToFill);
        Vector3 scale = transform.localScale;
        scale.x = width * combo / comboToFill;
        transform.localScale = scale;
    }

    public void SetFull()
    {
        ApplyCombo(comboToFill);
    }

    public bool GetSmash()
    {
        if (combo < comboToFill) return false;
        ApplyCombo(-combo);
        return true;
    }
}
