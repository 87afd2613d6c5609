// Stand-in for ImageView's graphics members: it shows a bitmap (as a BitmapDrawable), keeps its colour
// filter, scale type and whether it adjusts its bounds to the image; nothing is drawn.
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Widget
{
    public partial class ImageView
    {
        ScaleType _scaleType;
        bool _adjustViewBounds;

        public ColorFilter ColorFilter { get; private set; }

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
