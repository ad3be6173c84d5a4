// Stand-in for NGUI (Tasharen's UI library): its tweens, which really move and fade over frames, then call back.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

    public Method method = Method.Linear;
    public float duration = 1.0f;
    public float delay;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float elapsed;

    public float tweenFactor { get; private set; }

    public void SetOnFinished(EventDelegate.Callback callback)
    {
        onFinished = new List<EventDelegate> { new EventDelegate(callback) };
    }

    public void ResetToBeginning()
    {
        elapsed = -delay;
        tweenFactor = 0.0f;
    }

    void Update()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < 0.0f)
        {
            return;
        }
        tweenFactor = duration > 0.0f ? Mathf.Clamp01(elapsed / duration) : 1.0f;
        Sample(tweenFactor);
        if (tweenFactor >= 1.0f)
        {
            // once: the callback may begin this tween again and set its own
            enabled = false;
            List<EventDelegate> finished = onFinished;
            onFinished = new List<EventDelegate>();
            EventDelegate.Execute(finished);
        }
    }

    void Sample(float factor)
    {
        float t = factor;
        switch (method)
        {
            case Method.EaseIn: t = 1.0f - Mathf.Sin(0.5f * Mathf.PI * (1.0f - t)); break;
            case Method.EaseOut: t = Mathf.Sin(0.5f * Mathf.PI * t); break;
            case Method.EaseInOut: t = t - Mathf.Sin(t * 2.0f * Mathf.PI) / (2.0f * Mathf.PI); break;
        }
        OnUpdate(t);
    }

    protected abstract void OnUpdate(float t);

    // Reuses the object's tween of this kind, as NGUI does, restarted.
    protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        tween.duration = duration;
        tween.delay = delay;
        tween.ResetToBeginning();
        tween.enabled = true;
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float t)
    {
        transform.localPosition = from + (to - from) * t;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration, 0.0f);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1.0f;
    public float to = 1.0f;

    protected override void OnUpdate(float t)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
        {
            rect.alpha = Mathf.Lerp(from, to, t);
        }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0.0f)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration, delay);
        UIRect rect = go.GetComponent<UIRect>();
        tween.from = rect != null ? rect.alpha : 1.0f;
        tween.to = alpha;
        return tween;
    }
}
