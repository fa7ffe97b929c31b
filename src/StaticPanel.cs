/*
 * Fades the alpha of this object's UI Image in or out over a given time with TimeManager timers,
 * leaving its RGB as it is. In each fade, the first callback adds TimeManager.DeltaTime to a local
 * elapsed counter and sets the interpolated alpha. The second callback writes exactly 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaticPanel : MonoBehaviour
{
    private Image panel;
    float alpha;

    // Start is called before the first frame update
    void Start()
    {
        panel = GetComponent<Image>();
        alpha = 0.0f;
    }

    public void StartFadeIn(float fadeTime)
    {
        float t = 0.0f;
        TimeManager.instance.StartTimer(fadeTime, () => 
        {
            t += TimeManager.DeltaTime;
            // With fadeTime 2 and t 0.5, alpha is 0.25. Lerp clamps its factor, so an overshoot
            // stays at 1.
            alpha = Mathf.Lerp(0f, 1f, t / fadeTime);
            panel.color = new Color(panel.color.r,
                panel.color.g,
                panel.color.b,
                alpha);
        }, () =>
        {
            panel.color = new Color(panel.color.r,
                panel.color.g,
                panel.color.b,
                1.0f);
        });
    }

    public void StartFadeOut(float fadeTime)
    {
        float t = 0.0f;
        TimeManager.instance.StartTimer(fadeTime, () => 
        {
            t += TimeManager.DeltaTime;
            alpha = Mathf.Lerp(0f, 1f, t / fadeTime);
            // The fade-in curve is inverted, so t 0.5 of 2 seconds gives alpha 0.75.
            alpha = 1.0f - alpha;
            panel.color = new Color(panel.color.r,
                panel.color.g,
                panel.color.b,
                alpha);
        }, () =>
        {
            panel.color = new Color(panel.color.r,
                panel.color.g,
                panel.color.b,
                0.0f);
        });
    }
}
