// Stand-in for DOTween (DG.Tweening): value and Transform tweens, sequences, ids, driven by PlayerLoop in simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset,
        Linear
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public object id;
        public object target;
        internal float _duration;
        internal int _loops = 1;
        internal float _elapsed;
        internal bool _started;
        internal bool _killed;
        internal bool _playing = true;
        internal bool _inSequence;
        internal Ease _ease = Ease.Linear;
        internal bool _independentUpdate;

        public bool IsActive() => !_killed;
        public bool IsPlaying() => !_killed && _playing;

        // Reads start values the first time the tween runs.
        internal virtual void Startup()
        {
        }

        // Puts the tweened value at share t (0..1) of one loop.
        internal abstract void Apply(float t);

        // Moves to a position in time; true when the last loop has ended.
        internal bool Goto(float elapsed)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }
            _elapsed = elapsed;
            bool done = _loops >= 0 && _elapsed >= _duration * Math.Max(_loops, 1) - 1e-4f;
            if (done)
            {
                Apply(1f);
            }
            else if (_duration <= 0)
            {
                Apply(1f);
            }
            else
            {
                float inLoop = _elapsed % _duration;
                Apply(inLoop / _duration);
            }
            return done;
        }

        internal void Finish()
        {
            _killed = true;
            DOTween.Remove(this);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Func<bool> _alive;
        internal Action _startup;
        internal Action<float> _apply;

        internal override void Startup() => _startup?.Invoke();

        internal override void Apply(float t)
        {
            if (_alive != null && !_alive())
            {
                _killed = true;
                DOTween.Remove(this);
                return;
            }
            _apply(t);
        }
    }

    // The type DOTween.To and the Transform shortcuts return.
    public sealed class TweenerCore<T> : Tweener
    {
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            t._inSequence = true;
            _items.Add((_duration, t));
            _duration += t._duration * Math.Max(t._loops, 1);
            return this;
        }

        internal override void Apply(float share)
        {
            float p = share * _duration;
            foreach ((float start, Tween t) in _items)
            {
                if (p >= start && !t._killed)
                {
                    t.Goto(Math.Min(p - start, t._duration * Math.Max(t._loops, 1)));
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();
        private static bool _hooked;

        internal static void Add(Tween t)
        {
            if (!_hooked)
            {
                _hooked = true;
                PlayerLoop.AddUpdate(Update);
            }
            _active.Add(t);
        }

        internal static void Remove(Tween t) => _active.Remove(t);

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in _active.ToArray())
            {
                if (t._killed || !t._playing || !_active.Contains(t))
                {
                    continue;
                }
                bool done;
                try
                {
                    done = t.Goto(t._elapsed + dt);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween's target or setter failed and the tween was killed: " + e.Message);
                    t._killed = true;
                    Remove(t);
                    continue;
                }
                if (done && !t._killed)
                {
                    t.Finish();
                }
            }
        }

        private static TweenerCore<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            TweenerCore<T> tw = new TweenerCore<T> { _duration = duration };
            T start = default;
            tw._startup = () => start = getter();
            tw._apply = s => setter(lerp(start, endValue, s));
            Add(tw);
            return tw;
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s);

        public static TweenerCore<double> To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s);

        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => (int)Math.Round(a + (b - a) * (double)s));

        public static TweenerCore<long> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => (long)Math.Round(a + (b - a) * (double)s));

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(getter, setter, endValue, duration, Vector3.LerpUnclamped);

        // Transform shortcuts: the Transform is the tween's target; a destroyed one ends the tween quietly.
        internal static TweenerCore<Vector3> ForTransform(Transform t, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Func<Vector3, Vector3> end, float duration, bool angles)
        {
            TweenerCore<Vector3> tw = new TweenerCore<Vector3> { _duration = duration, target = t };
            Vector3 start = default;
            Vector3 to = default;
            tw._alive = () => t != null;
            tw._startup = () =>
            {
                start = getter();
                to = end(start);
                if (angles)
                {
                    // Shortest way round for each angle, as DOTween's default rotate mode.
                    to = start + new Vector3(Shortest(to.x - start.x), Shortest(to.y - start.y), Shortest(to.z - start.z));
                }
            };
            tw._apply = s => setter(Vector3.LerpUnclamped(start, to, s));
            Add(tw);
            return tw;
        }

        private static float Shortest(float d)
        {
            d %= 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        private static bool Matches(Tween t, object idOrTarget) =>
            Equals(t.id, idOrTarget) || (t.target != null && ReferenceEquals(t.target, idOrTarget));

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in _active.ToArray())
            {
                if (!t._killed && Matches(t, targetOrId))
                {
                    n++;
                    if (complete && t._loops >= 0)
                    {
                        t.Goto(t._duration * Math.Max(t._loops, 1));
                        t.Finish();
                    }
                    else
                    {
                        t._killed = true;
                        Remove(t);
                    }
                }
            }
            return n;
        }

        // Jumps to the end value and runs onComplete (not for endless loops, as in DOTween).
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in _active.ToArray())
            {
                if (!t._killed && t._loops >= 0 && Matches(t, targetOrId))
                {
                    n++;
                    t.Goto(t._duration * Math.Max(t._loops, 1));
                    t.Finish();
                }
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t._loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t._independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t._playing = true;
            return t;
        }
    }

    // The one-axis moves write only their own axis, so they run beside other moves of the object.
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.ForTransform(t, () => t.position, v => t.position = v, _ => endValue, duration, false);

        public static TweenerCore<Vector3> DOMoveX(this Transform t, float endValue, float duration) =>
            DOTween.ForTransform(t, () => t.position, v => t.position = new Vector3(v.x, t.position.y, t.position.z), s => new Vector3(endValue, s.y, s.z), duration, false);

        public static TweenerCore<Vector3> DOMoveY(this Transform t, float endValue, float duration) =>
            DOTween.ForTransform(t, () => t.position, v => t.position = new Vector3(t.position.x, v.y, t.position.z), s => new Vector3(s.x, endValue, s.z), duration, false);

        public static TweenerCore<Vector3> DOMoveZ(this Transform t, float endValue, float duration) =>
            DOTween.ForTransform(t, () => t.position, v => t.position = new Vector3(t.position.x, t.position.y, v.z), s => new Vector3(s.x, s.y, endValue), duration, false);

        public static TweenerCore<Vector3> DOLocalMoveX(this Transform t, float endValue, float duration) =>
            DOTween.ForTransform(t, () => t.localPosition, v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), s => new Vector3(endValue, s.y, s.z), duration, false);

        public static TweenerCore<Vector3> DOLocalMoveZ(this Transform t, float endValue, float duration) =>
            DOTween.ForTransform(t, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v.z), s => new Vector3(s.x, s.y, endValue), duration, false);

        public static TweenerCore<Vector3> DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.ForTransform(t, () => t.eulerAngles, v => t.eulerAngles = v, _ => endValue, duration, true);

        public static TweenerCore<Vector3> DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.ForTransform(t, () => t.localEulerAngles, v => t.localEulerAngles = v, _ => endValue, duration, true);
    }
}
