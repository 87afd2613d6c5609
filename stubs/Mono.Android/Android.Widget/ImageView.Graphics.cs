// Stand-in for ImageView's graphics members: it shows a bitmap (as a BitmapDrawable), keeps its colour
// filter, scale type and whether it adjusts its bounds to the image; drawn, it draws its bitmap at its
// top left corner (the device draws a view to show its picture). Once added to a
// screen it is laid out on the main thread's next turn (shown or invisible, as Android lays out both):
// measured to the screen unless something has measured it.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Android.Widget
{
    public partial class ImageView
    {
        ScaleType _scaleType;
        bool _adjustViewBounds;

        public ColorFilter ColorFilter { get; private set; }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (Drawable is BitmapDrawable shown && shown.Bitmap != null)
            {
                canvas.DrawBitmap(shown.Bitmap, 0, 0, null);
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (Looper.MainLooper == null)
            {
                return;
            }
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (Parent != null && Visibility != ViewStates.Gone && MeasuredWidth == 0 && MeasuredHeight == 0)
                {
                    var screen = Android.Util.DisplayMetrics.Phone;
                    Measure(MeasureSpec.MakeMeasureSpec(screen.WidthPixels, MeasureSpecMode.AtMost),
                        MeasureSpec.MakeMeasureSpec(screen.HeightPixels, MeasureSpecMode.AtMost));
                }
            });
        }

        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Context.Resources, bm));

        /// <summary>As Android does, a colour alone tints with SrcAtop.</summary>
        public void SetColorFilter(Color color) => SetColorFilter(color, PorterDuff.Mode.SrcAtop);

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;

        public void SetAdjustViewBounds(bool adjustViewBounds) => _adjustViewBounds = adjustViewBounds;

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType()
            {
            }

            public static ScaleType CenterCrop { get; } = new ScaleType();
        }
    }
}
