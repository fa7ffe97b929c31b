// Stand-in for the iTween tweening plugin: value, light colour and full-screen fade tweens, run by the frame loop.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One tween, a component on its target advanced in Update, so it ends with its object.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop, pingPong }

    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutExpo, easeOutBack }

    static GameObject fade;
    static float fadeAlpha;

    /// <summary>
    /// Alpha of the full-screen fade a host draws over the view (0 clear, 1 black); 0 once the fade
    /// object is gone.
    /// </summary>
    public static float cameraFadeAlpha { get { return fade == null ? 0 : fadeAlpha; } }

    float time, delay, wait, run;
    EaseType easeType = EaseType.easeOutExpo;
    LoopType loopType;
    bool started, reverse;
    object value;
    Action<object> onstart, onupdate, oncomplete;
    Func<float, object> apply;

    /// <summary>
    /// Moves a float from "from" to "to", passing it to "onupdate"; the callbacks are Action&lt;object&gt;.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        float from = (float)args["from"], to = (float)args["to"];
        iTween t = target.AddComponent<iTween>();
        t.time = (float)args["time"];
        t.wait = t.delay = (float)args["delay"];
        t.easeType = (EaseType)args["easetype"];
        t.loopType = (LoopType)args["looptype"];
        t.onstart = (Action<object>)args["onstart"];
        t.onupdate = (Action<object>)args["onupdate"];
        t.oncomplete = (Action<object>)args["oncomplete"];
        t.apply = p => from + (to - from) * p;
    }

    /// <summary>
    /// Moves the color of the object's Light from its color now.
    /// </summary>
    public static void ColorTo(GameObject target, Color color, float time)
    {
        Light light = target.GetComponent<Light>();
        Color from = light.color;
        Replace(target, time).apply = p => light.color = Color.Lerp(from, color, p);
    }

    public static void CameraFadeAdd()
    {
        if (fade == null)
        {
            fade = new GameObject("iTween Camera Fade");
            fadeAlpha = 0;
        }
    }

    public static void CameraFadeTo(float amount, float time)
    {
        CameraFade(fadeAlpha, amount, time);
    }

    /// <summary>
    /// Jumps to the amount and fades back to the current alpha.
    /// </summary>
    public static void CameraFadeFrom(float amount, float time)
    {
        CameraFade(amount, fadeAlpha, time);
    }

    static void CameraFade(float from, float to, float time)
    {
        fadeAlpha = from;
        Replace(fade, time).apply = p => fadeAlpha = from + (to - from) * p;
    }

    // A new color or fade tween takes over from the ones already on the object.
    static iTween Replace(GameObject target, float time)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            Destroy(old);
        }
        iTween t = target.AddComponent<iTween>();
        t.time = time;
        return t;
    }

    void Update()
    {
        if (wait > 0)
        {
            wait -= Time.deltaTime;
            return;
        }
        if (!started)
        {
            started = true;
            Call(onstart);
        }
        run += Time.deltaTime;
        float p = Mathf.Min(run / time, 1f);
        value = apply(Ease(reverse ? 1 - p : p));
        Call(onupdate);
        if (p < 1) return;

        // End of a run: pingPong turns back, loop starts over, each after the delay again.
        if (loopType == LoopType.none) Destroy(this);
        run = 0;
        wait = delay;
        reverse = loopType == LoopType.pingPong && !reverse;
        Call(oncomplete);
    }

    void Call(Action<object> callback)
    {
        if (callback != null) callback(value);
    }

    float Ease(float p)
    {
        switch (easeType)
        {
            case EaseType.easeInQuad: return p * p;
            case EaseType.easeOutQuad: return p * (2 - p);
            case EaseType.easeInOutQuad: return p < .5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
            case EaseType.easeOutExpo: return 1 - Mathf.Pow(2, -10 * p);
            case EaseType.easeOutBack: p--; return p * p * (2.70158f * p + 1.70158f) + 1;
        }
        return p;
    }
}
