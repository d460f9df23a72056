// Stand-in for FairyGUI's timed parts: GTweener, EaseType, Transition, all driven by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Only three of FairyGUI's ease types exist here, so their numeric values differ from the
    /// library's enum, where QuadOut and ExpoIn come after many others.
    /// </summary>
    public enum EaseType
    {
        Linear,
        QuadOut,
        ExpoIn
    }

    // Runs FairyGUI's per-frame steps from the engine loop; a step returns false when it is done.
    internal static class Ticker
    {
        private static readonly List<Func<bool>> _steps = new List<Func<bool>>();

        static Ticker()
        {
            PlayerLoop.AddUpdate(Frame);
        }

        internal static void Add(Func<bool> step)
        {
            _steps.Add(step);
        }

        private static void Frame()
        {
            foreach (Func<bool> step in _steps.ToArray())
            {
                bool keep = true;
                World.Guard(() => keep = step());
                if (!keep)
                {
                    _steps.Remove(step);
                }
            }
        }
    }

    public class GTweener
    {
        private readonly float _duration;
        private readonly Action<float> _apply;
        private float _delay;
        private float _elapsed;
        private EaseType _ease = EaseType.QuadOut;
        private GTweenCallback _onComplete;
        private bool _done;

        // apply gets the eased progress 0..1; the tween starts on the next frame.
        internal GTweener(float duration, Action<float> apply)
        {
            _duration = duration;
            _apply = apply;
            Ticker.Add(Step);
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            _onComplete = callback;
            return this;
        }

        public GTweener SetEase(EaseType ease)
        {
            _ease = ease;
            return this;
        }

        public GTweener SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        internal void Kill()
        {
            _done = true;
        }

        private bool Step()
        {
            if (_done)
            {
                return false;
            }
            _elapsed += Time.deltaTime;
            float t = _elapsed - _delay;
            if (t < 0)
            {
                return true;
            }
            float p = t + 1e-4f >= _duration ? 1 : t / _duration;
            _apply(Ease(p));
            if (p < 1)
            {
                return true;
            }
            _done = true;
            _onComplete?.Invoke();
            return false;
        }

        private float Ease(float p)
        {
            switch (_ease)
            {
                case EaseType.QuadOut:
                    return 1 - (1 - p) * (1 - p);
                case EaseType.ExpoIn:
                    return p <= 0 ? 0 : (float)Math.Pow(2, 10 * (p - 1));
                default:
                    return p;
            }
        }
    }

    // A named animation of a component: it takes its length, and shows or hides targets on the way.
    public class Transition
    {
        private readonly float _duration;
        private PlayCompleteCallback _onComplete;
        private float _left;
        private int _timesLeft;
        private int _playId;
        private bool _playing;

        public string name { get; }
        public bool invalidateBatchingEveryFrame;

        // Visibility keys: each target is shown or hidden when the play reaches its time.
        private readonly List<(float time, GObject target, bool visible)> _keys = new List<(float, GObject, bool)>();
        private float _played;
        private float _applied;

        internal Transition(string name, float duration)
        {
            this.name = name;
            _duration = duration;
        }

        internal void AddKey(float time, GObject target, bool visible)
        {
            _keys.Add((time, target, visible));
        }

        // Applies the keys after the last applied time up to "to", each once.
        private void ApplyKeys(float to)
        {
            foreach (var key in _keys)
            {
                if (key.time > _applied && key.time <= to)
                {
                    key.target.visible = key.visible;
                }
            }
            _applied = Math.Max(_applied, to);
        }

        public void Play()
        {
            Play(1, 0, 0, -1, null);
        }

        public void Play(PlayCompleteCallback onComplete)
        {
            Play(1, 0, 0, -1, onComplete);
        }

        public void Play(int times, float delay, PlayCompleteCallback onComplete)
        {
            Play(times, delay, 0, -1, onComplete);
        }

        // times <= 0 loops until stopped; endTime -1 is the end.
        public void Play(int times, float delay, float startTime, float endTime, PlayCompleteCallback onComplete)
        {
            Stop(true, true);
            float end = endTime < 0 ? _duration : Math.Min(endTime, _duration);
            float once = Math.Max(0, end - startTime);
            _onComplete = onComplete;
            _timesLeft = times;
            _left = delay + once;
            _played = startTime - delay;
            _playing = true;
            _applied = MathF.BitDecrement(startTime);
            ApplyKeys(_played);
            int id = ++_playId;
            Ticker.Add(() =>
            {
                if (id != _playId || !_playing)
                {
                    return false;
                }
                _left -= Time.deltaTime;
                ApplyKeys(_played += Time.deltaTime);
                if (_left > 1e-4f)
                {
                    return true;
                }
                if (_timesLeft <= 0 || --_timesLeft > 0)
                {
                    _left += once > 0 ? once : Time.deltaTime;
                    return true;
                }
                Stop(true, true);
                return false;
            });
        }

        /// <summary>
        /// Plays forward from the start, just as Play(onComplete) does, unlike FairyGUI, where
        /// PlayReverse runs the transition backwards from its end.
        /// </summary>
        public void PlayReverse(PlayCompleteCallback onComplete)
        {
            Play(1, 0, 0, -1, onComplete);
        }

        public void Stop()
        {
            Stop(true, false);
        }

        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!_playing)
            {
                return;
            }
            _playing = false;
            _playId++;
            if (setToComplete)
            {
                ApplyKeys(_duration);
            }
            PlayCompleteCallback callback = _onComplete;
            _onComplete = null;
            if (processCallback)
            {
                callback?.Invoke();
            }
        }
    }
}
