// Stand-in for the LeanTween tweening library: starts tweens on objects and advances them once per engine frame, in the Update phase as its own MonoBehaviour does.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineLoop.UpdateTick += Update;
    }

    private static void Update()
    {
        if (Tweens.Count == 0)
            return;
        LTDescr[] running = Tweens.ToArray();
        foreach (LTDescr tween in running)
        {
            if (!tween.done)
                tween.Step();
        }
        Tweens.RemoveAll(t => t.done);
    }

    private static LTDescr Add(GameObject target, UnityEngine.Object watched, float time, Func<Action<float>> begin)
    {
        var tween = new LTDescr(target, watched, time, begin);
        Tweens.Add(tween);
        return tween;
    }

    private static float Lerp(float from, float to, float t) => from + (to - from) * t;

    private static Vector3 Lerp(Vector3 from, Vector3 to, float t) =>
        new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));

    private static float ShortestTo(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f) delta -= 360f;
        if (delta < -180f) delta += 360f;
        return from + delta;
    }

    public static bool isTweening(GameObject gameObject)
    {
        foreach (LTDescr tween in Tweens)
        {
            if (!tween.done && (object)gameObject != null && ReferenceEquals(tween.target, gameObject) && !tween.TargetGone)
                return true;
        }
        return false;
    }

    public static bool isTweening(RectTransform rect) => isTweening(rect.gameObject);

    /// <summary>Stops every tween and delayed call on the object, without calling their onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr tween in Tweens)
        {
            if ((object)gameObject != null && ReferenceEquals(tween.target, gameObject))
                tween.done = true;
        }
    }

    public static void cancel(RectTransform rect) => cancel(rect.gameObject);

    public static LTDescr delayedCall(float delayTime, Action callback) =>
        Add(null, null, delayTime, null).setOnComplete(callback);

    public static LTDescr delayedCall(float delayTime, Action<object> callback)
    {
        LTDescr tween = Add(null, null, delayTime, null);
        tween.SetOnCompleteParam(callback);
        return tween;
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) =>
        Add(gameObject, null, delayTime, null).setOnComplete(callback);

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(gameObject, null, time, () => t => callOnUpdate(Lerp(from, to, t)));

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup.gameObject, canvasGroup, time, () =>
        {
            float from = canvasGroup.alpha;
            return t => canvasGroup.alpha = Lerp(from, to, t);
        });

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            Vector3 from = transform.position;
            return t => transform.position = Lerp(from, to, t);
        });

    /// <summary>Moves along a path of cubic Bézier segments given as groups of four points: start, two controls, end.</summary>
    public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
    {
        Vector3[] points = (Vector3[])path.Clone();
        int segments = points.Length / 4;
        var ends = new float[segments];
        float total = 0f;
        for (int i = 0; i < segments; i++)
        {
            // Each segment's length is the straight distance from its start to its end, and inside
            // a segment u grows linearly with distance, so speed varies along curved segments;
            // LeanTween measures the curve's own arc length.
            total += Vector3.Distance(points[i * 4], points[i * 4 + 3]);
            ends[i] = total;
        }

        return Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            return t =>
            {
                // With fewer than four points the tween still runs and completes without moving
                // the object; LeanTween logs an error for a path of fewer than four points.
                if (segments == 0)
                    return;
                float along = t * total;
                int s = 0;
                while (s < segments - 1 && along > ends[s])
                    s++;
                float start = s == 0 ? 0f : ends[s - 1];
                float length = ends[s] - start;
                float u = length > 0f ? Math.Max(0f, Math.Min(1f, (along - start) / length)) : 1f;
                float v = 1f - u;
                Vector3 p0 = points[s * 4], c0 = points[s * 4 + 1], c1 = points[s * 4 + 2], p1 = points[s * 4 + 3];
                transform.position = p0 * (v * v * v) + c0 * (3f * v * v * u) + c1 * (3f * v * u * u) + p1 * (u * u * u);
            };
        });
    }

    /// <summary>Moves a UI element's anchored position.</summary>
    public static LTDescr move(RectTransform rect, Vector3 to, float time) =>
        Add(rect.gameObject, rect, time, () =>
        {
            Vector2 from = rect.anchoredPosition;
            // to.z is ignored here; LeanTween tweens anchoredPosition3D, z included.
            return t => rect.anchoredPosition = new Vector2(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t));
        });

    public static LTDescr moveY(RectTransform rect, float to, float time) =>
        Add(rect.gameObject, rect, time, () =>
        {
            float from = rect.anchoredPosition.y;
            return t =>
            {
                Vector2 p = rect.anchoredPosition;
                rect.anchoredPosition = new Vector2(p.x, Lerp(from, to, t));
            };
        });

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            Vector3 from = transform.localPosition;
            return t => transform.localPosition = Lerp(from, to, t);
        });

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            float from = transform.localPosition.y;
            return t =>
            {
                Vector3 p = transform.localPosition;
                transform.localPosition = new Vector3(p.x, Lerp(from, to, t), p.z);
            };
        });

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            Vector3 from = transform.localScale;
            return t => transform.localScale = Lerp(from, to, t);
        });

    public static LTDescr scale(RectTransform rect, Vector3 to, float time) =>
        Add(rect.gameObject, rect, time, () =>
        {
            Vector3 from = rect.localScale;
            return t => rect.localScale = Lerp(from, to, t);
        });

    /// <summary>Turns the local euler angles to the given ones, each axis the short way round.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            Vector3 from = transform.localEulerAngles;
            var end = new Vector3(ShortestTo(from.x, to.x), ShortestTo(from.y, to.y), ShortestTo(from.z, to.z));
            return t => transform.localEulerAngles = Lerp(from, end, t);
        });

    /// <summary>Turns the object by the given degrees about a local axis.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time) =>
        Add(gameObject, null, time, () =>
        {
            Transform transform = gameObject.transform;
            Vector3 from = transform.localEulerAngles;
            // Adds axis times the angle to the starting euler angles, so only a turn about one
            // axis of an unrotated object matches LeanTween, which turns the transform about the
            // axis itself.
            return t => transform.localEulerAngles = from + axis * (add * t);
        });
}
