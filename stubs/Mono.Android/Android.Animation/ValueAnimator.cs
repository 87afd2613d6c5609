// Stand-in for Android.Animation.ValueAnimator: once started, it runs over its duration (300 ms unless
// set), raising Update on the main looper each frame (every 16 ms) with the fraction of the time gone,
// the last frame at fraction 1.
using System;
using System.Diagnostics;
using Android.OS;

namespace Android.Animation
{
    public class ValueAnimator : Java.Lang.Object
    {
        const int FrameMillis = 16;

        readonly float[] _values;
        long _duration = 300;
        Stopwatch _clock;

        ValueAnimator(float[] values)
        {
            _values = values;
        }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        /// <summary>How far the animation has gone, 0 to 1.</summary>
        public float AnimatedFraction { get; private set; }

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator(values);

        public ValueAnimator SetDuration(long duration)
        {
            _duration = duration;
            return this;
        }

        public void Start()
        {
            _clock = Stopwatch.StartNew();
            AnimatedFraction = 0;
            new Handler(Looper.MainLooper).Post(Frame);
        }

        void Frame()
        {
            AnimatedFraction = _duration <= 0 ? 1 : Math.Min(1, (float)_clock.ElapsedMilliseconds / _duration);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            if (AnimatedFraction < 1)
            {
                new Handler(Looper.MainLooper).PostDelayed(Frame, FrameMillis);
            }
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }
}
