// Stand-in for LeanTween's LTDescr: one running tween, configured by its chained setters and advanced by LeanTween each frame.
using System;
using UnityEngine;

public class LTDescr
{
    private const float BackOvershoot = 1.70158f;

    internal readonly GameObject target;
    private readonly UnityEngine.Object _watched;
    private readonly bool _hasTarget;
    private readonly float _time;
    private Func<Action<float>> _begin;
    private Action<float> _apply;
    private Func<float, float> _ease = t => t;
    private float _delay;
    private float _passed;
    private bool _ignoreTimeScale;
    private bool _pingPong;
    private bool _forward = true;
    private int _passes = 1;
    private int _passesDone;
    private Action _onComplete;
    private Action<object> _onCompleteParam;

    internal bool done;

    internal LTDescr(GameObject target, UnityEngine.Object watched, float time, Func<Action<float>> begin)
    {
        this.target = target;
        _watched = watched;
        _hasTarget = (object)target != null;
        _time = time;
        _begin = begin;
    }

    internal void SetOnCompleteParam(Action<object> onComplete) => _onCompleteParam = onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        _ignoreTimeScale = useUnScaledTime;
        return this;
    }

    /// <summary>Without an argument it ping-pongs forever; with n it goes there and back n times.</summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        _pingPong = true;
        _passes = loops < 0 ? -1 : loops * 2;
        return this;
    }

    /// <summary>A negative count restarts the tween forever.</summary>
    public LTDescr setLoopCount(int loopCount)
    {
        _passes = loopCount < 0 ? -1 : loopCount;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        switch (easeType)
        {
            case LeanTweenType.easeInOutSine: return setEaseInOutSine();
            case LeanTweenType.easeOutCirc: return Ease(t => (float)Math.Sqrt(1f - (t - 1f) * (t - 1f)));
        }
        return this;
    }

    public LTDescr setEaseInSine() => Ease(t => 1f - (float)Math.Cos(t * Math.PI / 2));
    public LTDescr setEaseOutSine() => Ease(t => (float)Math.Sin(t * Math.PI / 2));
    public LTDescr setEaseInOutSine() => Ease(t => (float)(1 - Math.Cos(t * Math.PI)) / 2f);
    public LTDescr setEaseInQuad() => Ease(t => t * t);
    public LTDescr setEaseInOutQuad() => Ease(t => t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f);
    public LTDescr setEaseInCubic() => Ease(t => t * t * t);
    public LTDescr setEaseInQuint() => Ease(t => t * t * t * t * t);
    public LTDescr setEaseOutExpo() => Ease(t => t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t));
    public LTDescr setEaseInBack() => Ease(t => (BackOvershoot + 1f) * t * t * t - BackOvershoot * t * t);

    public LTDescr setEaseOutBack() => Ease(t =>
    {
        float u = t - 1f;
        return 1f + (BackOvershoot + 1f) * u * u * u + BackOvershoot * u * u;
    });

    public LTDescr setEaseInOutBack() => Ease(t =>
    {
        const float c = BackOvershoot * 1.525f;
        float u = 2f * t;
        if (u < 1f)
            return u * u * ((c + 1f) * u - c) / 2f;
        u -= 2f;
        return (u * u * ((c + 1f) * u + c) + 2f) / 2f;
    });

    /// <summary>A punch goes out to the target and comes back to where it started.</summary>
    public LTDescr setEasePunch() => Ease(t => (float)Math.Sin(t * Math.PI));

    private LTDescr Ease(Func<float, float> ease)
    {
        _ease = ease;
        return this;
    }

    internal bool TargetGone => _hasTarget && (target == null || ((object)_watched != null && _watched == null));

    internal void Step()
    {
        if (TargetGone)
        {
            done = true;
            return;
        }

        float dt = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_delay > 0f)
        {
            _delay -= dt;
            if (_delay > 0f)
                return;
            dt = -_delay;
            _delay = 0f;
        }

        if (_begin != null)
        {
            _apply = _begin();
            _begin = null;
        }

        _passed += dt;
        float ratio = _time > 0f ? Math.Min(_passed / _time, 1f) : 1f;
        _apply?.Invoke(_ease(_forward ? ratio : 1f - ratio));
        if (ratio < 1f)
            return;

        _passesDone++;
        if (_passes < 0 || _passesDone < _passes)
        {
            _passed -= _time;
            if (_pingPong)
                _forward = !_forward;
            return;
        }

        done = true;
        _onComplete?.Invoke();
        // The argument is always null here; LeanTween passes the object given to
        // setOnCompleteParam, null when none was set.
        _onCompleteParam?.Invoke(null);
    }
}
