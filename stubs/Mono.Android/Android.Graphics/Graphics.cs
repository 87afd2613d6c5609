// Stand-in for Android.Graphics: colours, typefaces and drawables as values; nothing is drawn.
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

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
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

    /// <summary>Never given pixels: this device draws nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual void InvalidateSelf()
        {
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2
    }
}
