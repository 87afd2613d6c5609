// Stand-in for the Android.Graphics drawing pieces: Paint (colour, stroke, style), Path, Matrix, points,
// colour filters and the surface a camera draws its frames into. Paths and matrices are SkiaSharp's,
// so a Canvas draws them for real.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        Style _style = Style.Fill;

        public Color Color { get; set; } = Color.Black;

        public float StrokeWidth { get; set; }

        public Cap StrokeCap { get; set; } = Cap.Butt;

        public Join StrokeJoin { get; set; } = Join.Miter;

        public bool AntiAlias { get; set; }

        public bool Dither { get; set; }

        public float TextSize { get; set; } = 12;

        public Typeface Typeface { get; private set; }

        public void SetStyle(Style style) => _style = style;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        internal SKPaint ToSkia() => new SKPaint
        {
            Color = Color.ToSkia(),
            IsAntialias = AntiAlias,
            IsDither = Dither,
            Style = _style.Value,
            StrokeWidth = StrokeWidth,
            StrokeCap = StrokeCap.Value,
            StrokeJoin = StrokeJoin.Value
        };

        /// <summary>
        /// Android's Paint.Style also has FillAndStroke, which this stub lacks.
        /// </summary>
        public sealed class Style : Java.Lang.Object
        {
            Style(SKPaintStyle value)
            {
                Value = value;
            }

            internal SKPaintStyle Value { get; }

            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);

            public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);
        }

        /// <summary>
        /// Android also has a Square cap, which is missing here.
        /// </summary>
        public sealed class Cap : Java.Lang.Object
        {
            Cap(SKStrokeCap value)
            {
                Value = value;
            }

            internal SKStrokeCap Value { get; }

            public static Cap Butt { get; } = new Cap(SKStrokeCap.Butt);

            public static Cap Round { get; } = new Cap(SKStrokeCap.Round);
        }

        /// <summary>
        /// Android also has a Bevel join, which is missing here.
        /// </summary>
        public sealed class Join : Java.Lang.Object
        {
            Join(SKStrokeJoin value)
            {
                Value = value;
            }

            internal SKStrokeJoin Value { get; }

            public static Join Miter { get; } = new Join(SKStrokeJoin.Miter);

            public static Join Round { get; } = new Join(SKStrokeJoin.Round);
        }
    }

    public class Path : Java.Lang.Object
    {
        internal SKPath Value { get; } = new SKPath();

        public void MoveTo(float x, float y) => Value.MoveTo(x, y);

        public void LineTo(float x, float y) => Value.LineTo(x, y);

        public void QuadTo(float x1, float y1, float x2, float y2) => Value.QuadTo(x1, y1, x2, y2);

        public void Reset() => Value.Reset();
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

        /// <summary>Rotates (about the origin) after what the matrix already does.</summary>
        public bool PostRotate(float degrees)
        {
            Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }

        public bool PostScale(float sx, float sy)
        {
            Value = Value.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }
    }

    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public class PorterDuff : Java.Lang.Object
    {
        /// <summary>
        /// Only SrcAtop exists here, while Android's PorterDuff.Mode lists many blend modes.
        /// </summary>
        public sealed class Mode : Java.Lang.Object
        {
            Mode(string name)
            {
                Name = name;
            }

            internal string Name { get; }

            public static Mode SrcAtop { get; } = new Mode("SRC_ATOP");

            public override string ToString() => Name;
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    /// <summary>Tints what is drawn with a colour, blended by a Porter-Duff mode.</summary>
    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public PorterDuff.Mode Mode { get; }
    }

    /// <summary>Pixel formats of a drawing surface.</summary>
    public enum Format
    {
        Unknown = 0
    }

    /// <summary>What a camera draws its preview frames into; a TextureView shows it.</summary>
    public class SurfaceTexture : Java.Lang.Object
    {
        /// <summary>
        /// The constructor is internal and takes no texture name, unlike Android's public
        /// SurfaceTexture(int), so app code can't create one.
        /// </summary>
        internal SurfaceTexture()
        {
        }

        /// <summary>The last frame drawn into the surface, if any.</summary>
        internal Bitmap Frame { get; private set; }

        internal event EventHandler FrameAvailable;

        internal void PostFrame(Bitmap frame)
        {
            Frame = frame;
            FrameAvailable?.Invoke(this, EventArgs.Empty);
        }
    }
}
