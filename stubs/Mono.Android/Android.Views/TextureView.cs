// Stand-in for Android.Views.TextureView: a view that shows a stream of frames (a camera preview). As on
// Android, its surface is made when the view is first drawn: the phone draws a frame once the view is
// attached and shown and the main thread has done the work queued before it, measuring the view to the
// screen if nothing has. The listener and SurfaceTextureAvailable then hear of the surface; Bitmap is the
// current frame at the view's size.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class TextureView : View
    {
        const int FrameMillis = 16;

        bool _framePending;

        public TextureView(Context context) : base(context)
        {
            PropertyChanged += OnPropertyChanged;
        }

        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            PropertyChanged += OnPropertyChanged;
        }

        protected TextureView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            PropertyChanged += OnPropertyChanged;
        }

        public event EventHandler<SurfaceTextureAvailableEventArgs> SurfaceTextureAvailable;

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }

        public SurfaceTexture SurfaceTexture { get; private set; }

        public bool IsAvailable => SurfaceTexture != null;

        /// <summary>The frame shown, at the view's size (clear before any frame is drawn); null before the surface exists.</summary>
        public Bitmap Bitmap
        {
            get
            {
                if (!IsAvailable || MeasuredWidth <= 0 || MeasuredHeight <= 0)
                {
                    return null;
                }
                var frame = SurfaceTexture.Frame;
                return frame == null || frame.IsRecycled
                    ? Bitmap.CreateBitmap(MeasuredWidth, MeasuredHeight, Bitmap.Config.Argb8888)
                    : Bitmap.CreateScaledBitmap(frame, MeasuredWidth, MeasuredHeight, true);
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            ScheduleFrame();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (IsAvailable)
            {
                SurfaceTextureListener?.OnSurfaceTextureSizeChanged(SurfaceTexture, w, h);
            }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Visibility) && Visibility == ViewStates.Visible)
            {
                ScheduleFrame();
            }
        }

        void ScheduleFrame()
        {
            if (IsAvailable || _framePending || Looper.MainLooper == null)
            {
                return;
            }
            _framePending = true;
            new Handler(Looper.MainLooper).PostDelayed(DrawFrame, FrameMillis);
        }

        void DrawFrame()
        {
            _framePending = false;
            if (IsAvailable || Parent == null || !IsShown)
            {
                return;
            }
            if (!Looper.MainLooper.IsIdle(TimeSpan.Zero, true))
            {
                ScheduleFrame();
                return;
            }
            if (MeasuredWidth == 0 || MeasuredHeight == 0)
            {
                var screen = DisplayMetrics.Phone;
                Measure(MeasureSpec.MakeMeasureSpec(screen.WidthPixels, MeasureSpecMode.AtMost),
                    MeasureSpec.MakeMeasureSpec(screen.HeightPixels, MeasureSpecMode.AtMost));
            }
            var surface = new SurfaceTexture();
            surface.FrameAvailable += (s, e) => SurfaceTextureListener?.OnSurfaceTextureUpdated(surface);
            SurfaceTexture = surface;
            SurfaceTextureListener?.OnSurfaceTextureAvailable(surface, MeasuredWidth, MeasuredHeight);
            SurfaceTextureAvailable?.Invoke(this, new SurfaceTextureAvailableEventArgs(surface, MeasuredWidth, MeasuredHeight));
        }

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }

        public class SurfaceTextureAvailableEventArgs : EventArgs
        {
            public SurfaceTextureAvailableEventArgs(SurfaceTexture surface, int width, int height)
            {
                Surface = surface;
                Width = width;
                Height = height;
            }

            public SurfaceTexture Surface { get; }

            public int Width { get; }

            public int Height { get; }
        }
    }

    /// <summary>Where a camera may show its preview instead of a texture.</summary>
    public interface ISurfaceHolder : IDisposable
    {
    }
}
