/*
 * Sizes and colours a bar from a 0 to 1 value, using its own material copy, so SetColor works only
 * after Start.
 */
using UnityEngine;

public class BossColorBar : MonoBehaviour
{
    public Renderer _renderer;
    private Material _material;

    public float width = 10;

    void Start()
    {
        _material = new Material(_renderer.material);
        _renderer.material = _material;
    }

    public void SetProgress(float progress)
    {
        Vector3 scale = transform.localScale;

        // Values above 1 are capped at width, e.g. width 10 and progress 0.5 give scale 5.
        scale.x = width * Mathf.Min(progress, 1);

        transform.localScale = scale;
    }

    public void SetColor(Color color)
    {
        _material.color = color;
    }
}
