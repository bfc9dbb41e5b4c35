// Stand-in for the LeanTween tweening library: the calls the game makes, with tweens that the
// stand-in player loop steps each tick, from the value at their start to the target, eased.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, to, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v);

    public static LTDescr moveY(RectTransform rectTransform, float to, float time) =>
        Add(rectTransform.gameObject, new Vector3(to, 0, 0), time, () => new Vector3(rectTransform.localPosition.y, 0, 0),
            v => rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, v.x, rectTransform.localPosition.z));

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(gameObject, new Vector3(to, 0, 0), time, () => new Vector3(from, 0, 0), v => callOnUpdate(v.x));

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(tween => tween.gameObject == gameObject);

    private static LTDescr Add(GameObject gameObject, Vector3 to, float time, Func<Vector3> from, Action<Vector3> apply)
    {
        var tween = new LTDescr { gameObject = gameObject, to = to, time = time, start = from, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// Every tween here moves by the fixed step of 0.02 seconds a tick, whereas LeanTween itself
    /// advances its tweens once a rendered frame by that frame's time.
    /// </summary>
    internal static void Update(float deltaTime)
    {
        foreach (var tween in tweens.ToArray())
        {
            if (tweens.Contains(tween) && !tween.Step(deltaTime)) tweens.Remove(tween);
        }
    }
}

public class LTDescr
{
    internal GameObject gameObject;
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal Func<Vector3> start;
    internal Action<Vector3> apply;
    private Func<float, float> ease = t => t;
    private Action onComplete;
    private bool pingPong;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEaseLinear()
    {
        ease = t => t;
        return this;
    }

    public LTDescr setEaseSpring()
    {
        ease = t => 1f - (float)(Math.Cos(3 * Math.PI * t) * Math.Pow(1 - t, 3));
        return this;
    }

    public LTDescr setEaseInSine()
    {
        ease = t => 1f - (float)Math.Cos(t * Math.PI / 2);
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    /// <summary>Steps the tween; false once it has ended.</summary>
    internal bool Step(float deltaTime)
    {
        passed += deltaTime;
        if (passed < delay - 0.001f) return true;
        if (start != null)
        {
            from = start();
            start = null;
        }
        float t = time > 0 ? Mathf.Clamp01((passed - delay) / time) : 1f;
        apply(from + (to - from) * ease(t));
        if (t < 1f) return true;
        if (!pingPong)
        {
            onComplete?.Invoke();
            return false;
        }
        (from, to) = (to, from);
        passed = delay;
        return true;
    }
}
