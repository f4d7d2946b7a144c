// Stand-in for the Indiefreaks framework's timers and interpolators: driven by the elapsed game
// time of each Update; a callback may stop them or create new ones while they run.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Core
{
    public class Timer
    {
        private static readonly List<Timer> Running = new List<Timer>();
        private readonly float _interval;
        private readonly bool _repeat;
        private readonly Action<Timer> _callback;
        private float _elapsed;

        private Timer(float interval, bool repeat, Action<Timer> callback)
        {
            _interval = interval;
            _repeat = repeat;
            _callback = callback;
        }

        // Calls back after the given seconds, then every interval again while repeat is set.
        public static Timer Create(float seconds, bool repeat, Action<Timer> callback)
        {
            Timer timer = new Timer(seconds, repeat, callback);
            Running.Add(timer);
            return timer;
        }

        public void Stop()
        {
            Running.Remove(this);
        }

        internal static void Update(float elapsed)
        {
            foreach (Timer timer in Running.ToArray())
            {
                timer._elapsed += elapsed;
                while (timer._elapsed >= timer._interval && Running.Contains(timer))
                {
                    timer._elapsed -= timer._interval;
                    if (!timer._repeat)
                    {
                        timer.Stop();
                    }
                    timer._callback(timer);
                    if (timer._interval <= 0f)
                    {
                        break;
                    }
                }
            }
        }
    }

    public class Interpolator
    {
        private static readonly List<Interpolator> Running = new List<Interpolator>();
        private readonly float _from;
        private readonly float _to;
        private readonly float _duration;
        private readonly Action<Interpolator> _step;
        private readonly Action<Interpolator> _completed;
        private float _elapsed;

        private Interpolator(float from, float to, float duration, Action<Interpolator> step, Action<Interpolator> completed)
        {
            _from = from;
            _to = to;
            _duration = duration;
            _step = step;
            _completed = completed;
            Value = from;
        }

        public float Value { get; private set; }

        // Moves Value linearly from "from" to "to" over the given seconds, calling step each frame
        // and completed (may be null) once at the end.
        public static Interpolator Create(float from, float to, float seconds, Action<Interpolator> step, Action<Interpolator> completed)
        {
            Interpolator interpolator = new Interpolator(from, to, seconds, step, completed);
            Running.Add(interpolator);
            return interpolator;
        }

        public void Stop()
        {
            Running.Remove(this);
        }

        internal static void Update(float elapsed)
        {
            foreach (Interpolator interpolator in Running.ToArray())
            {
                if (!Running.Contains(interpolator))
                {
                    continue;
                }
                interpolator._elapsed += elapsed;
                float t = interpolator._duration > 0f ? Math.Min(1f, interpolator._elapsed / interpolator._duration) : 1f;
                interpolator.Value = MathHelper.Lerp(interpolator._from, interpolator._to, t);
                if (interpolator._step != null)
                {
                    interpolator._step(interpolator);
                }
                if (t >= 1f)
                {
                    interpolator.Stop();
                    if (interpolator._completed != null)
                    {
                        interpolator._completed(interpolator);
                    }
                }
            }
        }
    }
}
