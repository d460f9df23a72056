// Stand-in for DOTween (DG.Tweening): value and Transform tweens, sequences, ids, driven by PlayerLoop in simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // Every tween runs linear (the game asks for nothing else).
    public enum Ease
    {
        Linear
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object _id;
        internal object _target;
        internal float _duration;
        internal int _loops = 1;
        internal float _elapsed;
        internal bool _started;
        internal bool _killed;

        internal float FullDuration => _duration * Math.Max(_loops, 1);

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
            bool done = _loops >= 0 && _elapsed >= FullDuration - 1e-4f;
            Apply(done || _duration <= 0 ? 1f : _elapsed % _duration / _duration);
            return done;
        }

        internal void Kill()
        {
            _killed = true;
            DOTween.Remove(this);
        }

        // Ends the tween and runs its onComplete.
        internal void Finish()
        {
            Kill();
            onComplete?.Invoke();
        }

        // Jumps to the end value first.
        internal void Complete()
        {
            Goto(FullDuration);
            Finish();
        }
    }

    public class Tweener : Tween
    {
        internal Func<bool> _alive;
        internal Action _startup;
        internal Action<float> _apply;

        internal override void Startup() => _startup();

        internal override void Apply(float t)
        {
            if (_alive != null && !_alive())
            {
                Kill();
                return;
            }
            _apply(t);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            _items.Add((_duration, t));
            _duration += t.FullDuration;
            return this;
        }

        internal override void Apply(float share)
        {
            float p = share * _duration;
            foreach ((float start, Tween t) in _items)
            {
                if (p >= start && !t._killed)
                {
                    // A nested tween is only moved in time here and is never finished, so an
                    // onComplete set on a tween appended to a sequence does not run in this stub,
                    // unlike DOTween, which fires the callbacks of nested tweens; only the
                    // sequence's own onComplete runs.
                    t.Goto(Math.Min(p - start, t.FullDuration));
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
                // Killed, completed or put in a sequence meanwhile.
                if (!_active.Contains(t))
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
                    t.Kill();
                    continue;
                }
                if (done && !t._killed)
                {
                    t.Finish();
                }
            }
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            Tweener tw = new Tweener { _duration = duration };
            T start = default;
            tw._startup = () => start = getter();
            tw._apply = s => setter(lerp(start, endValue, s));
            Add(tw);
            return tw;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => a + (b - a) * s);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => (int)Math.Round(a + (b - a) * (double)s));

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, s) => (long)Math.Round(a + (b - a) * (double)s));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(getter, setter, endValue, duration, Vector3.LerpUnclamped);

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        private static bool Matches(Tween t, object idOrTarget) =>
            Equals(t._id, idOrTarget) || (t._target != null && ReferenceEquals(t._target, idOrTarget));

        public static void Kill(object targetOrId, bool complete = false)
        {
            foreach (Tween t in _active.ToArray())
            {
                if (!t._killed && Matches(t, targetOrId))
                {
                    if (complete && t._loops >= 0)
                    {
                        t.Complete();
                    }
                    else
                    {
                        t.Kill();
                    }
                }
            }
        }

        // Jumps to the end value and runs onComplete (not for endless loops, as in DOTween).
        public static void Complete(object targetOrId)
        {
            foreach (Tween t in _active.ToArray())
            {
                if (!t._killed && t._loops >= 0 && Matches(t, targetOrId))
                {
                    t.Complete();
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        // Every tween runs linear.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t._id = id;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t._loops = loops == 0 ? 1 : loops;
            return t;
        }

        // Time is simulated and never scaled, so independent update changes nothing.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Tweens play from the start.
        public static T Play<T>(this T t) where T : Tween => t;
    }

    // The Transform is the tween's target; a destroyed one ends the tween quietly. The one-axis
    // moves tween and write only their own axis, so they run beside other moves of the object.
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            On(t, DOTween.To(() => t.position, v => t.position = v, endValue, duration));

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            On(t, DOTween.To(() => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration));

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            On(t, DOTween.To(() => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration));

        public static Tweener DOMoveZ(this Transform t, float endValue, float duration) =>
            On(t, DOTween.To(() => t.position.z, z => t.position = new Vector3(t.position.x, t.position.y, z), endValue, duration));

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            On(t, DOTween.To(() => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration));

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration) =>
            On(t, DOTween.To(() => t.localPosition.z, z => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, z), endValue, duration));

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            On(t, DOTween.Make(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, LerpAngles));

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            On(t, DOTween.Make(() => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, LerpAngles));

        private static Tweener On(Transform t, Tweener tw)
        {
            tw._target = t;
            tw._alive = () => t != null;
            return tw;
        }

        // Shortest way round for each angle, as DOTween's default rotate mode.
        private static Vector3 LerpAngles(Vector3 a, Vector3 b, float s)
        {
            Vector3 to = a + new Vector3(Shortest(b.x - a.x), Shortest(b.y - a.y), Shortest(b.z - a.z));
            return Vector3.LerpUnclamped(a, to, s);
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
    }
}
