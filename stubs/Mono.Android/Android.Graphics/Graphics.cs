// Stand-in for Android.Graphics: colours (as ARGB ints too), typefaces, drawables, and a canvas that
// draws into a bitmap's pixels with SkiaSharp (paths and bitmaps, as the app marks up a photo).
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        /// <summary>A colour packed as Android packs it: 0xAARRGGBB.</summary>
        public Color(int argb) : this(GetRedComponent(argb), GetGreenComponent(argb), GetBlueComponent(argb), GetAlphaComponent(argb))
        {
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Black => new Color(0, 0, 0, 255);
        public static Color Gray => new Color(0x88, 0x88, 0x88, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Yellow => new Color(255, 255, 0, 255);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue, 255);

        public static int GetAlphaComponent(int color) => (color >> 24) & 0xff;

        public static int GetRedComponent(int color) => (color >> 16) & 0xff;

        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;

        public static int GetBlueComponent(int color) => color & 0xff;

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static implicit operator int(Color color) => color.ToArgb();

        internal SKColor ToSkia() => new SKColor(R, G, B, A);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    public sealed class Typeface : Java.Lang.Object
    {
        Typeface(TypefaceStyle style)
        {
            Style = style;
        }

        public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);

        public static Typeface DefaultBold { get; } = new Typeface(TypefaceStyle.Bold);

        public TypefaceStyle Style { get; }
    }

    /// <summary>Draws into a bitmap's pixels.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;
        SKCanvas _canvas;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
            // This stub accepts any bitmap, while Android's Canvas(Bitmap) throws
            // IllegalStateException when the bitmap is immutable.
            _canvas = new SKCanvas(bitmap.Pixels);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            using (var image = SKImage.FromBitmap(bitmap.Pixels))
            using (var skPaint = paint?.ToSkia())
            {
                Target.DrawImage(image, left, top, new SKSamplingOptions(SKFilterMode.Linear), skPaint);
            }
        }

        public void DrawPath(Path path, Paint paint)
        {
            using (var skPaint = paint.ToSkia())
            {
                Target.DrawPath(path.Value, skPaint);
            }
        }

        SKCanvas Target => _bitmap.IsRecycled || _canvas == null
            ? throw new Java.Lang.IllegalStateException("Canvas: trying to use a recycled bitmap")
            : _canvas;

        protected override void Dispose(bool disposing)
        {
            if (disposing && _canvas != null)
            {
                _canvas.Dispose();
                _canvas = null;
            }
            base.Dispose(disposing);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>0 (clear) to 255 (opaque).</summary>
        public virtual int Alpha { get; set; } = 255;

        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        /// <summary>
        /// The body is empty here, so nothing is redrawn, whereas Android's InvalidateSelf asks the
        /// drawable's callback, usually the view showing it, to redraw it.
        /// </summary>
        public virtual void InvalidateSelf()
        {
        }
    }

    /// <summary>A bitmap to show in an image view.</summary>
    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources argument is ignored in this stub, while Android uses it to set the
        /// drawable's target density.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2
    }
}
